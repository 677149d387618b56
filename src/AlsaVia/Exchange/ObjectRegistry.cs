/*
 * Process-wide registry of items grouped first by exact runtime type, then by string key. Each
 * closed ObjectRegistry<T> has its own static dictionary, so the element and serializer registries
 * never share entries. Register files an item under its own GetType(), while Lookup<U> searches
 * the bucket for typeof(U), so a lookup only finds items whose runtime type is exactly U, not a
 * base type of it. All three operations lock the outer dictionary.
 */
using System;
using System.Collections.Generic;

namespace AlsaVia.Exchange
{
    internal class ObjectRegistry<T> where T : class
    {
        private static Dictionary<Type, Dictionary<string, T>> registries;

        static ObjectRegistry()
        {
            ObjectRegistry<T>.registries = new Dictionary<Type, Dictionary<string, T>>();
        }

        public ObjectRegistry()
        {
        }

        /// <summary>
        /// Returns default(U) when the key is absent; a missing type bucket is created empty as a
        /// side effect of the lookup.
        /// </summary>
        public static U Lookup<U>(string key) where U : T
        {
            object obj = ObjectRegistry<T>.registries;
            U result;
            lock (obj)
            {
                Dictionary<string, T> dictionary;
                if (!ObjectRegistry<T>.registries.TryGetValue(typeof(U), out dictionary))
                {
                    dictionary = new Dictionary<string, T>();
                    ObjectRegistry<T>.registries.Add(typeof(U), dictionary);
                }
                // A null key is treated as the empty string, the same way Register treats it.
                if (key == null)
                {
                    key = "";
                }
                if (dictionary.ContainsKey(key))
                {
                    result = (U)((object)dictionary[key]);
                }
                else
                {
                    result = default(U);
                }
            }
            return result;
        }

        public static void Register(T item, string key)
        {
            object obj = ObjectRegistry<T>.registries;
            lock (obj)
            {
                Dictionary<string, T> dictionary;
                if (!ObjectRegistry<T>.registries.TryGetValue(((object)item).GetType(), out dictionary))
                {
                    dictionary = new Dictionary<string, T>();
                    ObjectRegistry<T>.registries.Add(((object)item).GetType(), dictionary);
                }
                if (key == null)
                {
                    key = "";
                }
                // The first registration wins; a later item with the same type and key is ignored
                // rather than replacing the stored one.
                if (!dictionary.ContainsKey(key))
                {
                    dictionary.Add(key, item);
                }
            }
        }

        public static void Clear()
        {
            object obj = ObjectRegistry<T>.registries;
            lock (obj)
            {
                foreach (Dictionary<string, T> dictionary in ObjectRegistry<T>.registries.Values)
                {
                    dictionary.Clear();
                }
                ObjectRegistry<T>.registries.Clear();
            }
        }
    }
}
