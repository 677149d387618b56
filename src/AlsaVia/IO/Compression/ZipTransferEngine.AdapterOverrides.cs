/*
 * Connects the generic file-transfer base to a ZIP archive: uploads add files as entries,
 * downloads extract entries to disk, deletes remove entries, and listing enumerates archive items.
 * The shared _action field is set by ProcessOperation, GetItems or DeleteItems before RunTransfer,
 * and it decides filtering, delete flags and how events are labelled. Base errors become
 * ZipException with a problem type, while per-file access and IO failures become
 * BatchItemException. Problem and progress reports reach the archive's own events only when
 * handlers are attached, and the base's traversal, transfer and delete events are switched off.
 */
using AlsaVia.FileSystem;
using System;
using System.IO;
using System.Collections.Generic;
using AlsaVia.Threading;

// Opt out Visual Studio code analysis (StyleCop) information, warnings, and errors, applicable within this code file only.
#pragma warning disable 1591

namespace AlsaVia.IO.Compression
{
    // Manager Engine
    internal partial class ZipTransferEngine : BaseFileTransferAdapter
    {
        private ZipArchive _archive;
        /// <summary>
        /// Read by EnumerateItems, DeleteItem, OnProblemDetected and OnStep, so it must be set
        /// before a transfer starts. ExtractItem sets it through ProcessOperation.
        /// </summary>
        private FileTransferType _action;

        public ZipTransferEngine(ZipArchive archive)
        {
            _archive = archive;
        }

        protected override Exception CreateOperationException(string text)
        {
            return new ZipException(text, ArchiveProblemType.ItemNotFound);
        }

        protected override Exception CreateTransferException(string text, Exception sourceExcept, FileTransferIssueType type)
        {
            // Only FileExists keeps its own problem type, and every other issue type becomes
            // CannotProcessFile.
            return new ZipException(text, sourceExcept, type == FileTransferIssueType.FileExists ? ArchiveProblemType.FileExists : ArchiveProblemType.CannotProcessFile, null, null);
        }

        protected override bool ChecksumsMatch(FileItem source, FileItem destination)
        {
            // Handles both directions. When adding, source is the local file and destination the
            // entry; when extracting, source is not local, so the roles are swapped.
            LocalFileItem localItem = source as LocalFileItem;
            ZipItem zipItem = destination as ZipItem;
            if (localItem == null)
            {
                // Extracting: the archive item is the source.
                localItem = destination as LocalFileItem;
                zipItem = source as ZipItem;
            }
            // Both sides must be files rather than directories, or the check throws instead of
            // returning false.
            if (localItem == null || localItem.IsDirectory)
                throw new ZipException("Invalid local item to calculate a checksum.", ArchiveProblemType.InternalError);

            if (zipItem == null || zipItem.IsDirectory)
                throw new ZipException("Invalid zip item to calculate a checksum.", ArchiveProblemType.InternalError);

            // The CRC-32 of the whole local file is compared with the CRC stored on the entry, so
            // equal content gives true without decompressing the entry.
            Crc32 crc = new Crc32();
            using (FileStream fs = File.OpenRead(localItem.FullPath))
                crc.UpdateFromStream(fs);
            return zipItem.Crc32 == crc.Value;
        }

        protected override FileItem GetItem(string path)
        {
            // Search item by path.
            return _archive.GetItemCore(path, false);
        }

        protected override IEnumerable<FileItem> EnumerateItems(string directoryPath)
        {
            ZipItemCollection items = _archive.GetItemsInDirectory(directoryPath);
            // The items are copied into a new list, filtered only while _action is Download.
            List<FileItem> list = new List<FileItem>();
            for (int i = 0; i < items.Count; i++)
            {
                // Items that cannot be extracted are skipped when the options say so; otherwise
                // extracting them fails.
                if (_action == FileTransferType.Download && !items[i].InternalItem.CanExtract(true) &&
                    _archive.Options.UnsupportedFeatureExtractMode == ArchiveUnsupportedFeatureExtractMode.SkipAll)
                    continue;
                list.Add(items[i]);
            }
            return list;
        }

        protected override void CreateDirectory(string destinationPath)
        {
            // Creates a directory entry inside the archive, not on disk, with commit deferred.
            _archive.CreateDirectoryCore(destinationPath, null, CommitMode.Deferred);
        }

