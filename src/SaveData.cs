using System.Collections.Generic;

/// <summary>
/// What is saved of the player, locally and in the cloud.
/// </summary>
[System.Serializable]
public class SaveData
{
    public int currency;
    public float highScore;
    public int totalCars;
    public List<int> carList = new List<int>();
    public bool noAds;
    public List<PowerupState> powerups = new List<PowerupState>();

    [System.Serializable]
    public class PowerupState
    {
        public int id;
        public bool available;
        public int lvl;
    }
}
