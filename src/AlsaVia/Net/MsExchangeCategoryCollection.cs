/*
 * A mutable list of category name strings behind ICollection<string>, in which Add, Contains and
 * Remove reject null names. Implicit conversions let a single string or a string array stand
 * wherever a collection is expected. Duplicates are kept in insertion order, and CategoriesToArray
 * hands a snapshot array to other code in the assembly.
 */
using System;
using System.Collections.Generic;

namespace AlsaVia.Net {
    public class MsExchangeCategoryCollection : ICollection<string> {
        private readonly List<string> _categories;

        public MsExchangeCategoryCollection() {
            _categories = new List<string>();
        }

        /// <summary>
        /// The sequence is copied at construction, so later changes to it do not reach this
        /// collection.
        /// </summary>
        public MsExchangeCategoryCollection(IEnumerable<string> categories) {
            if (categories == null) {
                throw new ArgumentNullException("categories");
            }

            _categories = new List<string>(categories);
        }

        public MsExchangeCategoryCollection(params string[] categories) {
            if (categories == null) {
                throw new ArgumentNullException("categories");
            }

            _categories = new List<string>(categories);
        }

        public object SyncRoot {
            get { return _categories; }
        }

        public int Count {
            get { return _categories.Count; }
        }

        bool ICollection<string>.IsReadOnly {
            get { return false; }
        }

        /// <summary>
        /// A null string reaches Add and throws ArgumentNullException rather than giving an empty
        /// collection.
        /// </summary>
        public static implicit operator MsExchangeCategoryCollection(string value) {
            MsExchangeCategoryCollection collection = new MsExchangeCategoryCollection();
            collection.Add(value);

            return collection;
        }

        /// <summary>
        /// A null array throws in AddRange, while a null element throws in Add after the elements
        /// before it have already been added.
        /// </summary>
        public static implicit operator MsExchangeCategoryCollection(string[] values) {
            MsExchangeCategoryCollection collection = new MsExchangeCategoryCollection();
            collection.AddRange(values);

            return collection;
        }

        public void Add(string category) {
            if (category == null) {
                throw new ArgumentNullException("category");
            }

            _categories.Add(category);
        }

        public void AddRange(IEnumerable<string> categories) {
            if (categories == null) {
                throw new ArgumentNullException("categories");
            }

            foreach (string category in categories) {
                Add(category);
            }
        }

        public void Clear() {
            _categories.Clear();
        }

        public bool Contains(string category) {
            if (category == null) {
                throw new ArgumentNullException("category");
            }

            // Matching uses default string equality, so "Work" and "work" count as different
            // categories.
            return _categories.Contains(category);
        }

        public void CopyTo(string[] array, int arrayIndex) {
            _categories.CopyTo(array, arrayIndex);
        }

        public bool Remove(string category) {
            if (category == null) {
                throw new ArgumentNullException("category");
            }

            // When duplicates exist only the first match is removed; returns false if nothing
            // matched.
            return _categories.Remove(category);
        }

        public IEnumerator<string> GetEnumerator() {
            return _categories.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _categories.GetEnumerator();
        }

        /// <summary>
        /// List.ToArray makes a new array, so callers can change it without touching the
        /// collection.
        /// </summary>
        internal string[] CategoriesToArray() {
            return _categories.ToArray();
        }
    }
}
