/*
 * Stores and reads preferences through Unity's PlayerPrefs. Every write or delete is followed by
 * PlayerPrefs.Save, so each change is flushed immediately rather than at shutdown. Reads of absent
 * keys fall back to a per-key default from PreferenceKeys, or a type-wide fallback, and booleans
 * are kept as integers.
 */
using System;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    public class UnityPreferences : IPreferences
    {
        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
            PlayerPrefs.Save();
        }

        public void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        public void SetBoolean(string key, bool value)
        {
            // Stored as 1 for true and 0 for false; GetBoolean treats any nonzero value as true.
            PlayerPrefs.SetInt(key, Convert.ToInt16(value));
            PlayerPrefs.Save();
        }

        public string GetString(string key)
        {
            // The cast needs the registered default for this key to be a boxed string; a default
            // of another type throws InvalidCastException.
            string defaultValue = (string)PreferenceKeys.GetDefault(key, string.Empty);
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public float GetFloat(string key)
        {
            float defaultValue = (float)PreferenceKeys.GetDefault(key, 0.0F);
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public int GetInt(string key)
        {
            // Absent int keys with no registered default read as -1, not 0.
            int defaultValue = (int)PreferenceKeys.GetDefault(key, -1); 
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public bool GetBoolean(string key)
        {
            bool defaultValue = (bool)PreferenceKeys.GetDefault(key, false); 
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }
    }
}
