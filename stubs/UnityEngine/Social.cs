// Stand-in for the Unity engine's Social (achievements and leaderboards of the platform), which records and prints what it is given, and QualitySettings (a fixed level).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>Stand-in only: the last progress reported per achievement id (0 to 100). Cleared by Host.Reset.</summary>
        public static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        /// <summary>Stand-in only: every score reported, oldest first. Cleared by Host.Reset.</summary>
        public static readonly List<(string board, long score)> scores = new List<(string, long)>();

        static Social()
        {
            Host.resetting += () => { achievements.Clear(); scores.Clear(); };
        }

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
        // The stand-in's levels are "Very Low", "Low", "Medium", "High", "Very High" and "Ultra"; it stays at the highest.
        public static int GetQualityLevel() { return 5; }
    }
}
