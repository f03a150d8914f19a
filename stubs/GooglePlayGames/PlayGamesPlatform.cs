// Stand-in for Google Play Games with Unity's Social API, a sign-in service with leaderboards,
// achievements and saved games. Sign-in succeeds, or refuses with the reason in the environment
// variable SIGNIN_REFUSE, on a later frame; scores and achievements are kept and printed; saved
// games are files in the data folder. Like the real service, it answers on later frames.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ILocalUser localUser => PlayGamesPlatform.Instance;
        public static void ReportScore(long score, string board, Action<bool> callback) => PlayGamesPlatform.Instance.Keep("score", board, score, callback);
        public static void ReportProgress(string id, double progress, Action<bool> callback) => PlayGamesPlatform.Instance.Keep("progress", id, progress, callback);
        public static void ShowAchievementsUI() => PlayGamesPlatform.Instance.Show("achievements");
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : UnityEngine.SocialPlatforms.ILocalUser
    {
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();
        static PlayGamesPlatform() { UnityEngine.Engine.Unloaded += () => Instance = new PlayGamesPlatform(); }

        /// <summary>What the service was told: "score/board", "progress/id" and "increment/id".</summary>
        public readonly Dictionary<string, double> Kept = new Dictionary<string, double>();
        public bool authenticated { get; private set; }
        public ISavedGameClient SavedGame { get; } = new SavedGameFiles();

        public static void InitializeInstance(PlayGamesClientConfiguration config) { }
        public static void Activate() { }

        public void Authenticate(Action<bool, string> callback)
        {
            var refusal = System.Environment.GetEnvironmentVariable("SIGNIN_REFUSE");
            UnityEngine.Engine.Later(() =>
            {
                authenticated = string.IsNullOrEmpty(refusal);
                UnityEngine.Debug.Log(authenticated ? "[sign-in] signed in" : "[sign-in] refused: " + refusal);
                callback(authenticated, refusal);
            });
        }

        public void SignOut()
        {
            authenticated = false;
            UnityEngine.Debug.Log("[sign-in] signed out");
        }

        internal void Keep(string kind, string id, double value, Action<bool> callback)
        {
            Kept[kind + "/" + id] = value;
            UnityEngine.Debug.Log($"[play games] {kind} {id} {value}");
            callback?.Invoke(true);
        }

        public void IncrementAchievement(string id, int steps, Action<bool> callback)
        {
            Kept.TryGetValue("increment/" + id, out var sum);
            Keep("increment", id, sum + steps, callback);
        }

        public void ShowLeaderboardUI(string board) => Show("leaderboard " + board);

        internal void Show(string screen)
        {
            UnityEngine.Debug.Log($"[play games] {screen} screen:");
            foreach (var k in Kept) UnityEngine.Debug.Log($"  {k.Key} = {k.Value}");
        }
    }

    class SavedGameFiles : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata { public string Filename { get; set; } }

        static string PathOf(string name) => Path.Combine(UnityEngine.Application.persistentDataPath, name + ".save");

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            UnityEngine.Engine.Later(() =>
            {
                if (!File.Exists(PathOf(filename))) File.WriteAllBytes(PathOf(filename), new byte[0]);
                callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename });
            });
        }

        public void ReadBinaryData(ISavedGameMetadata game, Action<SavedGameRequestStatus, byte[]> callback)
        {
            var data = File.ReadAllBytes(PathOf(game.Filename));
            UnityEngine.Engine.Later(() => callback(SavedGameRequestStatus.Success, data));
        }

        public void CommitUpdate(ISavedGameMetadata game, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (game == null)
            {
                UnityEngine.Debug.Log("[cloud] commit failed: no saved game is open");
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            File.WriteAllBytes(PathOf(game.Filename), data);
            UnityEngine.Debug.Log($"[cloud] saved {data.Length} bytes to {game.Filename}");
            callback(SavedGameRequestStatus.Success, game);
        }

        public void Delete(ISavedGameMetadata game)
        {
            if (game == null) return;
            File.Delete(PathOf(game.Filename));
            UnityEngine.Debug.Log("[cloud] deleted " + game.Filename);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }
    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, BadInputError = -4 }

    public interface ISavedGameMetadata { string Filename { get; } }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata game, Action<SavedGameRequestStatus, byte[]> callback);
        void CommitUpdate(ISavedGameMetadata game, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata game);
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedDescription(string description) => this;
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate();
        }
    }
}

// Imported by the scripts, nothing used: one empty type so the import resolves.
namespace GooglePlayGames.OurUtils { public static class Placeholder { } }
