// Stand-in for the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                // Changing Application.persistentDataPath makes the next access read the other
                // file and drops values not yet saved; Unity has no such switch.
                if (values == null || loadedFrom != FilePath) Load();
                return values;
            }
        }

        private static void Load()
        {
            values = new Dictionary<string, object>();
            loadedFrom = FilePath;
            if (!File.Exists(loadedFrom)) return;
            foreach (string line in File.ReadAllLines(loadedFrom))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unescape(p[1]);
                if (p[0] == "i") values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                else if (p[0] == "f") values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                else values[key] = Unescape(p[2]);
            }
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }

        private static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n);
                }
                else b.Append(s[i]);
            }
            return b.ToString();
        }

        /// <summary>Forgets the values read, so the next read comes from the file (a new process).</summary>
        public static void Reload() { values = null; }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static void SetFloat(string key, float value) { Values[key] = value; }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void DeleteAll() { Values.Clear(); }

        /// <summary>The saved keys and values, sorted by key.</summary>
        public static SortedDictionary<string, object> All() { return new SortedDictionary<string, object>(Values, StringComparer.Ordinal); }

        /// <summary>
        /// Values reach the file only through this method; Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            StringBuilder b = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in All())
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : Escape((string)kv.Value);
                b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(val).Append('\n');
            }
            File.WriteAllText(FilePath, b.ToString());
        }
    }
}
