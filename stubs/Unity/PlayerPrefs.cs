// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file at Engine.PrefsPath (re-read when the path changes).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
        }

        static Store store;
        static string loadedPath;

        static Store Data
        {
            get
            {
                if (store == null || loadedPath != Engine.PrefsPath)
                    Reload();
                return store;
            }
        }

        /// <summary>Host side: reads the file at Engine.PrefsPath again (empty when there is none).</summary>
        public static void Reload()
        {
            loadedPath = Engine.PrefsPath;
            store = loadedPath != null && File.Exists(loadedPath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(loadedPath)) ?? new Store() : new Store();
        }

        public static void Save()
        {
            Store s = Data;
            if (loadedPath == null) return;
            string dir = Path.GetDirectoryName(Path.GetFullPath(loadedPath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(loadedPath, JsonConvert.SerializeObject(s, Formatting.Indented));
        }

        public static bool HasKey(string key) => Data.Strings.ContainsKey(key) || Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static void SetString(string key, string value) { Remove(key); Data.Strings[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) { Remove(key); Data.Ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.Floats[key] = value; Save(); }
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { store = new Store(); loadedPath = Engine.PrefsPath; Save(); }

        static void Remove(string key)
        {
            Data.Strings.Remove(key);
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
        }
    }
}
