/*
 * A typed collection of FtpItem objects on top of the general file item collection. The
 * FtpItem-typed members check for null and then forward to the untyped base members, and CheckItem
 * rejects any other FileItem type. The raw-listing constructor feeds each line to an
 * FtpListParser, which adds the parsed items to this collection. The parser is then disposed to
 * finish the parse.
 */
using AlsaVia.FileSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace AlsaVia.Net
{
	[Serializable]
	public class FtpList : FileItemCollection, ICollection<FtpItem>, IEnumerable<FtpItem>, IEnumerable, ICollection
	{
		[Obsolete("FtpList is deprecated. Use FtpItemCollection instead.", false)]
		public FtpList()
		{
		}

		internal FtpList(object syncRoot)
		{
		}

		[Obsolete("FtpList is deprecated. Use FtpItemCollection instead.", false)]
		public FtpList(string[] rawList) : this(rawList, FtpListingType.List, null)
		{
		}

		[Obsolete("FtpList is deprecated. Use FtpItemCollection instead.", false)]
		public FtpList(string[] rawList, FtpListingType listingType) : this(rawList, listingType, null)
		{
		}

		/// <summary>
		/// Lines go to the parser in order, because a line may continue the one before it; null
		/// input throws before any parsing.
		/// </summary>
		internal FtpList(string[] rawList, FtpListingType listingType, object syncRoot)
		{
			if (rawList == null)
			{
				throw new ArgumentNullException("rawList");
			}
			FtpListParser ftpListParser = new FtpListParser(this, listingType);
			for (int num = 0; num < rawList.Length; num++)
			{
				ftpListParser.AddListItem(rawList[num]);
			}
			// Disposing adds a last line still held back for a continuation.
			ftpListParser.Dispose();
		}

		/// <summary>
		/// Rejects any FileItem that is not an FtpItem, keeping the typed indexers' casts valid.
		/// </summary>
		protected override void CheckItem(FileItem item)
		{
			if (!(item is FtpItem))
			{
				throw new InvalidOperationException("Only instances of FtpItem can be added to this collection.");
			}
		}

		/// <summary>
		/// The copy holds the same FtpItem instances, not new copies, and keeps the UsePath
		/// setting.
		/// </summary>
		public FtpItemCollection Clone()
		{
			FtpItemCollection ftpItemCollection = new FtpItemCollection();
			ftpItemCollection.UsePath = base.UsePath;
			using (IEnumerator<FtpItem> enumerator = this.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					FtpItem current = enumerator.Current;
					ftpItemCollection.AddIfAbsent(current);
				}
			}
			return ftpItemCollection;
		}

		public new IEnumerator<FtpItem> GetEnumerator()
		{
			return EnumeratorAdapters.AsTypedEnumerator<FtpItem>(base.GetEnumerator());
		}

		[Obsolete("GetEnumerator(index, count) is deprecated.", false)]
		public new IEnumerator GetEnumerator(int index, int count)
		{
			// Takes a snapshot into an ArrayList, so the enumerator does not see later changes to
			// this collection.
			ArrayList arrayList = new ArrayList(this);
			return arrayList.GetEnumerator(index, count);
		}

		/// <summary>
		/// Duplicates are judged by Path, not by reference, so a second item with the same path is
		/// silently ignored.
		/// </summary>
		internal void AddIfAbsent(FtpItem ftpItem)
		{
			if (ftpItem == null)
			{
				throw new ArgumentNullException("item");
			}
			if (base.Contains(ftpItem.Path))
			{
				return;
			}
			this.Add(ftpItem);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new void AddRange(IEnumerable<FileItem> collection)
		{
			base.AddRange(collection);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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
			{
				throw new ArgumentNullException("item");
			}
			return base.Contains(item);
		}

		public void AddRange(IEnumerable<FtpItem> collection)
		{
			if (collection == null)
			{
				throw new ArgumentNullException("collection");
			}
			base.AddRange(EnumeratorAdapters.CastEach<FileItem>(collection));
		}

		public void Add(FtpItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			base.Add(item);
		}

		/// <summary>
		/// Unlike the ICollection version below, which returns false, this throws when the item is
		/// not present.
		/// </summary>
		public void Remove(FtpItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			if (!base.Remove(item))
			{
				throw new ArgumentException("Collection does not contain the item.");
			}
		}

		[Obsolete("Remove method is deprecated. Please use the RemoveAt method instead.", false)]
		public new void Remove(int index)
		{
			base.RemoveAt(index);
		}

		bool ICollection<FtpItem>.Remove(FtpItem item)
		{
			return base.Remove(item);
		}

		/// <summary>
		/// Removes by path and throws if the path is null, empty or not found.
		/// </summary>
		public void Remove(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (path == string.Empty)
			{
				throw new ArgumentException("Path cannot be empty.", "path");
			}
			if (!base.Remove(path))
			{
				throw new ArgumentException("Collection does not contain the item.", "path");
			}
		}

		public new FtpItem this[int index]
		{
			get
			{
				return (FtpItem)base[index];
			}
		}

		public new FtpItem this[string path]
		{
			get
			{
				return (FtpItem)base[path];
			}
		}

		bool ICollection<FtpItem>.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Copies under the SyncRoot lock into a temporary FileItem array sized to Count, then into
		/// the target. This lets the target be any compatible array type, such as FtpItem[], with
		/// the usual Array.CopyTo checks on length and element type.
		/// </summary>
		public new void CopyTo(Array array, int index)
		{
			lock (this.SyncRoot)
			{
				FileItem[] array2 = new FileItem[base.Count];
				base.CopyTo(array2, 0);
				array2.CopyTo(array, index);
			}
		}

		public new void CopyTo(FtpItem[] array, int index)
		{
			this.CopyTo((Array)array, index);
		}

		public new bool Contains(FtpItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			return base.Contains(item);
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}
	}
}
