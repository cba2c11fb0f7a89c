// Stand-in for the Unity engine: PlayerPrefs kept in a plain text file (PlayerPrefs.filePath; default
// the SPINNYGUN_PREFS environment variable, else "spinnygun.prefs" in the working directory).
// One entry a line: type letter (i, f, s), a tab, the key, a tab, the value (escaped). Written on every
// change and on Save().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string s_FilePath;
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        /// <summary>Host: the file that holds the prefs. Setting it reloads from that file.</summary>
        public static string filePath
        {
            get => s_FilePath ??= DefaultPath();
            set { s_FilePath = value; s_Values = null; }
        }

        static string DefaultPath()
        {
            var env = Environment.GetEnvironmentVariable("SPINNYGUN_PREFS");
            return string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "spinnygun.prefs") : env;
        }

        // EngineLoop.Reset: forget the cache, reload from the file on next use
        internal static void ResetState() { s_Values = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null && s_LoadedFrom == filePath) return s_Values;
                s_Values = new Dictionary<string, object>();
                s_LoadedFrom = filePath;
                if (File.Exists(s_LoadedFrom))
                {
                    foreach (var line in File.ReadAllLines(s_LoadedFrom, Encoding.UTF8))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        var key = Unescape(parts[1]);
                        var raw = Unescape(parts[2]);
                        switch (parts[0])
                        {
                            case "i": if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) s_Values[key] = i; break;
                            case "f": if (float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) s_Values[key] = f; break;
                            case "s": s_Values[key] = raw; break;
                        }
                    }
                }
                return s_Values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            var values = Values;
            var sb = new StringBuilder();
            foreach (var kv in values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string raw = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(raw)).Append('\n');
            }
            try
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(filePath, sb.ToString(), new UTF8Encoding(false));
            }
            catch (IOException e) { Debug.LogError("PlayerPrefs: cannot write " + filePath + ": " + e.Message); }
            catch (UnauthorizedAccessException e) { Debug.LogError("PlayerPrefs: cannot write " + filePath + ": " + e.Message); }
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Values[key] = value;
            // Every Set rewrites the whole file at once; Unity keeps changes in memory until Save
            // is called or the application quits normally.
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => key != null && Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => key != null && Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => key != null && Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (key != null && Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }
}
