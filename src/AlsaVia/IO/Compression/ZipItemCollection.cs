using System;
using System.Collections.Generic;
using System.Collections;

namespace AlsaVia.IO.Compression
{
	/// <summary>
	/// Represents collection of Zip archive entries.
	/// </summary>
	public class ZipItemCollection : ArchiveItemCollection, IList<ZipItem>
	{
		#region Constructors

		/// <summary>
		/// Creates a new instance of ZipItemCollection class.
		/// </summary>
		protected internal ZipItemCollection()
			: base()
		{
		}
		/// <summary>
		/// Creates a new instance of ZipItemCollection class.
		/// </summary>
		/// <param name="capacity">Number of items this collection can initially hold.</param>
		/// <exception cref="ArgumentOutOfRangeException"/>
		protected internal ZipItemCollection(int capacity)
			: base(capacity)
		{
		}
		/// <summary>
		/// Creates a new instance of ZipItemCollection class.
		/// </summary>
		/// <param name="collection">Items to insert into this collection.</param>
		/// <exception cref="ArgumentNullException"/>
		private ZipItemCollection(IEnumerable<ArchiveItem> collection)
			: base(collection)
		{
		}
		/// <summary>
		/// Creates a new instance of ZipItemCollection class.
		/// </summary>
		/// <param name="item">Single item to insert into this collection.</param>
		/// <exception cref="ArgumentNullException"/>
		protected internal ZipItemCollection(ZipItem item)
			: base(item)
		{
		}

		#endregion

		#region Operations

		/// <summary>
		/// A null comparer falls back to the default ordering.
		/// </summary>
		public void Sort(IComparer<ZipItem> comparer)
		{
			if (comparer == null)
			{
				Sort();
				return;
			}
			base.Sort(new ComparerAdapter<ZipItem>(comparer));
		}

		#endregion

		#region Infrastructure

		public new int IndexOf(ZipItem item)
		{
			return Items.IndexOf(item);
		}

		public new ZipItem this[int index]
		{
			get
			{
				return (ZipItem)Items[index];
			}
		}

		public new bool Contains(ZipItem item)
		{
			return Items.Contains(item);
		}
		public void CopyTo(ZipItem[] array, int arrayIndex)
		{
			Items.CopyTo(array, arrayIndex);
		}

		public new IEnumerator<ZipItem> GetEnumerator()
		{
			return AlsaVia.EnumeratorAdapter.AsTypedEnumerator<ZipItem>(Items.GetEnumerator());
		}

		#region IList<ZipItem> Members

		/// <summary>
		/// The list is read-only through IList and ICollection; the members that would change it
		/// throw.
		/// </summary>
		void IList<ZipItem>.Insert(int index, ZipItem item)
		{
			throw new NotSupportedException("Collection is read-only.");
		}
		void IList<ZipItem>.RemoveAt(int index)
		{
			throw new NotSupportedException("Collection is read-only.");
		}
		ZipItem IList<ZipItem>.this[int index]
		{
			get
			{
				return (ZipItem)Items[index];
			}
			set
			{
				throw new NotSupportedException("Collection is read-only.");
			}
		}

		#endregion

		#region ICollection<ZipItem> Members

		void ICollection<ZipItem>.Add(ZipItem item)
		{
			throw new NotSupportedException("Collection is read-only.");
		}
		void ICollection<ZipItem>.Clear()
		{
			throw new NotSupportedException("Collection is read-only.");
		}
		bool ICollection<ZipItem>.Remove(ZipItem item)
		{
			throw new NotSupportedException("Collection is read-only.");
		}

		#endregion

		/// <summary>
		/// Makes a new collection over the same item objects; the items are not copied.
		/// </summary>
		internal new ZipItemCollection Clone()
		{
			return new ZipItemCollection(Items);
		}

		#endregion
	}
}
