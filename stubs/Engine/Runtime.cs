// Stand-in for the Unity engine: Time, Application, Screen, SystemInfo, QualitySettings, Debug and Input.
// The host program sets the device profile; the frame loop advances Time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float frame)
        {
            unscaledDeltaTime = frame;
            unscaledTime += frame;
            realtimeSinceStartup += frame;
            deltaTime = frame * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = fixedTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static string version = "1.0";
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static int targetFrameRate = -1;

        /// <summary>The pages that OpenURL was asked to open, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        internal static bool quitRequested;

        public static bool isQuitting { get { return quitRequested; } }

        /// <summary>
        /// Unlike Unity, which opens the page in the device's browser, this only appends the URL to
        /// openedURLs.
        /// </summary>
        public static void OpenURL(string url) { openedURLs.Add(url); }

        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            EngineLoop.ApplicationQuit();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// In Unity, Screen.width and Screen.height are read-only and report the real display; here
        /// they are plain fields that the host sets, starting at 1280 by 720.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class SystemInfo
    {
        public static int maxTextureSize = 2048;
        public static int systemMemorySize = 2048;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// This always gives 0, while Unity gives the quality level that is currently in use.
        /// </summary>
        public static int GetQualityLevel() { return 0; }
    }

    public static class Debug
    {
        /// <summary>When false, Log goes nowhere (errors still go to standard error).</summary>
        public static bool logToConsole = false;

        public static void Log(object message) { if (logToConsole) Console.Error.WriteLine(message); }

        /// <summary>
        /// Warnings go through Log, so they are dropped while logToConsole is false, while Unity
        /// always logs them.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

        public static void LogException(Exception e)
        {
            EngineLoop.Errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Space = 32, Escape = 27, J = 106, K = 107, M = 109, S = 115 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        private static Touch[] _touches = new Touch[0];

        public static Vector3 mousePosition;

        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

        public static int touchCount { get { return _touches.Length; } }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        // The device is a phone: it has touches and no mouse buttons.
        public static bool GetMouseButtonDown(int button) { return false; }

        public static bool GetMouseButtonUp(int button) { return false; }

        public static bool GetMouseButton(int button) { return false; }

        /// <summary>The host's input for the coming frame: the key goes down, and up on the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary>The host's input for the coming frame: one touch in that phase at a screen point.</summary>
        public static void SetTouch(Vector2 screenPosition, TouchPhase phase)
        {
            _touches = new[] { new Touch { fingerId = 0, position = screenPosition, phase = phase } };
        }

        internal static void EndFrame()
        {
            keysUp.Clear();
            keysUp.UnionWith(keysDown);
            keysDown.Clear();
            _touches = new Touch[0];
        }
    }
}
