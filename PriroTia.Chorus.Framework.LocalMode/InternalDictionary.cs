/*
 * Wraps a Guid-keyed Dictionary so that Add, Clear and MatchAndDelete each run while holding a
 * lock on the wrapper instance, so calls from different threads never overlap.
 */
using System;
using System.Collections.Generic;

namespace PriroTia.Chorus.Framework.LocalMode
{
    internal class InternalDictionary<T>
    {
        Dictionary<Guid, T> dictionary = new Dictionary<Guid, T>();
        public void Add(Guid key, T value)
        {
            lock (this)
            {
                // Dictionary.Add throws ArgumentException when the key is already present, so each
                // Guid can be pending only once.
                dictionary.Add(key, value);
            }
        }

        public void Clear()
        {
            lock(this)
            {
                dictionary.Clear();
            }
        }

        /// <summary>
        /// Looks up and removes in one locked step, so two callers can't both take the same entry;
        /// a missing key returns default(T), which can't be told apart from a stored default.
        /// </summary>
        public T MatchAndDelete(Guid key)
        {
            lock (this)
            {
                if (dictionary.ContainsKey(key))
                {
                    var result = dictionary[key];
                    dictionary.Remove(key);
                    return result;
                }
                else return default(T);
            }            
        }
    }
}
