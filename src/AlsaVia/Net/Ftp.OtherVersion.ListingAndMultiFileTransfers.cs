using AlsaVia.FileSystem;
using System;
using System.Collections;
using System.IO;
using System.ComponentModel;
using AlsaVia;
using AlsaVia.IO;

namespace AlsaVia.Net
{
	/// <summary>
	/// Represents a client connected to a File Transfer Protocol (FTP) server.
	/// </summary>
	public partial class Ftp : ClientConnector, IFileTransferClient, ___ddAXC
	{
		#region Fields (private)

		private bool _secureCommandChannel;

		#endregion

		#region Methods (private)

		/// <summary>
		/// Wraps a single command for batch work. ___ddZ2C and ___ddB2C are paired only when
		/// context.___ddGD is set, so a caller that already made that call can pass a context
		/// without it.
		/// </summary>
		private FtpResponse ExecuteCommand(string command, ___ddC context)
		{
			if (context.___ddGD)
			{
				___ddZ2C();
			}

			Boolean success = false;

			try
			{
				___ddA3C();

				// Progress events fire only when both context flags are set, and only for commands
				// starting with "DELE" or "RMD", compared ordinally and case-sensitively.
				if (context.___ddFD && context.___ddBE)
				{
					context.___ddNB = (___ddU8C == null ? null : ((IAsyncResult)___ddU8C).AsyncState);

					if (command.StartsWith("DELE", StringComparison.Ordinal))
					{
						___ddN0C(DeleteProgressState.DeletingFile, context);
					}

					if (command.StartsWith("RMD", StringComparison.Ordinal))
					{
						___ddN0C(DeleteProgressState.DeletingDirectory, context);
					}
				}

				___ddE1C(command);
				// Any reply outside group 2 is treated as a failure by ___ddO1C, so success stays
				// false.
				FtpResponse response = ___ddO1C(2);

				success = true;

				return response;
			}
			catch (Exception ex)
			{
				// ___ddF3C receives every failure before the exception is rethrown unchanged.
				___ddF3C(ex);
				throw;
			}
			finally
			{
				if (context.___ddGD)
				{
					___ddB2C();
				}

				// The counters are incremented and the "done" events raised only after a group-2
				// reply. A failed command raises the start event but no completion events.
				if ((success == true) && context.___ddFD && context.___ddBE)
				{
					context.___ddVB += 1;
					context.___ddWB += 1;

					if (command.StartsWith("DELE", StringComparison.Ordinal))
					{
						___ddN0C(DeleteProgressState.FileDeleted, context);
					}

					if (command.StartsWith("RMD", StringComparison.Ordinal))
					{
						___ddN0C(DeleteProgressState.DirectoryDeleted, context);
					}

					// DeletingEntryDone is raised for every successful command under these flags,
					// including ones that are neither DELE nor RMD.
					___ddN0C(DeleteProgressState.DeletingEntryDone, context);
				}
			}
		}


		/// <summary>
		/// Passed to ___ddG.___ddGM as the factory, so local file errors are reported as
		/// FtpException with OperationFailure status.
		/// </summary>
		private static FtpException CreateFileException(string message, Exception innerException)
		{
			return new FtpException(message, innerException, FtpExceptionStatus.OperationFailure);
		}

		#endregion

		#region Methods (public)

