using AlsaVia.FileSystem;
using System.IO;

// Opt out Visual Studio code analysis (StyleCop) information, warnings, and errors, applicable within this code file only.
#pragma warning disable 1591

namespace AlsaVia.IO.Compression
{
    // Helper tasks
    internal partial class ZipTransferEngine
    {
        public void ProcessOperation(ArchiveOperation operation, ___ddHAC source, string destinationPath, FileCopyType transferMethod, OverwriteMode actionOnExistingFiles)
        {
            ___ddRGC(ToTransferAction(operation), source, destinationPath, transferMethod, _archive.Options.MultiFileMoveMode, _archive.Options.MultiFileLinkMode,
                     actionOnExistingFiles, null);
        }

        // Builds zip item collection.
        public ZipItemCollection GetItems(___ddHAC source, ArchiveItemTypes itemTypes)
        {
            ___ddRGC(
                FileTransferType.List, source, null, FileCopyType.Copy, 
                FileModeMode.None, _archive.Options.MultiFileLinkMode, OverwriteMode.Overwrite, null);

            ZipItemCollection collection = new ZipItemCollection();

            // The list is walked from the last entry to the first, so items are added to the
            // collection in reverse order of the transfer list.
            for (int i = ___ddUEC.Count - 1; i >= 0; i--)
            {
                ___ddJAC item = ___ddUEC[i].___ddPB;
                // For a link, the target item is taken instead of the link itself. Anything that
                // is not a ZipItem is an internal error, not a skipped entry.
                ZipItem zip = (item.IsLink ? item.___ddBEC : item.___ddPB) as ZipItem;

                if (zip == null)
                    throw new ZipException("A ZipItem expected.", ArchiveProblemType.InternalError);

                // Only items whose type is included in the requested item types are kept; an item
                // type outside the mask is dropped silently.
                if (___ddFXK.___ddTYK(itemTypes, zip.ItemType))
                    collection.___ddT0(zip);
            }

            return collection;
        }

        public void DeleteItems(ZipItem item, ___ddHAC source)
        {
            // When item is null, the delete runs with no local item and relies on the source set
            // alone.
            ___ddRGC(FileTransferType.Delete, source, null, FileCopyType.Copy, 
                FileModeMode.None, _archive.Options.MultiFileLinkMode, OverwriteMode.Overwrite, 
                item != null ? CreateLocalItem(item) : null);
        }

        public void ExtractItem(
            ZipItem item, string destinationPath, SearchMode searchMode, OverwriteMode actionOnExistingFiles)
        {
            // Normalize the path name of a directory by appending '.'.
            string sourcePath = item.IsDirectory ? Path.Combine(item.Path, ".") : item.Path;

            // Extraction builds its own source set with retry-on-error turned off. The item itself
            // is also passed as the local item, so the job starts from that entry.
            ___ddRGC(
                FileTransferType.Download,
                new ___ddHAC(new ZipSourceSet(_archive.Options, sourcePath, searchMode, ArchiveOperation.Extract, false)),
                destinationPath, FileCopyType.Copy,
                FileModeMode.None, _archive.Options.MultiFileLinkMode, actionOnExistingFiles, CreateLocalItem(item));
        }

        // Creates a new local item that represents ZipItem.
        ___ddJAC CreateLocalItem(ZipItem zipItem)
        {
            return new ___ddJAC(zipItem, zipItem.Name, zipItem.Path);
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
