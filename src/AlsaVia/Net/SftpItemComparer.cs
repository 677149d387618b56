using System;
using System.Diagnostics.CodeAnalysis;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    /// <summary>
    ///  Compares two <see cref="SftpItem"/> objects.
    /// </summary>
    [Obsolete("SftpItemComparer is deprecated. Use Rebex.IO.FileSystemItemComparer instead.")]
    public class SftpItemComparer : FileItemComparer
    {
        /// <summary>
        /// Maps each SFTP-specific sort kind to the general comparer kind with the same name.
        /// Undefined values throw, so an invalid enum value fails when the comparer is constructed.
        /// </summary>
        private static FileItemComparerType ConvertComparerType(SftpItemComparerType sftpItemComparerType)
        {
            switch (sftpItemComparerType)
            {
                case SftpItemComparerType.Name:
                    return FileItemComparerType.Name;
                case SftpItemComparerType.Size:
                    return FileItemComparerType.Size;
                case SftpItemComparerType.DateCreated:
                    return FileItemComparerType.DateCreated;
                case SftpItemComparerType.DateModified:
                    return FileItemComparerType.DateModified;
                case SftpItemComparerType.DateAccessed:
                    return FileItemComparerType.DateAccessed;
                case SftpItemComparerType.FileType:
                    return FileItemComparerType.FileType;
                default:
                    throw new InvalidOperationException(string.Format("Unsupported SftpItemComparerType comparison type '{0}'.", sftpItemComparerType));
            }
        }

        /// <summary>
        ///Constructs a new instance of <see cref="SftpItemComparer" /> class using the ordering method "Name" and ascending sort order.
        /// </summary>
        public SftpItemComparer()
        :   this(SftpItemComparerType.Name)
        {
        }

        /// <summary>
        ///Constructs a new instance of <see cref="SftpItemComparer" /> class using the ordering method specified in comparerType and ascending sort order.
        /// </summary>
        /// <param name="comparerType">The value indicating which property of the <see cref="SftpItem" /> class shall be used for comparison.</param>
        public SftpItemComparer(SftpItemComparerType comparerType)
        :   this(comparerType, SortingOrder.Ascending)
        {
        }

        /// <summary>
        /// Constructs a new instance of <see cref="SftpItemComparer" /> class using the ordering method specified in comparerType and sort order specified in sortOrder.
        /// </summary>
        /// <param name="comparerType">The value indicating which property of the <see cref="SftpItem" /> class shall be used for comparison.</param>
        /// <param name="sortOrder">The value indicating whether the sort order should be ascending or descending.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of externally visible methods", Justification = "False positive")]
        public SftpItemComparer(SftpItemComparerType comparerType, SortingOrder sortOrder)
        :   base(ConvertComparerType(comparerType), sortOrder)
        {
        }
    }
}
