/*
 * Builds the list of archive paths for one ZIP operation. The constructor maps the operation to
 * its transfer type and passes the path and traversal mode to the base class through method_1. The
 * overrides take separators and the root path from the stored options.
 */
namespace AlsaVia.Compression
{
	internal class ZipArchiveFileSet : TransferFileListBase
	{
		public ZipArchiveFileSet(AlsaVia.FileSystem.TransferFileList fileSet) : base(fileSet)
		{
		}

		public ZipArchiveFileSet(ZipArchiveOptions options, string path, AlsaVia.FileSystem.SearchMode traversalMode, ArchiveOperation operation, bool flag) : base(flag)
		{
			this.options = options;
			// An unknown operation throws before any list exists. Case sensitivity is copied from
			// the options only after method_1 has built the list.
			switch (operation)
			{
			case ArchiveOperation.Add:
				this.method_1(path, traversalMode, AlsaVia.FileSystem.FileTransferType.Copy);
				break;
			case ArchiveOperation.Extract:
				this.method_1(path, traversalMode, AlsaVia.FileSystem.FileTransferType.Download);
				break;
			case ArchiveOperation.Delete:
				this.method_1(path, traversalMode, AlsaVia.FileSystem.FileTransferType.Delete);
				break;
			case ArchiveOperation.GetItems:
				this.method_1(path, traversalMode, AlsaVia.FileSystem.FileTransferType.Select);
				break;
			default:
				throw new ZipException("Invalid operation ID.", ArchiveProblemType.InternalError);
			}
			this.FileSet_0.IsCaseSensitive = options.CaseSensitive;
		}

		protected override char[] DirectorySeparatorChars
		{
			get
			{
				return this.options.DirectorySeparators;
			}
		}

		protected override string RootPath
		{
			get
			{
				return this.options.RootPath;
			}
		}

		private ZipArchiveOptions options;
	}
}
