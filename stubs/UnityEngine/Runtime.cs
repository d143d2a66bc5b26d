// Stand-in for Unity's runtime services: Application, Debug, Time, Screen, Input and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum KeyCode { None, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always Android here; Unity returns the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        // UNITY_PERSISTENT_DATA_PATH sets the app's storage folder.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }

        // UNITY_INTERNET_REACHABILITY=none takes the phone off line.
        public static NetworkReachability internetReachability
        {
            get
            {
                return Environment.GetEnvironmentVariable("UNITY_INTERNET_REACHABILITY") == "none"
                    ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        /// <summary>
        /// OpenURL and Quit only log a line here, where Unity opens the URL and quits the player
        /// (Quit is ignored in the Editor).
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); }

        internal static void Raise(string message, string stack, LogType type) { logMessageReceived?.Invoke(message, stack, type); }
        internal static void ClearHandlers() { logMessageReceived = null; }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogError(object message) { Write(message, LogType.Error); }

        public static void LogException(Exception exception)
        {
            Console.WriteLine(exception);
            Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.Raise(text, string.Empty, type);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable fields here, unlike Unity's read-only properties that give the real screen
        /// size.
        /// </summary>
        public static int width = 540;
        public static int height = 960;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    // The host sets the pointer, touches and keys; Down and Up hold for the frame after a change.
    public static class Input
    {
        static bool held, wasHeld, down, up;
        static List<KeyCode> pressed = new List<KeyCode>(), keysDown = new List<KeyCode>();

        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];
        public static bool multiTouchEnabled;

        public static int touchCount { get { return touches.Length; } }
        /// <summary>
        /// Ignores the button number, unlike Unity, which tracks each mouse button on its own.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return down; }
        public static bool GetMouseButtonUp(int button) { return up; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static void SetMouseButton(bool isHeld) { held = isHeld; }
        public static void PressKey(KeyCode key) { pressed.Add(key); }

        internal static void NextFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
            keysDown = pressed;
            pressed = new List<KeyCode>();
        }

        internal static void Clear()
        {
            held = wasHeld = down = up = false;
            pressed.Clear();
            keysDown.Clear();
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Does nothing, so values stay in memory only, where Unity writes PlayerPrefs to disk.
        /// </summary>
        public static void Save() { }
    }
}
