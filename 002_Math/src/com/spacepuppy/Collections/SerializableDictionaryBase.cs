/*
 * A dictionary that Unity can serialize. Entries live in a Dictionary that Unity skips, and the
 * serialization callbacks copy them into parallel key and value arrays before saving and rebuild
 * the dictionary from those arrays after loading. The inner dictionary is created lazily, and
 * until then every member treats it as empty. Reads do not create it, while Add, the indexer
 * setter, Keys and Values do.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace com.spacepuppy.Collections
{
    /// <summary>
    /// Non-generic abstract base shared by every closed form of SerializableDictionaryBase.
    /// </summary>
    public abstract class DrawableDictionary
    {
    }

    [System.Serializable()]
    public class SerializableDictionaryBase<TKey, TValue> : DrawableDictionary, IDictionary<TKey, TValue>, ISerializationCallbackReceiver
    {

        #region Fields

        /// <summary>
        /// Never serialized by Unity; the two arrays below carry its contents only around a
        /// serialization pass.
        /// </summary>
        [System.NonSerialized]
        private Dictionary<TKey, TValue> _dict;
        [UnityEngine.SerializeField]
        private TKey[] _keys;
        [UnityEngine.SerializeField]
        private TValue[] _values;
        #endregion

        #region IDictionary Interface

        public int Count
        {
            get { return (_dict != null) ? _dict.Count : 0; }
        }

        public void Add(TKey key, TValue value)
        {
            Debug.Log("Add");
            if (_dict == null) _dict = new Dictionary<TKey, TValue>();
            // Dictionary.Add throws on a duplicate key, unlike the indexer setter, which
            // overwrites.
            _dict.Add(key, value);
        }

        public bool ContainsKey(TKey key)
        {
            if (_dict == null) return false;
            return _dict.ContainsKey(key);
        }

        public ICollection<TKey> Keys
        {
            get
            {
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                return _dict.Keys;
            }
        }

        public bool Remove(TKey key)
        {
            if (_dict == null) return false;
            return _dict.Remove(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (_dict == null)
            {
                value = default(TValue);
                return false;
            }
            return _dict.TryGetValue(key, out value);
        }

        public ICollection<TValue> Values
        {
            get
            {
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                return _dict.Values;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                // With no inner dictionary yet, reading any key throws the same exception a
                // missing key would.
                if (_dict == null) throw new KeyNotFoundException();
                return _dict[key];
            }
            set
            {
                if (_dict == null) _dict = new Dictionary<TKey, TValue>();
                _dict[key] = value;
            }
        }
        #endregion

        #region ICollection<KeyValue> Interface

        public void Clear()
        {
            if (_dict != null) _dict.Clear();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            if (_dict == null) _dict = new Dictionary<TKey, TValue>();
            (_dict as ICollection<KeyValuePair<TKey, TValue>>).Add(item);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            if (_dict == null) return false;
            return (_dict as ICollection<KeyValuePair<TKey, TValue>>).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            if (_dict == null) return;
            (_dict as ICollection<KeyValuePair<TKey, TValue>>).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            if (_dict == null) return false;
            return (_dict as ICollection<KeyValuePair<TKey, TValue>>).Remove(item);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnemerable<KeyValue> Interface

        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            // Returns the struct enumerator of a fresh empty dictionary, so foreach works without
            // boxing before any entry exists.
            if (_dict == null) return (new Dictionary<TKey, TValue>()).GetEnumerator();
            return _dict.GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            if (_dict == null) return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
            return (_dict as IEnumerable).GetEnumerator();
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            if (_dict == null) return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
            return (_dict as IEnumerable<KeyValuePair<TKey, TValue>>).GetEnumerator();
        }

        #endregion

        #region ISerializationCallbackReceiver Interface

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Both arrays must be present; otherwise the existing dictionary is left as it is and
            // only the arrays are discarded.
            if (_keys != null && _values != null)
            {
                if (_dict == null)
                    _dict = new Dictionary<TKey, TValue>(_keys.Length);
                else
                    _dict.Clear();

                for (int i = 0; i < _keys.Length; i++)
                {
                    if (i < _values.Length)
                    {
                        // Keys that have a matching value slot are assigned through the indexer,
                        // so a key repeated within that range keeps its later value.
                        _dict[_keys[i]] = _values[i];
                    }
                    else
                    {
                        // A key that repeats a stored one keeps that value: an int key is added as
                        // the number after the last stored key instead, other keys are not added.
                        if (_dict.ContainsKey(_keys[i]) && Type.GetTypeCode(typeof(TKey)) == TypeCode.Int32)
                        {
                            // The new key is one past the last key in enumeration order. For
                            // example, keys 1, 2, 2 with values a, b give 1 to a, 2 to b, and 3 to
                            // the default value.
                            _dict[(TKey)(object)(1 + (int)(object)(new List<TKey>(_dict.Keys)[_dict.Count - 1]))]
                                = default(TValue);
                        }
                        else if (!_dict.ContainsKey(_keys[i]))
                            _dict[_keys[i]] = default(TValue);
                    }
                }
            }

            // Once rebuilt, the dictionary is the only copy; the arrays stay null until the next
            // OnBeforeSerialize fills them.
            _keys = null;
            _values = null;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            if (_dict == null || _dict.Count == 0)
            {
                // A null and an empty dictionary serialize the same way, as two null arrays.
                _keys = null;
                _values = null;
            }
            else
            {
                int cnt = _dict.Count;
                _keys = new TKey[cnt];
                _values = new TValue[cnt];

                // Keys and values are written at the same index in enumeration order, which is the
                // pairing OnAfterDeserialize reads back.
                int i = 0;
                var e = _dict.GetEnumerator();
                while (e.MoveNext())
                {
                    _keys[i] = e.Current.Key;
                    _values[i] = e.Current.Value;
                    i++;
                }
            }
        }

        #endregion

    }
}
