/*
 * A thin wrapper over Newtonsoft JsonConvert that logs any exception instead of throwing it.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{

    public class GGJson
    {
        public GGJson()
        {
        }

        public static string Serialize(object i_object)
        {
            try
            {
                return JsonConvert.SerializeObject(i_object);
            }
            catch (Exception e)
            {
                Debug.LogError("Exception while serializing data: " + e);
                // Callers receive null on failure and must check for it before storing the result.
                return null;
            }
        }

        public static T Deserialize<T>(string i_jsonString)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(i_jsonString);
            }
            catch (Exception e)
            {
                Debug.LogError("Exception while deserialing data: " + e);
                // Failure returns default(T), which is null for reference types and a zeroed value
                // for structs, and cannot be told apart from a genuine default.
                return default(T);
            }
        }
    }
}