        protected override long UploadFile(FileItem source, FileItem destination, string sourcePath, string destinationPath, bool notify)
        {
            try
            {
                // When notify is set, the destination must be an existing file entry, which is
                // deleted before the new entry is added in its place.
                if (notify)
                {
                    ZipItem zip = destination as ZipItem;
                    if (zip == null || zip.IsDirectory)
                        throw new ZipException("Invalid item to compress.", ArchiveProblemType.InternalError);

                    _archive.DeleteEntry(zip, false);
                }

                // The comparison is ordinal, so it matches only when the full path has exactly the
                // same casing as FilePath.
                if (string.Equals(System.IO.Path.GetFullPath(sourcePath), _archive.FilePath, StringComparison.Ordinal))
                    throw new ZipException("Cannot add the file that represents the ZIP archive itself.", ArchiveProblemType.InvalidPath);

                // The byte count comes from AddFileEntry. The progress args put the archive path
                // first and the local path second.
                return _archive.AddFileEntry(
                    sourcePath, destinationPath, ZipProgressChangedEventArgs.Create(ArchiveOperation.Add, destinationPath, sourcePath, source.Length, source.LastWriteTime));
            }
            catch (UnauthorizedAccessException inner)
            {
                // The archive path is named in the message, and the original exception becomes the
                // inner one.
                throw new BatchItemException(string.Format(BaseFileTransferAdapter.FormatCulture, "Cannot add file ('{0}'). " + inner.Message,
                                                  destinationPath), inner);
            }
            catch (IOException inner)
            {
                throw new BatchItemException(string.Format(BaseFileTransferAdapter.FormatCulture, "Cannot add file ('{0}'). " + inner.Message,
                                                  destinationPath), inner);
            }
        }

        protected override long DownloadFile(FileItem source, FileItem destination, string sourcePath, string destinationPath, bool notify)
        {
            long processedByteCount;

            try
            {
                ZipItem zip = source as ZipItem;
                if (zip == null || zip.IsDirectory)
                    throw new ZipException("Invalid item to extract.", ArchiveProblemType.InternalError);

                // The progress args keep the same order as in UploadFile: the archive path (here
                // the source) first, then the local path.
                processedByteCount = _archive.ExtractToFile(
                    zip, destinationPath, ZipProgressChangedEventArgs.Create(ArchiveOperation.Extract, sourcePath, destinationPath, zip.Length, zip.LastWriteTime));
            }
            catch (UnauthorizedAccessException inner)
            {
                // The message names the archive path, because for extraction that is the source.
                throw new BatchItemException(string.Format(BaseFileTransferAdapter.FormatCulture, "Cannot extract file ('{0}'). " + inner.Message,
                                                  sourcePath), inner);
            }
            catch (IOException inner)
            {
                throw new BatchItemException(string.Format(BaseFileTransferAdapter.FormatCulture, "Cannot extract file ('{0}'). " + inner.Message,
                                                  sourcePath), inner);
            }
            catch (ZipException inner)
            {
                // In case of encrypted ZIP item, a wrong password will cause inner exception that reflects signing error.
                if (inner.ProblemType == ArchiveProblemType.CorruptedArchive ||
                    inner.ProblemType == ArchiveProblemType.IncorrectPasswordOrCorruptedData ||
                    inner.ProblemType == ArchiveProblemType.CrcCheckFailed)
                {
                    // Only corrupt data, a wrong password or a failed CRC become per-item batch
                    // errors.
                    throw new BatchItemException(string.Format(BaseFileTransferAdapter.FormatCulture, "Cannot extract file ('{0}'). " + inner.Message,
                                                      sourcePath), inner);
                }

                // Any other ZipException is rethrown unchanged, including the InternalError raised
                // above for a directory or non-zip source.
                throw;
            }

            return processedByteCount;
        }

        protected override void DeleteItem(FileItem source, string destinationPath)
        {
            ZipItem item = source as ZipItem;
            if (item == null)
                throw new ZipException("Invalid item to extract.", ArchiveProblemType.InternalError);

            // The second argument is true only while the operation is a Delete.
            _archive.DeleteEntry(item, _action == FileTransferType.Delete);
        }

