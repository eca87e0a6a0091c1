// Stand-in for UnityEngine.PlayerPrefs: kept in <persistentDataPath>/PlayerPrefs.json, written on each Set.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static JObject s_Prefs;
        static string s_File;

        static JObject Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Prefs == null || s_File != file)
                {
                    s_File = file;
                    s_Prefs = new JObject();
                    if (File.Exists(file))
                    {
                        try { s_Prefs = JObject.Parse(File.ReadAllText(file)); }
                        catch (JsonException e) { Debug.LogError("PlayerPrefs: " + e.Message); }
                    }
                }
                return s_Prefs;
            }
        }

        static void Set(string key, JToken value)
        {
            lock (s_Lock)
            {
                Prefs[key] = value;
                File.WriteAllText(s_File, Prefs.ToString(Formatting.Indented));
            }
        }

        static JToken Get(string key)
        {
            lock (s_Lock)
            {
                JToken t;
                return Prefs.TryGetValue(key, out t) ? t : null;
            }
        }

        public static void SetInt(string key, int value) { Set(key, new JValue(value)); }
        public static void SetFloat(string key, float value) { Set(key, new JValue(value)); }
        public static void SetString(string key, string value) { Set(key, new JValue(value ?? "")); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            JToken t = Get(key);
            return t != null && t.Type == JTokenType.Integer ? (int)t : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            JToken t = Get(key);
            return t != null && t.Type == JTokenType.Float ? (float)t : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            JToken t = Get(key);
            return t != null && t.Type == JTokenType.String ? (string)t : defaultValue;
        }

        public static bool HasKey(string key) { return Get(key) != null; }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                if (Prefs.Remove(key)) File.WriteAllText(s_File, Prefs.ToString(Formatting.Indented));
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Prefs.RemoveAll();
                File.WriteAllText(s_File, Prefs.ToString(Formatting.Indented));
            }
        }

        /// <summary>
        /// Empty, because every Set, DeleteKey and DeleteAll already writes the JSON file. Unity
        /// keeps changes in memory until Save is called or the application quits.
        /// </summary>
        public static void Save() { }
    }
}
