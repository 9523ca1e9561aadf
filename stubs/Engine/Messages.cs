// Stand-in for the Unity engine: calls MonoBehaviour messages by name through reflection, as Unity does
// (private ones and ones declared on a base class too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        private static MethodInfo Find(Type type, string name, bool withArg)
        {
            string key = type.FullName + ":" + name + ":" + withArg;
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo fallback = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    int n = m.GetParameters().Length;
                    if (n == (withArg ? 1 : 0)) { found = m; break; }
                    if (n <= 1) fallback = m;
                }
                if (found == null) found = fallback;
            }
            cache[key] = found;
            return found;
        }

        internal static void CallIfAny(MonoBehaviour mb, string name)
        {
            if (Find(mb.GetType(), name, false) != null) Call(mb, name, null, false);
        }

        /// <summary>Calls the message; returns false when the behaviour has no such method.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            MethodInfo m = Find(mb.GetType(), name, withArg);
            if (m == null) return false;
            object result = Invoke(mb, m, arg);
            if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            return true;
        }

        internal static IEnumerator Start(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name, arg != null);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started on " + mb.name);
                return null;
            }
            return Invoke(mb, m, arg) as IEnumerator;
        }

        private static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
