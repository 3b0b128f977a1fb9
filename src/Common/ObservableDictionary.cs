/*
 * Wraps a Dictionary and reports each successful change through MapChanged, raised after the
 * change with the affected key, or with null after Clear. Reads go straight to the inner
 * dictionary, and the pair-based members route to the keyed ones or to the dictionary's pair
 * collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GIFPlayerSample.Common
{
    // A string-to-object map that raises MapChanged with the key (null for Clear) on each change.
    public class ObservableDictionary : IDictionary<string, object>
    {
        private Dictionary<string, object> _dictionary = new Dictionary<string, object>();
        /// <summary>
        /// The dictionary's pair collection, used by Contains and CopyTo.
        /// </summary>
        private ICollection<KeyValuePair<string, object>> Pairs => _dictionary;

        public event EventHandler<string> MapChanged;

        public void Add(string key, object value)
        {
            // A duplicate key throws here, before the event, so a failed Add raises nothing.
            _dictionary.Add(key, value);
            MapChanged?.Invoke(this, key);
        }

        public bool Remove(string key)
        {
            // Removing a missing key returns false and raises no event.
            if (!_dictionary.Remove(key))
            {
                return false;
            }
            MapChanged?.Invoke(this, key);
            return true;
        }

        public object this[string key]
        {
            get => _dictionary[key];
            set
            {
                // Raises the event even when the key already held an equal value.
                _dictionary[key] = value;
                MapChanged?.Invoke(this, key);
            }
        }

        public void Clear()
        {
            _dictionary.Clear();
            // Raises one event with a null key, even when the map was already empty.
            MapChanged?.Invoke(this, null);
        }

        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        /// <summary>
        /// Removes the entry only when both key and value match; a pair whose value differs leaves
        /// the entry in place and returns false.
        /// </summary>
        public bool Remove(KeyValuePair<string, object> item) => Contains(item) && Remove(item.Key);
        public ICollection<string> Keys => _dictionary.Keys;
        public ICollection<object> Values => _dictionary.Values;
        public bool ContainsKey(string key) => _dictionary.ContainsKey(key);
        public bool TryGetValue(string key, out object value) => _dictionary.TryGetValue(key, out value);
        public bool Contains(KeyValuePair<string, object> item) => Pairs.Contains(item);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => Pairs.CopyTo(array, arrayIndex);
        public int Count => _dictionary.Count;
        public bool IsReadOnly => false;
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _dictionary.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _dictionary.GetEnumerator();
    }
}
