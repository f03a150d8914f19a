// Stand-in for the Unity engine's services (UnityEngine): time, screen, input, application,
// preferences saved to a file in the data folder, resources the host registers, layers, logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float smoothDeltaTime => deltaTime;
    }

    /// <summary>1920x1080 unless the host sets another.</summary>
    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The host sets the touches and the mouse for the next frame.</summary>
    public static class Input
    {
        internal static Touch[] _touches = new Touch[0];
        internal static bool _mouseUp;
        public static Touch[] touches => _touches;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonUp(int button) => button == 0 && _mouseUp;
        public static void Set(Touch[] touches) { _touches = touches ?? new Touch[0]; }
        public static void Tap(Vector3 position) { _mouseUp = true; mousePosition = position; }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>The data folder: GAME_DATA_DIR, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = System.Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".rabbit-runner");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class QualitySettings { public static int vSyncCount; }

    /// <summary>Kept in prefs.txt in the data folder, read again at each start; Save writes it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _prefs;
        static string _file;
        static PlayerPrefs() { Engine.Unloaded += () => _file = null; }

        static Dictionary<string, string> Prefs
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "prefs.txt");
                if (file != _file)
                {
                    _file = file;
                    _prefs = File.Exists(file)
                        ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return _prefs;
            }
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key) => Prefs.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : 0;
        public static string GetString(string key) => Prefs.TryGetValue(key, out var v) ? v : "";
        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void Save() { var prefs = Prefs; File.WriteAllLines(_file, prefs.Select(p => p.Key + "=" + p.Value)); }
    }

    /// <summary>Assets the host registers by path: prefabs and sprites.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) { _assets[path] = asset; }
        public static Object Load(string path) => _assets.TryGetValue(path, out var a) ? a : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    /// <summary>Reads a local file at once.</summary>
    public class WWW
    {
        public readonly byte[] bytes;
        public WWW(string path) { bytes = File.ReadAllBytes(path); }
        public bool isDone => true;
    }

    public static class LayerMask
    {
        static readonly List<string> _layers = new List<string>();
        /// <summary>The host registers the project's layer names; an unknown name gives -1.</summary>
        public static int Add(string name)
        {
            if (!_layers.Contains(name)) _layers.Add(name);
            return _layers.IndexOf(name);
        }
        public static int NameToLayer(string name) => _layers.IndexOf(name);
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    /// <summary>A button answers true during OnGUI when the host has clicked its label.</summary>
    public static class GUI
    {
        internal static string _clicked;
        public static bool Button(Rect position, string text)
        {
            if (_clicked != text) return false;
            _clicked = null;
            return true;
        }
    }

    public static class Handheld
    {
        public static void Vibrate() { Debug.Log("[vibrate]"); }
    }
}

// Imported by the scripts, nothing used: one empty type each so the imports resolve.
namespace UnityEngine.Assertions { public static class Assert { } }
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
