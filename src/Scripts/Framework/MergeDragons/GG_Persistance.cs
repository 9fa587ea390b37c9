/*
 * Stores objects in PlayerPrefs as JSON strings through GGJson, under caller-chosen keys.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGPersistance
    {
        public static void Delete(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public static bool Has(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static T GetObject<T>(string key)
        {
            try
            {
                // A missing key yields the null default here, which is passed on to
                // GGJson.Deserialize. Because that method catches its own exceptions, its failures
                // come back as default(T) rather than reaching the catch below.
                string jsonString = PlayerPrefs.GetString(key, null);
                return GGJson.Deserialize<T>(jsonString);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return default(T);
            }
        }

        public static void SetObject(string key, object obj)
        {
            string json = GGJson.Serialize(obj);
            PlayerPrefs.SetString(key, json);
            // Writes preferences to disk on every call, so each SetObject is persisted
            // immediately.
            PlayerPrefs.Save();
        }
    }
}
