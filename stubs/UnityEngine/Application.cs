// Stand-in for the Unity engine: Application, PlayerPrefs, Debug and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // The URLs that OpenURL was asked to open (the stand-in opens no browser).
        public static readonly List<string> openedURLs = new List<string>();

        static Application() { Host.resetting += () => openedURLs.Clear(); }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Always false in this stub, unlike Unity, which returns true when running inside the
        /// editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// These values live only in memory here, unlike Unity, which saves preferences to storage
        /// that outlasts the process.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
}
