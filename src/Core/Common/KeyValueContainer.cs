using System.Collections.Generic;

namespace BrataRen.Framework.Common {
    // A named dictionary: Put adds a value, and replaces one only when asked to.
    public class KeyValueContainer<TKey, TValue> {

        private readonly Dictionary<TKey, TValue> map = new Dictionary<TKey, TValue>();
        private readonly TKey name;

        public KeyValueContainer() {
        }

        public KeyValueContainer(TKey name) {
            this.name = name;
        }

        public bool Contains(TKey key) {
            return map.ContainsKey(key);
        }

        public TValue Get(TKey key) {
            TValue value;
            return map.TryGetValue(key, out value) ? value : default(TValue);
        }

        public void Put(TKey key, TValue value, bool updateIfExists) {
            if (!map.ContainsKey(key) || updateIfExists) {
                map[key] = value;
            }
        }

        public void Remove(TKey key) {
            map.Remove(key);
        }

        public void Clear() {
            map.Clear();
        }
    }
}
