/*
 * Adapts a ZIP archive to the generic transfer engine in TransferHandlerBase. The public methods
 * turn add, extract, delete and list requests into one method_18 call, and the engine then calls
 * back into the overrides here to look up, add, extract, remove and create archive items. The
 * current job in class3187_0 is shared state: its action, paths and counters feed error messages
 * and progress events, and ExtractItems swaps it out temporarily. Problems and progress reach the
 * archive's events only when its Boolean_2 or Boolean_3 flag is set.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;
using AlsaVia.Threading;

namespace AlsaVia.Compression
{
	internal class ZipArchiveTransferHandler : TransferHandlerBase
	{
		/// <summary>
		/// Options, the file path and item operations are all read from this archive at call time,
		/// not copied here.
		/// </summary>
		public ZipArchiveTransferHandler(ZipArchive archive)
		{
			this.archive = archive;
		}

		public void TransferItems(ArchiveOperation operation, TransferRequest request, string destinationPath, AlsaVia.FileSystem.FileCopyType transferMethod, AlsaVia.FileSystem.OverwriteMode overwriteMode)
		{
			// Move and link modes come from the archive options, and null is passed where
			// ExtractItem passes a wrapped entry.
			this.method_18(ZipArchiveTransferHandler.ToTransferType(operation), request, destinationPath, transferMethod, this.archive.Options.MultiFileMoveMode, this.archive.Options.MultiFileLinkMode, overwriteMode, null);
		}

		public ZipItemCollection ListItems(TransferRequest request, ArchiveItemTypes itemTypes)
		{
			// A Select pass fills list_1 with the matched entries, which the loop below reads. No
			// destination path is needed.
			this.method_18(AlsaVia.FileSystem.FileTransferType.Select, request, null, AlsaVia.FileSystem.FileCopyType.Copy, AlsaVia.FileSystem.FileModeMode.AsIs, this.archive.Options.MultiFileLinkMode, AlsaVia.FileSystem.OverwriteMode.Overwrite, null);
			ZipItemCollection zipItemCollection = new ZipItemCollection();
			// Walks list_1 from the end, so the result holds the matches in reverse order: entries
			// A, B, C come out as C, B, A.
			for (int i = this.list_1.Count - 1; i >= 0; i--)
			{
				ZipItem zipItem;
				FileItem fileItem;
				// For a link, the original link item is reported, not the item it points to.
				// Either way it must be a ZipItem or an internal error is thrown.
				if (this.list_1[i].Class5_0.IsLink)
				{
					fileItem = this.list_1[i].Class5_0.OriginalLink;
				}
				else
				{
					fileItem = this.list_1[i].Class5_0.FileSystemItem_0;
				}
				if ((zipItem = (fileItem as ZipItem)) == null)
				{
					throw new ZipException("A ZipItem expected.", ArchiveProblemType.InternalError);
				}
				// Items whose type is not in itemTypes are skipped without error.
				if (ArchiveEnumValidator.HasItemType(itemTypes, zipItem.ItemType))
				{
					zipItemCollection.method_0(zipItem);
				}
			}
			return zipItemCollection;
		}

		public void DeleteItem(ZipItem item, TransferRequest request)
		{
			this.method_18(AlsaVia.FileSystem.FileTransferType.Delete, request, null, AlsaVia.FileSystem.FileCopyType.Copy, AlsaVia.FileSystem.FileModeMode.AsIs, this.archive.Options.MultiFileLinkMode, AlsaVia.FileSystem.OverwriteMode.Overwrite, (item == null) ? null : this.ToFileSystemEntry(item));
		}

		public void ExtractItem(ZipItem item, string destinationPath, AlsaVia.FileSystem.SearchMode traversalMode, AlsaVia.FileSystem.OverwriteMode overwriteMode)
		{
			// For a directory, Path.Combine adds a "." segment, so "docs" becomes "docs" plus the
			// platform separator and "." before the file set is built. A file keeps its own path.
			string path = item.IsDirectory ? Path.Combine(item.Path, ".") : item.Path;
			// The request is built here from a new Extract file set, with case sensitivity taken
			// from the archive options, rather than supplied by the caller.
			TransferRequest request = new TransferRequest(new ZipArchiveFileSet(this.archive.Options, path, traversalMode, ArchiveOperation.Extract, false));
			this.method_18(AlsaVia.FileSystem.FileTransferType.Download, request, destinationPath, AlsaVia.FileSystem.FileCopyType.Copy, AlsaVia.FileSystem.FileModeMode.AsIs, this.archive.Options.MultiFileLinkMode, overwriteMode, this.ToFileSystemEntry(item));
		}

		private FileSystemEntry ToFileSystemEntry(ZipItem item)
		{
			return new FileSystemEntry(item, item.Name, item.Path);
		}

		/// <summary>
		/// Maps Add, Extract, Delete and GetItems to Copy, Download, Delete and Select.
		/// ToArchiveOperation below is the inverse mapping, and both throw an internal ZipException
		/// for any other value.
		/// </summary>
		private static AlsaVia.FileSystem.FileTransferType ToTransferType(ArchiveOperation operation)
		{
			switch (operation)
			{
			case ArchiveOperation.Add:
				return AlsaVia.FileSystem.FileTransferType.Copy;
			case ArchiveOperation.Extract:
				return AlsaVia.FileSystem.FileTransferType.Download;
			case ArchiveOperation.Delete:
				return AlsaVia.FileSystem.FileTransferType.Delete;
			case ArchiveOperation.GetItems:
				return AlsaVia.FileSystem.FileTransferType.Select;
			default:
				throw new ZipException("Invalid operation ID.", ArchiveProblemType.InternalError);
			}
		}

		private static ArchiveOperation ToArchiveOperation(AlsaVia.FileSystem.FileTransferType transferAction)
		{
			switch (transferAction)
			{
			case AlsaVia.FileSystem.FileTransferType.Copy:
				return ArchiveOperation.Add;
			case AlsaVia.FileSystem.FileTransferType.Download:
				return ArchiveOperation.Extract;
			case AlsaVia.FileSystem.FileTransferType.Delete:
				return ArchiveOperation.Delete;
			case AlsaVia.FileSystem.FileTransferType.Select:
				return ArchiveOperation.GetItems;
			default:
				throw new ZipException("Invalid action.", ArchiveProblemType.InternalError);
			}
		}

		protected override int? DefaultDepth
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// These flags tell the engine that archive items have no link, rename, append, move or
		/// copy support, while empty directories and directory creation are allowed.
		/// </summary>
		protected override bool SupportsLinks
		{
			get
			{
				return false;
			}
		}

		protected override bool SupportsEmptyDirectories
		{
			get
			{
				return true;
			}
		}

		protected override bool SupportsRename
		{
			get
			{
				return false;
			}
		}

		protected override string ArchiveFilePath
		{
			get
			{
				return this.archive.FilePath;
			}
		}

		protected override string GetSelfAddError(string path)
		{
			return "Cannot add the file that represents the ZIP archive itself.";
		}

		protected override string GetTrimmedPath(string path)
		{
			// Normalizes the path with method_30 and strips trailing Char_1 characters. If nothing
			// is left, as when the normalized path is only separators, the single
			// DirectorySeparator is returned, so the result is never empty.
			string text = this.archive.method_30(path).TrimEnd(this.Char_1);
			if (text.Length == 0)
			{
				return this.DirectorySeparator.ToString();
			}
			return text;
		}

		protected override void FlushArchive()
		{
			this.archive.method_24();
		}

		protected override Exception TranslateException(Exception exception)
		{
			if (exception == null)
			{
				return null;
			}
			ZipException ex;
			// Only a cancellation carried as the inner ZipException is translated, into a new
			// ZipException with its message. Null input and every other exception return null.
			if ((ex = (exception.InnerException as ZipException)) != null && ex.ProblemType == ArchiveProblemType.OperationCanceled)
			{
				return new ZipException(ex.Message, ex);
			}
			return null;
		}

		protected override bool VerifyChecksum(FileSystemEntry source, FileSystemEntry target)
		{
			LocalFileItem localFileItem;
			ZipItem zipItem;
			// The source must be a non-directory LocalFileItem and the target a non-directory
			// ZipItem, or an internal error is thrown before any CRC is computed. The stored Crc32
			// is then compared with one computed from the local file.
			if ((localFileItem = (source.FileSystemItem_0 as LocalFileItem)) != null && !localFileItem.IsDirectory)
			{
				if ((zipItem = (target.FileSystemItem_0 as ZipItem)) == null || zipItem.IsDirectory)
				{
					throw new ZipException("Invalid zip item to calculate a checksum.", ArchiveProblemType.InternalError);
				}
			}
			else
			{
				throw new ZipException("Invalid local item to calculate a checksum.", ArchiveProblemType.InternalError);
			}
			return zipItem.Crc32 == localFileItem.ComputeCrc32();
		}

		protected override FileSystemEntry ResolveLink(string path, bool followLinks, FileSystemEntry entry)
		{
			throw new ZipException("ResolveLink method not supported.", ArchiveProblemType.InternalError);
		}

		protected override FileSystemEntry GetItem(string path, FileSystemEntry entry)
		{
			// A path missing from the archive yields null.
			ZipItem zipItem = this.archive.method_52(path, false);
			if (zipItem == null)
			{
				return null;
			}
			// When an entry with Boolean_0 unset is passed, the lookup only confirms it. The
			// existing item is returned under the requested path if its InternalPath matches, and
			// otherwise null, so a different item found at that path is never substituted.
			if (entry != null && !entry.Boolean_0)
			{
				ZipItem existingItem;
				if ((existingItem = (entry.FileSystemItem_0 as ZipItem)) == null)
				{
					throw new ZipException("Invalid item.", ArchiveProblemType.InternalError);
				}
				if (existingItem.InternalPath == zipItem.InternalPath)
				{
					return new FileSystemEntry(existingItem, existingItem.Name, path);
				}
				return null;
			}
			return new FileSystemEntry(zipItem, zipItem.Name, path);
		}

		protected override int ExtractItems(TransferSource source, bool process)
		{
			// With process false, nothing else happens and only the count is returned. That count
			// includes items the loop would skip.
			ZipItemCollection zipItemCollection = this.archive.method_95(source.String_0);
			if (process)
			{
				// SetPaths below overwrites the job's paths for error reporting, so a clone is
				// kept and restored in finally even if the problem handling throws.
				TransferJob savedJob = this.class3187_0.Clone();
				try
				{
					for (int i = 0; i < zipItemCollection.Count; i++)
					{
						// When Boolean_1 is set, items failing method_7(true) are reported instead
						// of extracted. The message names PKWARE encryption when Entry.Boolean_2
						// is set, and otherwise an unsupported type or method.
						if (this.Boolean_1 && !zipItemCollection[i].Entry.method_7(true))
						{
							string text = this.method_8(source.String_0, zipItemCollection[i].Name, true);
							string targetPath = this.method_8(source.String_1, zipItemCollection[i].Name, false);
							this.class3187_0.SetPaths(zipItemCollection[i], text, targetPath);
							string reason = zipItemCollection[i].Entry.Boolean_2 ? "This file uses PKWARE's proprietary encryption algorithm." : "Item type or compression method or encryption method is not supported.";
							Exception ex = this.CreateTransferError(string.Format(Localization.CultureInfo_0, "Item cannot be extracted ('{0}'): {1}", new object[]
							{
								text,
								reason
							}), null, AlsaVia.FileSystem.FileTransferIssueType.ArchiveItemProblem);
							BatchProblemReactions fallback;
							// ThrowException maps to the Fail fallback and SkipAll to Skip; any
							// other mode throws an internal error.
							switch (this.archive.Options.UnsupportedFeatureExtractMode)
							{
							case ArchiveUnsupportedFeatureExtractMode.ThrowException:
								fallback = BatchProblemReactions.Fail;
								break;
							case ArchiveUnsupportedFeatureExtractMode.SkipAll:
								fallback = BatchProblemReactions.Skip;
								break;
							default:
								throw new ZipException("Invalid ArchiveUnsupportedFeatureExtractMode.", ArchiveProblemType.InternalError);
							}
							BatchProblemReactions batchProblemReactions;
							this.method_35(ex, AlsaVia.FileSystem.FileTransferIssueType.FileProcessingProblem, source.Class5_0, null, fallback, BatchProblemReactions.Skip, out batchProblemReactions);
						}
						else if (zipItemCollection[i].IsDirectory || zipItemCollection[i].IsLink || source.Class3181_0.method_0(zipItemCollection[i].Path, this.char_0, AlsaVia.FileSystem.TransferFileListMatchMode.Parent))
						{
							// Directories and links always go on to method_11. Other items go only
							// when Class3181_0.method_0 matches their path against char_0 in
							// Parent mode.
							this.method_11(source, this.ToFileSystemEntry(zipItemCollection[i]));
						}
					}
				}
				finally
				{
					this.class3187_0 = savedJob;
				}
			}
			return zipItemCollection.Count;
		}

		protected override char DirectorySeparator
		{
			get
			{
				return Localization.Char_0;
			}
		}

		protected override char AltDirectorySeparator
		{
			get
			{
				return Localization.Char_1;
			}
		}

		protected override char[] InvalidFileNameChars
		{
			get
			{
				return this.archive.Options.InvalidFileNameChars;
			}
		}

		protected override bool AllowsDirectoryCreation()
		{
			return true;
		}

		protected override Exception CreateError(string message)
		{
			return new ZipException(message);
		}

		protected override Exception CreateNotFoundError(string message)
		{
			return new ZipException(message, ArchiveProblemType.ItemNotFound);
		}

		protected override Exception CreateTransferError(string message, Exception innerException, AlsaVia.FileSystem.FileTransferIssueType problemType)
		{
			// The error carries the current job's remote and local paths, so the SetPaths call in
			// ExtractItems changes which paths appear in it.
			return new ZipException(message, innerException, problemType, this.class3187_0.RemotePath, this.class3187_0.LocalPath);
		}

		protected override void CreateDirectory(string path)
		{
			// With CreateDirectoryEntries set, every directory gets an entry through method_56.
			// Otherwise one is added only when method_16 returns no source or a non-file source;
			// for a file source the call does nothing.
			if (this.archive.Options.CreateDirectoryEntries)
			{
				this.archive.method_56(path, this.class3187_0.LocalPath, EntryLocation.Unspecified);
				return;
			}
			TransferSource source = this.method_16();
			if (source == null || !source.Class5_0.IsFile)
			{
				this.archive.method_56(path, this.class3187_0.LocalPath, EntryLocation.Unspecified);
				return;
			}
		}

		protected override long AddFile(FileSystemEntry source, FileSystemEntry target, string archivePath, string localPath, bool overwrite)
		{
			long result;
			try
			{
				// Overwrite first removes the existing non-directory item with method_62, then
				// method_73 writes the new data. A missing or directory target is an internal
				// error.
				if (overwrite)
				{
					ZipItem zipItem;
					if ((zipItem = (target.FileSystemItem_0 as ZipItem)) == null || zipItem.IsDirectory)
					{
						throw new ZipException("Invalid item to compress.", ArchiveProblemType.InternalError);
					}
					this.archive.method_62(zipItem, false);
				}
				// The progress template starts at zero uncompressed size, copies the job's file
				// and byte counters, and uses DateTime.MinValue when LastWriteTime is missing.
				result = this.archive.method_73(archivePath, localPath, new ZipProgressChangedEventArgs(ArchiveOperation.Add, ArchiveOperationStep.FileDataBlockProcessed, localPath, archivePath, source.Length, source.LastWriteTime ?? DateTime.MinValue, 0L, this.class3187_0.FilesTotal, this.class3187_0.FilesProcessed, this.class3187_0.FilesTransferred, this.class3187_0.BytesTotal, this.class3187_0.BytesProcessed));
			}
			catch (UnauthorizedAccessException ex)
			{
				// Access and I/O failures are rewrapped with the local path, keeping the original
				// as the inner exception.
				throw new ArchiveWrapperException(string.Format(Localization.CultureInfo_0, "Cannot add file ('{0}'). {1}", new object[]
				{
					localPath,
					ex.Message
				}), ex);
			}
			catch (IOException ex2)
			{
				throw new ArchiveWrapperException(string.Format(Localization.CultureInfo_0, "Cannot add file ('{0}'). {1}", new object[]
				{
					localPath,
					ex2.Message
				}), ex2);
			}
			return result;
		}

		protected override long AppendToFile(FileSystemEntry source, FileSystemEntry target, string sourcePath, string targetPath, long offset, long length)
		{
			throw new ZipException("Appending data to archive items is not supported.", ArchiveProblemType.InternalError);
		}

		protected override long ExtractFile(FileSystemEntry source, FileSystemEntry target, string archivePath, string localPath, bool overwrite)
		{
			long result;
			try
			{
				ZipItem zipItem;
				if ((zipItem = (source.FileSystemItem_0 as ZipItem)) == null || zipItem.IsDirectory)
				{
					throw new ZipException("Invalid item to extract.", ArchiveProblemType.InternalError);
				}
				result = this.archive.method_86(zipItem, localPath, new ZipProgressChangedEventArgs(ArchiveOperation.Extract, ArchiveOperationStep.FileDataBlockProcessed, archivePath, localPath, zipItem.Length, zipItem.LastWriteTime ?? DateTime.MinValue, 0L, this.class3187_0.FilesTotal, this.class3187_0.FilesProcessed, this.class3187_0.FilesTransferred, this.class3187_0.BytesTotal, this.class3187_0.BytesProcessed));
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new ArchiveWrapperException(string.Format(Localization.CultureInfo_0, "Cannot extract file ('{0}'). {1}", new object[]
				{
					archivePath,
					ex.Message
				}), ex);
			}
			catch (IOException ex2)
			{
				throw new ArchiveWrapperException(string.Format(Localization.CultureInfo_0, "Cannot extract file ('{0}'). {1}", new object[]
				{
					archivePath,
					ex2.Message
				}), ex2);
			}
			catch (ZipException ex3)
			{
				// Corrupted data, a wrong password and CRC failures are wrapped with the archive
				// path like I/O errors. Any other ZipException is rethrown unchanged by throw; so
				// its stack trace is kept.
				if (ex3.ProblemType == ArchiveProblemType.CorruptedArchive || ex3.ProblemType == ArchiveProblemType.IncorrectPasswordOrCorruptedData || ex3.ProblemType == ArchiveProblemType.CrcCheckFailed)
				{
					throw new ArchiveWrapperException(string.Format(Localization.CultureInfo_0, "Cannot extract file ('{0}'). {1}", new object[]
					{
						archivePath,
						ex3.Message
					}), ex3);
				}
				throw;
			}
			return result;
		}

		protected override long AppendFromArchive(FileSystemEntry source, FileSystemEntry target, string sourcePath, string targetPath, long offset, long length)
		{
			throw new ZipException("Appending data from archive items is not supported.", ArchiveProblemType.InternalError);
		}

		protected override void ApplyItem(FileSystemEntry entry, string path)
		{
			ZipItem zipItem;
			if ((zipItem = (entry.FileSystemItem_0 as ZipItem)) == null)
			{
				throw new ZipException("Invalid item to extract.", ArchiveProblemType.InternalError);
			}
			// method_62 gets true only when the job's action is Delete; AddFile passes false when
			// it replaces an item.
			this.archive.method_62(zipItem, this.class3187_0.Action == AlsaVia.FileSystem.FileTransferType.Delete);
		}

		protected override void OnProblemDetected(ProblemEventArgs e, FileSystemEntry source, FileSystemEntry target)
		{
			// Unless archive.Boolean_2 is set, nothing is raised and e keeps the reaction the
			// engine already chose.
			if (this.archive.Boolean_2)
			{
				DateTime dateTime = DateTime.MinValue;
				ZipException ex = e.Exception as ZipException;
				long num;
				DateTime lastWriteTime;
				// A missing source or target is reported with length -1 and DateTime.MinValue.
				if (source == null)
				{
					num = -1L;
					lastWriteTime = DateTime.MinValue;
				}
				else
				{
					num = source.Length;
					lastWriteTime = (source.LastWriteTime ?? DateTime.MinValue);
				}
				long targetLength;
				if (target == null)
				{
					targetLength = -1L;
					dateTime = DateTime.MinValue;
				}
				else
				{
					targetLength = target.Length;
					dateTime = (target.LastWriteTime ?? DateTime.MinValue);
				}
				// The invalid-character list is this handler's InvalidFileNameChars only when
				// Boolean_0 is set, and otherwise the base class's Char_2.
				ZipProblemDetectedEventArgs zipProblemDetectedEventArgs = new ZipProblemDetectedEventArgs(ex, e, ZipArchiveTransferHandler.ToArchiveOperation(this.class3187_0.Action), num, lastWriteTime, targetLength, dateTime, this.Boolean_0 ? this.InvalidFileNameChars : TransferHandlerBase.Char_2);
				this.archive.method_5<ZipProblemDetectedEventArgs>(new ItemEventHandler<ZipProblemDetectedEventArgs>(this.archive.method_7), zipProblemDetectedEventArgs);
				// The handlers' chosen action and any new name are copied back into e for the
				// engine to act on.
				e.Reaction = (BatchProblemReactions)zipProblemDetectedEventArgs.Action;
				e.NewName = zipProblemDetectedEventArgs.NewName;
			}
		}

		protected override void OnProgressChanged(ArchiveStepKind step)
		{
			base.OnProgressChanged(step);
			// The base handler always runs first. Archive events are raised only when
			// archive.Boolean_3 is set and the step is not Unknown2; the step is cast to
			// ArchiveOperationStep by numeric value.
			if (this.archive.Boolean_3 && step != ArchiveStepKind.Unknown2)
			{
				ArchiveOperationStep archiveOperationStep = (ArchiveOperationStep)step;
				long uncompressedFileSize = 0L;
				// archive.Int64_0 is reported as the uncompressed size only for FileProcessed,
				// FileDeleted and FileProcessingFailed; all other steps report 0.
				if (archiveOperationStep == ArchiveOperationStep.FileProcessed || archiveOperationStep == ArchiveOperationStep.FileDeleted || archiveOperationStep == ArchiveOperationStep.FileProcessingFailed)
				{
					uncompressedFileSize = this.archive.Int64_0;
				}
				ZipProgressChangedEventArgs zipProgressChangedEventArgs = new ZipProgressChangedEventArgs(ZipArchiveTransferHandler.ToArchiveOperation(this.class3187_0.Action), archiveOperationStep, this.class3187_0.RemotePath, this.class3187_0.LocalPath, this.class3187_0.Item.Length, this.class3187_0.Item.LastWriteTime ?? DateTime.MinValue, uncompressedFileSize, this.class3187_0.FilesTotal, this.class3187_0.FilesProcessed, this.class3187_0.FilesTransferred, this.class3187_0.BytesTotal, this.class3187_0.BytesProcessed);
				this.archive.method_6<ZipProgressChangedEventArgs>(new ItemEventHandler<ZipProgressChangedEventArgs>(this.archive.method_8), zipProgressChangedEventArgs);
			}
		}

		protected override object ItemTag
		{
			get
			{
				return null;
			}
		}

		protected override bool SupportsAppend
		{
			get
			{
				return false;
			}
		}

		protected override bool SupportsMove
		{
			get
			{
				return false;
			}
		}

		protected override bool SupportsCopy
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Tags, metadata and extras cannot be stored on archive items, so each of these setters
		/// throws NotSupportedException.
		/// </summary>
		protected override void SetTag(object value)
		{
			throw new NotSupportedException();
		}

		protected override void SetMetadata(object value)
		{
			throw new NotSupportedException();
		}

		protected override void SetExtra(object value)
		{
			throw new NotSupportedException();
		}

		private ZipArchive archive;
	}
}
