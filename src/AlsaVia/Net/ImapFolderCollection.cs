/*
 * An ordered list of folders with a name index beside it. The ArrayList keeps insertion order for
 * enumeration and indexing, while the Hashtable maps each non-null name to its folder and rejects
 * a second folder with the same name. Every change updates both containers. Only the list is
 * serialized, so deserialization rebuilds the index from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;

namespace AlsaVia.Net
{
    [Serializable]
    public sealed class ImapFolderCollection : IEnumerable<ImapFolder>, ISerializable
    {
        readonly Hashtable m_htFolders;
        readonly ArrayList m_results;

        public ImapFolderCollection() : this(new ArrayList(), new Hashtable())
        {
        }

        ImapFolderCollection(ArrayList al, Hashtable ht)
        {
            m_htFolders = ht;
            m_results = al;
        }

        ImapFolderCollection(SerializationInfo info, StreamingContext context)
        {
            m_htFolders = new Hashtable();
            // Rebuilds the name index from the list; if the stored list repeats a name, the first
            // folder keeps the index entry while both stay in the list.
            m_results = (ArrayList)info.GetValue("folderList", typeof(ArrayList));
            
            for (int i = 0; i < m_results.Count; ++i)
            {
                ImapFolder folder = (ImapFolder)m_results[i];
                if (folder.Name != null && !m_htFolders.Contains(folder.Name))
                    m_htFolders.Add(folder.Name, folder);
            }
        }

        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("folderList", m_results);
        }

        public ImapFolderCollection Clone()
        {
            // Both containers are copied shallowly, so the clone shares the same ImapFolder
            // objects but can be changed independently.
            return new ImapFolderCollection((ArrayList)m_results.Clone(), (Hashtable)m_htFolders.Clone());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_results.GetEnumerator();
        }

        public IEnumerator<ImapFolder> GetEnumerator()
        {
            return EnumeratorAdapter.AsTypedEnumerator<ImapFolder>(((IEnumerable)this).GetEnumerator());
        }

        public Object SyncRoot
        {
            // Add and RemoveAt lock this list, so readers needing a consistent view can lock it
            // too.
            get { return m_results; }
        }

        public void Add(ImapFolder item)
        {
            lock (m_results)
            {
                if (item == null)
                    throw new ArgumentNullException("item");

                if (item.Name != null)
                {
                    // The name check runs before either container changes, so a rejected add
                    // leaves the collection untouched; folders with a null name are listed but
                    // never indexed, so several may coexist.
                    if (m_htFolders.Contains(item.Name))
                        throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "ImapFolderCollection already contains folder '{0}'.", item.Name), "item");

                    m_htFolders.Add(item.Name, item);
                }

                m_results.Add(item);
            }
        }

        /// <summary>
        /// Unlike Add, this takes no lock, does no null check and silently skips a folder whose
        /// name is already present.
        /// </summary>
        internal void FastInternalAdd(ImapFolder item)
        {
            if (item.Name != null)
            {
                if (m_htFolders.Contains(item.Name))
                    return;

                m_htFolders.Add(item.Name, item);
            }
            
            m_results.Add(item);
        }

        public void RemoveAt(int index)
        {
            lock (m_results)
            {
                if (index < 0 || index >= m_results.Count)
                    throw new ArgumentOutOfRangeException("index", index, "Index is out of the bounds of an array.");
               
                ImapFolder folder = (ImapFolder)m_results[index];
                m_results.RemoveAt(index);
                if (folder.Name != null)
                    m_htFolders.Remove(folder.Name);
            }
        }


        public int Count
        {
            get { return m_results.Count; }
        }

        public ImapFolder this[int index]
        {
            get { return (ImapFolder)m_results[index]; }
        }
    }
}
