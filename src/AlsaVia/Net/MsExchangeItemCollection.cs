/*
 * A public collection of item results that forwards every operation to an inner PagedResultList
 * and so follows that list's rules: null items are rejected, indexes out of range throw
 * ArgumentOutOfRangeException, and a paging result object travels with the items. The indexer is
 * read-only, so items change only through Add, AddRange, Remove and Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia.Net {
    public class MsExchangeItemCollection : ICollection<MsExchangeItemInfo> {
        private readonly PagedResultList<MsExchangeItemInfo> _items;

        public MsExchangeItemCollection() {
            _items = new PagedResultList<MsExchangeItemInfo>();
        }

        /// <summary>
        /// Returns the same object on every call, created along with the inner list, so changes
        /// made to it are seen by every holder of this collection.
        /// </summary>
        public MsExchangePageViewResult PageResult {
            get { return _items.PageViewResult; }
        }

        public object SyncRoot {
            get { return _items.SyncRootObject; }
        }

        public int Count {
            get { return _items.Count; }
        }

        bool ICollection<MsExchangeItemInfo>.IsReadOnly {
            get { return _items.IsReadOnly; }
        }

        public MsExchangeItemInfo this[int index] {
            get {
                return _items[index];
            }
        }

        public void Add(MsExchangeItemInfo item) {
            _items.Add(item);
        }

        public void AddRange(IEnumerable<MsExchangeItemInfo> collection) {
            _items.AddRange(collection);
        }

        public void Clear() {
            _items.Clear();
        }

        public void CopyTo(MsExchangeItemInfo[] array, int index) {
            _items.CopyTo(array, index);
        }

        public bool Contains(MsExchangeItemInfo item) {
            return _items.Contains(item);
        }

        public bool Remove(MsExchangeItemInfo item) {
            return _items.Remove(item);
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator() {
            return _items.GetEnumerator();
        }

        public IEnumerator<MsExchangeItemInfo> GetEnumerator() {
            return _items.GetEnumerator();
        }
    }
}
