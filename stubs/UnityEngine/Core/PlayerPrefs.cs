// Stand-in for UnityEngine's PlayerPrefs: real, kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store s_store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Store Data
        {
            get
            {
                if (s_store == null)
                {
                    s_store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return s_store;
            }
        }

        public static void Unload()
        {
            s_store = null;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }

        private static void Set<T>(Dictionary<string, T> target, string key, T value)
        {
            DeleteKeyInMemory(key);
            target[key] = value;
            // Every change is written to the file at once, while Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        private static void DeleteKeyInMemory(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            Set(Data.ints, key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(Data.floats, key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(Data.strings, key, value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Data.ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Data.floats.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Data.strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            DeleteKeyInMemory(key);
            Save();
        }

        public static void DeleteAll()
        {
            s_store = new Store();
            Save();
        }
    }
}
