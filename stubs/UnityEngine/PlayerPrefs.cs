// Stands in for UnityEngine.PlayerPrefs and PlayerPrefsException: values kept in a file in Engine.PrefsFolder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
    }

    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";
        static SortedDictionary<string, object> values;
        static string loadedFrom;

        static SortedDictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != Engine.PrefsFolder) Load();
                return values;
            }
        }

        // One line per key: type letter, key and value, tab-separated and escaped.
        static void Load()
        {
            values = new SortedDictionary<string, object>(StringComparer.Ordinal);
            loadedFrom = Engine.PrefsFolder;
            string file = Path.Combine(loadedFrom, FileName);
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                if (parts[0] == "i") values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else if (parts[0] == "f") values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                else values[key] = value;
            }
        }

        public static void Save()
        {
            SortedDictionary<string, object> all = Values;
            Directory.CreateDirectory(loadedFrom);
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in all)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(Path.Combine(loadedFrom, FileName), sb.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        /// <summary>
        /// Unity also has GetFloat(key), which gives 0 for a missing key, but this stub has only
        /// this two-argument form.
        /// </summary>
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        /// <summary>
        /// Reset only drops the values held in memory, so the next read loads the file again;
        /// nothing is deleted, and this stub has no counterpart to Unity's DeleteAll.
        /// </summary>
        internal static void Reset() { values = null; }
    }
}
