// Stand-in for Unity's Time, Input, Screen and Debug, and StandIn: the stand-in's own driving API,
// used only by the host (the example and the tests) to step frames and feed fingers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        internal static float levelLoadTime;
        public static float realtimeSinceStartup => time;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { deltaTime = dt * timeScale; time += deltaTime; frameCount++; }
        internal static void Reset() { deltaTime = 0; time = 0; frameCount = 0; levelLoadTime = 0; timeScale = 1; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static partial class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int i) => touches[i];
        public static Vector3 mousePosition => touches.Count > 0 ? (Vector3)touches[0].position : lastMouse;
        static Vector3 lastMouse;
        public static bool GetMouseButton(int b) => b == 0 && touches.Count > 0;
        public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
        internal static void EndFrame()
        {
            if (touches.Count > 0) lastMouse = touches[0].position;
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++) { var t = touches[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touches[i] = t; }
            keysDown.Clear();
        }
    }

    public static partial class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
    }

    public static partial class Debug
    {
        /// <summary>Stand-in only: what the game logged, newest last.</summary>
        public static readonly List<string> logged = new List<string>();
        public static bool echo = false;
        static void Write(string kind, object m) { logged.Add(kind + m); if (echo) Console.WriteLine(kind + m); }
        public static void Log(object m) => Write("", m);
        public static void Log(object m, Object context) => Write("", m);
        public static void LogWarning(object m) => Write("warning: ", m);
        public static void LogWarning(object m, Object context) => Write("warning: ", m);
        public static void LogError(object m) => Write("error: ", m);
        public static void LogError(object m, Object context) => Write("error: ", m);
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
    }

    /// <summary>
    /// The stand-in's driving API for the host program: it is what Unity's player and the phone would
    /// do. The game's code never calls it.
    /// </summary>
    public static partial class StandIn
    {
        /// <summary>Builds the objects of a scene when the game loads it (scenes are not written).</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Destroys every object and resets time, input, logs, the current scene and its sceneLoaded listeners.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.touches.Clear(); Input.keysDown.Clear();
            Debug.logged.Clear();
            Application.openedUrls.Clear();
            AudioSource.played.Clear();
            SceneBuilder = null;
            SceneManagement.SceneManager.activeName = "";
            SceneManagement.SceneManager.ClearListeners();
            PlayerPrefs.Reload();
            Random.InitState(12345);
            Physics2D.Reset();
        }
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        /// <summary>Runs frames of dt seconds each.</summary>
        public static void Step(int frames = 1, float dt = 1f / 30f)
        {
            for (int i = 0; i < frames; i++) Engine.Frame(dt);
        }
        /// <summary>Runs frames until the given seconds have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 30f) => Step(Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-4)), dt);

        // Fingers: a phase set here is seen by the game for one frame, then the finger is
        // stationary (or gone, after Ended).
        public static void Press(int fingerId, Vector2 screen) => SetTouch(fingerId, screen, TouchPhase.Began);
        public static void Move(int fingerId, Vector2 screen) => SetTouch(fingerId, screen, TouchPhase.Moved);
        public static void Release(int fingerId) => SetTouch(fingerId, null, TouchPhase.Ended);
        static void SetTouch(int id, Vector2? pos, TouchPhase phase)
        {
            int i = Input.touches.FindIndex(t => t.fingerId == id);
            var old = i >= 0 ? Input.touches[i] : new Touch { fingerId = id, tapCount = 1 };
            var p = pos ?? old.position;
            var t = new Touch { fingerId = id, position = p, deltaPosition = p - old.position, phase = phase, tapCount = 1 };
            if (i >= 0) Input.touches[i] = t; else Input.touches.Add(t);
        }
        public static void PressKey(KeyCode k) => Input.keysDown.Add(k);

        /// <summary>What the event system does when a finger taps a UI button.</summary>
        public static void Click(UI.Button button) { if (button.interactable && button.isActiveAndEnabled) button.onClick.Invoke(); }

        /// <summary>The screen point where the main camera sees a world position.</summary>
        public static Vector2 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        /// <summary>
        /// A finger's whole gesture, as a player makes it: down on the screen point of world position
        /// `from`, moved there in steps, released; a frame runs after each phase.
        /// </summary>
        public static void Drag(Vector3 from, Vector3 to, int steps = 10, int fingerId = 0, int framesBetween = 1)
        {
            Press(fingerId, ScreenOf(from)); Step();
            for (int i = 1; i <= steps; i++) { Move(fingerId, ScreenOf(Vector3.Lerp(from, to, i / (float)steps))); Step(framesBetween); }
            Release(fingerId); Step();
        }
        /// <summary>A tap: down for one frame, then up.</summary>
        public static void Tap(Vector3 world, int fingerId = 0)
        {
            Press(fingerId, ScreenOf(world)); Step();
            Release(fingerId); Step();
        }
    }
}
