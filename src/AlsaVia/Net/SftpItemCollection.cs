using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    /// <summary>
    /// An ordered, queryable collection of <see cref="SftpItem"/>.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
    public class SftpItemCollection : FileItemCollection, ICollection<SftpItem>, IEnumerable<SftpItem>, IEnumerable, ICollection
    {
        /// <summary>
        /// Constructs a new instance of SftpItemCollection.
        /// </summary>
        public SftpItemCollection()
        {
        }

        /// <summary>
        /// Makes sure base-class add paths can only insert SftpItem, so the typed indexers and
        /// enumerator can cast safely.
        /// </summary>
        protected override void CheckItem(FileItem item)
        {
            if (!(item is SftpItem))
            {
                throw new InvalidOperationException("Only instances of SftpItem can be added to this collection.");
            }
        }

        /// <summary>
        /// Creates a new collection with the same UsePath setting. Entries are added with
        /// AddIfAbsent, so items sharing a path keep only the first one. The items themselves are
        /// shared with the original, not copied.
        /// </summary>
        public SftpItemCollection Clone()
        {
            var copy = new SftpItemCollection();
            copy.UsePath = UsePath;
            foreach (var item in this)
            {
                copy.AddIfAbsent(item);
            }
            return copy;
        }

        /// <summary>
        /// Returns an enumerator that can iterate through the collection.
        /// </summary>
        public new IEnumerator<SftpItem> GetEnumerator()
        {
            return EnumeratorAdapters.AsTypedEnumerator<SftpItem>(base.GetEnumerator());
        }

        /// <summary>
        /// Returns an enumerator that can iterate through a subset of the collection.
        /// </summary>
        [Obsolete("GetEnumerator(index, count) is deprecated.")]
        public IEnumerator GetEnumerator(int index, int count)
        {
            // Takes a snapshot into an ArrayList, so the range enumerator does not follow later
            // changes to the collection.
            var list = new ArrayList(this);
            return list.GetEnumerator(index, count);
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new void Add(FileItem item)
        {
            base.Add(item);
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Remove(FileItem item)
        {
            return base.Remove(item);
        }

        /// <summary>
        /// Determines whether a item is in the collection.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Contains(FileItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            return base.Contains(item);
        }

        /// <summary>
        /// Adds only when no item with the same Path exists already. Null is rejected.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void AddIfAbsent(SftpItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (Contains(item.Path))
                return;

            Add(item);
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        public void Add(SftpItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            base.Add(item);
        }

        /// <summary>
        /// Adds an array or a subset of an array to the collection.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new void AddRange(IEnumerable<FileItem> collection)
        {
            base.AddRange(collection);
        }

        /// <summary>
        /// Adds an array or a subset of an array to the collection.
        /// </summary>
        public void AddRange(IEnumerable<SftpItem> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            base.AddRange(EnumeratorAdapters.CastEach<FileItem>(collection));
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <exception cref="ArgumentException">The item was not found in the collection.</exception>
        public void Remove(SftpItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // Unlike ICollection.Remove, this overload throws when the item is not present instead
            // of returning false.
            if (!base.Remove(item))
                throw new ArgumentException("Collection does not contain the item.");
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        [Obsolete("Remove method is deprecated. Please use the RemoveAt method instead.")]
        public new void Remove(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        bool ICollection<SftpItem>.Remove(SftpItem item)
        {
            return base.Remove(item);
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <exception cref="ArgumentException">The item was not found in the collection.</exception>
        public void Remove(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (path == string.Empty)
                throw new ArgumentException("Path cannot be empty.", "path");

            // Removal by path key. An empty or null path is rejected before the lookup.
            if (!base.Remove(path))
                throw new ArgumentException("Collection does not contain the item.", "path");
        }

        /// <summary>
        /// Gets the element at the specified key.
        /// </summary>
        public new SftpItem this[int index] => (SftpItem)base[index];

        /// <summary>
        /// Gets the element at the specified path.
        /// </summary>
        public new SftpItem this[string path] => (SftpItem)base[path];

        /// <summary>
        /// Returns a value indicating whether the collection is read-only.
        /// </summary>
        bool ICollection<SftpItem>.IsReadOnly => false;

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional <see cref="Array"/>, starting at the specified index of the target array.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of externally visible methods")]
        public void CopyTo(Array array, int index)
        {
            FileItem[] items;
            // The whole copy happens under SyncRoot, so Count and the contents stay consistent
            // with each other. Copying through a FileItem[] first lets Array.CopyTo check the
            // element type of the target array.
            lock (SyncRoot)
            {
                items = new FileItem[Count];
                base.CopyTo(items, 0);
                items.CopyTo(array, index);
            }
        }

        /// <summary>
        /// Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The array to copy to.</param>
        /// <param name="index">The zero-based index in the source Array at which copying begins.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of externally visible methods")]
        public void CopyTo(SftpItem[] array, int index)
        {
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <returns><value>true</value> if collection contain the item, otherwise <value>false</value>.</returns>
        public bool Contains(SftpItem item)
        {
            return base.Contains(item);
        }

        /// <summary>
        /// Gets a value indicating whether access to the <see cref="Array"/> is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized => false;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of externally visible methods")]
        [SuppressMessage("Microsoft.Design", "CA1061")]
        internal static string SplitWildcardPath(string path, out Regex regex, bool ignoreCase)
        {
            regex = null;

            var starpos = path.LastIndexOfAny(LibraryInitializer.WildcardChars);
            if (starpos < 0)
                return path;

            int lastSlash = path.LastIndexOf('/');
            if (starpos < lastSlash)
                throw new ArgumentException("Illegal characters in path.", "path");

            // With no slash, the whole path is the pattern and the directory returned is "".
            if (lastSlash < 0)
            {
                regex = LibraryInitializer.GlobToRegex(path, ignoreCase);
                path = "";
            }
            else
            {
                regex = LibraryInitializer.GlobToRegex(path.Substring(lastSlash + 1), ignoreCase);
                // A pattern directly under root ("/x*") keeps "/" as the directory instead of
                // returning an empty string.
                if (lastSlash == 0)
                    lastSlash = 1;
                path = path.Substring(0, lastSlash);
            }

            return path;
        }
    }
}
