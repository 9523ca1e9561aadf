using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh run of the start: the static state of the game and the engine stand-in is set back
/// as in a new process, the saves live in a new folder, and scene 0 boots to the main menu.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        NewProcess();
        Start.Configure(dataPath);
        Start.Boot();
        Wait(1);
    }

    /// <summary>Sets every static field of the game and the stand-ins back, as a new process has them.</summary>
    protected static void NewProcess()
    {
        EngineLoop.Reset();
        foreach (Assembly a in new[] { typeof(InitGame).Assembly, typeof(EngineLoop).Assembly })
        {
            foreach (Type t in a.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
                if (t.TypeInitializer != null) RunTypeInitializer(t.TypeInitializer);
            }
        }
    }

    /// <summary>Runs a static constructor's body again (reflection's Invoke does nothing once it has run).</summary>
    private static void RunTypeInitializer(ConstructorInfo cctor)
    {
        DynamicMethod m = new DynamicMethod("cctor", null, Type.EmptyTypes, cctor.Module, true);
        ILGenerator il = m.GetILGenerator();
        il.Emit(OpCodes.Call, cctor);
        il.Emit(OpCodes.Ret);
        ((Action)m.CreateDelegate(typeof(Action)))();
    }

    /// <summary>Quits and starts the program again on the same saves.</summary>
    protected void Restart()
    {
        Application.Quit();
        PlayerPrefs.Save();
        NewProcess();
        Start.Configure(dataPath);
        Start.Boot();
        Wait(1);
    }

    protected static void Do(string command) { Start.Execute(command, TextWriter.Null); }

    protected static string Run(string command)
    {
        StringWriter w = new StringWriter();
        Start.Execute(command, w);
        return w.ToString();
    }

    protected static void Wait(float seconds) { EngineLoop.RunSeconds(seconds); }

    protected static void Press(string obj, string method, string arg = null) { Do("press " + obj + " " + method + (arg != null ? " " + arg : "")); }

    protected static string Screen() { return Start.Show(); }

    protected static string Scene() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

    protected static GameObject Find(string name) { return GameObject.Find(name); }

    protected static int Pref(string key) { return PlayerPrefs.GetInt(key); }

    /// <summary>Starts level room-level as its selector button and Next do.</summary>
    protected static void StartLevel(int room, int level)
    {
        PlayerPrefs.SetInt("currentRoom", room);
        PlayerPrefs.SetInt("currentLevelKey", level);
        GameManager.Instance._StartCurrentLevel();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
