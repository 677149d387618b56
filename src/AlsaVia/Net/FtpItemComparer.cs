/*
 * A sort comparer for FTP items that maps the older FTP comparison kinds onto the general file
 * comparer's kinds. It hands the result, with the sort order, to the base class. The defaults are
 * by name, ascending.
 */
using AlsaVia.FileSystem;
using System;

namespace AlsaVia.Net
{
	[Obsolete("FtpItemComparer is deprecated. Use Rebex.IO.FileSystemItemComparer instead.", false)]
	public class FtpItemComparer : FileItemComparer
	{
		public FtpItemComparer() : this(FtpItemComparerType.Name)
		{
		}

		public FtpItemComparer(FtpItemComparerType comparerType) : this(comparerType, SortingOrder.Ascending)
		{
		}

		public FtpItemComparer(FtpItemComparerType comparerType, SortingOrder sortOrder) : base(FtpItemComparer.ConvertItemComparerType(comparerType), sortOrder)
		{
		}

		/// <summary>
		/// Date maps to DateModified; the others keep their names. Any other value, including an
		/// undefined integer cast to the enum, throws InvalidOperationException while the comparer
		/// is being built.
		/// </summary>
		private static FileItemComparerType ConvertItemComparerType(FtpItemComparerType ftpItemComparerType)
		{
			switch (ftpItemComparerType)
			{
			case FtpItemComparerType.Name:
				return FileItemComparerType.Name;
			case FtpItemComparerType.Size:
				return FileItemComparerType.Size;
			case FtpItemComparerType.Date:
				return FileItemComparerType.DateModified;
			case FtpItemComparerType.FileType:
				return FileItemComparerType.FileType;
			default:
				throw new InvalidOperationException(string.Format("Unsupported FtpItemComparerType comparison type '{0}'.", ftpItemComparerType));
			}
		}
	}
}
