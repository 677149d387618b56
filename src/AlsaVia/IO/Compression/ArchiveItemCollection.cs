/*
 * Holds archive items in a list that is read-only through the public generic and non-generic IList
 * interfaces: every mutating interface member throws NotSupportedException, while internal _Add,
 * _AddRange, _Insert, _Remove and _Clear edit the backing list directly. Reading members,
 * enumeration and Sort all delegate to that list. Sort orders items with ArchiveItemComparer,
 * first by a rank for the item type and then by InternalPath. ArchiveItemComparer<T> lets a
 * comparer written for a derived item type sort the base-typed list.
 */
using System;
using System.Collections.Generic;

namespace AlsaVia.IO.Compression
{
	/// <summary>
	/// This is a base class for archive item collections.
	/// </summary>
	public abstract class ArchiveItemCollection : IList<ArchiveItem>, System.Collections.IList
	{
		/// <summary>
		/// Backing store shared by all members; the capacity and copy constructors replace this
		/// initial list with their own.
		/// </summary>
		private readonly List<ArchiveItem> _items
			= new List<ArchiveItem>();

		/// <summary>
		/// Initializes a new collection.
		/// </summary>
		protected ArchiveItemCollection()
		{
		}

		/// <summary>
		/// Initializes a new collection with specified initial capacity.
		/// </summary>
		protected ArchiveItemCollection(int capacity)
		{
			_items = new List<ArchiveItem>(capacity);
		}

		/// <summary>
		/// Initializes a new collection with items copied from specified collection.
		/// </summary>
		protected ArchiveItemCollection(IEnumerable<ArchiveItem> collection)
		{
			// Copies the given items into a new list, so later changes to the source do not show
			// here; a null source throws from the List constructor.
			_items = new List<ArchiveItem>(collection);
		}

		/// <summary>
		/// Initializes a new collection and inserts item into it.
		/// </summary>
		protected ArchiveItemCollection(ArchiveItem item)
			: this(1)
		{
			// The chained capacity of 1 fits exactly this one item, which is appended without any
			// check.
			_Add(item);
		}

		/// <summary>
		/// Gets the underlying collection.
		/// </summary>
		protected IList<ArchiveItem> Items
		{
			// Returns the backing list itself, so derived classes can change the contents even
			// though the public interfaces refuse it.
			get { return _items; }
		}

