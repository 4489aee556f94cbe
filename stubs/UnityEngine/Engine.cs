// A stand-in for Unity (see README.md): time, input, screen, application, preferences, logging,
// scene loading and the inspector attributes, written from the callers in src/.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta;
        internal static bool inFixedStep;

        public static float time { get; internal set; }
        /// <summary>Inside FixedUpdate this reads the fixed step.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>A frame clock: advanced by the unscaled frame time.</summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Only int preferences exist here, kept in memory and lost on Reset, unlike Unity, which
        /// also stores floats and strings and saves them to disk.
        /// </summary>
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void DeleteAll() { ints.Clear(); }
    }

    public static class Application
    {
        internal static bool quitRequested;
        internal static readonly List<string> openedUrls = new List<string>();
        internal static string dataPath;

        public static int targetFrameRate { get; set; } = -1;
        public static bool isMobilePlatform { get; internal set; }
        public static string persistentDataPath { get { return dataPath; } }

        public static void Quit()
        {
            quitRequested = true;
            Runtime.Quit();
        }

        /// <summary>
        /// The URL is only recorded, not opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { openedUrls.Add(url); }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is a fixed value that the host sets, not the device's.
        /// </summary>
        public static int width { get; internal set; } = 1334;
        public static int height { get; internal set; } = 750;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode { Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The state the host set for this frame.</summary>
    public static class Input
    {
        internal static readonly bool[] nextHeld = new bool[3];
        internal static readonly bool[] releaseAfterFrame = new bool[3];
        static readonly bool[] held = new bool[3];
        static readonly bool[] down = new bool[3];
        internal static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Touch[] nextTouches = new Touch[0];
        static Touch[] frameTouches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
        public static int touchCount { get { return frameTouches.Length; } }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        internal static void NextFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                down[i] = nextHeld[i] && !held[i];
                held[i] = nextHeld[i];
                if (releaseAfterFrame[i]) nextHeld[i] = releaseAfterFrame[i] = false;
            }
            keys.Clear();
            keys.UnionWith(nextKeys);
            nextKeys.Clear();
            frameTouches = nextTouches;
            nextTouches = new Touch[0];
        }

        internal static void Reset()
        {
            Array.Clear(nextHeld);
            Array.Clear(releaseAfterFrame);
            Array.Clear(held);
            Array.Clear(down);
            nextKeys.Clear();
            keys.Clear();
            nextTouches = frameTouches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public class AsyncOperation
    {
    }

    /// <summary>
    /// These attributes drop their arguments; in Unity the editor uses them to lay out the
    /// inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    /// <summary>The layers: the engine's built-in names and the project's, from Layers.txt beside the program.</summary>
    internal static class Layers
    {
        static Dictionary<string, int> names;

        internal static int NameToLayer(string name)
        {
            if (names == null)
            {
                names = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
                string file = Path.Combine(AppContext.BaseDirectory, "Layers.txt");
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] parts = line.Trim().Split(' ', 2);
                        if (parts.Length == 2 && int.TryParse(parts[0], out int layer)) names[parts[1].Trim()] = layer;
                    }
            }
            return names.TryGetValue(name, out int value) ? value : -1;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        internal static string activeScene = "";

        /// <summary>Raised at the end of the frame that asked for a scene; the host builds it here.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }

        /// <summary>Asks for a scene; it replaces the current one at the end of this frame.</summary>
        public static void LoadScene(string sceneName) { Runtime.pendingScene = sceneName; }

        /// <summary>
        /// This completes at the end of the frame, exactly like LoadScene, and the operation it
        /// returns carries no progress, unlike Unity, which loads over several frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Runtime.pendingScene = sceneName;
            return new AsyncOperation();
        }

        internal static void RaiseLoaded(string name) { sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single); }

        internal static void ClearHandlers() { sceneLoaded = null; }
    }
}
