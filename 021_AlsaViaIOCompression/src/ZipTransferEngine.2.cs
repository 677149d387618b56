using AlsaVia.FileSystem;
using System;
using System.IO;

// Opt out Visual Studio code analysis (StyleCop) information, warnings, and errors, applicable within this code file only.
#pragma warning disable 1591

namespace AlsaVia.IO.Compression
{
    // Manager Engine
    internal partial class ZipTransferEngine : BaseFileTransferAdapter
    {
        private ZipArchive _archive;

        public ZipTransferEngine(ZipArchive archive)
        {
            _archive = archive;
        }

        /// <summary>
        /// The engine reports these capabilities to the base class: no move, copy or link,
        /// extraction is supported, and appending to items is not.
        /// </summary>
        protected override Nullable<int> PreferredChecksumIndex { get { return 1; } }
        protected override bool ___ddNGC { get { return false; } }      // The engine does not support to move, copy, or link items.
        protected override bool ___ddEHC { get { return true; } }       // The engine support item extraction. (provides item data)
        protected override bool ___ddHHC { get { return false; } }      // The engine does not support to append data to items.
        protected override string ___ddMGC { get { return _archive.FilePath; } }

        protected override string ___ddVAC(string path)
        {
            return "Cannot add the file that represents the ZIP archive itself.";
        }

        protected override string NormalizePath(string path)
        {
            // A path that trims down to nothing, such as the archive root, becomes a single
            // directory separator, so the root still has a non-empty name.
            string normalizedPath = _archive.___ddFM(path).TrimEnd(___ddYDC);
            return normalizedPath.Length == 0 ? ForwardSlashChar.ToString() : normalizedPath;
        }

        protected override void BeginOperation()
        {
            _archive.___ddH5K();
        }

        protected override Exception TranslateAbortException(Exception sourceExcept)
        {
            if (sourceExcept == null)
                return null;

            // Only a cancellation wrapped as the inner exception is surfaced, as a new
            // ZipException. Every other exception returns null.
            ZipException cancelEx = sourceExcept.InnerException as ZipException;
            if (cancelEx != null && cancelEx.ProblemType == ArchiveProblemType.OperationCanceled)
                return new ZipException(cancelEx.Message, cancelEx);

            return null;
        }

        protected override bool ChecksumsMatch(___ddJAC source, ___ddJAC destination)
        {
            LocalItem localItem = source.___ddPB as LocalItem;
            if (localItem == null || localItem.IsDirectory)
                throw new ZipException("Invalid local item to calculate a checksum.", ArchiveProblemType.InternalError);

            ZipItem zipItem = destination.___ddPB as ZipItem;
            if (zipItem == null || zipItem.IsDirectory)
                throw new ZipException("Invalid zip item to calculate a checksum.", ArchiveProblemType.InternalError);

            // The checksum comparison is valid only between a local file and a zip file entry;
            // directories on either side throw an internal error.
            return zipItem.Crc32 == localItem.ComputeCrc32();
        }

        protected override ___ddJAC GetItemOrLink(string path, bool sourcePath, ___ddJAC linkItem)
        {
            throw new ZipException("ResolveLink method not supported.", ArchiveProblemType.InternalError);
        }

        protected override ___ddJAC GetItem(string path, ___ddJAC linkItem)
        {
            // Search item by path.
            ZipItem zipItem = _archive.___ddWAC(path, false);

            if (zipItem == null)
                return null;

            // With no link context, or when the link item passes the ___ddAEC check, the found
            // item is returned as is. Otherwise the linked ZipItem is returned only if its
            // ___ddKXK equals the found item's, and null signals no match.
            if (linkItem == null || linkItem.___ddAEC)
                return new ___ddJAC(zipItem, zipItem.Name, path);

            ZipItem zip = linkItem.___ddPB as ZipItem;
            if (zip == null)
                throw new ZipException("Invalid item.", ArchiveProblemType.InternalError);

            return zip.___ddKXK == zipItem.___ddKXK ? new ___ddJAC(zip, zip.Name, path) : null;
        }

