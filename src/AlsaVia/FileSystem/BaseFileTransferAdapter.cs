using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// One item selected by a multi-file run, with where it goes and how far it got.
	/// </summary>
	internal sealed class TransferEntry
	{
		public FileItem Item;
		public string RelativePath;
		public string SourcePath;
		public string DestinationPath;
		public string RealPath;
		public TransferOperation State;
		public long BytesTransferred;
	}

	/// <summary>
	/// The engine of multi-file operations (upload, download, delete, list) between the local disk
	/// and a remote side (FTP or SFTP server, archive). It selects the items of a TransferFileList,
	/// applies the action on existing files, reports problems and progress, and leaves the remote
	/// side and the data copy to the derived adapter.
	/// </summary>
	internal abstract class BaseFileTransferAdapter
	{
		internal static readonly CultureInfo FormatCulture = CultureInfo.InvariantCulture;

		private const BatchProblemReactions ItemReactions =
			BatchProblemReactions.Skip | BatchProblemReactions.Retry | BatchProblemReactions.Cancel | BatchProblemReactions.Fail;

		private const BatchProblemReactions ExistsReactions =
			BatchProblemReactions.Skip | BatchProblemReactions.AllOverwrites | BatchProblemReactions.Rename |
			BatchProblemReactions.Cancel | BatchProblemReactions.Fail;

		protected readonly List<TransferEntry> processedItems = new List<TransferEntry>();
		private FileTransferType action;
		private HashSet<string> createdDirectories;
		private int filesTotal, filesProcessed, filesTransferred;
		private long bytesTotal, bytesTransferred, bytesProcessed;

		/// <summary>Raised for each problem; the handler answers through FileProblemArgs.Reaction.</summary>
		public event EventHandler<FileProblemArgs> ProblemDetected;

		/// <summary>Raised at each step (traversing, file checked, transferred, skipped, deleted, …).</summary>
		public event EventHandler<TransferEntry> StepChanged;

		/// <summary>The precision of the time comparison behind OverwriteMode.OverwriteIfOlder.</summary>
		protected virtual TimeComparisonType TimeComparisonGranularity
		{
			get { return TimeComparisonType.Exact; }
		}

		/// <summary>Which times of a downloaded file are set from the remote file.</summary>
		protected virtual FileItemDateTimeType RestoreDateTime
		{
			get { return FileItemDateTimeType.None; }
		}

		/// <summary>Handed to the events as their UserState.</summary>
		protected virtual object UserState
		{
			get { return null; }
		}

		protected virtual bool TraversalEventsEnabled { get { return true; } }

		protected virtual bool TransferEventsEnabled { get { return true; } }

		protected virtual bool DeleteEventsEnabled { get { return true; } }

		/// <summary>Raises the client's Traversing event; args is the payload of DirectoryTraversingEventArgs.</summary>
		protected virtual void RaiseTraversing(object args)
		{
		}

		/// <summary>Raises the client's progress event; args is the payload of FileTransferProgressEventArgs.</summary>
		protected virtual void RaiseTransferProgress(object args)
		{
		}

		/// <summary>Raises the client's delete progress event; args is the payload of DeleteProgressChangedEventArgs.</summary>
		protected virtual void RaiseDeleteProgress(object args)
		{
		}

		/// <summary>Files selected by the run, and their bytes.</summary>
		public int FilesTotal { get { return filesTotal; } }

		public long BytesTotal { get { return bytesTotal; } }

		/// <summary>Files done so far (transferred, skipped or deleted).</summary>
		public int FilesProcessed { get { return filesProcessed; } }

		public int FilesTransferred { get { return filesTransferred; } }

		public long BytesTransferred { get { return bytesTransferred; } }

		/// <summary>The items the last run selected, parents before their children.</summary>
		public IList<TransferEntry> ProcessedItems
		{
			get { return processedItems; }
		}

		#region The remote side, written by the adapter

		/// <summary>The remote item at path, or null when there is none.</summary>
		protected abstract FileItem GetItem(string path);

		protected abstract IEnumerable<FileItem> EnumerateItems(string directoryPath);

		protected abstract void CreateDirectory(string path);

		/// <summary>
		/// Copies the local file to the remote path; returns the bytes written. destination is the
		/// existing remote file (null when there is none), and overwrite says it is being replaced.
		/// </summary>
		protected abstract long UploadFile(FileItem source, FileItem destination, string sourcePath, string destinationPath, bool overwrite);

		/// <summary>Copies the remote file to the local path, as UploadFile does the other way.</summary>
		protected abstract long DownloadFile(FileItem source, FileItem destination, string sourcePath, string destinationPath, bool overwrite);

		protected abstract void DeleteItem(FileItem item, string path);

		protected virtual char RemoteSeparator
		{
			get { return '/'; }
		}

		/// <summary>True when both files have the same checksum (for OverwriteIfDifferentChecksum).</summary>
		protected virtual bool ChecksumsMatch(FileItem source, FileItem destination)
		{
			throw new NotSupportedException("Checksums cannot be compared on this side.");
		}

		/// <summary>Called once before a run touches any item.</summary>
		protected virtual void BeginOperation()
		{
		}

		/// <summary>The exception that ends a run as a whole (e.g. its base path is not found).</summary>
		protected virtual Exception CreateOperationException(string message)
		{
			return new FileNotFoundException(message);
		}

		/// <summary>The exception that ends a run on a failed item.</summary>
		protected virtual Exception CreateTransferException(string message, Exception innerException, FileTransferIssueType problemType)
		{
			return new BatchItemException(message, innerException);
		}

		/// <summary>Whether the exception is the failure of one item (a problem) rather than of the whole run.</summary>
		protected virtual bool IsItemError(Exception exception)
		{
			return exception is IOException || exception is UnauthorizedAccessException || exception is BatchItemException;
		}

		#endregion

		#region Events

		/// <summary>Reports a problem; the answer is left in e.Reaction (and e.NewName).</summary>
		protected virtual void OnProblemDetected(FileProblemArgs e, FileItem localItem, FileItem remoteItem)
		{
			EventHandler<FileProblemArgs> handler = ProblemDetected;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnStep(TransferEntry entry)
		{
			EventHandler<TransferEntry> handler = StepChanged;
			if (handler != null)
				handler(this, entry);
		}

		private void Step(TransferEntry entry, TransferOperation state)
		{
			entry.State = state;
			OnStep(entry);
			switch (state)
			{
				case TransferOperation.DirectoryRetrievalStarted: Traversing(entry, DirectoryScanningState.StartRecursing); break;
				case TransferOperation.DirectoryRetrieved: Traversing(entry, DirectoryScanningState.RecurseBackward); break;
				case TransferOperation.DirectoryRetrievalFailed: Traversing(entry, DirectoryScanningState.Failure); break;
				case TransferOperation.HierarchyRetrieved: Traversing(entry, DirectoryScanningState.Success); break;
				case TransferOperation.FileProcessing: Progress(entry, FileTransferProgressState.InitializingTransfer); break;
				case TransferOperation.FileProcessed: Progress(entry, FileTransferProgressState.TransferComplete); break;
				case TransferOperation.FileSkipped: Progress(entry, FileTransferProgressState.Skipping); break;
				case TransferOperation.FileDeleted:
				case TransferOperation.DirectoryDeleted: DeleteProgress(entry, DeleteProgressState.Success); break;
			}
		}

		private Dictionary<int, object> Payload(object state, TransferEntry entry)
		{
			Dictionary<int, object> values = new Dictionary<int, object>();
			values[(int)ProgressKey.State] = state;
			values[(int)ProgressKey.Action] = action;
			values[(int)ProgressKey.Item] = entry.Item;
			values[(int)ProgressKey.FilesTotal] = filesTotal;
			values[(int)ProgressKey.FilesProcessed] = filesProcessed;
			values[(int)ProgressKey.FilesTransferred] = filesTransferred;
			values[(int)ProgressKey.BytesTotal] = bytesTotal;
			values[(int)ProgressKey.BytesTransferred] = bytesTransferred;
			values[(int)ProgressKey.UserState] = UserState;
			return values;
		}

		private void Traversing(TransferEntry entry, DirectoryScanningState state)
		{
			if (TraversalEventsEnabled)
				RaiseTraversing(Payload(state, entry));
		}

		private void Progress(TransferEntry entry, FileTransferProgressState state)
		{
			if (!TransferEventsEnabled)
				return;
			Dictionary<int, object> values = Payload(state, entry);
			values[(int)ProgressKey.CurrentFileBytesTotal] = entry.Item.Length;
			values[(int)ProgressKey.CurrentFileBytesTransferred] = entry.BytesTransferred;
			values[(int)ProgressKey.TotalPercent] = bytesTotal <= 0 ? 100d : Math.Min(100d, 100d * bytesProcessed / bytesTotal);
			RaiseTransferProgress(values);
		}

		private void DeleteProgress(TransferEntry entry, DeleteProgressState state)
		{
			if (DeleteEventsEnabled)
				RaiseDeleteProgress(Payload(state, entry));
		}

		/// <summary>Asks the handler; an answer outside the possible ones counts as Fail.</summary>
		private BatchProblemReactions Ask(FileTransferIssueType type, Exception exception, TransferEntry entry, FileItem destination,
			BatchProblemReactions possible, out string newName)
		{
			FileProblemArgs args = new FileProblemArgs();
			args.Action = action;
			args.Exception = exception;
			args.ProblemType = type;
			bool localSource = action == FileTransferType.Upload;
			args.LocalPath = localSource ? entry.SourcePath : entry.DestinationPath;
			args.RemotePath = localSource ? entry.DestinationPath : entry.SourcePath;
			args.LocalItem = localSource ? entry.Item : destination;
			args.RemoteItem = localSource ? destination : entry.Item;
			args.PossibleReactions = possible;
			args.Reaction = BatchProblemReactions.Fail;
			args.InvalidFileNameChars = Path.GetInvalidFileNameChars();
			args.UserState = UserState;
			OnProblemDetected(args, args.LocalItem, args.RemoteItem);
			newName = args.NewName;
			BatchProblemReactions reaction = args.Reaction;
			if (reaction == 0 || (reaction & possible) != reaction || (reaction & (reaction - 1)) != 0)
				return BatchProblemReactions.Fail;
			return reaction;
		}

		/// <summary>Asks about a failed item: true to retry it, false to skip it; Cancel and Fail throw.</summary>
		private bool RetryAfter(Exception ex, TransferEntry entry, FileItem destination, string failMessage)
		{
			string unused;
			BatchProblemReactions reaction = Ask(FileTransferIssueType.FileProcessingProblem, ex, entry, destination, ItemReactions, out unused);
			if (reaction == BatchProblemReactions.Retry)
				return true;
			if (reaction == BatchProblemReactions.Skip)
				return false;
			if (reaction == BatchProblemReactions.Cancel)
				throw Canceled();
			if (ex is BatchItemException)
				throw ex;
			throw CreateTransferException(string.Format(FormatCulture, failMessage, entry.SourcePath, ex.Message), ex, FileTransferIssueType.FileProcessingProblem);
		}

		private static Exception Canceled()
		{
			return new OperationCanceledException("The operation was canceled.");
		}

		#endregion

		/// <summary>
		/// Runs one multi-file operation: selects the items of fileSet (on the local side for an upload,
		/// on the remote side otherwise) and uploads, downloads, deletes or only lists them.
		/// </summary>
		public void RunTransfer(FileTransferType action, TransferFileList fileSet, string destinationPath, FileCopyType transferMethod,
			FileModeMode moveMode, LinkFollowMode linkMode, OverwriteMode actionOnExistingFiles)
		{
			if (fileSet == null)
				throw new ArgumentNullException("fileSet");
			if ((action == FileTransferType.Upload || action == FileTransferType.Download) && destinationPath == null)
				throw new ArgumentNullException("destinationPath");

			this.action = action;
			processedItems.Clear();
			filesTotal = filesProcessed = filesTransferred = 0;
			bytesTotal = bytesTransferred = bytesProcessed = 0;
			createdDirectories = new HashSet<string>(StringComparer.Ordinal);
			BeginOperation();

			bool localSource = action == FileTransferType.Upload;
			Collect(fileSet, localSource, linkMode);
			foreach (TransferEntry entry in processedItems)
			{
				if (!entry.Item.IsDirectory)
				{
					filesTotal++;
					bytesTotal += entry.Item.Length;
				}
			}

			switch (action)
			{
				case FileTransferType.List:
					return;
				case FileTransferType.Delete:
					for (int i = processedItems.Count - 1; i >= 0; i--)
						Delete(processedItems[i], false);
					return;
			}

			char destinationSeparator = localSource ? RemoteSeparator : Path.DirectorySeparatorChar;
			foreach (TransferEntry entry in processedItems)
			{
				entry.DestinationPath = Combine(destinationPath, entry.RelativePath.Replace(SourceSeparator(localSource), destinationSeparator), destinationSeparator);
				if (entry.Item.IsDirectory)
					EnsureDirectory(entry, entry.DestinationPath, !localSource);
				else
					Transfer(entry, localSource, transferMethod, actionOnExistingFiles);
			}

			// A move leaves the emptied source directories only when asked to keep them.
			if (transferMethod == FileCopyType.Move && moveMode == FileModeMode.DeleteDirectories)
			{
				for (int i = processedItems.Count - 1; i >= 0; i--)
					if (processedItems[i].Item.IsDirectory)
						Delete(processedItems[i], localSource);
			}
		}

		#region Selection

		private char SourceSeparator(bool localSource)
		{
			return localSource ? Path.DirectorySeparatorChar : RemoteSeparator;
		}

		private void Collect(TransferFileList fileSet, bool localSource, LinkFollowMode linkMode)
		{
			string basePath = fileSet.BasePath;
			FileItem root = GetItem(basePath, localSource);
			if (root == null)
				throw CreateOperationException(string.Format(FormatCulture, "Path '{0}' not found.", basePath));

			TransferEntry rootEntry = new TransferEntry { Item = root, SourcePath = basePath, RelativePath = "" };
			if (localSource)
				rootEntry.RealPath = Path.GetFullPath(basePath);
			Step(rootEntry, TransferOperation.HierarchyRetrieving);
			if (root.IsDirectory)
				CollectDirectory(fileSet, rootEntry, localSource, linkMode);
			else if (fileSet.IsMatch(root.Name, TransferFileListMatchMode.FullPath))
				processedItems.Add(new TransferEntry { Item = root, SourcePath = basePath, RelativePath = root.Name });
			Step(rootEntry, TransferOperation.HierarchyRetrieved);
		}

		private void CollectDirectory(TransferFileList fileSet, TransferEntry directory, bool localSource, LinkFollowMode linkMode)
		{
			char separator = SourceSeparator(localSource);
			List<FileItem> children;
			while (true)
			{
				Step(directory, TransferOperation.DirectoryRetrievalStarted);
				try
				{
					children = new List<FileItem>(localSource ? ListLocalItems(directory.SourcePath) : EnumerateItems(directory.SourcePath));
					break;
				}
				catch (Exception ex)
				{
					if (!IsItemError(ex))
						throw;
					Step(directory, TransferOperation.DirectoryRetrievalFailed);
					if (RetryAfter(ex, directory, null, "Cannot list directory ('{0}'). {1}"))
						continue;
					Step(directory, TransferOperation.DirectoryRetrievalSkipped);
					return;
				}
			}
			Step(directory, TransferOperation.DirectoryRetrieved);

			children.Sort(delegate(FileItem a, FileItem b) { return string.CompareOrdinal(a.Name, b.Name); });
			foreach (FileItem child in children)
			{
				TransferEntry entry = new TransferEntry();
				entry.Item = child;
				entry.SourcePath = Combine(directory.SourcePath, child.Name, separator);
				entry.RelativePath = directory.RelativePath.Length == 0 ? child.Name : directory.RelativePath + separator + child.Name;

				if (child.IsLink)
				{
					if (linkMode == LinkFollowMode.SkipLinks)
						continue;
					if (linkMode == LinkFollowMode.ThrowException)
					{
						string unused;
						BatchProblemReactions reaction = Ask(FileTransferIssueType.LinkFound, null, entry, null,
							BatchProblemReactions.Skip | BatchProblemReactions.FollowLink | BatchProblemReactions.Cancel | BatchProblemReactions.Fail, out unused);
						if (reaction == BatchProblemReactions.Skip)
							continue;
						if (reaction == BatchProblemReactions.Cancel)
							throw Canceled();
						if (reaction == BatchProblemReactions.Fail)
							throw CreateTransferException(string.Format(FormatCulture, "Symbolic link found ('{0}').", entry.SourcePath), null, FileTransferIssueType.LinkFound);
					}
				}

				// A followed link back to a directory being listed would never end.
				if (localSource)
				{
					FileSystemInfo target = child.IsDirectory && child.IsLink ? Directory.ResolveLinkTarget(entry.SourcePath, true) : null;
					entry.RealPath = target != null ? target.FullName : Combine(directory.RealPath, child.Name, separator);
					if (target != null && (directory.RealPath + separator).StartsWith(Path.TrimEndingDirectorySeparator(target.FullName) + separator, StringComparison.Ordinal))
						continue;
				}

				if (child.IsDirectory)
				{
					if (fileSet.EmptyDirectoriesIncluded && fileSet.IsMatch(entry.RelativePath, TransferFileListMatchMode.FullPath))
						processedItems.Add(entry);
					if (fileSet.IsMatch(entry.RelativePath, TransferFileListMatchMode.IgnoreOutOfChain))
						CollectDirectory(fileSet, entry, localSource, linkMode);
				}
				else if (fileSet.IsMatch(entry.RelativePath, TransferFileListMatchMode.FullPath))
				{
					processedItems.Add(entry);
				}
			}
		}

		#endregion

		#region Processing

		private void Transfer(TransferEntry entry, bool localSource, FileCopyType transferMethod, OverwriteMode actionOnExistingFiles)
		{
			while (true)
			{
				Step(entry, TransferOperation.FileChecking);
				FileItem existing = GetItem(entry.DestinationPath, !localSource);
				if (existing != null)
				{
					BatchProblemReactions reaction = ToReaction(actionOnExistingFiles);
					string newName = null;
					if (reaction == BatchProblemReactions.Fail)
						reaction = Ask(FileTransferIssueType.FileExists, null, entry, existing, ExistsReactions, out newName);
					if (reaction == BatchProblemReactions.Cancel)
						throw Canceled();
					if (reaction == BatchProblemReactions.Fail)
						throw CreateTransferException(string.Format(FormatCulture, "File already exists ('{0}').", entry.DestinationPath), null, FileTransferIssueType.FileExists);
					if (reaction == BatchProblemReactions.Rename)
					{
						entry.DestinationPath = newName != null
							? Combine(ParentOf(entry.DestinationPath, !localSource), newName, localSource ? RemoteSeparator : Path.DirectorySeparatorChar)
							: FreeName(entry.DestinationPath, !localSource);
						continue;
					}
					if (!ShouldOverwrite(reaction, entry.Item, existing))
					{
						filesProcessed++;
						bytesProcessed += entry.Item.Length;
						Step(entry, TransferOperation.FileSkipped);
						return;
					}
				}

				try
				{
					EnsureDirectory(null, ParentOf(entry.DestinationPath, !localSource), !localSource);
					Step(entry, TransferOperation.FileProcessing);
					entry.BytesTransferred = localSource
						? UploadFile(entry.Item, existing, entry.SourcePath, entry.DestinationPath, existing != null)
						: DownloadFile(entry.Item, existing, entry.SourcePath, entry.DestinationPath, existing != null);
					if (!localSource)
						RestoreTimes(entry.Item, entry.DestinationPath);
					if (transferMethod == FileCopyType.Move)
					{
						if (localSource)
							File.Delete(entry.SourcePath);
						else
							DeleteItem(entry.Item, entry.SourcePath);
					}
					filesProcessed++;
					filesTransferred++;
					bytesTransferred += entry.BytesTransferred;
					bytesProcessed += entry.Item.Length;
					Step(entry, TransferOperation.FileProcessed);
					return;
				}
				catch (Exception ex)
				{
					if (!IsItemError(ex))
						throw;
					Step(entry, TransferOperation.FileProcessingFailed);
					if (RetryAfter(ex, entry, existing, "Cannot transfer file ('{0}'). {1}"))
					{
						Progress(entry, FileTransferProgressState.Retrying);
						continue;
					}
					filesProcessed++;
					bytesProcessed += entry.Item.Length;
					Step(entry, TransferOperation.FileSkipped);
					return;
				}
			}
		}

		private void RestoreTimes(FileItem source, string localPath)
		{
			FileItemDateTimeType times = RestoreDateTime;
			if ((times & FileItemDateTimeType.CreationTime) != 0 && source.CreationTime != null)
				File.SetCreationTime(localPath, source.CreationTime.Value);
			if ((times & FileItemDateTimeType.LastWriteTime) != 0 && source.LastWriteTime != null)
				File.SetLastWriteTime(localPath, source.LastWriteTime.Value);
			if ((times & FileItemDateTimeType.LastAccessTime) != 0 && source.LastAccessTime != null)
				File.SetLastAccessTime(localPath, source.LastAccessTime.Value);
		}

		private static BatchProblemReactions ToReaction(OverwriteMode mode)
		{
			switch (mode)
			{
				case OverwriteMode.ThrowException: return BatchProblemReactions.Fail;
				case OverwriteMode.Overwrite: return BatchProblemReactions.Overwrite;
				case OverwriteMode.Skip: return BatchProblemReactions.Skip;
				case OverwriteMode.OverwriteIfOlder: return BatchProblemReactions.OverwriteIfOlder;
				case OverwriteMode.OverwriteIfDifferentSize: return BatchProblemReactions.OverwriteIfDifferentSize;
				case OverwriteMode.OverwriteIfDifferentChecksum: return BatchProblemReactions.OverwriteIfDifferentChecksum;
				case OverwriteMode.Rename: return BatchProblemReactions.Rename;
				default: throw new ArgumentOutOfRangeException("mode", mode, "Invalid enum value.");
			}
		}

		private bool ShouldOverwrite(BatchProblemReactions reaction, FileItem source, FileItem existing)
		{
			switch (reaction)
			{
				case BatchProblemReactions.Overwrite:
					return true;
				case BatchProblemReactions.OverwriteIfOlder:
					int? order = CompareTimes(source.LastWriteTime, existing.LastWriteTime, TimeComparisonGranularity);
					return order == null || order > 0;
				case BatchProblemReactions.OverwriteIfDifferentSize:
					return source.Length != existing.Length;
				case BatchProblemReactions.OverwriteIfDifferentChecksum:
					return !ChecksumsMatch(source, existing);
				default:
					return false;
			}
		}

		/// <summary>Sign of first - second at the given precision; null when either time is unknown.</summary>
		internal static int? CompareTimes(DateTime? first, DateTime? second, TimeComparisonType granularity)
		{
			if (first == null || second == null)
				return null;
			DateTime a = first.Value.ToUniversalTime();
			DateTime b = second.Value.ToUniversalTime();
			switch (granularity)
			{
				case TimeComparisonType.Exact:
					break;
				case TimeComparisonType.Second:
					a = a.AddTicks(-(a.Ticks % TimeSpan.TicksPerSecond));
					b = b.AddTicks(-(b.Ticks % TimeSpan.TicksPerSecond));
					break;
				case TimeComparisonType.TwoSeconds:
					a = a.AddTicks(-(a.Ticks % (2 * TimeSpan.TicksPerSecond)));
					b = b.AddTicks(-(b.Ticks % (2 * TimeSpan.TicksPerSecond)));
					break;
				case TimeComparisonType.Date:
					a = a.Date;
					b = b.Date;
					break;
				default:
					throw new ArgumentOutOfRangeException("granularity", granularity, "Invalid enum value.");
			}
			return a.CompareTo(b);
		}

		private void Delete(TransferEntry entry, bool local)
		{
			while (true)
			{
				DeleteProgress(entry, entry.Item.IsDirectory ? DeleteProgressState.StartDirectoryBackward : DeleteProgressState.StartFile);
				try
				{
					// A directory still holding items (one skipped or left out) stays.
					if (entry.Item.IsDirectory && (local ? Directory.EnumerateFileSystemEntries(entry.SourcePath).Any() : EnumerateItems(entry.SourcePath).Any()))
					{
						DeleteProgress(entry, DeleteProgressState.DirectoryNotEmpty);
						return;
					}
					if (local)
					{
						if (entry.Item.IsDirectory)
							Directory.Delete(entry.SourcePath);
						else
							File.Delete(entry.SourcePath);
					}
					else
						DeleteItem(entry.Item, entry.SourcePath);
					if (!entry.Item.IsDirectory)
						filesProcessed++;
					Step(entry, entry.Item.IsDirectory ? TransferOperation.DirectoryDeleted : TransferOperation.FileDeleted);
					return;
				}
				catch (Exception ex)
				{
					if (!IsItemError(ex))
						throw;
					if (RetryAfter(ex, entry, null, "Cannot delete '{0}'. {1}"))
					{
						DeleteProgress(entry, DeleteProgressState.Retrying);
						continue;
					}
					return;
				}
			}
		}

		#endregion

		#region Both sides

		private FileItem GetItem(string path, bool local)
		{
			if (!local)
				return GetItem(path);
			if (File.Exists(path) || Directory.Exists(path))
				return new LocalFileItem(path);
			return null;
		}

		private static IEnumerable<FileItem> ListLocalItems(string directoryPath)
		{
			foreach (FileSystemInfo info in new DirectoryInfo(directoryPath).EnumerateFileSystemInfos())
				yield return new LocalFileItem(info);
		}

		/// <summary>Creates the destination directory unless it exists (or was made in this run).</summary>
		private void EnsureDirectory(TransferEntry entry, string path, bool local)
		{
			if (string.IsNullOrEmpty(path) || createdDirectories.Contains(path))
				return;
			if (GetItem(path, local) == null)
			{
				if (local)
					Directory.CreateDirectory(path);
				else
				{
					string parent = ParentOf(path, false);
					if (parent != path)
						EnsureDirectory(null, parent, false);
					CreateDirectory(path);
				}
				if (entry != null)
					Step(entry, TransferOperation.DirectoryCreated);
			}
			else if (entry != null)
				Step(entry, TransferOperation.DirectorySkipped);
			createdDirectories.Add(path);
		}

		private string ParentOf(string path, bool local)
		{
			char separator = local ? Path.DirectorySeparatorChar : RemoteSeparator;
			int i = path.TrimEnd(separator).LastIndexOf(separator);
			if (i < 0)
				return "";
			return i == 0 ? path.Substring(0, 1) : path.Substring(0, i);
		}

		/// <summary>"name.ext" becomes the first free "name (n).ext" beside it.</summary>
		private string FreeName(string path, bool local)
		{
			char separator = local ? Path.DirectorySeparatorChar : RemoteSeparator;
			string parent = ParentOf(path, local);
			string name = path.Substring(path.LastIndexOf(separator) + 1);
			string extension = Path.GetExtension(name);
			string stem = name.Substring(0, name.Length - extension.Length);
			for (int n = 1; ; n++)
			{
				string candidate = Combine(parent, string.Format(FormatCulture, "{0} ({1}){2}", stem, n, extension), separator);
				if (GetItem(candidate, local) == null)
					return candidate;
			}
		}

		private static string Combine(string directory, string name, char separator)
		{
			if (string.IsNullOrEmpty(directory))
				return name;
			if (name.Length == 0)
				return directory;
			return directory[directory.Length - 1] == separator ? directory + name : directory + separator + name;
		}

		#endregion
	}
}