		/// <summary>
		/// Resets the command (control) data channel between the client and server.
		/// </summary>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="FtpException"/>
		[___ddUG]
		public void ClearCommandChannel()
		{
			ClearCommandChannelCore();
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="FtpException"/>
		private void ClearCommandChannelCore()
		{
			TlsSocket tlsSocket = null;
			TlsOptions savedOptions = default(TlsOptions);

			___ddZ2C();

			try
			{
				___ddA3C();

				tlsSocket = ___ddB8C.___ddDED;

				// CCC is valid only over a secured command channel. Without a TLS socket nothing
				// is sent to the server.
				if (tlsSocket == null)
				{
					throw new InvalidOperationException("TLS/SSL is not currently in use.");
				}

				savedOptions = tlsSocket.Parameters.Options;

				// These two calls come before CCC is sent and before the TLS options are changed.
				___ddD2C(false);
				___ddC2C(___ddR8C);

				// LeaveSocketOpen is set before CCC is sent, so ending TLS keeps the underlying
				// connection for plain-text commands. If anything fails, the finally block
				// restores the saved options because tlsSocket is still non-null.
				tlsSocket.Parameters.Options |= TlsOptions.LeaveSocketOpen;

				Boolean forceActiveCcc = ___ddD8C.ForceActiveCcc;

				// Unless ForceActiveCcc is set, Lazy is added as well.
				if (!forceActiveCcc)
				{
					tlsSocket.Parameters.Options |= TlsOptions.Lazy;
				}

				___ddE1C("CCC");
				___ddO1C(2);

				// tlsSocket is nulled only after ___ddM5C returns. The finally block then skips
				// the restore, and the changed options are not put back on a socket that is no
				// longer in use.
				___ddB8C.___ddM5C();
				tlsSocket = null;
				_secureCommandChannel = false;
			}
			catch (Exception ex)
			{
				___ddF3C(ex);
				throw;
			}
			finally
			{
				if (tlsSocket != null)
				{
					tlsSocket.Parameters.Options = savedOptions;
				}

				___ddB2C();
			}
		}

		/// <summary>
		/// Renames a file or directory on the remote server.
		/// </summary>
		/// <param name="fromPath">The path, relative or absolute, of an existing file or directory that is to be renamed.</param>
		/// <param name="toPath">The new path of the file or directory, including its new name.</param>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="FtpException"/>
		[___ddUG]
		public void Rename(string fromPath, string toPath)
		{
			if (fromPath == null)
			{
				throw new ArgumentNullException("fromPath", "Path cannot be null.");
			}

			// The checks run in a fixed order: null, then illegal characters from ___ddCAD, then
			// empty. A path that is both illegal and empty reports the illegal characters.
			if (fromPath.IndexOfAny(___ddCAD) >= 0)
			{
				throw new ArgumentException("Illegal characters in path.", "fromPath");
			}

			if (fromPath.Length == 0)
			{
				throw new ArgumentException("Path cannot be empty.", "fromPath");
			}

			if (toPath == null)
			{
				throw new ArgumentNullException("toPath", "Path cannot be null.");
			}

			if (toPath.IndexOfAny(___ddCAD) >= 0)
			{
				throw new ArgumentException("Illegal characters in path.", "toPath");
			}

			if (toPath.Length == 0)
			{
				throw new ArgumentException("Path cannot be empty.", "toPath");
			}

			RenameCore(fromPath, toPath);
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="FtpException"/>
		private void RenameCore(string fromPath, string toPath)
		{
			___ddZ2C();

			try
			{
				___ddA3C();

				___ddE1C("RNFR " + fromPath);
				// RNFR must get a group-3 reply before RNTO is sent. A group-2 or error reply
				// stops the rename without sending RNTO.
				___ddO1C(3);

				___ddE1C("RNTO " + toPath);
				___ddO1C(2);
			}
			catch (Exception ex)
			{
				___ddF3C(ex);
				throw;
			}
			finally
			{
				___ddB2C();
			}
		}

		/// <summary>
		/// Retrieves a list of files and/or directories from the active directory on the remote server.
		/// </summary>
		/// <param name="arguments">Optional arguments to the LIST or NLST command, separated by spaces. Can be a blank string.</param>
		/// <param name="listingType"><see cref="FtpListingType.List"/> or <see cref="FtpListingType.NameList"/>.</param>
		/// <returns>A string array containing the lines of raw output.</returns>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="FtpException"/>
		[___ddUG]
		public string[] GetRawList(string arguments, FtpListingType listingType)
		{
			return GetRawListCore(arguments, listingType);
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="FtpException"/>
		private string[] GetRawListCore(string arguments, FtpListingType listingType)
		{
			___ddZ2C();

			string command;
			___ddH5C listStream;
			ArrayList lines = new ArrayList();

			try
			{
				___ddA3C();

				switch (listingType)
				{
					case FtpListingType.List:
						command = "LIST";

						// ForceListHiddenFiles applies only to LIST, never to MLSD or NLST. For
						// example, with arguments "dir", the command becomes "LIST -la dir".
						if (___ddD8C.ForceListHiddenFiles)
						{
							command += " -la";
						}

						break;

					case FtpListingType.MachineProcessingList:
						// Only MLSD passes its arguments through ___ddO4C. LIST and NLST send them
						// as given.
						arguments = ___ddO4C(arguments);
						command = "MLSD";
						break;

					case FtpListingType.NameList:
						command = "NLST";
						break;

					default:
						throw new ArgumentException("Unknown listing type.", "listingType");
				}

				// Null or empty arguments add nothing, so the command is sent bare.
				if (arguments != null && arguments.Length > 0)
				{
					command = command + " " + arguments;
				}

				listStream = new ___ddH5C(this, listingType, lines);
			}
			catch (Exception ex)
			{
				___ddB2C();
				___ddF3C(ex);
				throw;
			}

			DownloadFile(command, true, listStream, 0, (string)null, ___ddO5C(null));

			// Each line collected by the listing stream becomes one array element. An empty
			// listing gives an empty array.
			return (string[])lines.ToArray(typeof(string));
		}

		/// <summary>
		/// Retrieves a list of files and/or directories from the active directory on the remote server.
		/// </summary>
		/// <param name="arguments">Optional arguments to the LIST or NLST command, separated by spaces. Can be a blank string.</param>
		/// <returns>A collection of <see cref="FtpItem"/> objects.</returns>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="FtpException"/>
		[___ddUG]
		public FtpItemCollection GetList(string arguments)
		{
			return GetListCore(arguments, ___ddO5C(null));
		}

		[___ddUG]
		public FtpItemCollection GetList()
		{
			return GetList((String)null);
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		internal FtpItemCollection GetListCore(string arguments, ___ddC context)
		{
			if (context.___ddGD)
			{
				___ddZ2C();
			}

			string command;
			FtpListParser listStream;
			FtpItemCollection items = new FtpItemCollection();
			FtpListingType listingType;

			try
			{
				___ddA3C();

				// MLSD is used only when the bit is present in both ___ddD9C and ___ddJ8C.
				// Otherwise LIST is used, with the hidden-files option if set.
				if ((((Int64)___ddD9C & (Int64)___ddJ8C) & (Int64)FtpExtensions.MachineProcessingList) != 0)
				{
					command = "MLSD";
					arguments = ___ddO4C(arguments);
					listingType = FtpListingType.MachineProcessingList;
				}
				else
				{
					command = "LIST";

					if (___ddD8C.ForceListHiddenFiles)
					{
						command += " -la";
					}

					listingType = FtpListingType.List;
				}

				if (arguments != null && arguments.Length > 0)
				{
					command = command + " " + arguments;
				}

				listStream = new FtpListParser(items, listingType, this, context);
			}
			catch (Exception ex)
			{
				if (context.___ddGD)
				{
					___ddB2C();
				}

				___ddF3C(ex);
				throw;
			}

			Boolean completed = false;

			try
			{
				// Start events are raised only for contexts with ___ddFD. Otherwise ___ddW8C is
				// raised for the duration of the listing. It is cleared in finally in either case.
				if (context.___ddFD)
				{
					context.___ddNB = (___ddU8C == null ? null : ((IAsyncResult)___ddU8C).AsyncState);
					___ddG0C(SearchingState.Enumerating, context);
					___ddR5C(FtpBatchTransferOperation.HierarchyRetrievalStarted, context);
					___ddG0C(SearchingState.EnumeratingDirectory, context);
					___ddR5C(FtpBatchTransferOperation.DirectoryRetrievalStarted, context);
				}
				else
				{
					___ddW8C = true;
				}

				// The listing runs under its own context with TransferAction.Listing and the
				// caller's ___ddGD value, so progress for the raw transfer is kept separate from
				// the batch context.
				___ddC listContext = new ___ddC(TransferAction.Listing, true, context.___ddGD);
				listContext.___ddF(___ddB.___ddE(null, null, -1L), null, null);

				DownloadFile(command, true, listStream, 0, (string)null, listContext);
				listStream.Dispose();

				completed = true;

				return items;
			}
			finally
			{
				___ddW8C = false;

				// Success raises the retrieved events in the reverse order of the start events.
				// Failure raises only the two failed events, and the exception still propagates.
				if (context.___ddFD)
				{
					if (completed == true)
					{
						___ddG0C(SearchingState.ObtainedDirectory, context);
						___ddR5C(FtpBatchTransferOperation.DirectoryRetrieved, context);
						___ddG0C(SearchingState.Enumerated, context);
						___ddR5C(FtpBatchTransferOperation.HierarchyRetrieved, context);
					}
					else
					{
						___ddR5C(FtpBatchTransferOperation.DirectoryRetrievalFailed, context);
						___ddR5C(FtpBatchTransferOperation.HierarchyRetrievalFailed, context);
					}
				}
			}
		}

		/// <summary>
		/// Gets items in the specified path from the remote server.
		/// </summary>
		/// <param name="remotePath">The path, absolute or relative, of the directory or file to download.</param>
		/// <returns>An <see cref="FtpItemCollection"/> containing the <see cref="FtpItem"/> objects matching the specified path.</returns>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		public FtpItemCollection GetItems(string remotePath)
		{
			return GetItems(remotePath, SearchMode.None);
		}

		/// <summary>
		/// Gets items in the specified path from the remote server.
		/// </summary>
		/// <param name="remotePath">The path, absolute or relative, of the directory or file to download.</param>
		/// <param name="traversalMode"><see cref="AlsaVia.IO.SearchMode.None"/> or <see cref="AlsaVia.IO.SearchMode.Recursive"/>.</param>
		/// <returns>An <see cref="FtpItemCollection"/> containing the <see cref="FtpItem"/> objects matching the specified path.</returns>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		[___ddUG]
		public FtpItemCollection GetItems(string remotePath, SearchMode traversalMode)
		{
			___ddW2C(remotePath);
			___ddMQC.___ddZ0(traversalMode, "traversalMode");
			// The remote path is checked against the traversal mode and the value of ___ddC3C
			// before any logging or locking.
			___ddV.___ddGF(remotePath, traversalMode, ___ddC3C(), "remotePath");

			___ddQAC(LogLevel.Debug, "Batch", "Calling GetItems(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);
			return GetItemsCore(new RemotePathFileSet(remotePath, traversalMode, TransferAction.Listing, false));
		}

		/// <summary>
		/// Gets items in the specified file set from the remote server.
		/// </summary>
		/// <param name="set">The set object that describes the files and/or directories to download.</param>
		/// <returns>An <see cref="FtpItemCollection"/> containing the <see cref="FtpItem"/> objects matching the specified file set.</returns>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		[___ddUG]
		public FtpItemCollection GetItems(TransferFileList set)
		{
			if (set == null)
			{
				throw new ArgumentNullException("set", "Set cannot be null.");
			}

			___ddQAC(LogLevel.Debug, "Batch", "Calling GetItems(FileSet = '{0}').", set.BasePath);
			return GetItemsCore(new RemotePathFileSet(set));
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		private FtpItemCollection GetItemsCore(RemotePathFileSet source)
		{
			___ddZ2C();

			try
			{
				___ddA3C();

				// The AsyncState of ___ddU8C is passed to the batch when present, so progress
				// reports can carry the caller's state.
				FtpFileTransferAdapter batch = new FtpFileTransferAdapter(this, (___ddU8C == null ? null : ((IAsyncResult)___ddU8C).AsyncState));
				return batch.___ddV5C(source, Settings.MultiFileLinkMode);
			}
			catch (Exception ex)
			{
				___ddF3C(ex);
				throw;
			}
			finally
			{
				___ddB2C();
			}
		}

		/// <summary>
		/// Downloads a file from the remote server to a stream at the specified position.
		/// </summary>
		/// <param name="remotePath">The path, absolute or relative, of the file to download remotely.</param>
		/// <param name="outputStream">The stream to write the downloaded file to.</param>
		/// <param name="remoteOffset">The starting byte of the remote file to download. All bytes before the specified offset will be ignored.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		public long DownloadFile(string remotePath, Stream outputStream, long remoteOffset)
		{
			___ddW2C(remotePath, remoteOffset);

			if (outputStream == null)
			{
				throw new ArgumentNullException("outputStream", "Stream cannot be null.");
			}

			return DownloadFileCore(remotePath, outputStream, remoteOffset);
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		private long DownloadFileCore
		(
			string remotePath,
			Stream outputStream,
			long remoteOffset
		)
		{
			___ddZ2C();

			// Only the ___ddA3C call is guarded here. If it fails, ___ddB2C is called before
			// rethrowing, because DownloadFile is never reached.
			try
			{
				___ddA3C();
			}
			catch (Exception ex)
			{
				___ddB2C();
				___ddF3C(ex);
				throw;
			}

			return DownloadFile("RETR " + remotePath, false, outputStream, remoteOffset, remotePath, ___ddX5C(TransferAction.Download, remotePath, outputStream));
		}

		/// <summary>
		/// Downloads a file from the remote server to the locla file system starting at the specified positions.
		/// </summary>
		/// <param name="remotePath">The path, absolute or relative, of the file to download remotely.</param>
		/// <param name="localPath">The path, absolute or relative, where to write the downloaded file.</param>
		/// <param name="remoteOffset">The starting byte of the remote file. All bytes before the specified offset will be ignored.</param>
		/// <param name="localOffset">The position in the local file to begin writing.</param>
		/// <returns>The number of bytes read from the remote file.</returns>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		public long DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset)
		{
			___ddW2C(remotePath, remoteOffset);
			___ddM4C(localPath, localOffset, 0);

			return DownloadFileCore(remotePath, localPath, remoteOffset, localOffset, ___ddX5C(TransferAction.Download, remotePath, localPath));
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		/// <exception cref="Exception"/>
		internal long DownloadFileCore
		(
			string remotePath /* FROM */,
			string localPath /* TO */,
			long remoteOffset,
			long localOffset,
			___ddC context
		)
		{
			// ___ddZ2C and ___ddB2C run here only when context.___ddGD is set. ___ddLD(false)
			// before the pair and ___ddLD(true) in finally bracket the whole transfer.
			bool ownsLock = context.___ddGD;

			if (ownsLock)
			{
				context.___ddLD(false);
				___ddZ2C();
			}

			FileStream fileStream = null;
			DateTime lastWriteTime;

			try
			{
				try
				{
					___ddA3C();

					// A positive local offset opens the existing file without truncating it and
					// seeks forward from the current position, which is 0 just after opening. An
					// offset of 0 or less recreates the file, truncating it.
					if (localOffset > 0)
					{
						fileStream = ___ddG.___ddGM(localPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read, CreateFileException);
						fileStream.Seek(localOffset, SeekOrigin.Current);
					}
					else
					{
						fileStream = ___ddG.___ddGM(localPath, FileMode.Create, FileAccess.Write, FileShare.Read, CreateFileException);
					}
				}
				catch (Exception ex)
				{
					___ddF3C(ex);
					throw;
				}

				Int64 bytesRead = DownloadFile("RETR " + remotePath, false, fileStream, remoteOffset, remotePath, context);

				// The stream is closed and nulled before the timestamp is set, so the last write
				// time is not overwritten by pending writes. The finally block then skips a second
				// close.
				fileStream.Close();
				fileStream = null;

				if ((___ddD8C.RestoreDateTime & FtpDateTimeRestoreOptions.After) != 0)
				{
					// The time comes from the context's item when it carries LastWriteTime.
					// Otherwise ___ddY5C queries it, which costs an extra server round trip.
					lastWriteTime = ((context.___ddPB != null && context.___ddPB.LastWriteTime.HasValue) ? context.___ddPB.LastWriteTime.Value : ___ddY5C(remotePath, true));

					try
					{
						LocalItem localItem = new LocalItem(localPath);
						localItem.SetLastWriteTime(lastWriteTime);
					}
					catch (Exception ex)
					{
						___ddF3C(ex);
						throw;
					}
				}

				return bytesRead;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}

				if (ownsLock)
				{
					context.___ddLD(true);
					___ddB2C();
				}
			}
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="ArgumentNullException"/>
		private void UploadWithBatchOptions
		(
			string localPath /* FROM */,
			string remoteDirectoryPath /* TO */,
			FtpBatchTransferOptions options,
			FtpActionOnExistingFiles existingFileMode
		)
		{
			// Old-API batch uploads always use the Copy transfer method. Move and link modes come
			// from settings and options.
			Upload(localPath, remoteDirectoryPath, ___ddZ5C(options), FileCopyType.Copy, Settings.MultiFileMoveMode, ___ddA6C(options), existingFileMode, true);
		}


		/// <summary>
		/// Uploads a local file set to a path on the remote server.
		/// </summary>
		/// <param name="localPath">The path, absolute or relative, of the files on the local file system to upload.</param>
		/// <param name="remoteDirectoryPath">The path, absolute or relative, of the remote directory in which to save the uploaded files.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		public void Upload(string localPath, string remoteDirectoryPath)
		{
			Upload(localPath, remoteDirectoryPath, SearchMode.None, FileCopyType.Copy, OverwriteMode.ThrowException);
		}

		/// <summary>
		/// Uploads a local file set to a path on the remote server.
		/// </summary>
		/// <param name="localPath">The path, absolute or relative, of the files on the local file system to upload.</param>
		/// <param name="remoteDirectoryPath">The path, absolute or relative, of the remote directory in which to save the uploaded files.</param>
		/// <param name="traversalMode"><see cref="AlsaVia.IO.SearchMode.None"/> or <see cref="AlsaVia.IO.SearchMode.Recursive"/>.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		public void Upload(string localPath, string remoteDirectoryPath, SearchMode traversalMode)
		{
			Upload(localPath, remoteDirectoryPath, traversalMode, FileCopyType.Copy, OverwriteMode.ThrowException);
		}

		/// <summary>
		/// Uploads a local file set to a path on the remote server.
		/// </summary>
		/// <param name="localPath">The path, absolute or relative, of the files on the local file system to upload.</param>
		/// <param name="remoteDirectoryPath">The path, absolute or relative, of the remote directory in which to save the uploaded files.</param>
		/// <param name="traversalMode"><see cref="AlsaVia.IO.SearchMode.None"/> or <see cref="AlsaVia.IO.SearchMode.Recursive"/>.</param>
		/// <param name="transferMethod"><see cref="AlsaVia.IO.FileCopyType.Copy"/> or <see cref="AlsaVia.IO.FileCopyType.Copy"/>.</param>
		/// <param name="existingFileMode"><see cref="AlsaVia.IO.OverwriteMode.ThrowException"/>, <see cref="AlsaVia.IO.OverwriteMode.ThrowException"/> or <see cref="AlsaVia.IO.OverwriteMode.Skip"/>.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		public void Upload(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			___ddQAC(LogLevel.Debug, "Batch", "Calling Upload(string = '{0}', string = '{1}', TraversalMode = '{2}', FileCopyType = '{3}', OverwriteMode = '{4}').", localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode);
			Upload(localPath, remoteDirectoryPath, traversalMode, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false);
		}

		/// <summary>
		/// Uploads a local file set to a path on the remote server.
		/// </summary>
		/// <param name="set">The file set object to upload to the remote server.</param>
		/// <param name="remoteDirectoryPath">The path, absolute or relative, of the remote directory in which to save the uploaded files.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		public void Upload(TransferFileList set, string remoteDirectoryPath)
		{
			Upload(set, remoteDirectoryPath, FileCopyType.Copy, OverwriteMode.ThrowException);
		}

		/// <summary>
		/// Uploads a local file set to a path on the remote server.
		/// </summary>
		/// <param name="set">The file set object to upload to the remote server.</param>
		/// <param name="remoteDirectoryPath">The path, absolute or relative, of the remote directory in which to save the uploaded files.</param>
		/// <param name="transferMethod"><see cref="AlsaVia.IO.FileCopyType.Copy"/> or <see cref="AlsaVia.IO.FileCopyType.Copy"/>.</param>
		/// <param name="existingFileMode"><see cref="AlsaVia.IO.OverwriteMode.ThrowException"/>, <see cref="AlsaVia.IO.OverwriteMode.ThrowException"/> or <see cref="AlsaVia.IO.OverwriteMode.Skip"/>.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		public void Upload(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			if (set == null)
			{
				throw new ArgumentNullException("set", "Set cannot be null.");
			}

			___ddB6C(remoteDirectoryPath);
			___ddMQC.___ddZ0(transferMethod, "transferMethod");
			___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

			___ddQAC(LogLevel.Debug, "Batch", "Calling Upload(FileSet = '{0}', string = '{1}', FileCopyType = '{2}', OverwriteMode = '{3}').", set.BasePath, remoteDirectoryPath, transferMethod, existingFileMode);
			UploadCore(new RemotePathFileSet(set), remoteDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		private void Upload
		(
			string localPath,
			string remoteDirectoryPath,
			SearchMode traversalMode,
			FileCopyType transferMethod,
			FileModeMode moveMode,
			LinkFollowMode linkMode,
			OverwriteMode existingFileMode,
			bool fromOldApi
		)
		{
			___ddM4C(localPath);
			___ddB6C(remoteDirectoryPath);
			___ddMQC.___ddZ0(traversalMode, "traversalMode");
			___ddMQC.___ddZ0(transferMethod, "transferMethod");
			___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);
			___ddV.___ddBF(localPath, traversalMode, "localPath");

			UploadCore(new RemotePathFileSet(localPath, traversalMode, TransferAction.Upload, fromOldApi), remoteDirectoryPath, transferMethod, moveMode, linkMode, existingFileMode);
		}


		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		private void UploadCore(___ddEAC source, string remoteDirectoryPath /* TO */, FileCopyType transferMethod, FileModeMode moveMode, LinkFollowMode linkMode, OverwriteMode existingFileMode)
		{
			___ddZ2C();

			try
			{
				___ddA3C();

				FtpFileTransferAdapter batch = new FtpFileTransferAdapter(this, (___ddU8C == null ? null : ((IAsyncResult)___ddU8C).AsyncState));
				// Settings.MultiFileMoveMode is passed instead of the moveMode parameter, so the
				// move mode given by the caller is not used here.
				batch.___ddRGC(TransferAction.Upload, source, remoteDirectoryPath, transferMethod, Settings.MultiFileMoveMode, linkMode, existingFileMode);
			}
			catch (Exception ex)
			{
				___ddF3C(ex);
				throw;
			}
			finally
			{
				___ddB2C();
			}
		}


		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		/// <exception cref="ArgumentException"/>
		private void DownloadWithBatchOptions(string remotePath /* FROM */, string localDirectoryPath /* TO */, FtpBatchTransferOptions options, FtpActionOnExistingFiles existingFileMode)
		{
			// Old-API batch downloads always use Copy with FileModeMode.DeleteDirectories, regardless of settings.
			Download(remotePath, localDirectoryPath, ___ddZ5C(options), FileCopyType.Copy, FileModeMode.DeleteDirectories, ___ddA6C(options), existingFileMode, true);
		}


		/// <summary>
		/// Downloads a remote file set to a path on the local file system.
		/// </summary>
		/// <param name="remotePath">The path, absolute or relative, of the remote file or directory that is to be downloaded.</param>
		/// <param name="localDirectoryPath">The path, absolute or relative, of the directory on the local file system to save the downloaded files.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		public void Download(string remotePath, string localDirectoryPath)
		{
			Download(remotePath, localDirectoryPath, SearchMode.None, FileCopyType.Copy, OverwriteMode.ThrowException);
		}

		/// <summary>
		/// Downloads a remote file set to a path on the local file system.
		/// </summary>
		/// <param name="remotePath">The path, absolute or relative, of the remote file or directory that is to be downloaded.</param>
		/// <param name="localDirectoryPath">The path, absolute or relative, of the directory on the local file system to save the downloaded files.</param>
		/// <param name="traversalMode"><see cref="AlsaVia.IO.SearchMode.None"/> or <see cref="AlsaVia.IO.SearchMode.Recursive"/>.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		public void Download(string remotePath, string localDirectoryPath, SearchMode traversalMode)
		{
			Download(remotePath, localDirectoryPath, traversalMode, FileCopyType.Copy, OverwriteMode.ThrowException) ;
		}

		/// <summary>
		/// Downloads a remote file set to a path on the local file system.
		/// </summary>
		/// <param name="remotePath">The path, absolute or relative, of the remote file or directory that is to be downloaded.</param>
		/// <param name="localDirectoryPath">The path, absolute or relative, of the directory on the local file system to save the downloaded files.</param>
		/// <param name="traversalMode"><see cref="AlsaVia.IO.SearchMode.None"/> or <see cref="AlsaVia.IO.SearchMode.Recursive"/>.</param>
		/// <param name="transferMethod"><see cref="AlsaVia.IO.FileCopyType.Copy"/> or <see cref="AlsaVia.IO.FileCopyType.Copy"/>.</param>
		/// <param name="existingFileMode"><see cref="AlsaVia.IO.OverwriteMode.ThrowException"/>, <see cref="AlsaVia.IO.OverwriteMode.ThrowException"/> or <see cref="AlsaVia.IO.OverwriteMode.Skip"/>.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		public void Download(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			___ddQAC(LogLevel.Debug, "Batch", "Calling Download(string = '{0}', string = '{1}', TraversalMode = '{2}', FileCopyType = '{3}', OverwriteMode = '{4}').", remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode);
			Download(remotePath, localDirectoryPath, traversalMode, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false);
		}

		/// <summary>
		/// Downloads a remote file set to a path on the local file system.
		/// </summary>
		/// <param name="set">The file set object to download from the remote server.</param>
		/// <param name="localDirectoryPath">The path, absolute or relative, of the directory on the local file system to save the downloaded files.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		public void Download(TransferFileList set, string localDirectoryPath)
		{
			Download(set, localDirectoryPath, FileCopyType.Copy, OverwriteMode.ThrowException);
		}

		/// <summary>
		/// Downloads a remote file set to a path on the local file system.
		/// </summary>
		/// <param name="set">The file set object to download from the remote server.</param>
		/// <param name="localDirectoryPath">The path, absolute or relative, of the directory on the local file system to save the downloaded files.</param>
		/// <param name="transferMethod"><see cref="AlsaVia.IO.FileCopyType.Copy"/> or <see cref="AlsaVia.IO.FileCopyType.Copy"/>.</param>
		/// <param name="existingFileMode"><see cref="AlsaVia.IO.OverwriteMode.ThrowException"/>, <see cref="AlsaVia.IO.OverwriteMode.ThrowException"/> or <see cref="AlsaVia.IO.OverwriteMode.Skip"/>.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		public void Download(TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			if (set == null)
			{
				throw new ArgumentNullException("set", "Set cannot be null.");
			}

			___ddD6C(localDirectoryPath);
			___ddMQC.___ddZ0(transferMethod, "transferMethod");
			___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

			___ddQAC(LogLevel.Debug, "Batch", "Calling Download(FileSet = '{0}', string = '{1}', FileCopyType = '{2}', OverwriteMode = '{3}').", set.BasePath, localDirectoryPath, transferMethod, existingFileMode);
			DownloadCore(new RemotePathFileSet(set), localDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
		}


		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="ArgumentOutOfRangeException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		private void Download
		(
			string remotePath,
			string localDirectoryPath,
			SearchMode traversalMode,
			FileCopyType transferMethod,
			FileModeMode moveMode,
			LinkFollowMode linkMode,
			OverwriteMode existingFileMode,
			bool fromOldApi
		)
		{
			___ddW2C(remotePath);
			___ddD6C(localDirectoryPath);
			___ddMQC.___ddZ0(traversalMode, "traversalMode");
			___ddMQC.___ddZ0(transferMethod, "transferMethod");
			___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);
			___ddV.___ddGF(remotePath, traversalMode, ___ddC3C(), "remotePath");

			DownloadCore(new RemotePathFileSet(remotePath, traversalMode, TransferAction.Download, fromOldApi), localDirectoryPath, transferMethod, moveMode, linkMode, existingFileMode);
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		private void DownloadCore(___ddEAC source, string localDirectoryPath /* TO */, FileCopyType transferMethod, FileModeMode moveMode, LinkFollowMode linkMode, OverwriteMode existingFileMode)
		{
			___ddZ2C();

			try
			{
				___ddA3C();

				FtpFileTransferAdapter batch = new FtpFileTransferAdapter(this, (___ddU8C == null ? null : ((IAsyncResult)___ddU8C).AsyncState));
				// Unlike UploadCore, this passes the moveMode parameter through.
				batch.___ddRGC(TransferAction.Download, source, localDirectoryPath, transferMethod, moveMode, linkMode, existingFileMode);
			}
			catch (Exception ex)
			{
				___ddF3C(ex);
				throw;
			}
			finally
			{
				___ddB2C();
			}
		}

		/// <summary>
		/// Creates a directory on the remote server.
		/// </summary>
		/// <param name="remotePath">The path, absolute or relative, of a directory that is to be created.</param>
		/// <returns>The full path of the created directory on the remote server.</returns>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		public string CreateDirectory(string remotePath)
		{
			___ddW2C(remotePath);

			return CreateDirectoryCore(remotePath);
		}

		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		private string CreateDirectoryCore(string remotePath)
		{
			___ddZ2C();

			try
			{
				___ddA3C();
				// Returns the full path produced by ___ddG6C rather than the path given.
				return ___ddG6C(remotePath);
			}
			catch (Exception ex)
			{
				___ddF3C(ex);
				throw;
			}
			finally
			{
				___ddB2C();
			}
		}

		/// <summary>
		/// Sends username and password (and account, if specified and nessecary) information to the remote server.
		/// </summary>
		/// <param name="userName">The username, case sensitive, to be sent to the server.</param>
		/// <param name="password">The password, case sensitive, to be sent to the server.</param>
		/// <param name="account">A string containing additional login information for FTP servers that require it.</param>
		/// <returns>The welcome message sent by the remote FTP server.</returns>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		/// <exception cref="IOException"/>
		[___ddUG]
		public string Login(string userName, string password, string account)
		{
			return LoginCore(userName, password, account);
		}


		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		private string LoginCore(string userName, string password, string account)
		{
			___ddZ2C();

			try
			{
				___ddA3C();

				// A null user name means anonymous login. The password defaults to "guest" only in
				// that case; a null password with a non-null user name is left as null.
				if (userName == null)
				{
					userName = "anonymous";

					if (password == null)
					{
						password = "guest";
					}
				}

				FtpResponse response = null;

				// At most two USER rounds are made. The second happens only after a successful
				// HOST command, so a server that keeps asking for a hostname cannot loop forever.
				for (int attempt = 0; attempt < 2; attempt++)
				{
					// ___ddJ9C is appended directly to the user name. OnLoggedIn clears it to an
					// empty string, so later USER commands send only the name.
					___ddE1C("USER " + userName + ___ddJ9C);

					if (___ddJ9C == null || ___ddJ9C.Length == 0)
					{
						response = ___ddO1C(0);
					}
					else
					{
						// When a suffix is appended to USER, a reply that raises
						// ServerProtocolViolation is not fatal: ___ddB8C.___ddSK is called and the
						// read is retried until a response arrives. Any other FtpException status
						// propagates at once.
						do
						{
							try
							{
								response = ___ddO1C(0);
								break;
							}
							catch (FtpException ex)
							{
								if (ex.Status != FtpExceptionStatus.ServerProtocolViolation)
								{
									throw;
								}

								___ddB8C.___ddSK();
							}
						} while (response == null);
					}

					// Group 2 means the user is accepted without a password. OnLoggedIn is told
					// that no password was sent, so the post-login steps behind passwordSent are
					// skipped.
					if (response.Group == 2)
					{
						OnLoggedIn(userName, false);
						return response.Raw;
					}
					else if (response.Group == 3)
					{
						// Group 3 means a password is required. Leaving the loop here is the only
						// path that reaches the PASS step.
						break;
					}
					else if ((attempt == 0) && (response.Code == 530) && (response.Description.IndexOf("hostname is expected", StringComparison.Ordinal) >= 0) && (___ddRUC.___ddTUC(base.ServerName, DefaultPort) == null))
					{
						___ddE1C("HOST " + base.ServerName);
						FtpResponse hostResponse = ___ddO1C(0);

						if (hostResponse.Group == 2)
						{
							continue;
						}
					}

					// Any reply that is neither group 2 nor group 3, and was not handled by the
					// HOST retry, ends the login with the server's own response.
					throw new FtpException(response);
				}

				// The reply text decides the value of ___ddN9C. ReinitializeCore later reads
				// ___ddN9C to refuse REIN for some values.
				if (response.Raw.IndexOf("edi.pubnet.org", StringComparison.Ordinal) >= 0)
				{
					___ddN9C = ___ddC0C.___ddS1C;
				}

				___ddYGA challengeType;
				int challengeSequence;

				// A non-null challenge replaces the caller's password with one computed from the
				// challenge type, sequence and original password. A null challenge sends the
				// password as given.
				String challenge = ___ddQ1C.___ddK6C(response, out challengeType, out challengeSequence);

				if (challenge != null)
				{
					password = ___ddM6C.___ddL6C(challengeType, challengeSequence, password, challenge);
					String challengeCommand = "PASS " + password + ___ddK9C;
					// The log receives a copy of the command with everything after "PASS "
					// replaced by asterisks of the same total length, so the challenge-derived
					// password never reaches the log. For example, "PASS abc" (8 characters) is
					// logged as "PASS ***".
					___ddE1C(challengeCommand, "PASS ".PadRight(challengeCommand.Length, '*'));
				}
				else
				{
					String passCommand = "PASS " + password + ___ddK9C;
					// The masked copy keeps the command's total length but hides every character
					// after "PASS ". For example, "PASS secret" (11 characters) becomes "PASS
					// ******".
					String maskedCommand = "PASS ".PadRight(passCommand.Length, '*');
					___ddE1C(passCommand, maskedCommand);
				}

				response = ___ddO1C(0);

				if (response.Group == 2)
				{
					// The description is matched only at index 0 and with ordinal comparison. Both
					// spellings set the same ___ddN9C value, which ReinitializeCore rejects.
					if (response.Description.IndexOf("Connect:Enterprise UNIX", StringComparison.Ordinal) == 0)
					{
						___ddN9C = ___ddC0C.___ddN6C;
					}
					else if (response.Description.IndexOf("CONNECT:Enterprise for UNIX", StringComparison.Ordinal) == 0)
					{
						___ddN9C = ___ddC0C.___ddN6C;
					}

					OnLoggedIn(userName, true);
					return response.Raw;
				}
				else if (response.Group == 3)
				{
					if (account == null)
					{
						account = "unknown";
					}

					___ddE1C("ACCT " + account);
					response = ___ddO1C(0);

					if (response.Group == 2)
					{
						OnLoggedIn(userName, true);
						return response.Raw;
					}
				}

				// Reached when the PASS reply is outside groups 2 and 3, or when ACCT does not
				// return group 2. The last server response is reported.
				throw new FtpException(response);
			}
			catch (Exception ex)
			{
				___ddF3C(ex);
				throw;
			}
			finally
			{
				___ddB2C();
			}
		}

		private void OnLoggedIn(string userName, bool passwordSent)
		{
			// The three follow-up calls run only when PASS or ACCT completed the login, not when
			// USER alone succeeded.
			if (passwordSent)
			{
				___ddO6C();
				___ddP6C();
				___ddQ6C();
			}

			// Both suffix fields are reset after any successful login, so a later login does not
			// reuse them.
			___ddJ9C = "";
			___ddK9C = "";
			___ddA9C = true;
			UserName = userName;
		}

		/// <summary>
		/// Discards any previously entered login credentials.
		/// </summary>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="FtpException"/>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		[___ddUG(___ddPK = true)]
		public void Reinitialize()
		{
			ReinitializeCore();
		}

		private void ReinitializeCore()
		{
			TlsSocket tlsSocket = null;
			TlsOptions savedOptions = default(TlsOptions);

			___ddZ2C();

			try
			{
				___ddA3C();

				// Implicit security is refused outright. Only Explicit yields a TLS socket; any
				// other mode sends REIN over the channel as it is.
				switch (___ddY9C)
				{
					case FtpSecurity.Explicit:
						tlsSocket = ___ddB8C.___ddDED;
						break;

					case FtpSecurity.Implicit:
						throw new FtpException("Reinitialize is not supported by this server at this time.", FtpExceptionStatus.OperationFailure);
				}

				if (tlsSocket != null)
				{
					// With TLS in use, these ___ddN9C values, some of which are set during login,
					// block REIN before anything is sent.
					switch (___ddN9C)
					{
						case ___ddC0C.___ddW3C:
						case ___ddC0C.___ddN6C:
						case ___ddC0C.___ddV3C:
							throw new FtpException("Reinitialize is not supported by this server at this time.", FtpExceptionStatus.OperationFailure);
					}

					savedOptions = tlsSocket.Parameters.Options;
					// As with CCC, LeaveSocketOpen keeps the connection alive when TLS is dropped
					// after REIN. Lazy is added only when ForceSilentCcc is set.
					tlsSocket.Parameters.Options |= TlsOptions.LeaveSocketOpen;

					if (___ddD8C.ForceSilentCcc)
					{
						tlsSocket.Parameters.Options |= TlsOptions.Lazy;
					}
				}

				___ddE1C("REIN");
				FtpResponse response = ___ddO1C(0);

				// A group-1 preliminary reply is followed by a second read. Only a final group-2
				// reply counts as success.
				if (response.Group == 1)
				{
					response = ___ddO1C(0);
				}

				if (response.Group != 2)
				{
					throw new FtpException(response);
				}

				if (tlsSocket != null)
				{
					___ddB8C.___ddM5C();
					tlsSocket = null;
					_secureCommandChannel = false;
				}

				// After a successful REIN the security mode is always Unsecure, whether or not TLS
				// had been in use.
				___ddY9C = FtpSecurity.Unsecure;
			}
			catch (Exception ex)
			{
				___ddF3C(ex);
				throw;
			}
			finally
			{
				// The saved options are restored only on failure. On success tlsSocket was nulled
				// after ___ddM5C.
				if (tlsSocket != null)
				{
					tlsSocket.Parameters.Options = savedOptions;
				}

				___ddB2C();
			}
		}

		/// <summary>
		/// Sets the date and time of the last write access to a path on the remote server.
		/// </summary>
		/// <param name="remotePath">The path of the file or directory to alter, absolute or relative.</param>
		/// <param name="newDateTime">The new date and time of the last write access. Any fractions of a second will be discarded.</param>
		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		/// <exception cref="SocketException"/>
		/// <exception cref="FtpException"/>
		[___ddUG]
		public void SetFileDateTime(string remotePath, DateTime newDateTime)
		{
			___ddW2C(remotePath);

			// The false argument is passed through to ___ddG5C unchanged. Fractions of a second
			// are dropped, as documented.
			___ddG5C(remotePath, newDateTime, false);
		}

		#endregion
	}
}
