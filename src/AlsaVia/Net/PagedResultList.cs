/*
 * A generic list that rejects null entries and pairs them with one MsExchangePageViewResult,
 * created in the constructor and never replaced. The public Exchange collections wrap it and
 * forward their members here, so its null and range checks apply to them too.
 */
using System;

namespace AlsaVia.Net {
    internal class PagedResultList<T> : System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.ICollection<T>, System.Collections.IEnumerable {
        private readonly System.Collections.Generic.List<T> items;
        private readonly MsExchangePageViewResult pageViewResult;

        public PagedResultList() {
            items = new System.Collections.Generic.List<T>();
            pageViewResult = new MsExchangePageViewResult();
        }

        public MsExchangePageViewResult PageViewResult {
            get {
                return pageViewResult;
            }
        }

        public object SyncRootObject {
            get {
                return items;
            }
        }

        /// <summary>
        /// With 3 items, index 3 or -1 throws ArgumentOutOfRangeException naming "index".
        /// </summary>
        public T this[int index] {
            get {
                if (index < 0 || index >= items.Count) {
                    throw new System.ArgumentOutOfRangeException("index");
                }

                return items[index];
            }
        }

        public void Add(T item) {
            // For a non-nullable value type T this comparison is always false, so only
            // reference-type or nullable entries can be rejected.
            if (item == null) {
                throw new System.ArgumentNullException("item");
            }

            items.Add(item);
        }

        public void AddRange(System.Collections.Generic.IEnumerable<T> collection) {
            if (collection == null) {
                throw new System.ArgumentNullException("collection");
            }

            // Items are added one at a time, so a null in the middle leaves the earlier items in
            // the list when the exception escapes.
            foreach (T item in collection) {
                Add(item);
            }
        }

        public void Clear() {
            items.Clear();
        }

        public bool Contains(T item) {
            if (item == null) {
                throw new System.ArgumentNullException("item");
            }

            return items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex) {
            items.CopyTo(array, arrayIndex);
        }

        public int Count {
            get {
                return items.Count;
            }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        /// <summary>
        /// Only the first equal entry is removed; returns false when none is found.
        /// </summary>
        public bool Remove(T item) {
            if (item == null) {
                throw new System.ArgumentNullException("item");
            }

            return items.Remove(item);
        }

        public System.Collections.Generic.IEnumerator<T> GetEnumerator() {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return items.GetEnumerator();
        }
    }
}
