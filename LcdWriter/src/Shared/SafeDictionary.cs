/*
 * Wraps a Dictionary so that each single read or write runs under one private lock, letting
 * threads share it without corrupting its buckets. Each method takes the lock, calls the inner
 * dictionary and returns the result after releasing it. A lock covers just one call, so a sequence
 * such as ContainsKey then the indexer can see another thread's change in between.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace LcdWriter.Shared
{
    public class SafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {

        /// <summary>
        /// It is private, so no outside code can hold this lock and block or deadlock the
        /// dictionary.
        /// </summary>
        private readonly object syncRoot = new Object();
        private Dictionary<TKey, TValue> d = new Dictionary<TKey, TValue>();

        #region IDictionary<TKey,TValue> Members

        /// <summary>
        /// Throws ArgumentException on a duplicate key; the lock statement still releases the lock.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            lock (syncRoot)
            {
                d.Add(key, value);
            }
        }

        public bool ContainsKey(TKey key)
        {
            bool result;
            lock (syncRoot)
            {
                result = d.ContainsKey(key);
            }
            return result;
        }

        public ICollection<TKey> Keys
        {
            get
            {
                ICollection<TKey> result;
                lock (syncRoot)
                {
                    result = d.Keys;
                }
                return result;
            }
        }

        public bool Remove(TKey key)
        {
            bool result;
            lock (syncRoot)
            {
                result = d.Remove(key);
            }
            return result;
        }

        /// <summary>
        /// Checks and reads in one locked step, which is the way to read a key that another thread
        /// may remove.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            bool result;
            lock (syncRoot)
            {
                result = d.TryGetValue(key, out value);
            }
            return result;
        }
        public ICollection<TValue> Values
        {
            get
            {
                ICollection<TValue> result;
                lock (syncRoot)
                {
                    result = d.Values;
                }
                return result;
            }
        }

        /// <summary>
        /// Get throws KeyNotFoundException for a missing key; set adds a new key or overwrites an
        /// existing one and never throws on duplicates.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                TValue result;
                lock (syncRoot)
                {
                    result = d[key];
                }
                return result ;
            }
            set
            {
                lock (syncRoot)
                {
                    d[key] = value;
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Dictionary implements the pair-based Add only explicitly, so the call goes through the
        /// interface; like the other Add, it throws on a duplicate key.
        /// </summary>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            lock (syncRoot)
            {
                ((IDictionary<TKey, TValue>)d).Add(item);
            }
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                d.Clear();
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (syncRoot)
            {
                return ((IDictionary<TKey, TValue>)d).Contains(item);
            }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (syncRoot)
            {
                ((IDictionary<TKey, TValue>)d).CopyTo(array, arrayIndex);
            }
        }

        public int Count
        {
            get 
            {
                int result;
                lock (syncRoot)
                {
                    result = d.Count;
                }
                return result;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes the entry only when both the key and the value match the stored pair, using the
        /// default equality for the value.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            bool result;
            lock (syncRoot)
            {
                result = ((IDictionary<TKey, TValue>)d).Remove(item);
            }
            return result;
        }

        #endregion


        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return ((IDictionary<TKey, TValue>)d).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IDictionary<TKey, TValue>)d).GetEnumerator();
        }

        #endregion
    }
}
