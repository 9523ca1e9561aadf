// Stand-in for Google Play Games (GooglePlayGames, .BasicApi, .BasicApi.SavedGame, .Native) and for
// UnityEngine.Social with UnityEngine.SocialPlatforms, the sign-in plug-in: Authenticate succeeds with a local
// user at the next frame; a saved game is a file under Application.persistentDataPath/SavedGames (open, read,
// commit, delete; answers at the next frame); achievement reports and achievement-UI openings are recorded in
// StandInSocial. Nothing goes over the network.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>What the game reported, for another to read.</summary>
    public static class StandInSocial
    {
        /// <summary>Achievement id and progress of each report made while signed in, in order.</summary>
        public static readonly List<KeyValuePair<string, double>> ReportedProgress = new List<KeyValuePair<string, double>>();

        /// <summary>How many times the achievements screen was asked for.</summary>
        public static int AchievementsUIShown;

        internal sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                // The real sign-in can fail or be cancelled. This one always succeeds at the next
                // frame.
                EngineLoop.NextFrame(() =>
                {
                    authenticated = true;
                    callback?.Invoke(true);
                });
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser user = new StandInSocial.LocalUser();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>
        /// Unity shows the achievements screen; here only the counter goes up.
        /// </summary>
        public static void ShowAchievementsUI() { StandInSocial.AchievementsUIShown++; }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            // Nothing is sent anywhere: the report is stored in ReportedProgress only while the
            // user is signed in. Otherwise the callback gets false at the next frame.
            if (ok) StandInSocial.ReportedProgress.Add(new KeyValuePair<string, double>(achievementID, progress));
            EngineLoop.NextFrame(() => callback?.Invoke(ok));
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// <summary>
        /// The configuration is ignored, while the real plug-in keeps it for the client it creates.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        public static PlayGamesPlatform Activate() { return Instance; }

        public bool IsAuthenticated() { return Social.localUser.authenticated; }

        public ISavedGameClient SavedGame { get; } = new FileSavedGameClient();
    }

    internal sealed class FileSavedGameClient : ISavedGameClient
    {
        private sealed class Metadata : ISavedGameMetadata
        {
            public string path;
        }

        private static void Answer<T>(Action<SavedGameRequestStatus, T> callback, SavedGameRequestStatus status, T value)
        {
            EngineLoop.NextFrame(() => callback?.Invoke(status, value));
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!Social.localUser.authenticated) { Answer(callback, SavedGameRequestStatus.AuthenticationError, null); return; }
            string dir = Path.Combine(Application.persistentDataPath, "SavedGames");
            Answer<ISavedGameMetadata>(callback, SavedGameRequestStatus.Success, new Metadata { path = Path.Combine(dir, filename) });
        }

        // A saved game never committed reads as empty.
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!(metadata is Metadata m)) { Answer(completedCallback, SavedGameRequestStatus.BadInputError, null); return; }
            Answer(completedCallback, SavedGameRequestStatus.Success, File.Exists(m.path) ? File.ReadAllBytes(m.path) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!(metadata is Metadata m) || updatedBinaryData == null) { Answer(callback, SavedGameRequestStatus.BadInputError, metadata); return; }
            Directory.CreateDirectory(Path.GetDirectoryName(m.path));
            File.WriteAllBytes(m.path, updatedBinaryData);
            Answer(callback, SavedGameRequestStatus.Success, metadata);
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            if (metadata is Metadata m && File.Exists(m.path)) File.Delete(m.path);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// This has no effect: the saved-game client here works whether or not this is called.
            /// </summary>
            public Builder EnableSavedGames() { return this; }

            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy { UseOriginal }

    public enum SavedGameRequestStatus { Success, AuthenticationError, BadInputError }

    public interface ISavedGameMetadata { }

    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedDescription(string description) { return this; }

            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata metadata);
    }
}

namespace GooglePlayGames.Native
{
    /// <summary>The client a device without saved games would give; this stand-in never gives it.</summary>
    public class UnsupportedSavedGamesClient { }
}
