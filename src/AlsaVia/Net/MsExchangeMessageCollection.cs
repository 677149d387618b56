/*
 * Message results kept in insertion order in an inner PagedResultList, to which every member
 * delegates. The wrapper adds no checks of its own, so null messages and out-of-range indexes fail
 * with the inner list's exceptions. Alongside the messages it exposes the list's paging result
 * object, which lives as long as the collection.
 */
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia.Net {
    public class MsExchangeMessageCollection : ICollection<MsExchangeMessageInfo> {
        private readonly PagedResultList<MsExchangeMessageInfo> _messages;

        public MsExchangeMessageCollection() {
            _messages = new PagedResultList<MsExchangeMessageInfo>();
        }

        /// <summary>
        /// Clear empties the messages but leaves this object untouched, so paging details survive a
        /// Clear.
        /// </summary>
        public MsExchangePageViewResult PageResult {
            get { return _messages.PageViewResult; }
        }

        public object SyncRoot {
            get { return _messages.SyncRootObject; }
        }

        public int Count {
            get { return _messages.Count; }
        }

        bool ICollection<MsExchangeMessageInfo>.IsReadOnly {
            get { return _messages.IsReadOnly; }
        }

        public MsExchangeMessageInfo this[int index] {
            get {
                return _messages[index];
            }
        }

        public void Add(MsExchangeMessageInfo message) {
            _messages.Add(message);
        }

        public void AddRange(IEnumerable<MsExchangeMessageInfo> collection) {
            // A null element stops the copy with ArgumentNullException after the messages before
            // it have been added.
            _messages.AddRange(collection);
        }

        public void Clear() {
            _messages.Clear();
        }

        public void CopyTo(MsExchangeMessageInfo[] array, int index) {
            _messages.CopyTo(array, index);
        }

        public bool Contains(MsExchangeMessageInfo message) {
            return _messages.Contains(message);
        }

        public bool Remove(MsExchangeMessageInfo message) {
            return _messages.Remove(message);
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator() {
            return _messages.GetEnumerator();
        }

        public IEnumerator<MsExchangeMessageInfo> GetEnumerator() {
            return _messages.GetEnumerator();
        }
    }
}
