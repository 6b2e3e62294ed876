// Stand-in for Unity 5's UnityEngine.PlayerPrefs: preferences kept in memory, read from and saved to PlayerPrefs.txt in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        /// <summary>
        /// The values, read from the file on first use: a line per key, "type key value" with the
        /// key and value escaped, separated by tabs.
        /// </summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var parts in File.ReadAllLines(FilePath).Select(x => x.Split('\t')).Where(x => x.Length == 3))
                        {
                            var value = Uri.UnescapeDataString(parts[2]);
                            _values[Uri.UnescapeDataString(parts[1])] = parts[0] == "int" ? int.Parse(value, CultureInfo.InvariantCulture)
                                : parts[0] == "float" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
                        }
                    }
                }
                return _values;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        /// <summary>
        /// Unity also writes preferences to disk on its own when the application quits. Here only
        /// Save writes the file, so values set after the last Save are lost when the process ends.
        /// </summary>
        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(x => string.Join("\t",
                x.Value is int ? "int" : x.Value is float ? "float" : "string",
                Uri.EscapeDataString(x.Key),
                Uri.EscapeDataString(Convert.ToString(x.Value, CultureInfo.InvariantCulture)))));
        }
    }
}
