using AlsaVia.FileSystem;
using System.IO;

// Opt out Visual Studio code analysis (StyleCop) information, warnings, and errors, applicable within this code file only.
#pragma warning disable 1591

namespace AlsaVia.IO.Compression
{
    // Helper tasks
    internal partial class ZipTransferEngine
    {
        public void ProcessOperation(ArchiveOperation operation, FileSetEnumerator source, string destinationPath, FileCopyType transferMethod, OverwriteMode actionOnExistingFiles)
        {
            _action = ToTransferAction(operation);
            foreach (FileSetSource set in source)
                RunTransfer(_action, set.List, destinationPath, transferMethod, _archive.Options.MultiFileMoveMode, _archive.Options.MultiFileLinkMode,
                     actionOnExistingFiles);
        }

        // Builds zip item collection.
        public ZipItemCollection GetItems(FileSetEnumerator source, ArchiveItemTypes itemTypes)
        {
            ZipItemCollection collection = new ZipItemCollection();
            _action = FileTransferType.List;
            foreach (FileSetSource set in source)
            {
                RunTransfer(
                    FileTransferType.List, set.List, null, FileCopyType.Copy,
                    FileModeMode.None, _archive.Options.MultiFileLinkMode, OverwriteMode.Overwrite);

                // The list is walked from the last entry to the first, so items are added to the
                // collection in reverse order of the transfer list.
                for (int i = ProcessedItems.Count - 1; i >= 0; i--)
                {
                    // Anything that is not a ZipItem is an internal error, not a skipped entry.
                    ZipItem zip = ProcessedItems[i].Item as ZipItem;

                    if (zip == null)
                        throw new ZipException("A ZipItem expected.", ArchiveProblemType.InternalError);

                    // Only items whose type is included in the requested item types are kept; an item
                    // type outside the mask is dropped silently.
                    if (((int)itemTypes & (int)zip.ItemType) != 0)
                        collection._Add(zip);
                }
            }

            return collection;
        }

        public void DeleteItems(ZipItem item, FileSetEnumerator source)
        {
            // The delete relies on the source set; the item (when given) is the one it starts from.
            _action = FileTransferType.Delete;
            foreach (FileSetSource set in source)
                RunTransfer(FileTransferType.Delete, set.List, null, FileCopyType.Copy,
                    FileModeMode.None, _archive.Options.MultiFileLinkMode, OverwriteMode.Overwrite);
        }

        public void ExtractItem(
            ZipItem item, string destinationPath, SearchMode searchMode, OverwriteMode actionOnExistingFiles)
        {
            // Extraction builds its own source set from the item's path.
            ProcessOperation(ArchiveOperation.Extract,
                new FileSetEnumerator(new TransferFileSetEnumerator(_archive.Options, item.Path, searchMode, ArchiveOperation.Extract, false)),
                destinationPath, FileCopyType.Copy, actionOnExistingFiles);
        }

        // Converts archive operation to region processing task.
        static FileTransferType ToTransferAction(ArchiveOperation operation)
        {
            // This switch must stay in step with ToArchiveOperation and the ZipSourceSet
            // constructor. An operation added in one place but not the others throws an internal
            // error at run time.
            switch (operation)
            {
                case ArchiveOperation.Add: return FileTransferType.Upload;
                case ArchiveOperation.Extract: return FileTransferType.Download;
                case ArchiveOperation.Delete: return FileTransferType.Delete;
                case ArchiveOperation.GetItems: return FileTransferType.List;

                default: throw new ZipException("Invalid operation ID.", ArchiveProblemType.InternalError);
            }
        }

        // Converts internal task to archive operation.
        static ArchiveOperation ToArchiveOperation(FileTransferType action)
        {
            switch (action)
            {
                case FileTransferType.Upload: return ArchiveOperation.Add;
                case FileTransferType.Download: return ArchiveOperation.Extract;
                case FileTransferType.Delete: return ArchiveOperation.Delete;
                case FileTransferType.List: return ArchiveOperation.GetItems;

                default: throw new ZipException("Invalid action.", ArchiveProblemType.InternalError);
            }
        }
    }
}
