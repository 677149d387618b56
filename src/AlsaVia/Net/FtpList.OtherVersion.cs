/*
 * Collection of FtpItem entries stored in the FileItemCollection base, which CheckItem restricts
 * to FtpItem, with typed indexers, enumeration and collection interfaces. Raw listing lines become
 * items through FtpListBuilder, fed one line at a time in array order. The typed Add, Remove and
 * Contains reject null, while the hidden FileItem overloads pass straight to the base class.
 * FtpItemCollection is the public name that is not Obsolete. Its constructors reach the internal
 * constructors, whose unused extra argument keeps them apart from the Obsolete public ones.
 */
using AlsaVia.FileSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using AlsaVia.IO;

namespace AlsaVia.Net
{
	[Serializable]
	public class FtpList : FileItemCollection, ICollection, ICollection<FtpItem>, IEnumerable<FtpItem>, IEnumerable
	{
		[Obsolete("FtpList is deprecated. Use FtpItemCollection instead.", false)]
		public FtpList()
		{ }

		internal FtpList(object unused)
		{ }

		[Obsolete("FtpList is deprecated. Use FtpItemCollection instead.", false)]
		public FtpList(string[] rawList) : this(rawList, FtpListingType.List, null)
		{ }

		[Obsolete("FtpList is deprecated. Use FtpItemCollection instead.", false)]
		public FtpList(string[] rawList, FtpListingType listingType) : this(rawList, listingType, null)
		{ }

		/// <summary>
		/// A null array throws; each line is passed to the builder, which adds its items to this
		/// collection.
		/// </summary>
		internal FtpList(string[] rawList, FtpListingType listingType, object unused)
		{
			if (rawList == null)
				throw new ArgumentNullException("rawList");

			var builder = new FtpListBuilder(this, listingType);
			for (int i = 0; i < rawList.Length; i++)
				builder.AddLine(rawList[i]);
		}

		protected override void CheckItem(FileItem item)
		{
			if (item is FtpItem)
				return;

			throw new InvalidOperationException("Only instances of FtpItem can be added to this collection.");
		}

		/// <summary>
		/// The clone gets the same UsePath setting and the same item instances; AddIfMissing keeps
		/// only the first item for any repeated path.
		/// </summary>
		public FtpItemCollection Clone()
		{
			var collection = new FtpItemCollection();
			collection.UsePath = base.UsePath;
			foreach (FtpItem item in this)
				collection.AddIfMissing(item);

			return collection;
		}

		public new IEnumerator<FtpItem> GetEnumerator()
		{
			return CollectionHelper.CastEnumerator<FtpItem>(base.GetEnumerator());
		}

		[Obsolete("GetEnumerator(index, count) is deprecated.", false)]
		public IEnumerator GetEnumerator(int index, int count)
		{
			// Enumerates a snapshot copy, so later changes to the collection do not affect it;
			// ArrayList checks that index and count fit the snapshot.
			var list = new ArrayList((ICollection)this);
			return list.GetEnumerator(index, count);
		}

		/// <summary>
		/// Duplicates are judged by Path: an item whose path is already present is ignored
		/// silently.
		/// </summary>
		internal void AddIfMissing(FtpItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (base.Contains(item.Path))
				return;

			this.Add(item);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public new void AddRange(IEnumerable<FileItem> collection)
		{
			base.AddRange(collection);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public new void Add(FileItem item)
		{
			base.Add(item);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool Remove(FileItem item)
		{
			return base.Remove(item);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool Contains(FileItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			return base.Contains(item);
		}

		public void AddRange(IEnumerable<FtpItem> collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");

			base.AddRange(CollectionHelper.CastEnumerable<FileItem>(collection));
		}

		public void Add(FtpItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			base.Add(item);
		}

		/// <summary>
		/// Unlike the ICollection&lt;FtpItem&gt;.Remove below, which returns false, a missing item
		/// throws ArgumentException here.
		/// </summary>
		public void Remove(FtpItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (!base.Remove(item))
				throw new ArgumentException("Collection does not contain the item.");
		}

		[Obsolete("Remove method is deprecated. Please use the RemoveAt method instead.", false)]
		public void Remove(int index)
		{
			base.RemoveAt(index);
		}

		bool ICollection<FtpItem>.Remove(FtpItem item)
		{
			return base.Remove(item);
		}

		/// <summary>
		/// Removes by path; a null or empty path, or one not present, throws.
		/// </summary>
		public void Remove(string path)
		{
			if (path == null)
				throw new ArgumentNullException("path");

			if (path == string.Empty)
				throw new ArgumentException("Path cannot be empty.", "path");

			if (!base.Remove(path))
				throw new ArgumentException("Collection does not contain the item.", "path");
		}

		public new FtpItem this[int index]
		{
			get { return (FtpItem)base[index]; }
		}

		public new FtpItem this[string path]
		{
			get { return (FtpItem)base[path]; }
		}

		bool ICollection<FtpItem>.IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Copies under SyncRoot into a FileItem snapshot first. Array.CopyTo then fills any target
		/// whose element type accepts the items, such as FtpItem[] or object[].
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			lock (this.SyncRoot)
			{
				var items = new FileItem[base.Count];
				base.CopyTo(items, 0);
				items.CopyTo(array, index);
			}
		}

		public void CopyTo(FtpItem[] array, int index)
		{
			this.CopyTo((Array)array, index);
		}

		public bool Contains(FtpItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			return base.Contains(item);
		}

		public bool IsSynchronized
		{
			get { return false; }
		}
	}

	[Serializable]
	public class FtpItemCollection : FtpList
	{
		public FtpItemCollection() : base((object)null)
		{ }

		public FtpItemCollection(string[] rawList) : base(rawList, FtpListingType.List, null)
		{ }

		public FtpItemCollection(string[] rawList, FtpListingType listingType) : base(rawList, listingType, null)
		{ }
	}
}
