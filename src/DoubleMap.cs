using System.Collections.Generic;

namespace Model
{
    /// <summary>
    /// 双向映射表
    /// Each key maps to one value and each value back to one key, so either side finds the other.
    /// </summary>
    public class DoubleMap<TKey, TValue>
    {
        private Dictionary<TKey, TValue> m_keyToValue = new Dictionary<TKey, TValue>();
        private Dictionary<TValue, TKey> m_valueToKey = new Dictionary<TValue, TKey>();

        /// <summary>
        /// Adding a key or a value already present replaces its old pair, so both sides stay one
        /// to one.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            RemoveByKey(key);
            RemoveByValue(value);
            m_keyToValue.Add(key, value);
            m_valueToKey.Add(value, key);
        }

        public void Clear()
        {
            m_keyToValue.Clear();
            m_valueToKey.Clear();
        }

        public bool ContainsKey(TKey key)
        {
            return m_keyToValue.ContainsKey(key);
        }

        public bool ContainsValue(TValue value)
        {
            return m_valueToKey.ContainsKey(value);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key not in the map, as a Dictionary does.
        /// </summary>
        public TValue GetValueByKey(TKey key)
        {
            return m_keyToValue[key];
        }

        /// <summary>
        /// Throws KeyNotFoundException for a value not in the map.
        /// </summary>
        public TKey GetKeyByValue(TValue value)
        {
            return m_valueToKey[value];
        }

        private bool RemoveByKey(TKey key)
        {
            TValue value;
            if (!m_keyToValue.TryGetValue(key, out value))
            {
                return false;
            }
            m_keyToValue.Remove(key);
            m_valueToKey.Remove(value);
            return true;
        }

        public bool RemoveByValue(TValue value)
        {
            TKey key;
            if (!m_valueToKey.TryGetValue(value, out key))
            {
                return false;
            }
            m_valueToKey.Remove(value);
            m_keyToValue.Remove(key);
            return true;
        }
    }
}
