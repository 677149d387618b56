/*
 * Connects a generic multi-file transfer engine (BaseFileTransferAdapter) to one Ftp client,
 * supplying its item lookup, directory listing, upload, download, delete, checksum and event hooks
 * as overrides. TransferItems and CollectItems first store the action and a fresh
 * CommandCompletion, then call RunTransfer; the overrides read both afterwards. Remote paths are
 * turned into paths relative to the server working directory, which is fetched once and cached,
 * before they reach the Ftp core calls. Ftp failures with a protocol-error status are wrapped in
 * TransferException so that IsItemError treats them as per-item errors; other FtpException
 * statuses propagate unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	#region Class FtpFileTransferAdapter
	internal class FtpFileTransferAdapter: BaseFileTransferAdapter
	{
		#region Variables
		private Ftp ftp;
		private object owner;
		/// <summary>
		/// Server working directory, fetched on first use by GetCurrentDirectoryPath and stored
		/// without a trailing slash. Only that method assigns it, so it has to keep matching the
		/// server's real directory; this is why EnumerateItems changes back after listing another
		/// directory.
		/// </summary>
		private string currentDirectory;
		private bool settings_UseLegacyPaths;
		private bool allowRelativePathHandling;

		private static char[] _checksum_Local_OnlyFilesPathSeparators;
		private static readonly char[] separatorChars = new char[] { '/', '\\' };
		/// <summary>
		/// Kind of the running operation. ChecksumsMatch reads it to decide which of its two items
		/// is local, so it must be set before RunTransfer starts.
		/// </summary>
		private FileTransferType action;
		/// <summary>
		/// Progress and path record for the current operation. It is passed to every Ftp core call,
		/// and CreateTransferException reads its remote and local paths, which UploadFile and
		/// DownloadFile set through SetPaths.
		/// </summary>
		private CommandCompletion operationState;
		#endregion
		#region Constructors
		#region FtpFileTransferAdapter
		/// <summary>
		/// The owner is only stored and handed back through UserState.
		/// </summary>
		public FtpFileTransferAdapter(Ftp ftp, object owner)
		{
			this.ftp = ftp;
			this.owner = owner;
			this.settings_UseLegacyPaths = ftp.Settings.UseLegacyPaths;
			this.allowRelativePathHandling = true;
		}
		#endregion
		#endregion
		#region Methods
		#region Transfer Method stuff
		#region TransferItems
		/// <summary>
		/// Action and state have to be assigned before RunTransfer, because the hooks it reaches
		/// read them.
		/// </summary>
		public void TransferItems(FileTransferType transferAction, FileSelector fileList, string localDirectoryPath, FileCopyType transferMethod, FileModeMode moveMode, LinkFollowMode linkProcessingMode, OverwriteMode actionOnExistingFiles)
		{
			this.action = transferAction;
			this.operationState = new CommandCompletion(transferAction, false, false);
			this.RunTransfer(transferAction, fileList.FileSet, localDirectoryPath, transferMethod, moveMode, linkProcessingMode, actionOnExistingFiles);
		}
		#endregion

		#region CollectItems
		/// <summary>
		/// Runs a List pass with no local directory, then builds the result from the base class's
		/// processedItems.
		/// </summary>
		public FtpItemCollection CollectItems(FileSelector fileList, LinkFollowMode linkProcessingMode)
		{
			this.action = FileTransferType.List;
			this.operationState = new CommandCompletion(FileTransferType.List, false, false);
			this.RunTransfer(FileTransferType.List, fileList.FileSet, null, FileCopyType.Copy, FileModeMode.None, linkProcessingMode, OverwriteMode.Overwrite);

			FtpItemCollection items = new FtpItemCollection();
			items.UsePath = true;
			// Walking backwards adds the items in the reverse of their processing order.
			for(int i = this.processedItems.Count - 1; i >= 0; i--)
			{
				TransferItem data1 = (TransferItem)this.processedItems[i].Item;
				// For a link that keeps its OriginalLink, the link item is returned rather than
				// the item it points to.
				FtpItem item = (data1.IsLink && data1.OriginalLink != null ? data1.OriginalLink : data1.InnerItem) as FtpItem;
				items.Add(item);
			}

			return items;
		}
		#endregion
		#endregion
		#region Directory and path stuff
		#region GetCurrentDirectoryPath
		/// <summary>
		/// Asks the server only when no directory is cached; later calls return the stored value
		/// without any network traffic.
		/// </summary>
		private string GetCurrentDirectoryPath()
		{
			if(this.currentDirectory == null)
			{
				this.currentDirectory = this.ftp.GetCurrentDirectoryCore();

				if(string.IsNullOrEmpty(this.currentDirectory))
					throw new FtpException("Unable to determine current directory.", FtpExceptionStatus.ServerProtocolViolation);
				// Relative results are rejected because FromAbsolutePath and the listing code
				// compare and strip this value as an absolute prefix.
				if(!this.IsPathAbsolute(this.currentDirectory))
					throw new FtpException(@"Server reports current directory as a relative path. Multi-file operations cannot be used with this server. Changing directory to an absolute path first could help to solve this problem.", FtpExceptionStatus.ServerProtocolViolation);

				// Example: "/home/u/" is stored as "/home/u", and "/" stays "/".
				this.currentDirectory = this.UnifyPathNoSlash(this.currentDirectory);
			}
			return this.currentDirectory;
		}
		#endregion
		#region IsPathAbsolute
		/// <summary>
		/// Expects a non-empty path; the only caller tests for null or empty first.
		/// </summary>
		private bool IsPathAbsolute(string path)
		{
			return(path[0] == this.ForwardSlashChar) || (path[0] == this.BackslashChar);
		}
		#endregion
		#region UnifyPathNoSlash
		/// <summary>
		/// Strips every trailing separator of either kind; when nothing remains, the root "/" is
		/// returned, so "//" becomes "/".
		/// </summary>
		private string UnifyPathNoSlash(string path)
		{
			path = path.TrimEnd(this.ForwardSlashChar, this.BackslashChar);

			if(path.Length == 0)
				path = "" + this.ForwardSlashChar;

			return path;
		}
		#endregion
		#region NormalizePath
		private string NormalizePath(string path)
		{
			if(this.UsesLegacyPaths)
				return PathUtilities.NormalizePath(path, separatorChars, true, true);

			if(path.Length == 0)
				return this.GetCurrentDirectoryPath();

			if(Array.IndexOf(separatorChars, path[0]) >= 0)
				return PathUtilities.NormalizePath(path, separatorChars, true, false);

			return PathUtilities.CombinePath(path, this.GetCurrentDirectoryPath(), separatorChars, true, false);
		}
		#endregion

		#region FromAbsolutePath
		/// <summary>
		/// Turns a path into one relative to the cached working directory. With cd "/home/u":
		/// "/home/u/docs/" becomes "docs"; "/home/user2" stays unchanged because the character
		/// after the prefix is not a separator; "/home/u" itself stays absolute since the rest
		/// would be empty. With cd "/", "/x" becomes "x".
		/// </summary>
		private string FromAbsolutePath(string path)
		{
			if(path.Length == 0)
				return path;

			// Paths starting with a dot are never compared with the working directory: "./a"
			// becomes "a", "./" becomes ".", and "." or ".." stay as given.
			if(path[0] == '.')
			{
				if((path.Length > 1) && ((path[1] == this.ForwardSlashChar) || (path[1] == this.BackslashChar)))
				{
					string tmp = path.Remove(0, 2).TrimStart(this.ForwardSlashChar, this.BackslashChar);
					if(tmp.Length != 0)
						path = tmp;
					else
						path = ".";
				}
			}
			else
			{
				string cd = this.GetCurrentDirectoryPath();
				// The separator check stops a mere string prefix from matching; a cd length of 1
				// means root, which prefixes every absolute path.
				if(path.StartsWith(cd, StringComparison.Ordinal) &&
					((path.Length == cd.Length) || (cd.Length == 1) || (path[cd.Length] == this.ForwardSlashChar) || (path[cd.Length] == this.BackslashChar)))
				{
					string tmp = path.Remove(0, cd.Length).TrimStart(this.ForwardSlashChar, this.BackslashChar);
					if(tmp.Length != 0)
						path = tmp;
				}
			}

			return this.UnifyPathNoSlash(path);
		}
		#endregion
		#endregion
		#region Other methods
		#region IsRecheckRequired
		private bool IsRecheckRequired()
		{
			return this.ftp.IsReady;
		}
		#endregion
		#region BeginOperation
		protected override void BeginOperation()
		{
			this.ftp.EnsureConnected();
		}
		#endregion
		#region TranslateAbortException
		private Exception TranslateAbortException(Exception exception)
		{
			if(exception == null)
				return null;

			FtpException ftpException = exception.InnerException as FtpException;
			if((ftpException != null) && (ftpException.Status == FtpExceptionStatus.OperationAborted))
				return new FtpException(ftpException);

			return null;
		}
		#endregion
		#region ChecksumsMatch
		/// <summary>
		/// Computes the local file's checksum, then asks the server for the remote one, and
		/// compares the two strings with ordinal, case-sensitive equality.
		/// </summary>
		protected override bool ChecksumsMatch(FileItem source, FileItem destination)
		{
			FileItem localData = this.action == FileTransferType.Upload ? source : destination;
			FileItem remoteData = this.action == FileTransferType.Upload ? destination : source;
			if(this.PreferredChecksumIndex == null)
				throw new InvalidOperationException("Checksums are not supported by this component.");
			// A negative index is what PreferredChecksumIndex returns when the server offers none
			// of the CRC, MD5 or SHA1 extensions.
			if(this.PreferredChecksumIndex.Value < 0)
				throw new TransferException
					(
						string.Format
						(
						"Cannot calculate checksum of remote file ('{0}') - The server doesn't support any available checksum method.",
						remoteData.Path
						),
						null
					);

			FtpChecksumType checksumType = (FtpChecksumType)this.PreferredChecksumIndex.Value;
			// Stays true until the local checksum is done, so the error message below names the
			// side that failed.
			bool local = true;

			Exception ex = null;
			try
			{
				string localChecksum = Ftp.CalculateLocalChecksum(checksumType, localData.Path);

				local = false;
				string remoteChecksum = this.ftp.RequestChecksum(checksumType, remoteData.Path, 0, -1, false);

				// Exceptions of other types than the two caught below propagate unchanged.
				return localChecksum == remoteChecksum;
			}
			catch(FileNotFoundException localAccessException)
			{
				ex = localAccessException;
			}
			catch(FtpException remoteAccessException)
			{
				ex = remoteAccessException;
			}
			throw new TransferException
				(
					string.Format
					(
					"Cannot calculate checksum of {0} file ('{1}').",
					local ? "local" : "remote",
					local ? localData.Path : remoteData.Path
					),
					ex
				);
		}
		#endregion
		#region LogBatch
		private void LogBatch(string format, params object[] args)
		{
			this.ftp.WriteLog(LogLevel.Debug, "Batch", format, args);
		}
		#endregion

		#region GetItemOrLink
		private TransferItem GetItemOrLink(string path, bool followLink, TransferItem dataWithFollowLink)
		{
			return this.TryGetLocationItem(path, dataWithFollowLink, followLink);
		}
		#endregion
		#region GetItem
		/// <summary>
		/// Looks up an item without following links and without a link to take its name from.
		/// </summary>
		protected override FileItem GetItem(string path)
		{
			return this.TryGetLocationItem(path, null, false);
		}
		#endregion
		#region TryGetLocationItem
		/// <summary>
		/// Queries the server about one location; returns null when GetItemInfo finds nothing.
		/// </summary>
		private TransferItem TryGetLocationItem(string location, TransferItem itemForLinkTarget, bool followLink)
		{
			try
			{
				string path = UnifyPathNoSlash(location);
				if((!this.allowRelativePathHandling) && (path.Equals(this.GetCurrentDirectoryPath(), StringComparison.Ordinal)))
					return TransferItem.FromPath(location);

				// The server is asked with the relative form, while the item keeps the caller's
				// location as its path.
				FtpItem item = this.ftp.GetItemInfo(this.FromAbsolutePath(path), followLink);
				if(item == null)
					return null;

				// When the item was reached through a link, the link's name is kept so the target
				// appears under that name.
				string name = this.GetItemName(itemForLinkTarget, item.Name);

				item.SetPathAndName(location, name);
				return new TransferItem(item, name, location);
			}
			catch(FtpException ftpEx)
			{
				// Retrieving of an information about remote item failed. If the
				// reason was a protocol error, throw component-common exception,
				// otherwise just propagate the FtpException because it is already
				// common to all the components.
				if(ftpEx.Status == FtpExceptionStatus.ProtocolError)
					throw new TransferException(ftpEx);
				else
					throw;
			}
		}
		#endregion
		#region EnumerateItems
		/// <summary>
		/// Lists one remote directory and gives each entry a path built from directoryPath and the
		/// entry's name.
		/// </summary>
		protected override IEnumerable<FileItem> EnumerateItems(string directoryPath)
		{
			List<FileItem> listed = new List<FileItem>();
			string cd = this.GetCurrentDirectoryPath();

			bool traversalChanged = false;

			FtpItemCollection items;
			try
			{
				// "." lists the current directory directly, without any directory change.
				if(directoryPath == ".")
				{
					items = this.ftp.GetListCore(null, operationState);
				}
				else
				{
					string dir = FromAbsolutePath(directoryPath);

					bool cdRequested;
					// A change is made only when the target differs from the cached directory, and
					// the same flag decides whether to change back.
					if(cdRequested = (!dir.Equals(cd, StringComparison.Ordinal)))
						this.ftp.ChangeDirectoryCore(dir, true);
					// The flag is true only during the listing, so on a protocol error the catch
					// restores the directory only when listing itself failed; a failed first
					// directory change leaves it false.
					traversalChanged = true;
					items = this.ftp.GetListCore(null, operationState);
					traversalChanged = false;
					if(cdRequested)
						this.ftp.ChangeDirectoryCore(cd, true);
				}
			}
			catch(FtpException ftpEx)
			{
				// Retrieving a file list failed. If the reason was a protocol error
				// revert the working directory and throw component-common exception,
				// otherwise just propagate the FtpException because it is already
				// common to all the components.
				if(ftpEx.Status == FtpExceptionStatus.ProtocolError)
				{
					// Other FtpException statuses are rethrown without restoring the directory.
					if(traversalChanged)
						this.ftp.ChangeDirectoryCore(cd, true);

					string message = string.Format
					(
						CultureInfo.InvariantCulture,
						"Error when retrieving items from a remote directory ('{0}'). {1}",
						directoryPath,
						ftpEx.Message
					);
					throw new TransferException(message, ftpEx);
				}
				else
					throw;
			}

			{
				for(int i = 0; i < items.Count; i++)
				{
					FtpItem item = items[i];
					string itemPath, itemName;
					this.CombineItemPath(directoryPath, item.Name, out itemPath, out itemName);

					item.SetPathAndName(itemPath, itemName);

					listed.Add(new TransferItem(item, itemName, itemPath));

					string itemType = "Item of an unknown type";
					switch(item.Type)
					{
						case FtpItemType.File:
							itemType = "File";
							break;
						case FtpItemType.Directory:
							itemType = "Directory";
							break;
						case FtpItemType.Symlink:
							itemType = "Link";
							break;
					}
					// The format puts the type before the path, e.g. " - File added for processing
					// ('docs/a.txt')."
					this.LogBatch(" - {1} added for processing ('{0}').", itemPath, itemType);
				}
			}

			return listed;
		}
		#endregion
		#region GetItemName
		/// <summary>The name of a listed item, or that of the link it was reached through.</summary>
		private string GetItemName(TransferItem link, string name)
		{
			return link != null ? link.Name : name;
		}
		#endregion
		#region CombineItemPath
		/// <summary>
		/// Examples: ("", "a") and (".", "a") give "a"; ("docs/", "a") gives "docs/a"; ("docs",
		/// "a") adds a forward slash and also gives "docs/a". The item name is always the unchanged
		/// name.
		/// </summary>
		private void CombineItemPath(string directory, string name, out string itemPath, out string itemName)
		{
			itemName = name;
			if(directory.Length == 0 || directory == ".")
				itemPath = name;
			else if(directory[directory.Length - 1] == this.ForwardSlashChar || directory[directory.Length - 1] == this.BackslashChar)
				itemPath = directory + name;
			else
				itemPath = directory + this.ForwardSlashChar + name;
		}
		#endregion
		#region IsItemError
		/// <summary>
		/// Adds TransferException, which this adapter throws for protocol errors, to whatever the
		/// base class counts as an item error.
		/// </summary>
		protected override bool IsItemError(Exception exception)
		{
			return exception is TransferException || base.IsItemError(exception);
		}
		#endregion
		#region CreateOperationException
		protected override Exception CreateOperationException(string errorMessage)
		{
			return new FtpException(errorMessage, FtpExceptionStatus.OperationFailure);
		}
		#endregion
		#region CreateTransferException
		/// <summary>
		/// An abort issue always gets the OperationAborted status; otherwise an inner FtpException
		/// keeps its own status, and any other inner exception gets UnclassifiableError.
		/// </summary>
		protected override Exception CreateTransferException(string errorMessage, Exception innerException, FileTransferIssueType transferProblemType)
		{
			FtpException ftpEx = innerException as FtpException;
			FtpException ex;
			if(ftpEx != null)
				ex = new FtpException
				(
					ftpEx,
					errorMessage,
					transferProblemType == FileTransferIssueType.TransferAborted ? FtpExceptionStatus.OperationAborted : ftpEx.Status
				);
			else
				ex = new FtpException
				(
					errorMessage,
					innerException,
					transferProblemType == FileTransferIssueType.TransferAborted ? FtpExceptionStatus.OperationAborted : FtpExceptionStatus.UnclassifiableError
				);
			// The paths come from the most recent SetPaths call, so they describe the file being
			// transferred when the problem arose.
			ex.SetFileTransferDetails(transferProblemType, this.operationState.RemotePath, this.operationState.LocalPath);

			return ex;
		}
		#endregion
		#region CreateDirectory
		/// <summary>
		/// Creates the directory at its working-directory-relative path; only protocol errors
		/// become TransferException.
		/// </summary>
		protected override void CreateDirectory(string path)
		{
			try
			{
				this.ftp.MakeDirectory(FromAbsolutePath(path));
			}
			catch(FtpException ftpEx)
			{
				// Directory creation did not succeed. If the reason was a protocol
				// error throw component-common exception, otherwise just
				// propagate the FtpException because it is already common to all
				// the components.
				if(ftpEx.Status == FtpExceptionStatus.ProtocolError)
				{
					string message = string.Format
					(
						CultureInfo.InvariantCulture,
						"Cannot create remote directory ('{0}'). {1}",
						path,
						ftpEx.Message
					);
					throw new TransferException(message, ftpEx);
				}
				else
					throw;
			}
		}
		#endregion
		#region Upload methods
		#region UploadFile
		/// <summary>
		/// Records the current paths for progress and error details, then uploads the whole file
		/// from offset zero.
		/// </summary>
		protected override long UploadFile(FileItem localData, FileItem remoteData, string localPath, string remotePath, bool canAppend)
		{
			this.operationState.SetPaths(localData, remotePath, localPath);
			return this.UploadFileRange(localData, remoteData, localPath, remotePath, 0, 0);
		}
		#endregion
		#region UploadFileRange
		/// <summary>
		/// Returns the byte count reported by UploadFileCore. A local IOException becomes a read
		/// error naming the local path.
		/// </summary>
		private long UploadFileRange(FileItem localData, FileItem remoteData, string localPath, string remotePath, long canAppendFrom, long positionOnCancel)
		{
			try
			{
				return ftp.UploadFileCore
				(
					ftp.GetUploadCommand(),
					FromAbsolutePath(remotePath),
					localPath,
					positionOnCancel,
					canAppendFrom,
					-1L,
					operationState
				).Bytes;
			}
			catch(IOException ioEx)
			{
				string message = string.Format
				(
					CultureInfo.InvariantCulture,
					"Cannot read file ('{0}'). {1}",
					localPath,
					ioEx.Message
				);
				throw new TransferException(message, ioEx);
			}
			catch(FtpException ftpEx)
			{
				// Both protocol errors and operation failures are wrapped here; any other status
				// propagates as it is.
				if((ftpEx.Status != FtpExceptionStatus.ProtocolError) && (ftpEx.Status != FtpExceptionStatus.OperationFailure))
					throw;

				// Upload did not succeed. If the reason was a protocol error throw
				// component-common exception, otherwise just propagate the FtpException
				// because it is already common to all the components.
				string message = string.Format
				(
					CultureInfo.InvariantCulture,
					"Cannot upload file ('{0}'). {1}",
					localPath,
					ftpEx.Message
				);
				throw new TransferException(message, ftpEx);
			}
		}
		#endregion
		#endregion
		#region Download methods
		#region DownloadFile
		protected override long DownloadFile(FileItem remoteData, FileItem localData, string remotePath, string localPath, bool canAppend)
		{
			this.operationState.SetPaths(remoteData, remotePath, localPath);
			return this.DownloadFileRange(localData, remoteData, localPath, remotePath, 0, 0);
		}
		#endregion
		#region DownloadFileRange
		/// <summary>
		/// Returns the value from GetFileToLocal; like the upload, it wraps IOException and
		/// FtpException with ProtocolError or OperationFailure status in TransferException.
		/// </summary>
		private long DownloadFileRange(FileItem localData, FileItem remoteData, string localPath, string remotePath, long canAppendFrom, long positionOnCancel)
		{
			try
			{
				return this.ftp.GetFileToLocal(FromAbsolutePath(remotePath), localPath, canAppendFrom, positionOnCancel, this.operationState);
			}
			catch(IOException ioEx)
			{
				string message = string.Format
				(
					CultureInfo.InvariantCulture,
					"Cannot write file ('{0}'). {1}",
					remotePath,
					ioEx.Message
				);
				throw new TransferException(message, ioEx);
			}
			catch(FtpException ftpEx)
			{
				if((ftpEx.Status != FtpExceptionStatus.ProtocolError) && (ftpEx.Status != FtpExceptionStatus.OperationFailure))
					throw;

				// Download did not succeed. If the reason was a protocol error throw
				// component-common exception, otherwise just propagate the FtpException
				// because it is already common to all the components.
				string message = string.Format
				(
					CultureInfo.InvariantCulture,
					"Cannot download file ('{0}'). {1}",
					localPath,
					ftpEx.Message
				);
				throw new TransferException(message, ftpEx);
			}
		}
		#endregion
		#endregion
		#region DeleteItem
		protected override void DeleteItem(FileItem remoteData, string remotePath)
		{
			try
			{
				// Links are removed with the file delete command; only items that are neither
				// files nor links use directory removal.
				if(!remoteData.IsFile && !remoteData.IsLink)
					this.ftp.RemoveDirectoryCore(FromAbsolutePath(remotePath), operationState);
				else
					this.ftp.DeleteFileCore(FromAbsolutePath(remotePath), operationState);
			}
			catch(FtpException ftpEx)
			{
				// Remote file could not be deleted. If the reason was a protocol error
				// throw component-common exception, otherwise just propagate the
				// FtpException because it is already common to all the components.
				if(ftpEx.Status == FtpExceptionStatus.ProtocolError)
				{
					string message = string.Format
					(
						CultureInfo.InvariantCulture,
						"Cannot delete remote {2} ('{0}'). {1}",
						remotePath,
						ftpEx.Message,
						remoteData.IsFile ? "file" : "directory"
					);
					throw new TransferException(message, ftpEx);
				}
				else
					throw;
			}
		}
		#endregion
		#region OnProblemDetected
		/// <summary>
		/// Nothing is raised and e stays unchanged while the connection is closed.
		/// </summary>
		protected override void OnProblemDetected(FileProblemArgs e, FileItem localData, FileItem remoteData)
		{
			if(this.ftp.IsOpen)
			{
				FtpProblemDetectedEventArgs args = new FtpProblemDetectedEventArgs
				(
					EventArgsMapper.BuildProblemArgs(e)
				);

				this.ftp.OnProblemDetected(args);
				// The reaction and new name the handler chose are copied back into e before the
				// batch-level event receives it.
				e.Reaction = EventArgsMapper.ToBatchProblemReactions(args.Reaction, args.OverwriteCondition);
				e.NewName = args.NewName;

				this.ftp.OnBatchProblemDetected(e);
			}
		}
		#endregion

		#region OnItemProcessed
		private void OnItemProcessed(ReplyCode eventOn)
		{
			if((this.ftp.IsDataChannelSecure) && (eventOn != ReplyCode.Reply20))
				this.ftp.RaiseMultiFileTransfer((FtpMultiFileTransferOperation)eventOn, this.operationState);
		}
		#endregion

		#region RaiseTraversing
		/// <summary>
		/// Each Raise method only wraps the engine's args in the matching Ftp event type and raises
		/// it on the client.
		/// </summary>
		protected override void RaiseTraversing(object args)
		{
			this.ftp.OnTraversing(new FtpTraversingEventArgs(args));
		}
		#endregion
		#region RaiseTransferProgress
		protected override void RaiseTransferProgress(object args)
		{
			this.ftp.OnTransferProgressChanged(new FtpTransferProgressChangedEventArgs(args));
		}
		#endregion
		#region RaiseDeleteProgress
		protected override void RaiseDeleteProgress(object args)
		{
			this.ftp.OnDeleteProgressChanged(new FtpDeleteProgressChangedEventArgs(args));
		}
		#endregion
		#endregion
		#endregion
		#region Properties
		/// <summary>
		/// Gives back the owner object passed to the constructor.
		/// </summary>
		protected override object UserState
		{
			get
			{
				return this.owner;
			}
		}
		private bool RecheckItemExistence
		{
			get
			{
				return this.ftp.Settings.RecheckItemExistence;
			}
		}
		private bool UsesLegacyPaths
		{
			get
			{
				return this.settings_UseLegacyPaths;
			}
		}
		private bool IsRemoteSystem
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// These three report whether the client has handlers for the matching event.
		/// </summary>
		protected override bool TraversalEventsEnabled
		{
			get
			{
				return this.ftp.HasTraversingSubscribers;
			}
		}
		protected override bool TransferEventsEnabled
		{
			get
			{
				return this.ftp.HasTransferProgressSubscribers;
			}
		}
		protected override bool DeleteEventsEnabled
		{
			get
			{
				return this.ftp.HasDeleteProgressSubscribers;
			}
		}
		private char ForwardSlashChar
		{
			get
			{
				return '/';
			}
		}
		private char BackslashChar
		{
			get
			{
				return '\\';
			}
		}
		private char[] InvalidNameChars
		{
			get
			{
				if(_checksum_Local_OnlyFilesPathSeparators == null)
				{
					int defaultLength = Ftp.InvalidPathChars.Length;
					_checksum_Local_OnlyFilesPathSeparators = new char[defaultLength + 5];
					Array.Copy(Ftp.InvalidPathChars, 0, _checksum_Local_OnlyFilesPathSeparators, 0, defaultLength);
					_checksum_Local_OnlyFilesPathSeparators[defaultLength + 0] = '*';
					_checksum_Local_OnlyFilesPathSeparators[defaultLength + 1] = '?';
					_checksum_Local_OnlyFilesPathSeparators[defaultLength + 2] = ':';
					_checksum_Local_OnlyFilesPathSeparators[defaultLength + 3] = '/';
					_checksum_Local_OnlyFilesPathSeparators[defaultLength + 4] = '\\';
				}
				return _checksum_Local_OnlyFilesPathSeparators;
			}
		}
		protected override TimeComparisonType TimeComparisonGranularity
		{
			get
			{
				return this.ftp.Settings.TimeComparisonGranularity;
			}
		}
		/// <summary>
		/// Returns 0 for CRC, 1 for MD5, 2 for SHA1, or -1 when none is both supported and enabled.
		/// The preferred type wins when available; otherwise the fallback below applies. Example:
		/// preferred MD5 with only SHA1 available returns 2.
		/// </summary>
		private int? PreferredChecksumIndex
		{
			get
			{
				FtpExtensions checksum_Remote_SupportedExtensions = this.ftp.SupportedExtensions & this.ftp.EnabledExtensions;
				switch(this.ftp.Settings.PreferredChecksumType)
				{
					case FtpChecksumType.Crc:
						if((checksum_Remote_SupportedExtensions  & FtpExtensions.CrcChecksum) != 0)
							return 0;
						break;
					case FtpChecksumType.MD5:
						if((checksum_Remote_SupportedExtensions  & FtpExtensions.MD5Hash) != 0)
							return 1;
						break;
					case FtpChecksumType.SHA1:
						if((checksum_Remote_SupportedExtensions  & FtpExtensions.SHA1Hash) != 0)
							return 2;
						break;
					default:
						throw new InvalidOperationException
						(
							string.Format
							(
								"PreferredChecksumType has an usupported value '{0}'.", this.ftp.Settings.PreferredChecksumType
							)
						);
				}

				// Fallback order is SHA1, then MD5, then CRC.
				if((checksum_Remote_SupportedExtensions  & FtpExtensions.SHA1Hash) != 0)
					return 2;
				if((checksum_Remote_SupportedExtensions  & FtpExtensions.MD5Hash) != 0)
					return 1;
				if((checksum_Remote_SupportedExtensions  & FtpExtensions.CrcChecksum) != 0)
					return 0;

				return -1;
			}
		}
		#endregion
	}
	#endregion
}
