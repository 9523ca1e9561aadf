using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

    /// <summary>The first values of every static field of the game and the stand-ins, taken before the first boot.</summary>
    private static Dictionary<FieldInfo, object> initial;

    /// <summary>
    /// Sets every static field of the game and the stand-ins back, as a new process has them. The runtime does
    /// not run a type initializer twice, so the first values are kept and put back; a readonly field keeps its
    /// object, which gets back its first contents.
    /// </summary>
    protected static void NewProcess()
    {
        EngineLoop.Reset();
        if (initial == null)
        {
            initial = new Dictionary<FieldInfo, object>();
            foreach (Assembly a in new[] { typeof(InitGame).Assembly, typeof(EngineLoop).Assembly })
            {
                foreach (Type t in a.GetTypes())
                {
                    if (t.ContainsGenericParameters) continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsLiteral) initial[f] = Copy(f.GetValue(null));
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> kv in initial)
        {
            object first = Copy(kv.Value);
            if (!kv.Key.IsInitOnly) kv.Key.SetValue(null, first);
            else if (first is Array array) Array.Copy(array, (Array)kv.Key.GetValue(null), array.Length);
            else if (first != null && first != kv.Value) CopyFields(first, kv.Key.GetValue(null));
        }
    }

    /// <summary>A copy of a value that later changes to the value do not reach (values, strings and delegates are themselves).</summary>
    private static object Copy(object v)
    {
        if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
        if (v is Array array) return array.Clone();
        ConstructorInfo copy = v.GetType().GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1
            && c.GetParameters()[0].ParameterType.IsInterface && c.GetParameters()[0].ParameterType.IsInstanceOfType(v));
        if (copy != null) return copy.Invoke(new[] { v });
        return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
    }

    private static void CopyFields(object from, object to)
    {
        for (Type t = to.GetType(); t != null; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                f.SetValue(to, f.GetValue(from));
            }
        }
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

    public void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
