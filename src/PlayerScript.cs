/*
 * Keeps the player's SaveData, the one copy that other scripts read through instance. Awake loads
 * it from PlayerPrefs as JSON, or creates and saves a new one. Start then copies the saved
 * power-up unlocks and levels into PowerUpManager's list, refreshes the UI and starts Google Play
 * Games sign-in. Each save rebuilds the power-up entries from that list before serializing. The
 * same JSON goes to PlayerPrefs, or, when signed in, to a cloud saved game under the same key.
 */
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

/// <summary>
/// Holds the player's save: loaded from PlayerPrefs when the game starts, written back locally and
/// committed to the Google Play Games cloud save. Leaderboards and achievements go through here.
/// </summary>
public class PlayerScript : MonoBehaviour
{
    public static PlayerScript instance;

    public SaveData playerData;

    /// <summary>
    /// Used both as the PlayerPrefs key and as the cloud saved-game name.
    /// </summary>
    private const string saveKey = "SaveData";

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("Found another PlayerScript, destroying the one on : " + gameObject.name);
            Destroy(this);
            // Returning keeps the duplicate from loading or writing a profile.
            return;
        }

        if (PlayerPrefs.HasKey(saveKey))
        {
            playerData = JsonUtility.FromJson<SaveData>(PlayerPrefs.GetString(saveKey));
        }
        else
        {
            CreateNewProfile();
        }
    }

    void Start()
    {
        // Puts the saved unlocks and levels back into the power-up list.
        foreach (SaveData.PowerupState state in playerData.powerups)
        {
            // Saved ids with no matching power-up are skipped, and power-ups missing from the save
            // keep their current values.
            PowerupInfo info = PowerUpManager.instance.GetPowerupById(state.id);
            if (info != null)
            {
                info.available = state.available;
                info.lvl = state.lvl;
            }
        }

        UiManager.instance.UpdateAllUi();

        PlayGamesPlatform.Instance.Authenticate(OnAuthenticated);
    }

    private void OnAuthenticated(bool success)
    {
        if (success)
        {
            UiManager.instance.GoogleDebugText("Signed in to Google Play Games");
        }
        else
        {
            UiManager.instance.GoogleDebugText("Google Play Games sign-in failed");
        }
    }

    public void CreateNewProfile()
    {
        playerData = new SaveData();
        // SaveJson refills the new profile's power-ups from PowerUpManager's current list, so this
        // resets every other field but not power-up unlocks or levels.
        SaveLocalGameData();
    }

    private string SaveJson()
    {
        // Clearing first keeps the saved list equal to allPowerups: with three power-ups it holds
        // three entries, whatever it held before.
        playerData.powerups.Clear();
        foreach (PowerupInfo info in PowerUpManager.instance.allPowerups)
        {
            SaveData.PowerupState state = new SaveData.PowerupState();
            state.id = info.id;
            state.available = info.available;
            state.lvl = info.lvl;
            playerData.powerups.Add(state);
        }
        return JsonUtility.ToJson(playerData);
    }

    public void SaveLocalGameData()
    {
        PlayerPrefs.SetString(saveKey, SaveJson());
        PlayerPrefs.Save();
    }

    public void SaveToCloud()
    {
        // Without sign-in nothing is written and nothing is logged.
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            return;
        }

        // The bytes are taken now, so a later change to playerData is not part of this commit.
        byte[] data = Encoding.UTF8.GetBytes(SaveJson());
        ISavedGameClient client = PlayGamesPlatform.Instance.SavedGame;
        client.OpenWithAutomaticConflictResolution(saveKey, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
            {
                // On any other status the save is dropped without a log.
                if (status == SavedGameRequestStatus.Success)
                {
                    SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder().Build();
                    client.CommitUpdate(game, update, data, OnSavedGameWritten);
                }
            });
    }

    private void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        Debug.Log("Cloud save: " + status);
    }

    public void AddCoins(int amount)
    {
        playerData.currency += amount;
        UiManager.instance.UpdateAllUi();
        SaveLocalGameData();
    }

    public static void AddScoreToLeaderboard(string leaderboardId, long score)
    {
        PlayGamesPlatform.Instance.ReportScore(score, leaderboardId, success => Debug.Log("Score " + score + " reported: " + success));
    }

    public static void ShowAchievementUi()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public static void ShowLeaderboardUi()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }
}
