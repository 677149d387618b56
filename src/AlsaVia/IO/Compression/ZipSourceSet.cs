/*
 * Builds the set of items an archive operation works on: the second constructor turns the
 * operation into a transfer type, hands it to ___ddLW with the source path and search mode, and
 * then applies case sensitivity from the options. The two overrides read their values from the
 * same options object.
 */
using AlsaVia.FileSystem;
// Opt out Visual Studio code analysis (StyleCop) information, warnings, and errors, applicable within this code file only.
#pragma warning disable 1591

namespace AlsaVia.IO.Compression
{
    internal class ZipSourceSet : ___ddEAC
    {
        /// <summary>
        /// Stays null when the TransferFileList constructor is used, and both property overrides
        /// read from it.
        /// </summary>
        private ZipArchiveOptions _options;

        public ZipSourceSet(TransferFileList fileSet)
            : base(fileSet)
        {
        }

        public ZipSourceSet(ZipArchiveOptions options, string sourcePath, SearchMode searchMode, ArchiveOperation operation, bool actionOnErrorRetry)
            : base(actionOnErrorRetry)
        {
            _options = options;

            switch (operation)
            {
                // Each archive operation maps to the same transfer type that ToTransferAction
                // gives, and any other value throws before case sensitivity is set.
                case ArchiveOperation.Add: ___ddLW(sourcePath, searchMode, FileTransferType.Upload); break;
                case ArchiveOperation.Extract: ___ddLW(sourcePath, searchMode, FileTransferType.Download); break;
                case ArchiveOperation.Delete: ___ddLW(sourcePath, searchMode, FileTransferType.Delete); break;
                case ArchiveOperation.GetItems: ___ddLW(sourcePath, searchMode, FileTransferType.List); break;

                default: throw new ZipException("Invalid operation ID.", ArchiveProblemType.InternalError);
            }

            ___ddZ3.IsCaseSensitive = options.___ddMYK;
        }

        protected override char[] ___ddYDC { get { return _options.___ddQYK; } }

        protected override string ___ddXDC { get { return _options.___ddS9K; } }
    }
}
