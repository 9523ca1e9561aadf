using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: the device profile, the scene builders, the frame loop and the commands
/// wait, press, tap, swipe, key, show and prefs.
/// </summary>
public static class Start
{
    public static void Configure(string persistentDataPath)
    {
        Application.platform = RuntimePlatform.Android;
        Application.systemLanguage = SystemLanguage.English;
        Application.persistentDataPath = persistentDataPath;
        Screen.width = 1280;
        Screen.height = 720;
        SystemInfo.maxTextureSize = 2048;
        Directory.CreateDirectory(persistentDataPath);
        Scenes.Register();
    }

    public static void Boot() { EngineLoop.Boot(); }

    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while (!Application.isQuitting && (line = input.ReadLine()) != null)
        {
            Execute(line, output);
        }
        if (Application.isQuitting) output.WriteLine("application quit");
        PlayerPrefs.Save();
    }

    /// <summary>Runs one command line; '#' starts a comment.</summary>
    public static void Execute(string line, TextWriter output)
    {
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        int urls = Application.openedURLs.Count, calls = AndroidJavaObject.Calls.Count;
        switch (w[0])
        {
            case "wait":
                EngineLoop.RunSeconds(float.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            case "press":
                output.Write(Press(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null));
                EngineLoop.Frame();
                break;
            case "tap":
                Tap(Point(w, 1));
                break;
            case "swipe":
                Swipe(Point(w, 1), Point(w, 3));
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                EngineLoop.Frame();
                break;
            case "show":
                output.Write(Show());
                break;
            case "prefs":
                output.Write(Prefs());
                break;
            default:
                output.WriteLine("unknown command: " + w[0]);
                break;
        }
        foreach (string url in Application.openedURLs.Skip(urls)) output.WriteLine("opened " + url);
        foreach (var c in AndroidJavaObject.Calls.Skip(calls)) output.WriteLine("android " + c.member + "(" + string.Join(", ", c.args).Replace("\n", "\\n") + ")");
    }

    /// <summary>Calls a public handler on a component of the named active object (or of its parents), as its Button
    /// does; a Toggle on the object flips first, as a tap on it does; an object argument is found by name.</summary>
    public static string Press(string objectName, string method, string arg)
    {
        GameObject go = GameObject.Find(objectName);
        if (go == null) return "no active object " + objectName + "\n";
        Button own = go.GetComponent<Button>();
        if (own != null && !own.enabled) return "button " + objectName + " is disabled\n";
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) toggle.isOn = !toggle.isOn;
        for (Transform p = go.transform; p != null; p = p.parent)
        {
            foreach (Component c in p.GetComponents<Component>())
            {
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null) continue;
                object[] args = null;
                if (arg != null)
                {
                    Type t = m.GetParameters()[0].ParameterType;
                    args = new[] { t.IsEnum ? Enum.Parse(t, arg) : t == typeof(object) ? arg : t == typeof(GameObject) ? GameObject.Find(arg) : Convert.ChangeType(arg, t, CultureInfo.InvariantCulture) };
                    // An object argument is the pressed button itself: a disabled Button calls nothing.
                    Button button = args[0] is GameObject pressed ? pressed.GetComponent<Button>() : null;
                    if (button != null && !button.enabled) return "button " + arg + " is disabled\n";
                }
                try { m.Invoke(c, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return "";
            }
        }
        return "no handler " + method + " on " + objectName + "\n";
    }

    /// <summary>The world point in a command's words at index i and i + 1.</summary>
    private static Vector3 Point(string[] w, int i)
    {
        return new Vector3(float.Parse(w[i], CultureInfo.InvariantCulture), float.Parse(w[i + 1], CultureInfo.InvariantCulture), 0);
    }

    /// <summary>A touch at a world point: Began on one frame, Ended on the next.</summary>
    public static void Tap(Vector3 world)
    {
        Touch(world, TouchPhase.Began);
        Touch(world, TouchPhase.Ended);
    }

    /// <summary>A touch that begins at one world point, moves over four frames and ends at the other.</summary>
    public static void Swipe(Vector3 from, Vector3 to)
    {
        Touch(from, TouchPhase.Began);
        for (int i = 1; i < 5; i++) Touch(from + (to - from) * (i / 5f), TouchPhase.Moved);
        Touch(to, TouchPhase.Ended);
    }

    /// <summary>One frame with the touch in that phase at a world point.</summary>
    private static void Touch(Vector3 world, TouchPhase phase)
    {
        Camera cam = Camera.main;
        Vector3 screen = cam != null ? cam.WorldToScreenPoint(world) : world;
        Input.SetTouch(screen, phase);
        Input.mousePosition = screen;
        EngineLoop.Frame();
    }

    /// <summary>The screen as text: the active objects as an indented tree.</summary>
    public static string Show()
    {
        StringBuilder b = new StringBuilder();
        b.Append("scene ").Append(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
            .Append(", time ").Append(Time.time.ToString("F2", CultureInfo.InvariantCulture))
            .Append(Time.timeScale == 0 ? " (paused)" : "")
            .Append(UnityEngine.Audio.AudioMixerSnapshot.current != null ? ", snapshot " + UnityEngine.Audio.AudioMixerSnapshot.current.name : "").Append('\n');
        foreach (GameObject root in EngineLoop.AllRoots())
        {
            ShowTree(root.transform, 0, b);
        }
        return b.ToString();
    }

    private static void ShowTree(Transform t, int depth, StringBuilder b)
    {
        if (!t.gameObject.activeSelf) return;
        b.Append(new string(' ', depth * 2)).Append(t.name);
        if (t.localScale != Vector3.one) b.Append(" scale=").Append(t.localScale);
        foreach (Component c in t.gameObject.GetComponents<Component>())
        {
            if (c is Text text) b.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"').Append(text.enabled ? "" : " (off)");
            if (c is Image img) b.Append(" image=").Append(img.sprite ? img.sprite.name : "none").Append(img.enabled ? "" : " (off)");
            if (c is Graphic g && g.color != Color.white) b.Append(" color=").Append(g.color);
            if (c is Toggle tg) b.Append(tg.isOn ? " toggle=on" : " toggle=off");
            if (c is AudioSource a && a.clip != null) b.Append(" audio=").Append(a.clip.name).Append(a.isPlaying ? " (playing)" : "");
            if (c is SpriteRenderer sr) b.Append(" sprite=").Append(sr.sprite ? sr.sprite.name : "none").Append(sr.enabled ? "" : " (off)");
        }
        b.Append('\n');
        for (int i = 0; i < t.childCount; i++) ShowTree(t.GetChild(i), depth + 1, b);
    }

    /// <summary>The saved PlayerPrefs, one key=value a line.</summary>
    public static string Prefs()
    {
        StringBuilder b = new StringBuilder();
        foreach (var kv in PlayerPrefs.All()) b.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
        return b.ToString();
    }
}
