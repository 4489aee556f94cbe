// The host side of the Unity stand-in (see README.md): what Unity's player does for a game, the
// loop, the devices and the scenes, done by the example and the tests through this one class.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Host
    {
        /// <summary>Forgets every object, preference, setting and input; call it between tests.</summary>
        public static void Reset()
        {
            Runtime.Reset();
            Time.time = Time.realtimeSinceStartup = Time.unscaledDeltaTime = Time.frameDelta = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Time.inFixedStep = false;
            PlayerPrefs.DeleteAll();
            UnityEngine.Input.Reset();
            SetScreen(1334, 750);
            Screen.sleepTimeout = 0;
            Application.quitRequested = false;
            Application.isMobilePlatform = false;
            Application.openedUrls.Clear();
            Application.targetFrameRate = -1;
            Application.dataPath = Path.Combine(Path.GetTempPath(), "StandInData");
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            Physics2D.gravity = new Vector2(0, -9.81f);
            Social.Active = null;
            SceneManager.activeScene = "";
            SceneManager.ClearHandlers();
            GUI.labels.Clear();
            UnityEngine.Random.generator = new System.Random(0);
        }

        /// <summary>
        /// Builds a scene as Unity loads one: Awake and OnEnable of what build makes wait until it
        /// is done, so build can set the inspector fields first. Later scenes are built in
        /// SceneManager.sceneLoaded handlers, which run the same way.
        /// </summary>
        public static void Build(string sceneName, Action build)
        {
            SceneManager.activeScene = sceneName;
            Runtime.Build(build);
        }

        /// <summary>Makes an object (built in a Build step) a prefab asset: no loop calls, not found by lookups.</summary>
        public static GameObject Prefab(GameObject go)
        {
            Runtime.MarkPrefab(go);
            return go;
        }

        /// <summary>Runs one frame of dt seconds of unscaled time.</summary>
        public static void Frame(float dt) { Runtime.Frame(dt); }

        public static void Run(float seconds, float dt = 0.02f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Runtime.Frame(dt);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Holds or releases a mouse button from the next frame on.</summary>
        public static void Mouse(int button, bool held) { UnityEngine.Input.nextHeld[button] = held; }

        /// <summary>Presses a mouse button for the next frame only.</summary>
        public static void Click(int button)
        {
            UnityEngine.Input.nextHeld[button] = true;
            UnityEngine.Input.releaseAfterFrame[button] = true;
        }

        /// <summary>A key that goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) { UnityEngine.Input.nextKeys.Add(key); }

        /// <summary>The touches of the next frame.</summary>
        public static void Touches(params Touch[] touches) { UnityEngine.Input.nextTouches = touches; }

        public static bool MobilePlatform { get { return Application.isMobilePlatform; } set { Application.isMobilePlatform = value; } }

        public static string PersistentDataPath { get { return Application.dataPath; } set { Application.dataPath = value; } }

        public static bool QuitRequested { get { return Application.quitRequested; } }
        public static IReadOnlyList<string> OpenedUrls { get { return Application.openedUrls; } }

        /// <summary>The GUI labels drawn in the last frame.</summary>
        public static IReadOnlyList<string> Labels { get { return GUI.labels; } }

        public static Sprite CreateSprite(int width, int height)
        {
            return new Sprite { name = "Blank", texture = new Texture2D { name = "Blank", width = width, height = height } };
        }

        public static AudioClip CreateClip(string name, float length) { return new AudioClip { name = name, loadState = AudioDataLoadState.Loaded, length = length }; }

        /// <summary>The collision that a physics engine would hand to OnCollisionEnter2D.</summary>
        public static Collision2D Collision(Collider2D other) { return new Collision2D { other = other }; }

        public static void SetAnimatorState(Animator animator, string state) { animator.state = state; }

        public static bool IsStopped(Animator animator) { return animator.stopped; }

        /// <summary>The time that Simulate has stepped a particle system by.</summary>
        public static float SimulatedTime(ParticleSystem particles) { return particles.simulatedTime; }

        public static void SetDuration(ParticleSystem particles, float seconds) { particles.duration = seconds; }

        public static void Seed(int seed) { UnityEngine.Random.generator = new System.Random(seed); }
    }
}