        protected override int EnumerateItems(___ddKAC transferTask, bool addItemsToActiveRegion)
        {
            ZipItemCollection items = _archive.___ddOCM(transferTask.___ddUDC);

            if (addItemsToActiveRegion)
            {
                // The active region is saved before the loop and restored in finally, because
                // ___ddRAC and ___ddVEC.___ddF change it for each unsupported item.
                ___ddC region = ___ddVEC.___ddHD();
                try
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        // Items that cannot be extracted are reported and skipped, with continue,
                        // so they are never added to the region. The options decide whether the
                        // problem handler throws or skips.
                        if (___ddAE && !items[i].___ddN9K.___ddQ7K(true))
                        {
                            // An item that cannot be extracted.
                            string itemPath = ___ddRAC(transferTask.___ddUDC, items[i].Name, true);
                            string destinationPath = ___ddRAC(transferTask.___ddXD, items[i].Name, false);
                            ___ddVEC.___ddF(items[i], itemPath, destinationPath);

                            Exception ex = CreateTransferException(string.Format(BaseFileTransferAdapter.FormatCulture, "Item cannot be extracted ('{0}'). Item type or compression method or encryption method is not supported.", 
                                itemPath), null, ActionRequiredReason.FileNotSupported);

                            BatchProblemReactions actionOptions;
                            switch (_archive.Options.UnsupportedFeatureExtractMode)
                            {
                                case ArchiveUnsupportedFeatureExtractMode.ThrowException:
                                    actionOptions = BatchProblemReactions.Fail;
                                    break;

                                case ArchiveUnsupportedFeatureExtractMode.SkipAll:
                                    actionOptions = BatchProblemReactions.Skip;
                                    break;

                                default:
                                    throw new ZipException("Invalid ArchiveUnsupportedFeatureExtractMode.", ArchiveProblemType.InternalError);
                            }

                            BatchProblemReactions unused;
                            ___ddQBC(ex, ActionRequiredReason.ItemNotSupported, transferTask.___ddPB, null,
                                     actionOptions, BatchProblemReactions.Skip, out unused);

                            continue;
                        }

                        // Directories and links are always added. Files are added only when their
                        // path fully matches the task's file set.
                        if (items[i].IsDirectory || items[i].IsLink ||
                            transferTask.___ddREC.___ddMAC(items[i].Path, ___ddWEC, FileSetMatchMode.MatchFull))
                        {
                            // Adds the item to a region to permit skipping during internal processing.
                            ___ddWCC(transferTask, CreateLocalItem(items[i]));
                        }
                    }
                }
                finally
                {
                    ___ddVEC = region;
                }
            }

