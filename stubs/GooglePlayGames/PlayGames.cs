// Stand-in for the Google Play Games plug-in, written from PlayerScript's calls. Signing in
// succeeds as a local player; each leaderboard keeps its best score; the leaderboard and
// achievements UIs print what they would show; saved games are kept in PlayGames.json under
// Application.persistentDataPath, so what was committed can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        bool signedIn;

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        /// <summary>
        /// Sign-in always succeeds here at once, with no account prompt; the real plug-in can fail
        /// and calls back later.
        /// </summary>
        public void Authenticate(Action<bool> callback) { signedIn = true; callback(true); }
        public bool IsAuthenticated() { return signedIn; }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            var data = Store.Load();
            // Only a higher score replaces the stored one here; the real service follows each
            // leaderboard's configured sort order.
            if (signedIn && (!data.Boards.TryGetValue(board, out var best) || score > best))
            {
                data.Boards[board] = score;
                Store.Save(data);
            }
            callback(signedIn);
        }

        public void ShowLeaderboardUI()
        {
            foreach (var b in Store.Load().Boards) Debug.Log("Leaderboard " + b.Key + ": best score " + b.Value);
        }

        public void ShowAchievementsUI() { Debug.Log("Achievements: none yet"); }

        public ISavedGameClient SavedGame { get { return signedIn ? new Store() : null; } }
    }

    class Store : ISavedGameClient
    {
        public Dictionary<string, long> Boards { get; set; } = new Dictionary<string, long>();
        public Dictionary<string, byte[]> Saves { get; set; } = new Dictionary<string, byte[]>();

        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayGames.json"); } }
        internal static Store Load() { return System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Store>(System.IO.File.ReadAllText(File)) : new Store(); }
        internal static void Save(Store s) { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(s)); }

        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // This always succeeds and ignores the data source and the conflict strategy; the real
            // client can report failures and resolves conflicts between devices.
            callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename });
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var data = Load();
            data.Saves[metadata.Filename] = updatedBinaryData;
            Save(data);
            callback(SavedGameRequestStatus.Success, metadata);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            bool found = Load().Saves.TryGetValue(metadata.Filename, out var bytes);
            completedCallback(found ? SavedGameRequestStatus.Success : SavedGameRequestStatus.BadInputError, bytes);
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, BadInputError = -4 }
    public enum DataSource { ReadCacheOrNetwork }
    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
    }
}
