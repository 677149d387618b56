using System;
using System.Collections;
using System.Collections.Generic;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// A list of file items, looked up by name or, with UsePath, by full path.
	/// </summary>
	public class FileItemCollection : IEnumerable<FileItem>
	{
		private readonly List<FileItem> items = new List<FileItem>();
		private bool usePath;

		/// <summary>Items are keyed by their Path when true, by their Name when false.</summary>
		public bool UsePath
		{
			get { return usePath; }
			set { usePath = value; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>The object to lock on for a consistent view of the list.</summary>
		public object SyncRoot
		{
			get { return items; }
		}

		public FileItem this[int index]
		{
			get { return items[index]; }
		}

		public FileItem this[string key]
		{
			get { int i = IndexOf(key); return i < 0 ? null : items[i]; }
		}

		/// <summary>Lets a derived collection refuse items of another kind.</summary>
		protected virtual void CheckItem(FileItem item)
		{
		}

		public void Add(FileItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			CheckItem(item);
			items.Add(item);
		}

		public void AddRange(IEnumerable<FileItem> collection)
		{
			foreach (FileItem item in collection)
				Add(item);
		}

		public bool Remove(FileItem item)
		{
			return items.Remove(item);
		}

		public bool Remove(string key)
		{
			int i = IndexOf(key);
			if (i < 0)
				return false;
			items.RemoveAt(i);
			return true;
		}

		public void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		public void Clear()
		{
			items.Clear();
		}

		public bool Contains(FileItem item)
		{
			return items.Contains(item);
		}

		public bool Contains(string key)
		{
			return IndexOf(key) >= 0;
		}

		public void CopyTo(Array array, int index)
		{
			((ICollection)items).CopyTo(array, index);
		}

		private int IndexOf(string key)
		{
			for (int i = 0; i < items.Count; i++)
				if ((usePath ? items[i].Path : items[i].Name) == key)
					return i;
			return -1;
		}

		public IEnumerator<FileItem> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
