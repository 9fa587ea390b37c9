/*
 * Wraps a string-keyed Dictionary<string, object> tree that round-trips through the SRF Json
 * serializer, with nested objects held as raw dictionaries rather than as GGSyncObject instances.
 * Integer and enum keys become strings through IntToString, so key 3 and "3" address the same
 * entry. Typed getters convert the stored object on read. Nested reads either deep-copy a subtree
 * (GetSyncObject, GetUnorderedList) or wrap the live dictionary (GetSyncObjectReference). Writing
 * a GGSyncObject stores a copy of its top-level dictionary, and ApplyPatch merges another object
 * into this one key by key, recursing into nested dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SRF;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BrataRen.MergeDragons
{
    public class GGSyncObject
    {
        /// <summary>
        /// Each nested object is stored here as a Dictionary&lt;string, object&gt;, not a
        /// GGSyncObject. That lets Json.Serialize write it directly, and it is the type every
        /// nested reader checks for with an "as" cast.
        /// </summary>
        private Dictionary<string, object> _data;

        public GGSyncObject()
        {
            _data = new Dictionary<string, object>();
        }

        /// <summary>
        /// Deep-copies the source's dictionaries, so later edits to either object's nested levels
        /// do not reach the other; non-dictionary values such as lists stay shared.
        /// </summary>
        public GGSyncObject(GGSyncObject copyObj)
        {
            DeepCopy(copyObj._data);
        }

        /// <summary>
        /// Lets DeepCopy recurse: it builds a fresh tree from a raw nested dictionary.
        /// </summary>
        private GGSyncObject(Dictionary<string, object> copyObj)
        {
            DeepCopy(copyObj);
        }

        public GGSyncObject(string json)
        {
            ReadFromJson(json);
        }

        public void Copy(GGSyncObject copyObj)
        {
            DeepCopy(copyObj._data);
        }

        /// <summary>
        /// Replaces _data with a new dictionary that keeps the source's key comparer and size. It
        /// rebuilds each nested Dictionary&lt;string, object&gt; recursively, so no dictionary is
        /// shared with the source, while any other value, including a List&lt;object&gt;, is copied
        /// by reference. Example: copying {"0":1,"1":{"0":2}} yields a new outer and a new inner
        /// dictionary, reusing the boxed 1 and 2.
        /// </summary>
        private void DeepCopy(Dictionary<string, object> source)
        {
            _data = new Dictionary<string, object>(source.Count, source.Comparer);
            foreach (var kvp in source)
            {
                var sourceDict = kvp.Value as Dictionary<string, object>;
                if (sourceDict != null)
                {
                    var targetObj = new GGSyncObject(sourceDict);
                    // Only the inner dictionary is kept and the temporary wrapper is discarded,
                    // which preserves the rule that nested levels are raw dictionaries.
                    _data[kvp.Key] = targetObj._data;
                }
                else
                {
                    _data[kvp.Key] = kvp.Value;
                }
            }
        }

        public void ReadFromJson(string json)
        {
            // A root that is not a JSON object (an array, a scalar, or text Json cannot parse)
            // fails the cast and falls into the reset below, so _data is not left null.
            _data = Json.Deserialize(json) as Dictionary<string, object>;
            if (_data == null)
            {
                Debug.LogError($"[GGSyncObject] Failed to read from json: {json}");
                _data = new Dictionary<string, object>();
            }
        }

        public string WriteToJson()
        {
            return Json.Serialize(_data);
        }

        /// <summary>
        /// Merges patch into this object in place. A patch with no keys clears this object rather
        /// than doing nothing, and the same rule applies at each nested level. Keys missing from
        /// the patch are left alone and scalar patch values overwrite. Example: {"1":{"0":5,"1":6}}
        /// patched with {"1":{"1":7}} becomes {"1":{"0":5,"1":7}}, while a patch of {"1":{}}
        /// empties key 1.
        /// </summary>
        public void ApplyPatch(GGSyncObject patch)
        {
            if (patch._data.Count == 0)
            {
                _data.Clear();
                return;
            }
            foreach (var kvp in patch._data)
            {
                var currentValue = kvp.Value as Dictionary<string, object>;
                // The recursive merge runs only when both sides have the key and the patch side is
                // a dictionary; otherwise the value is replaced outright below.
                if (_data.TryGetValue(kvp.Key, out var _) && currentValue != null)
                {
                    var newValue = new GGSyncObject(currentValue);
                    // TryGetSyncObject returns a deep copy, so the merge works on a detached
                    // object that SetValue then writes back. If the existing value is not a
                    // dictionary, GetSyncObject logs an error and returns an empty object, so the
                    // patch subtree effectively replaces it.
                    if (TryGetSyncObject(kvp.Key, out GGSyncObject targetObj))
                    {
                        if (targetObj == null) targetObj = new GGSyncObject();
                        targetObj.ApplyPatch(newValue);
                        SetValue(kvp.Key, targetObj);
                        continue;
                    }
                    else
                    {
                        Debug.LogError("Detected incompatible value type while applying patch!");
                    }
                }

                if (currentValue != null)
                {
                    // Goes through the GGSyncObject constructor so this object shares no nested
                    // dictionaries with the patch.
                    SetValue(kvp.Key, new GGSyncObject(currentValue));
                }
                else
                {
                    SetValue(kvp.Key, kvp.Value);
                }
            }
        }

        public string[] GetKeys()
        {
            return _data.Keys.ToArray();
        }

        public bool ContainsKey(int key)
        {
            return ContainsKey(IntToString.Get(key));
        }

        public bool ContainsKey(string key)
        {
            return _data.ContainsKey(key);
        }

        public bool IsEmpty()
        {
            return _data.Count == 0;
        }

        public int GetCount()
        {
            return _data.Count;
        }

        public void Clear()
        {
            _data.Clear();
        }

        //--------
        // LOOK UP & CONVERT
        //--------
        public bool HasKey(int key)
        {
            return _data.ContainsKey(IntToString.Get(key));
        }

        /// <summary>
        /// Enum or other IConvertible struct keys are reduced to their Int32 value first, so an
        /// enum member with value 2 reads key "2". Every generic-key overload below follows the
        /// same pattern.
        /// </summary>
        public string GetString<T>(T key) where T : struct, IConvertible
        {
            return GetString(IntToString.Get(key.ToInt32(null)));
        }

        public string GetString(int key)
        {
            return GetString(IntToString.Get(key));
        }

        /// <summary>
        /// Returns null for a missing key; otherwise the stored value's ToString, so numbers come
        /// back formatted, e.g. a stored 3 as "3".
        /// </summary>
        public string GetString(string key)
        {
            var val = GetValue(key);
            return val != null ? val.ToString() : null;
        }

        public int GetInt<T>(T key) where T : struct, IConvertible
        {
            return GetInt(IntToString.Get(key.ToInt32(null)));
        }

        public int GetInt(int key)
        {
            return GetInt(IntToString.Get(key));
        }

        /// <summary>
        /// Convert.ToInt32 maps a missing key (null) to 0 and converts numeric and numeric-string
        /// values. Fractional numbers round to the nearest integer with ties to even, and
        /// non-convertible values such as a nested dictionary throw.
        /// </summary>
        public int GetInt(string key)
        {
            return Convert.ToInt32(GetValue(key));
        }

        public long GetLong<T>(T key) where T : struct, IConvertible
        {
            return GetLong(IntToString.Get(key.ToInt32(null)));
        }

        public long GetLong(int key)
        {
            return GetLong(IntToString.Get(key));
        }

        /// <summary>
        /// Reads through the string form, so any value whose text is not an integer yields 0
        /// instead of throwing. Example: a stored 3.5 becomes "3.5", the parse fails and the result
        /// is 0; a missing key also gives 0.
        /// </summary>
        public long GetLong(string key)
        {
            long.TryParse(GetString(key), out var ret);
            return ret;
        }

        public ulong GetULong(int key)
        {
            return GetULong(IntToString.Get(key));
        }

        public ulong GetULong(string key)
        {
            ulong.TryParse(GetString(key), out var ret);
            return ret;
        }

        public float GetFloat<T>(T key) where T : struct, IConvertible
        {
            return GetFloat(IntToString.Get(key.ToInt32(null)));
        }

        public float GetFloat(int key)
        {
            return GetFloat(IntToString.Get(key));
        }

        /// <summary>
        /// As with GetInt, a missing key gives 0 and a non-convertible value throws; a stored bool
        /// converts to 1 or 0.
        /// </summary>
        public float GetFloat(string key)
        {
            return Convert.ToSingle(GetValue(key));
        }

        public bool GetBool<T>(T key) where T : struct, IConvertible
        {
            return GetBool(IntToString.Get(key.ToInt32(null)));
        }

        public bool GetBool(int key)
        {
            return GetBool(IntToString.Get(key));
        }

        /// <summary>
        /// A missing key unboxes null to an empty bool? and returns false. A stored value that is
        /// not a boxed bool makes the cast throw InvalidCastException, so the string "true" is not
        /// accepted.
        /// </summary>
        public bool GetBool(string key)
        {
            var val = (bool?) GetValue(key);
            return val.HasValue && val.Value;
        }

        /// <summary>
        /// Returns the ToString of every value in dictionary enumeration order, with keys
        /// discarded.
        /// </summary>
        public List<string> GetStrings()
        {
            var list = new List<string>();
            foreach (var val in _data)
            {
                list.Add(val.Value.ToString());
            }
            return list;
        }

        public GGSyncObject GetSyncObject(int key)
        {
            return GetSyncObject(IntToString.Get(key));
        }

        public GGSyncObject GetSyncObject(string key)
        {
            return GetSyncObject<GGSyncObject>(key);
        }

        public T GetSyncObject<T>(Enum key) where T : GGSyncObject, new()
        {
            return GetSyncObject<T>(IntToString.Get(Convert.ToInt32(key)));
        }

        public T GetSyncObject<T>(int key) where T : GGSyncObject, new()
        {
            return GetSyncObject<T>(IntToString.Get(key));
        }

        /// <summary>
        /// Returns a new, detached T: empty when the key is missing, a deep copy when the value is
        /// a nested dictionary, and empty with a logged error otherwise. Edits to the result do not
        /// reach this object until written back with SetValue.
        /// </summary>
        public T GetSyncObject<T>(string key) where T : GGSyncObject, new()
        {
            var syncObj = new T();
            var val = GetValue(key);
            if (val != null)
            {
                var valueAsDict = val as Dictionary<string, object>;
                if (valueAsDict != null)
                {
                    syncObj.DeepCopy(valueAsDict);
                }
                else
                {
                    Debug.LogError($"GGSyncObject tried to get an invalid nested object! key={key} type={val.GetType()} value={val}");
                    return new T();
                }
            }
            return syncObj;
        }

        //  for two-return C# style
        public bool TryGetSyncObject<TKey, T>(TKey key, out T obj) where TKey : struct, IConvertible where T : GGSyncObject, new()
        {
            return TryGetSyncObject(IntToString.Get(key.ToInt32(null)), out obj);
        }

        public bool TryGetSyncObject<T>(int key, out T obj) where T : GGSyncObject, new()
        {
            return TryGetSyncObject(IntToString.Get(key), out obj);
        }

        /// <summary>
        /// Separates a missing key (false, empty obj) from a present one (true). A present key
        /// whose value is not a dictionary still returns true, with an empty obj after
        /// GetSyncObject logs an error.
        /// </summary>
        public bool TryGetSyncObject<T>(string key, out T obj) where T : GGSyncObject, new()
        {
            if (!ContainsKey(key))
            {
                obj = new T();
                return false;
            }
            obj = GetSyncObject<T>(key);
            return true;
        }

        /// <summary>
        /// Unlike GetSyncObject, the result wraps the stored dictionary itself, so writes through
        /// it change this object directly. A missing or non-dictionary key gives a detached empty
        /// object whose edits go nowhere unless stored back, which InsertValueRecursive does.
        /// </summary>
        public GGSyncObject GetSyncObjectReference(string key)
        {
            var val = GetValue(key);
            if (val != null)
            {
                var valueAsDict = val as Dictionary<string, object>;
                if (valueAsDict != null)
                {
                    var ret = new GGSyncObject();
                    ret._data = valueAsDict;
                    return ret;
                }
                else
                {
                    Debug.LogError($"GGSyncObject tried to get an invalid nested object! key={key} type={val.GetType()} value={val}");
                    return new GGSyncObject();
                }
            }
            return new GGSyncObject();
        }

        /// <summary>
        /// Walks values in dictionary enumeration order, not sorted by key. Each nested dictionary
        /// is deep-copied into a new T, and any non-dictionary value is logged and skipped.
        /// </summary>
        public List<T> GetUnorderedList<T>() where T : GGSyncObject, new()
        {
            var list = new List<T>();
            foreach (var pair in _data)
            {
                var obj = pair.Value as Dictionary<string, object>;
                if (obj != null)
                {
                    var item = new T();
                    item.DeepCopy(obj);
                    list.Add(item);
                }
                else
                {
                    Debug.LogError("GGSyncObject tried to get an invalid nested object!");
                }
            }
            return list;
        }

        private object GetValue(string key)
        {
            _data.TryGetValue(key, out var ret);
            return ret;
        }

        /// <summary>
        /// Uses a direct cast, so for value types T must match the stored runtime type exactly: a
        /// boxed long read as int throws InvalidCastException. A missing key returns default(T).
        /// </summary>
        public T GetValue<T>(string key)
        {
            if (_data.TryGetValue(key, out var ret))
            {
                return (T)ret;
            }
            return default;
        }

        //--------
        // INSERT
        //--------
        public void SetValue(int key, object value)
        {
            SetValue(IntToString.Get(key), value);
        }

        /// <summary>
        /// Stores value as given, without copying; when the argument's static type is GGSyncObject
        /// the overload below is chosen instead.
        /// </summary>
        public void SetValue(string key, object value)
        {
            _data[key] = value;
        }

        public void SetValue<T>(T key, object value) where T : struct, IConvertible
        {
            SetValue(IntToString.Get(key.ToInt32(null)), value);
        }

        public void SetValue<T>(T key, GGSyncObject value) where T : struct, IConvertible
        {
            SetValue(IntToString.Get(key.ToInt32(null)), value);
        }

        public void SetValue(int key, GGSyncObject value)
        {
            SetValue(IntToString.Get(key), value);
        }

        /// <summary>
        /// Stores a new dictionary holding value's top-level entries, so later key additions or
        /// removals on value do not show up here, though nested dictionaries inside it are still
        /// shared. Passing null stores an empty nested object.
        /// </summary>
        public void SetValue(string key, GGSyncObject value)
        {
            Dictionary<string, object> syncObj;
            if (value != null)
            {
                syncObj = new Dictionary<string, object>(value._data);
            }
            else
            {
                syncObj = new Dictionary<string, object>();
            }
            _data[key] = syncObj;
        }

        /// <summary>
        /// Writes value at a path of integer keys, creating missing intermediate objects; an empty
        /// path does nothing. Example: InsertValue(7, 2, 5) sets key "5" inside the object at key
        /// "2".
        /// </summary>
        public void InsertValue(object value, params int[] pathToValue)
        {
            if (pathToValue.Length == 0) return;
            if (pathToValue.Length == 1)
            {
                SetValue(pathToValue[0], value);
            }
            else
            {
                InsertValueRecursive(this, value, new Queue<int>(pathToValue));
            }
        }

        private static void InsertValueRecursive(GGSyncObject parentObj, object value, Queue<int> keys)
        {
            int key = keys.Dequeue();
            if (keys.Count == 0)
            {
                if (value is GGSyncObject obj)
                {
                    parentObj.SetValue(key, obj);
                }
                else
                {
                    parentObj.SetValue(key, value);
                }
            }
            else
            {
                // A missing or non-dictionary child comes back as a detached empty object, and the
                // write-back on the next line attaches it, which is how intermediate levels get
                // created. The write-back replaces the parent's entry with a copy of the child's
                // top-level dictionary.
                GGSyncObject childObj = parentObj.GetSyncObjectReference(IntToString.Get(key));
                InsertValueRecursive(childObj, value, keys);
                parentObj.SetValue(key, childObj);
            }
        }

        /// <summary>
        /// Returns the JSON text, so logging an instance prints its serialized contents.
        /// </summary>
        public override string ToString()
        {
            return WriteToJson();
        }
    }
}
