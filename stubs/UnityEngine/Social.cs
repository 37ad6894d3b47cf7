// Stand-in for the Unity engine's Social (achievements and leaderboards of the platform) and QualitySettings: they record and print what they are given.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; internal set; }
            public string userName { get { return authenticated ? "Player" : ""; } }
            public string id { get { return authenticated ? "0" : ""; } }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Social: local user authenticated");
                if (callback != null) callback(true);
            }
        }

        static readonly LocalUser user = new LocalUser();

        /// <summary>Stand-in only: the last progress reported per achievement id (0 to 100). Cleared by Host.Reset.</summary>
        public static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        /// <summary>Stand-in only: every score reported, oldest first. Cleared by Host.Reset.</summary>
        public static readonly List<(string board, long score)> scores = new List<(string, long)>();

        static Social()
        {
            Host.resetting += () => { achievements.Clear(); scores.Clear(); user.authenticated = false; };
        }

        public static ILocalUser localUser { get { return user; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = progress;
            Debug.Log("Social: achievement " + achievementID + " progress " + progress);
            if (callback != null) callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scores.Add((board, score));
            Debug.Log("Social: score " + score + " on " + board);
            if (callback != null) callback(true);
        }
    }

    public static class QualitySettings
    {
        static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = levelNames.Length - 1;

        static QualitySettings()
        {
            Host.resetting += () => level = levelNames.Length - 1;
        }

        public static string[] names { get { return (string[])levelNames.Clone(); } }

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Mathf.Clamp(index, 0, levelNames.Length - 1);
            Debug.Log("QualitySettings: level " + level + " (" + levelNames[level] + ")");
        }
    }
}
