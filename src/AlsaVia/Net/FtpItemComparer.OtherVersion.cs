/*
 * Maps the FTP-specific comparer options onto FileSystemItemComparer, defaulting to ascending name
 * order and passing the sort order through to the base class.
 */
using System;
using AlsaVia.IO;

namespace AlsaVia.Net
{
	[Obsolete("FtpItemComparer is deprecated. Use AlsaVia.IO.FileSystemItemComparer instead.", false)]
	public class FtpItemComparer : FileSystemItemComparer
	{
		public FtpItemComparer() : this(FtpItemComparerType.Name)
		{ }

		public FtpItemComparer(FtpItemComparerType comparerType) : this(comparerType, SortingOrder.Ascending)
		{ }

		public FtpItemComparer(FtpItemComparerType comparerType, SortingOrder sortOrder)
			: base(ToFileSystemComparerType(comparerType), sortOrder)
		{ }

		/// <summary>
		/// Size maps to Length and Date to LastWriteTime. Any undefined value throws
		/// InvalidOperationException while the comparer is being constructed.
		/// </summary>
		private static FileSystemItemComparerType ToFileSystemComparerType(FtpItemComparerType comparerType)
		{
			switch (comparerType)
			{
				case FtpItemComparerType.Name:
					return FileSystemItemComparerType.Name;
				case FtpItemComparerType.Size:
					return FileSystemItemComparerType.Length;
				case FtpItemComparerType.Date:
					return FileSystemItemComparerType.LastWriteTime;
				case FtpItemComparerType.FileType:
					return FileSystemItemComparerType.FileType;
				default:
					throw new InvalidOperationException(string.Format("Unsupported FtpItemComparerType comparison type '{0}'.", comparerType));
			}
		}
	}
}
