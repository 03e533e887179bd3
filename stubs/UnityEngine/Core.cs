// Stand-in for Unity's Time, Input, Screen, Application, Debug, PlayerPrefs, JsonUtility, Random and
// Mathf: the members that the scripts call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float lastFrame;
        internal static int frameCount;

        public static float deltaTime { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        /// <summary>
        /// On the real clock, capped at a third of a second as Unity's maximumDeltaTime caps it.
        /// </summary>
        internal static void NextFrame()
        {
            float now = realtimeSinceStartup;
            deltaTime = Math.Min(now - lastFrame, 1f / 3);
            lastFrame = now;
            frameCount++;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>
    /// Fed by the host: the mouse position, and a key pressed for one frame.
    /// </summary>
    public static class Input
    {
        static KeyCode? pressed, down;
        public static Vector3 mousePosition;

        public static void Press(KeyCode key)
        {
            pressed = key;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down == key;
        }

        internal static void NextFrame()
        {
            down = pressed;
            pressed = null;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static bool runInBackground;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// There is no browser here, so the address is printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Kept in a small file in the user's application-data folder, so they stand at the next start.
    /// </summary>
    public static class PlayerPrefs
    {
        static string Path
        {
            get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "playerprefs"); }
        }

        static Dictionary<string, int> Read()
        {
            Dictionary<string, int> prefs = new Dictionary<string, int>();
            foreach (string line in File.Exists(Path) ? File.ReadAllLines(Path) : new string[0])
            {
                string[] pair = line.Split('=');
                prefs[pair[0]] = int.Parse(pair[1]);
            }
            return prefs;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Read().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Read().ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            File.WriteAllLines(Path, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>
    /// Public fields and lists of [Serializable] classes, as Unity's JsonUtility reads them.
    /// </summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }
    }
}