            // The returned count covers every item found, including unsupported items that were
            // skipped.
            return items.Count;
        }

        protected override char ForwardSlashChar { get { return Path.DirectorySeparatorChar; } }

        protected override char BackslashChar { get { return Path.AltDirectorySeparatorChar; } }

        protected override char[] InvalidNameChars { get { return _archive.Options.___ddPE; } }

        protected override bool IsRecheckRequired()
        {
            return true;
        }

        protected override Exception CreateOperationException(string text)
        {
            return new ZipException(text);
        }

        protected override Exception ___ddXAC(string text)
        {
            return new ZipException(text, ArchiveProblemType.ItemNotFound);
        }

        protected override Exception CreateTransferException(string text, Exception sourceExcept, ActionRequiredReason type)
        {
            return new ZipException(text, sourceExcept, type, ___ddVEC.___ddBB, ___ddVEC.___ddZA);
        }

        protected override void CreateDirectory(string destinationPath)
        {
            // In file-and-directory mode an empty directory is always created. Otherwise it is
            // skipped when the active task's item is a file.
            if (_archive.Options.___ddLDM)
            {
                // File and Directory mode, create empty directory.
                _archive.___ddG6C(destinationPath, ___ddVEC.___ddZA, ___ddU5K.___ddY0B);
            }
            else
            {
                ___ddKAC activeTask = ___ddQGC();

                // Create the directory unless the processing task implies files.
                if (activeTask == null || !activeTask.___ddPB.IsFile)
                    _archive.___ddG6C(destinationPath, ___ddVEC.___ddZA, ___ddU5K.___ddY0B);
            }
        }

        protected override long UploadFile(___ddJAC source, ___ddJAC destination, string sourcePath, string destinationPath, bool notify)
        {
            try
            {
                // When notify is set, the existing file entry is removed first (the false flag)
                // before the new data is compressed into it.
                if (notify)
                {
                    ZipItem zip = destination.___ddPB as ZipItem;
                    if (zip == null || zip.IsDirectory)
                        throw new ZipException("Invalid item to compress.", ArchiveProblemType.InternalError);

                    _archive.___ddF6K(zip, false);
                }

                return _archive.___ddHBM(
                    sourcePath, destinationPath, new ZipProgressChangedEventArgs(ArchiveOperation.Add,
                    ArchiveOperationStep.FileDataBlockProcessed, destinationPath, sourcePath, source.Length, source.LastWriteTime,
                    0, ___ddVEC.___ddQB, ___ddVEC.___ddVB, ___ddVEC.___ddWB, ___ddVEC.___ddRB, ___ddVEC.___ddYD));
            }
            catch (UnauthorizedAccessException inner)
            {
                throw new BatchItemException(string.Format(BaseFileTransferAdapter.FormatCulture, "Cannot add file ('{0}'). " + inner.Message,
                                                  destinationPath), inner);
            }
            catch (IOException inner)
            {
                throw new BatchItemException(string.Format(BaseFileTransferAdapter.FormatCulture, "Cannot add file ('{0}'). " + inner.Message,
                                                  destinationPath), inner);
            }
        }

        protected override long UploadFile(___ddJAC source, ___ddJAC destination, string sourcePath, string destinationPath, long offset, long size)
        {
            throw new ZipException("Appending data to archive items is not supported.", ArchiveProblemType.InternalError);
        }

        protected override long DownloadFile(___ddJAC source, ___ddJAC destination, string sourcePath, string destinationPath, bool notify)
        {
            long processedByteCount;

            try
            {
                ZipItem zip = source.___ddPB as ZipItem;
                if (zip == null || zip.IsDirectory)
                    throw new ZipException("Invalid item to extract.", ArchiveProblemType.InternalError);

                processedByteCount = _archive.___ddZBM(
                    zip, destinationPath, new ZipProgressChangedEventArgs(ArchiveOperation.Extract,
                    ArchiveOperationStep.FileDataBlockProcessed, sourcePath, destinationPath, zip.Length, zip.LastWriteTime ?? DateTime.MinValue,
                    0, ___ddVEC.___ddQB, ___ddVEC.___ddVB, ___ddVEC.___ddWB, ___ddVEC.___ddRB, ___ddVEC.___ddYD));
            }
            catch (UnauthorizedAccessException inner)
            {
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
                    throw new BatchItemException(string.Format(BaseFileTransferAdapter.FormatCulture, "Cannot extract file ('{0}'). " + inner.Message,
                                                      sourcePath), inner);
                }

                throw;
            }

            return processedByteCount;
        }

        protected override long DownloadFile(___ddJAC source, ___ddJAC destination, string sourcePath, string destinationPath, long offset, long size)
        {
            throw new ZipException("Appending data from archive items is not supported.", ArchiveProblemType.InternalError);
        }

        protected override void DeleteItem(___ddJAC source, string destinationPath)
        {
            ZipItem item = source.___ddPB as ZipItem;
            if (item == null)
                throw new ZipException("Invalid item to extract.", ArchiveProblemType.InternalError);

            // The second argument is true only while the active task is a Delete.
            _archive.___ddF6K(item, ___ddVEC.___ddWA == FileTransferType.Delete);
        }

        protected override void OnProblemDetected(FileProblemArgs failureInfo, ___ddJAC source, ___ddJAC destination)
        {
            // The problem event is raised only when ___ddTAD is set; otherwise failureInfo keeps
            // the action it already had. A missing source or destination is reported with size -1
            // and DateTime.MinValue.
            if (_archive.___ddTAD)
            {
                long sourceSize, destinationSize;
				DateTime sourceTime = DateTime.MinValue, destinationTime = DateTime.MinValue;
                ZipException itemEx = failureInfo.Exception as ZipException;

                if (source == null)
                {
                    sourceSize = -1;
                    sourceTime = DateTime.MinValue;
                }
                else
                {
                    sourceSize = source.Length;
                    sourceTime = source.LastWriteTime ?? DateTime.MinValue;
                }

                if (destination == null)
                {
                    destinationSize = -1;
                    destinationTime = DateTime.MinValue;
                }
                else
                {
                    destinationSize = destination.Length;
                    destinationTime = destination.LastWriteTime ?? DateTime.MinValue;
                }

                ZipProblemDetectedEventArgs e = new ZipProblemDetectedEventArgs(itemEx, failureInfo,
                    ToArchiveOperation(___ddVEC.___ddWA), sourceSize, sourceTime, destinationSize, destinationTime,
                    ___ddPFC ? InvalidNameChars : BaseFileTransferAdapter.___ddDJC);

                // Invoke the event.
                _archive.___ddU9B(new ___ddR9B<ZipProblemDetectedEventArgs>(_archive.___ddRAD), e);

                // The handler's chosen action and new name are written back to failureInfo, so the
                // framework goes on as the handler decided.
                failureInfo.Reaction = (BatchProblemReactions) e.Action;
                failureInfo.NewName = e.NewName;
            }
        }

        protected override void ___ddSAC(TransferOperation processState)
        {
            base.___ddSAC(processState);

            // State ___ddPC is excluded from progress events. Every other state is cast straight
            // to ArchiveOperationStep, so the two enums must share values.
            if (_archive.___ddL9K && processState != TransferOperation.___ddPC)
            {
                ArchiveOperationStep step = (ArchiveOperationStep) processState;

                // Raise event to support progress monitoring.
                long processedBytes = 0;
                // A byte count is reported only on completion, delete or failure steps; all other
                // steps report 0.
                if (step == ArchiveOperationStep.FileProcessed ||
                    step == ArchiveOperationStep.FileDeleted ||
                    step == ArchiveOperationStep.FileProcessingFailed)
                {
                    processedBytes = _archive.___ddTCM;
                }

                ZipProgressChangedEventArgs e =
                    new ZipProgressChangedEventArgs(ToArchiveOperation(___ddVEC.___ddWA), step, ___ddVEC.___ddBB,
                        ___ddVEC.___ddZA, ___ddVEC.___ddPB.Length, ___ddVEC.___ddPB.LastWriteTime ?? DateTime.MinValue,
                        processedBytes, ___ddVEC.___ddQB, ___ddVEC.___ddVB, ___ddVEC.___ddWB, ___ddVEC.___ddRB,
                        ___ddVEC.___ddYD);
                _archive.___ddQ9B(new ___ddR9B<ZipProgressChangedEventArgs>(_archive.___ddV8K), e);
            }
        }

        // We need not to perform these actions at times when we move items.

        protected override object UserState { get { return null; } }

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
