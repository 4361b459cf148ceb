// Stand-in of Unity's engine for this game's scripts: Time, Input, PlayerPrefs, Application, Debug, WWW, QualitySettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static double t, real;
        internal static float acc;
        public static float time => (float)t;
        public static float realtimeSinceStartup => (float)real;
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { frameCount++; deltaTime = dt * timeScale; t += deltaTime; real += dt; }
        internal static void Reset() { t = real = acc = deltaTime = frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
    }

    public static class Input
    {
        static HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }
        public static void SetKey(KeyCode key, bool pressed) => Set((int)key, pressed);
        public static void SetMouseButton(int button, bool pressed) => Set(-1 - button, pressed);
        static void Set(int k, bool on) { if (on ? held.Add(k) : held.Remove(k)) (on ? down : up).Add(k); }
        public static bool GetKeyDown(KeyCode key) => down.Contains((int)key);
        public static bool GetMouseButtonDown(int button) => down.Contains(-1 - button);
        public static bool GetMouseButtonUp(int button) => up.Contains(-1 - button);
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> d;
        static string F => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static CultureInfo Inv => CultureInfo.InvariantCulture;
        static Dictionary<string, object> D
        {
            get
            {
                if (d != null) return d;
                d = new Dictionary<string, object>();
                if (File.Exists(F))
                    foreach (var s in File.ReadAllLines(F).Select(l => l.Split(' ')))
                    {
                        var v = Uri.UnescapeDataString(s[2]);
                        d[Uri.UnescapeDataString(s[1])] = s[0] == "i" ? int.Parse(v, Inv) : (object)v;
                    }
                return d;
            }
        }
        internal static void Reset() => d = null;
        public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => D[key] = value;
        public static void SetString(string key, string value) => D[key] = value;
        public static void Save() => File.WriteAllLines(F, D.Select(p => (p.Value is int ? "i " : "s ")
            + Uri.EscapeDataString(p.Key) + " " + Uri.EscapeDataString(Convert.ToString(p.Value, Inv))));
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        static string pdp;
        public static string persistentDataPath { get { if (pdp == null) SetPersistentDataPath(null); return pdp; } }
        internal static void SetPersistentDataPath(string path)
        {
            pdp = path ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config/unity3d/game");
            Directory.CreateDirectory(pdp);
        }
        public static string dataPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets");
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        /// <summary>
        /// Always reports LinuxPlayer, whatever the host is.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// OpenURL and Quit only write a log line here; Unity opens the link or quits the player.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() => Debug.Log("Application.Quit");
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            try { bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url); }
            catch (Exception) { }
        }
        public byte[] bytes { get; }
        public int bytesDownloaded => bytes?.Length ?? 0;
        public bool isDone => true;
        public override bool keepWaiting => false;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Ignores the level, where Unity switches its quality settings.
        /// </summary>
        public static void SetQualityLevel(int index) { }
    }
}
