/*
 * Converts between arrays or lists and GGSyncObject instances keyed by index, storing element i
 * under the string form of i. Reading walks keys 0 up to the object's count. ISyncObject is the
 * contract for types that export themselves to a GGSyncObject and import from one, which
 * SerializeSyncObjectList relies on.
 */
using System.Collections.Generic;
using UnityEngine;


namespace BrataRen.MergeDragons
{
    //Interface for serializing and deserializing server and local object
    public interface ISyncObject
    {
        GGSyncObject Export();
        void Import(GGSyncObject exportedObject);
    }

    public static class GGSyncUtils
    {
        // SERIALIZE LISTS
        public static GGSyncObject SerializeArray<T>(T[] array)
        {
            var syncData = new GGSyncObject();
            if (array != null)
            {
                for (int i = 0; i < array.Length; ++i)
                {
                    // Elements are stored as-is through the object overload of SetValue, because T
                    // is unconstrained.
                    syncData.SetValue(i, array[i]);
                }
            }
            return syncData;
        }

        public static GGSyncObject SerializeList<T>(this List<T> list)
        {
            var syncData = new GGSyncObject();
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    syncData.SetValue(i, list[i]);
                }
            }
            return syncData;
        }
        
        public static GGSyncObject SerializeSyncObjectList<T>(List<T> list) where T : ISyncObject
        {
            var syncData = new GGSyncObject();
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    // Export returns a GGSyncObject, so the GGSyncObject overload of SetValue
                    // stores a copy of its top-level dictionary.
                    syncData.SetValue(i, list[i].Export());
                }
            }
            return syncData;
        }

        // DESERIALIZE LISTS
        public static T[] TryDeserializeArray<T>(GGSyncObject syncData, int key)
        {
            var list = TryDeserializeList<T>(syncData, key);
            return list == null ? new T[0] : list.ToArray();
        }

        public static T[] TryDeserializeArray<T>(GGSyncObject syncData, System.Enum key)
        {
            return TryDeserializeArray<T>(syncData, System.Convert.ToInt32(key));
        }

        public static List<T> TryDeserializeList<T>(GGSyncObject syncData, System.Enum key)
        {
            return TryDeserializeList<T>(syncData, System.Convert.ToInt32(key));
        }

        /// <summary>
        /// Returns an empty list, never null, when syncData is null or the key is missing. Entries
        /// are read by index string, so keys must run 0 to count-1: for {"0":a,"2":c} the count is
        /// 2 and the result is [a, default(T)]. Each element goes through GetValue&lt;T&gt;, so a
        /// stored type that differs from T throws.
        /// </summary>
        public static List<T> TryDeserializeList<T>(this GGSyncObject syncData, int key)
        {
            var list = new List<T>();
            if (syncData != null && syncData.TryGetSyncObject(key, out GGSyncObject arrayObj))
            {
                for (int i = 0; i < arrayObj.GetCount(); ++i)
                {
                    T data = arrayObj.GetValue<T>(i.ToString());
                    list.Add(data);
                }
                return list;
            }
            return list;
        }

        public static List<T> TryDeserializeSyncObjectList<T>(GGSyncObject syncData, int key) where T : GGSyncObject, new()
        {
            var list = new List<T>();
            if (syncData != null && syncData.TryGetSyncObject(key, out GGSyncObject arrayObj))
            {
                for (int i = 0; i < arrayObj.GetCount(); ++i)
                {
                    // A missing or non-dictionary entry yields an empty T instead of being
                    // skipped, so the list length matches the entry count.
                    T data = arrayObj.GetSyncObject<T>(i.ToString());
                    list.Add(data);
                }
            }

            return list;
        }
    }
}
