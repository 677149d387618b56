/*
 * Wraps a list behind IList<T> and turns each mutating member of that interface into a
 * NotSupportedException, while internal code can still append through AddInternal. Counting,
 * indexing, copying and enumeration go straight to the wrapped list. Lookups match elements with a
 * case-insensitive ordinal comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia.Compression {

    internal class ReadOnlyList<T> : IEnumerable<T>, IList<T> {
        private IList<T> items;

        public ReadOnlyList() {
            items = new List<T>();
        }
        /// <summary>
        /// Keeps the given list itself, not a copy, so later changes to source show through this
        /// wrapper and AddInternal writes into source.
        /// </summary>
        public ReadOnlyList(IList<T> source) {
            items = source;
        }
        internal void AddInternal(T item) {
            items.Add(item);
        }

        public int Count {
            get { return items.Count; }
        }
        public bool IsReadOnly {
            get { return true; }
        }
        public T this[int index] {
            get { return items[index]; }
            set { throw new NotSupportedException("Collection is read-only."); }
        }
        /// <summary>
        /// StringComparer.OrdinalIgnoreCase ignores case for strings, so a list holding "Data"
        /// contains "data". Elements that are not strings are compared through their IComparable
        /// implementation.
        /// </summary>
        public bool Contains(T item) {
            for (int i = 0; i < items.Count; i++) {
                if (StringComparer.OrdinalIgnoreCase.Compare(items[i], item) == 0) return true;
            }
            return false;
        }
        public void CopyTo(T[] array, int arrayIndex) {
            items.CopyTo(array, arrayIndex);
        }
        public IEnumerator<T> GetEnumerator() {
            return items.GetEnumerator();
        }
        /// <summary>
        /// Breaks at the first match, so i &lt; Count then yields the earliest matching index.
        /// Without a match the loop runs to Count and the method returns -1.
        /// </summary>
        public int IndexOf(T item) {
            int i = 0;
            for (; i < items.Count; i++) {
                if (StringComparer.OrdinalIgnoreCase.Compare(items[i], item) == 0) break;
            }
            return i < items.Count ? i : -1;
        }

        void IList<T>.Insert(int index, T item) {
            throw new NotSupportedException("Collection is read-only.");
        }
        void IList<T>.RemoveAt(int index) {
            throw new NotSupportedException("Collection is read-only.");
        }
        void ICollection<T>.Add(T item) {
            throw new NotSupportedException("Collection is read-only.");
        }
        void ICollection<T>.Clear() {
            throw new NotSupportedException("Collection is read-only.");
        }
        bool ICollection<T>.Remove(T item) {
            throw new NotSupportedException("Collection is read-only.");
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return items.GetEnumerator();
        }
    }
}
