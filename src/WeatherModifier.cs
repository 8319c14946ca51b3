/*
 * Serializable settings for one weather kind: its modifiers and the object holding its visuals.
 */
using UnityEngine;
[System.Serializable]
public class WeatherModifier {
    public WeatherManager.Weather name;
    public float scoreModifier;
    public float carSpeedModifier;
    public float playerSpeedModifier;
    public float brakeModifier;
    public GameObject weatherGo;

}