		/// <summary>
		/// Gets the number of stored items.
		/// </summary>
		public int Count
		{
			get { return _items.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// Always returns true.
		/// </summary>
		public bool IsReadOnly
		{
			// Describes the public interfaces only; the internal editing methods and Sort still
			// change the list.
			get { return true; }
		}

		/// <summary>
		/// Sorts the collection.
		/// </summary>
		public void Sort()
		{
			_items.Sort(ArchiveItemComparer.Default);
		}

		/// <summary>
		/// Sorts the collection using specified comparer.
		/// </summary>
		public void Sort(IComparer<ArchiveItem> comparer)
		{
			// A null comparer falls back to the default type-then-path order instead of being
			// passed to List.Sort.
			if (comparer == null)
			{
				Sort();
				return;
			}

			_items.Sort(comparer);
		}

		int IList<ArchiveItem>.IndexOf(ArchiveItem item)
		{
			return _items.IndexOf(item);
		}

		void IList<ArchiveItem>.Insert(int index, ArchiveItem item)
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		void IList<ArchiveItem>.RemoveAt(int index)
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		ArchiveItem IList<ArchiveItem>.this[int index]
		{
			get { return _items[index]; }
			set { throw new NotSupportedException("Collection is read-only."); }
		}

		void ICollection<ArchiveItem>.Add(ArchiveItem item)
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		void ICollection<ArchiveItem>.Clear()
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		bool ICollection<ArchiveItem>.Contains(ArchiveItem item)
		{
			return _items.Contains(item);
		}

		void ICollection<ArchiveItem>.CopyTo(ArchiveItem[] array, int arrayIndex)
		{
			_items.CopyTo(array, arrayIndex);
		}

		bool ICollection<ArchiveItem>.Remove(ArchiveItem item)
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		System.Collections.Generic.IEnumerator<ArchiveItem> System.Collections.Generic.IEnumerable<ArchiveItem>.GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		int System.Collections.IList.Add(object value)
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		void System.Collections.IList.Clear()
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		bool System.Collections.IList.Contains(object value)
		{
			return ((System.Collections.IList)_items).Contains(value);
		}

		int System.Collections.IList.IndexOf(object value)
		{
			return ((System.Collections.IList)_items).IndexOf(value);
		}

		void System.Collections.IList.Insert(int index, object value)
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		/// <summary>
		/// Follows IsReadOnly, so it is always true.
		/// </summary>
		bool System.Collections.IList.IsFixedSize
		{
			get { return this.IsReadOnly; }
		}

		void System.Collections.IList.Remove(object value)
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		void System.Collections.IList.RemoveAt(int index)
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		object System.Collections.IList.this[int index]
		{
			get { return ((System.Collections.IList)_items)[index]; }
			set { throw new NotSupportedException("Collection is read-only."); }
		}

		void System.Collections.ICollection.CopyTo(Array array, int index)
		{
			((System.Collections.ICollection)_items).CopyTo(array, index);
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get { return ((System.Collections.ICollection)_items).IsSynchronized; }
		}

		object System.Collections.ICollection.SyncRoot
		{
			get { return ((System.Collections.ICollection)_items).SyncRoot; }
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((System.Collections.IEnumerable)_items).GetEnumerator();
		}

		// editing methods (used internally)

		internal void _Add(ArchiveItem item)
		{
			_items.Add(item);
		}

		internal void _AddRange(ArchiveItemCollection collection)
		{
			_items.AddRange(collection);
		}

		internal void _Insert(int index, ArchiveItem item)
		{
			_items.Insert(index, item);
		}

		internal void _Remove(ArchiveItem item)
		{
			// Removes only the first equal occurrence and does nothing if the item is absent.
			_items.Remove(item);
		}

		internal void _Clear()
		{
			_items.Clear();
		}
	}
}

internal class ArchiveItemComparer<T> : IComparer<AlsaVia.IO.Compression.ArchiveItem>
	where T : AlsaVia.IO.Compression.ArchiveItem
{
	private IComparer<T> _comparer;

	public ArchiveItemComparer(IComparer<T> comparer)
	{
		_comparer = comparer;
	}

	public int Compare(AlsaVia.IO.Compression.ArchiveItem x, AlsaVia.IO.Compression.ArchiveItem y)
	{
		// Both items must be of type T, or the casts throw InvalidCastException, so this is only
		// usable on collections holding T items.
		return _comparer.Compare((T)x, (T)y);
	}
}

internal class ArchiveItemComparer : IComparer<AlsaVia.IO.Compression.ArchiveItem>
{
	private static ArchiveItemComparer _default;
	/// <summary>
	/// Created on first use and then reused for every default sort.
	/// </summary>
	internal static ArchiveItemComparer Default
	{
		get
		{
			if (_default == null)
				_default = new ArchiveItemComparer();
			return _default;
		}
	}

	int IComparer<AlsaVia.IO.Compression.ArchiveItem>.Compare(AlsaVia.IO.Compression.ArchiveItem x, AlsaVia.IO.Compression.ArchiveItem y)
	{
		// Items of the same type are ordered by InternalPath using culture-sensitive comparison,
		// so the order can differ between cultures.
		if (x.ItemType == y.ItemType)
			return string.Compare(x.InternalPath, y.InternalPath, StringComparison.CurrentCulture);

		// Different types are ordered by ascending rank, so Directory (40) sorts after File (30),
		// which sorts after Link (20); comparing a directory with a file gives 40 against 30, a
		// positive result.
		return Comparer<int>.Default.Compare(GetTypeOrder(x.ItemType), GetTypeOrder(y.ItemType));
	}

	private int GetTypeOrder(AlsaVia.IO.Compression.ArchiveItemType itemType)
	{
		switch (itemType)
		{
			case AlsaVia.IO.Compression.ArchiveItemType.Directory:
				return 40;

			case AlsaVia.IO.Compression.ArchiveItemType.File:
				return 30;

			case AlsaVia.IO.Compression.ArchiveItemType.Link:
				return 20;

			// Any other type value ranks 1, which puts it after Unknown (0) but before links.
			default:
				return 1;

			case AlsaVia.IO.Compression.ArchiveItemType.Unknown:
				return 0;
		}
	}
}