        protected override void OnProblemDetected(FileProblemArgs failureInfo, FileItem source, FileItem destination)
        {
            // The problem event is raised only when a handler is set; otherwise failureInfo keeps
            // the action it already had. A missing source or destination is reported with size -1
            // and DateTime.MinValue.
            if (_archive.HasProblemDetectedHandler)
            {
                long sourceSize, destinationSize;
				DateTime sourceTime = DateTime.MinValue, destinationTime = DateTime.MinValue;
                // Null when the failure was not a ZipException; it is passed to the event as is.
                ZipException itemEx = failureInfo.Exception as ZipException;

                if (source == null)
                {
                    sourceSize = -1;
                    sourceTime = DateTime.MinValue;
                }
                else
                {
                    // A directory reports size 0, and a missing LastWriteTime becomes
                    // DateTime.MinValue.
                    sourceSize = source.IsDirectory ? 0 : source.Length;
                    sourceTime = source.LastWriteTime ?? DateTime.MinValue;
                }

                if (destination == null)
                {
                    destinationSize = -1;
                    destinationTime = DateTime.MinValue;
                }
                else
                {
                    destinationSize = destination.IsDirectory ? 0 : destination.Length;
                    destinationTime = destination.LastWriteTime ?? DateTime.MinValue;
                }

                // The operation is derived from _action, and the invalid name characters from
                // failureInfo are passed through for the handler.
                ZipProblemDetectedEventArgs e = new ZipProblemDetectedEventArgs(itemEx, failureInfo,
                    ToArchiveOperation(_action), sourceSize, sourceTime, destinationSize, destinationTime,
                    failureInfo.InvalidFileNameChars);

                // Invoke the event.
                _archive.ReportEvent(new AlsaVia.Threading.EventCallback<ZipProblemDetectedEventArgs>(_archive.OnProblemDetected), e);

                // The handler's choice flows back to the base through failureInfo. e.Action is
                // cast directly, so its numeric values are taken as BatchProblemReactions.
                failureInfo.Reaction = (BatchProblemReactions) e.Action;
                failureInfo.NewName = e.NewName;
            }
        }

        protected override void OnStep(TransferEntry entry)
        {
            // The base step runs first, whether or not anyone listens for progress.
            base.OnStep(entry);

            // The states are cast straight to ArchiveOperationStep, so the two enums must share
            // values.
            if (_archive.HasProgressChangedHandler && Enum.IsDefined(typeof(ArchiveOperationStep), (int)entry.State))
            {
                ArchiveOperationStep step = (ArchiveOperationStep) entry.State;

                // Raise event to support progress monitoring.
                long processedBytes = 0;
                // Only finished, deleted or failed steps carry the archive's CurrentBytes; every
                // other step reports 0. For example, a FileProcessed step reports CurrentBytes,
                // while a step outside these three reports 0.
                if (step == ArchiveOperationStep.FileProcessed ||
                    step == ArchiveOperationStep.FileDeleted ||
                    step == ArchiveOperationStep.FileProcessingFailed)
                {
                    processedBytes = _archive.CurrentBytes;
                }

                // For Add the archive-side path is the destination, and for other actions it is
                // the source. Either way, the archive path goes first, matching the order used by
                // ZipProgressChangedEventArgs.Create.
                bool upload = _action == FileTransferType.Upload;
                // Directory items report length 0. The file and byte totals come from the base
                // class counters.
                ZipProgressChangedEventArgs e =
                    new ZipProgressChangedEventArgs(ToArchiveOperation(_action), step, upload ? entry.DestinationPath : entry.SourcePath,
                        upload ? entry.SourcePath : entry.DestinationPath, entry.Item.IsDirectory ? 0 : entry.Item.Length, entry.Item.LastWriteTime,
                        processedBytes, FilesTotal, FilesProcessed, FilesTransferred, BytesTotal, BytesTransferred);
                // Progress goes through ReportProgressEvent, while problems go through
                // ReportEvent.
                _archive.ReportProgressEvent(new AlsaVia.Threading.EventCallback<ZipProgressChangedEventArgs>(_archive.OnProgressChanged), e);
            }
        }

        // We need not to perform these actions at times when we move items.

        protected override object UserState { get { return null; } }

        /// <summary>
        /// With the base's traversal, transfer and delete events off, progress reaches callers only
        /// through OnStep. The raise methods below throw NotSupportedException if they are called.
        /// </summary>
        protected override bool TraversalEventsEnabled { get { return false; } }

        protected override bool TransferEventsEnabled { get { return false; } }

        protected override bool DeleteEventsEnabled { get { return false; } }

        protected override void RaiseTraversing(object vSource)
        {
            throw new NotSupportedException();
        }

        protected override void RaiseTransferProgress(object value)
        {
            throw new NotSupportedException();
        }

        protected override void RaiseDeleteProgress(object value)
        {
            throw new NotSupportedException();
        }
    }
}
