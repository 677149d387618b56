using System;
using System.Collections;
using System.Collections.Generic;
using AlsaVia.Net;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// The properties a FileItemComparer sorts by.
	/// </summary>
	public enum FileItemComparerType
	{
		Name,
		Size,
		DateCreated,
		DateModified,
		DateAccessed,
		FileType
	}

	/// <summary>
	/// Compares two file items by one property (FileType puts directories first), in ascending or
	/// descending order; items equal on that property are ordered by name.
	/// </summary>
	public class FileItemComparer : IComparer<FileItem>, IComparer
	{
		private readonly FileItemComparerType comparerType;
		private readonly SortingOrder sortOrder;

		public FileItemComparer(FileItemComparerType comparerType, SortingOrder sortOrder)
		{
			this.comparerType = comparerType;
			this.sortOrder = sortOrder;
		}

		public int Compare(FileItem x, FileItem y)
		{
			if (x == null || y == null)
				return x == null ? (y == null ? 0 : -1) : 1;
			int result;
			switch (comparerType)
			{
				case FileItemComparerType.Size: result = x.Length.CompareTo(y.Length); break;
				case FileItemComparerType.DateCreated: result = Nullable.Compare(x.CreationTime, y.CreationTime); break;
				case FileItemComparerType.DateModified: result = Nullable.Compare(x.LastWriteTime, y.LastWriteTime); break;
				case FileItemComparerType.DateAccessed: result = Nullable.Compare(x.LastAccessTime, y.LastAccessTime); break;
				case FileItemComparerType.FileType: result = Rank(x).CompareTo(Rank(y)); break;
				default: result = 0; break;
			}
			if (result == 0)
				result = string.CompareOrdinal(x.Name, y.Name);
			return sortOrder == SortingOrder.Descending ? -result : result;
		}

		int IComparer.Compare(object x, object y)
		{
			return Compare(x as FileItem, y as FileItem);
		}

		private static int Rank(FileItem item)
		{
			return item.IsDirectory ? 0 : item.IsLink ? 1 : 2;
		}
	}
}
