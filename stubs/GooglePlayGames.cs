// Stand-in for Google Play Games (GooglePlayGames): the configuration, activation as the social
// platform that signs the user in, and leaderboards that keep each id's best score and print them.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        readonly SortedDictionary<string, long> bestscores = new SortedDictionary<string, long>();

        /// <summary>
        /// Nothing here depends on the configuration.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration config) { }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!bestscores.TryGetValue(board, out best) || score > best) bestscores[board] = score;
            if (callback != null) callback(true);
        }

        public void ShowLeaderboardUI()
        {
            foreach (var pair in bestscores) Debug.Log("leaderboard " + pair.Key + " " + pair.Value);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Saved games are only enabled by the configuration: nothing here reads or writes one, and
    /// this marker lets the namespace be imported.
    /// </summary>
    static class SavedGames { }
}
