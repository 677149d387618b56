/*
 * Provides the SFTP client's public operations on single remote items, its streams, its
 * single-file and batch transfers, and its connection health checks. Single-item calls follow one
 * pattern. The path is validated first. Then, under syncLock, EnsureReady runs, the protocol
 * channel is captured and the server path is built with CreatePathString. The network request runs
 * after the lock is released. Socket and SSH failures are converted by HandleSocketException and
 * HandleSshException, and other failures pass through HandleException. Batch transfers and item
 * collection run through SftpTransferAdapter with a ChannelContext registered in activeOperations.
 * DetectConnectionError probes the socket, SSH channel, SFTP protocol and session, and
 * CheckConnectionState and GetConnectionState report what it finds.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.ComponentModel;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	public partial class Sftp : NetConnection, IDisposable, IFtpClient
	{
		#region Main Interface

		#region Path Validation

		/// <summary>
		/// Checks run in a fixed order: null, then empty, then any character from invalidChars, and
		/// paramName is placed in the exception. A whitespace-only path such as " " passes unless
		/// the space is in the array.
		/// </summary>
		static void ValidatePath(string path, string paramName, char[] invalidChars)
		{
			if (path == null)
			{
				throw new ArgumentNullException(paramName, "Path cannot be null.");
			}

			if (path.Length == 0)
			{
				throw new ArgumentException("Path cannot be empty.", paramName);
			}

			if (path.IndexOfAny(invalidChars) >= 0)
			{
				throw new ArgumentException("Illegal characters in path.", paramName);
			}
		}

		/// <summary>
		/// Remote paths are checked against invalidPathChars and local paths against
		/// InvalidPathChars, so the two sides can reject different characters.
		/// </summary>
		static void ValidateRemotePath(string path)
		{
			ValidatePath(path, "remotePath", invalidPathChars);
		}

		static void ValidateLocalPath(string path)
		{
			ValidatePath(path, "localPath", InvalidPathChars);
		}

		static void ValidateRemoteDirectoryPath(string path)
		{
			ValidatePath(path, "remoteDirectoryPath", invalidPathChars);
		}

		static void ValidateLocalDirectoryPath(string path)
		{
			ValidatePath(path, "localDirectoryPath", InvalidPathChars);
		}

		/// <summary>
		/// Truncate is rejected only with Read, so Write and ReadWrite pass. Append is accepted
		/// only with Write, so Append with ReadWrite throws.
		/// </summary>
		static void ValidateFileModeAccess(FileMode mode, FileAccess access)
		{
			if (mode == FileMode.Truncate && access == FileAccess.Read)
			{
				throw new ArgumentException("Cannot use Truncate mode with Read access.");
			}

			if (mode == FileMode.Append && access != FileAccess.Write)
			{
				throw new ArgumentException("Append mode has to be used only with Write access.");
			}
		}

		/// <summary>
		/// Only Begin and Current reject a negative offset. End accepts any offset, for example
		/// -10, and any other origin value falls through without a check.
		/// </summary>
		static void ValidateSeekOrigin(SeekOrigin origin, long offset)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
				case SeekOrigin.Current:
					if (offset < 0L)
					{
						throw ArgumentErrors.ArgumentOutOfRange("offset", offset, "Argument is out of range of valid values.");
					}
					break;
			}
		}

		#endregion

		#region FileSystem Operations

		[AsyncPattern]
		public string ResolveSymlink(string remotePath)
		{
			ValidateRemotePath(remotePath);
			return this.ResolveSymlinkCore(remotePath, null);
		}

		/// <summary>
		/// Asks the server for the real path of the full path string. A null reply becomes
		/// SftpException status 2. Trailing slashes are stripped, so "/home/user/" becomes
		/// "/home/user".
		/// </summary>
		string ResolveSymlinkCore(string path, ChannelContext context)
		{
			try
			{
				SftpChannel ssh;

				// The lock covers only the readiness check, capturing the channel and building the
				// path. The RealPath round trip then runs on the captured channel without holding
				// syncLock.
				lock (this.syncLock)
				{
					this.EnsureReady();

					ssh = this.protocol;

					path = this.CreatePathString(path, true);
				}

				path = ssh.RealPath(path, context);

				if (path == null)
				{
					throw new SftpException(2u, "No such directory.");
				}

				// Trimming a root reply "/" leaves an empty string, and the check below turns it
				// back into "/".
				path = path.TrimEnd(new char[] { '/' });

				if (path.Length == 0)
				{
					path = "/";
				}

				return path;
			}
			catch (SocketException socketException)
			{
				throw this.HandleSocketException(socketException, context);
			}
			catch (SshException sshException)
			{
				throw this.HandleSshException(sshException, context);
			}
			catch (Exception exception)
			{
				// HandleException is called on any other exception, which is then rethrown unchanged.
				// Socket and SSH errors are instead converted by HandleSocketException and HandleSshException.
				this.HandleException(exception);
				throw;
			}
		}

		/// <summary>
		/// Follows symlinks and stores the caller's path on the result. failIfNotFound is handed to
		/// StatPath and also affects allowEmpty inside GetItemInternal.
		/// </summary>
		[AsyncPattern]
		public SftpItem GetInfo(string remotePath, bool failIfNotFound)
		{
			ValidateRemotePath(remotePath);
			return this.GetItemInternal(remotePath, failIfNotFound, true, true, null);
		}

		public SftpItem GetInfo(string remotePath)
		{
			return this.GetInfo(remotePath, true);
		}

		FileItem IFtpClient.GetInfo(string remotePath, bool failIfNotFound)
		{
			return this.GetInfo(remotePath, failIfNotFound);
		}

		/// <summary>
		/// Returns the item from StatPath, or null if StatPath returns null. The stat request uses
		/// the Version4Set attribute flags. followSymlinks is passed straight through to StatPath.
		/// Callers that only need one value pass assignPath false to skip setting the path.
		/// </summary>
		internal SftpItem GetItemInternal(string path, bool failIfNotFound, bool followSymlinks, bool assignPath, ChannelContext context)
		{
			try
			{
				string tree;
				SftpChannel ssh;
				SftpStatusPacket status;

				lock (this.syncLock)
				{
					this.EnsureReady();

					ssh = this.protocol;

					tree = this.CreatePathString(path, true);
				}

				// Empty replies are always allowed when failIfNotFound is true. Only for EFT0
				// servers with failIfNotFound false are they not allowed.
				bool allowEmpty = failIfNotFound || !(this.serverVariant == ServerVariant.EFT0);

				var result = ssh.StatPath(tree, followSymlinks, failIfNotFound, allowEmpty, SftpAttributeFlags.Version4Set, out status, context);

				if (result != null)
				{
					// Attribute fix-ups depend on the server variant and the
					// TreatUnknownItemsAsFiles setting, and they run before the path is assigned.
					result.ApplyAttributeUpdate(this.serverVariant, this.Settings.TreatUnknownItemsAsFiles);
				}

				if (result != null)
				{
					if (assignPath)
					{
						// Uses the caller's path as given, not the server path string in tree that
						// was sent in the request.
						result.SetPathAndParseFileName(path, this.serverType);
					}
				}
              
				return result;
			}
			catch (SocketException socketException)
			{
				throw this.HandleSocketException(socketException, context);
			}
			catch (SshException sshException)
			{
				throw this.HandleSshException(sshException, context);
			}
			catch (Exception exception)
			{
				this.HandleException(exception);
				throw;
			}
		}

		[AsyncPattern]
		public void SetAttributes(string remotePath, SftpAttributes attributes)
		{
			ValidateRemotePath(remotePath);
			this.SetAttributesInternal(remotePath, attributes, null);
		}

		/// <summary>
		/// Sends the caller's attributes unchanged to SetStatPath on the path built from
		/// CreatePathString.
		/// </summary>
		void SetAttributesInternal(string path, SftpAttributes attributes, ChannelContext context)
		{
			try
			{
				SftpChannel ssh;
				lock (this.syncLock)
				{
					this.EnsureReady();

					ssh = this.protocol;

					path = this.CreatePathString(path, true);
				}

				ssh.SetStatPath(path, attributes, context);
			}
			catch (SocketException socketException)
			{
				throw this.HandleSocketException(socketException, context);
			}
			catch (SshException sshException)
			{
				throw this.HandleSshException(sshException, context);
			}
			catch (Exception exception)
			{
				this.HandleException(exception);
				throw;
			}
		}

		[AsyncPattern]
		public void SetFileDateTime(string remotePath, DateTime newDateTime)
		{
			ValidateRemotePath(remotePath);

			// Timestamp changes are refused up front for WinSSHD3 and JSCAPE servers, before any
			// request is sent.
			if ((this.serverVariant == ServerVariant.WinSSHD3) || (this.serverVariant == ServerVariant.JSCAPE))
			{
				throw new NotSupportedException("The requested operation is not supported.");
			}

			this.SetFileDateTimeInternal(remotePath, newDateTime, null);
		}

		void SetFileDateTimeInternal(string path, DateTime dateTime, ChannelContext context)
		{
			try
			{
				SftpChannel ssh;
				lock (this.syncLock)
				{
					this.EnsureReady();

					ssh = this.protocol;

					path = this.CreatePathString(path, true);
				}

				// A new SftpAttributes with only Modified assigned is sent. The request changes
				// the modification time and nothing else the caller set.
				SftpAttributes attributes = new SftpAttributes();
				attributes.Modified = dateTime;
				ssh.SetStatPath(path, attributes, context);
			}
			catch (SocketException socketException)
			{
				throw this.HandleSocketException(socketException, context);
			}
			catch (SshException sshException)
			{
				throw this.HandleSshException(sshException, context);
			}
			catch (Exception exception)
			{
				this.HandleException(exception);
				throw;
			}
		}

		/// <summary>
		/// Returns the cached currentDirectory field and sends no request to the server.
		/// </summary>
		public string GetCurrentDirectory()
		{
			return this.ReadCurrentDirectory();
		}

		string ReadCurrentDirectory()
		{
			return this.currentDirectory;
		}

		[AsyncPattern]
		public long GetFileLength(string remotePath)
		{
			ValidateRemotePath(remotePath);
			// Follows symlinks, so a link reports the length of its target. assignPath is false
			// because only Length is read.
			return this.GetItemInternal(remotePath, true, true, false, null).Length;
		}

		[AsyncPattern]
		public DateTime GetFileDateTime(string remotePath)
		{
			ValidateRemotePath(remotePath);
			// Like GetFileLength, this reads a single value, Modified, from a symlink-following
			// stat without assigning a path.
			return this.GetItemInternal(remotePath, true, true, false, null).Modified;
		}

		/// <summary>
		/// The IFtpClient members below forward to this class's own overloads and return their
		/// collections as FileItemCollection.
		/// </summary>
		FileItemCollection IFtpClient.GetList()
		{
			return this.GetList();
		}

		FileItemCollection IFtpClient.GetList(string arguments)
		{
			return this.GetList(arguments);
		}

		FileItemCollection IFtpClient.GetItems(string remotePath)
		{
			return this.GetItems(remotePath);
		}

		FileItemCollection IFtpClient.GetItems(string remotePath, SearchMode traversalMode)
		{
			return this.GetItems(remotePath, traversalMode);
		}

		FileItemCollection IFtpClient.GetItems(TransferFileList set)
		{
			return this.GetItems(set);
		}

		#endregion FileSystem Operations

		#endregion


		#region Dispose / Finalize Pattern

		public override string ToString()
        {
            // Produces the protocol name followed by the instance id in parentheses.
            return string.Format("{0}({1})", ProtocolName, this.InstanceId);
        }

		#endregion

		# region Secondary Interface

		#region Transfers

		public Stream GetUploadStream(string remotePath)
		{
			Sftp.ValidateRemotePath(remotePath);
			// Write, Create and Truncate together create a missing file or empty an existing one
			// before writing. Read is not requested.
			return this.OpenStreamInternal(remotePath, SftpOpenFlags.Write | SftpOpenFlags.Create | SftpOpenFlags.Truncate, null);
		}

		public Stream GetDownloadStream(string remotePath)
		{
			Sftp.ValidateRemotePath(remotePath);
			// Read alone, with no Create flag, so the remote file has to exist already.
			return this.OpenStreamInternal(remotePath, SftpOpenFlags.Read, null);
		}

		[AsyncPattern(OldStyleOnly = true)]
		public Stream GetStream(string remotePath, FileMode mode)
		{
			// Append gets Write, the only access that ValidateFileModeAccess allows with it. Every
			// other mode gets ReadWrite.
			FileAccess access;

			if (mode == FileMode.Append)
			{
				access = FileAccess.Write;
			}
			else
			{
				access = FileAccess.ReadWrite;
			}

			return this.OpenFileStream(remotePath, mode, access);
		}

		[AsyncPattern]
		public Stream GetStream(string remotePath, FileMode mode, FileAccess access)
		{
			return this.OpenFileStream(remotePath, mode, access);
		}

		[AsyncPattern]
		internal Stream OpenFileStream(string path, FileMode fileMode, FileAccess fileAccess)
		{
			// Converts FileMode and FileAccess into SftpOpenFlags. For example, CreateNew with
			// ReadWrite gives Create, Exclusive, Read and Write. Truncate adds no flag here. It
			// sets the local flag, and OpenStreamTruncating empties the file after opening.
			ValidateRemotePath(path);
			Sftp.ValidateFileModeAccess(fileMode, fileAccess);
			SftpOpenFlags flags = SftpOpenFlags.None;
			bool flag = false;
			FileMode mode = fileMode;
			switch (mode)
			{
				case FileMode.CreateNew:
					flags |= SftpOpenFlags.Create | SftpOpenFlags.Exclusive;
					break;

				case FileMode.Create:
					flags |= SftpOpenFlags.Create | SftpOpenFlags.Truncate;
					break;

				case FileMode.OpenOrCreate:
					flags |= SftpOpenFlags.Create;
					break;

				case FileMode.Truncate:
					// Without Create, Truncate requires an existing file, which is then cut to
					// zero length after the handle is open.
					flag = true;
					break;

				case FileMode.Append:
					flags |= SftpOpenFlags.Append | SftpOpenFlags.Create;
					break;

				// Open adds no mode flags, so only the access flags below are sent.
				case FileMode.Open:
					break;

				default:
					throw ArgumentErrors.ArgumentOutOfRange("mode", fileMode, "Argument is out of range of valid values.");
			}

			FileAccess access = fileAccess;
			switch (access)
			{
				case FileAccess.Read:
					flags |= SftpOpenFlags.Read;
					break;

				case FileAccess.Write:
					flags |= SftpOpenFlags.Write;
					break;

				case FileAccess.ReadWrite:
					flags |= SftpOpenFlags.Read | SftpOpenFlags.Write;
					break;

				default:
					throw ArgumentErrors.ArgumentOutOfRange("access", fileAccess, "Argument is out of range of valid values.");
			}

			return this.OpenStreamTruncating(path, flags, flag, null);
		}

		/// <summary>
		/// Opens the stream first and applies truncation afterwards when requested. For servers
		/// outside the three listed variants, truncation is SetLength(0) on the open stream. If
		/// that fails with ProtocolError, the stream is closed before the exception is rethrown.
		/// Other SftpException statuses are rethrown without that close.
		/// </summary>
		Stream OpenStreamTruncating(string path, SftpOpenFlags flags, bool truncate, ChannelContext context)
		{
			Stream stream = this.OpenStreamInternal(path, flags, context);

			if (truncate)
			{
				if (this.serverVariant != ServerVariant.IsSFTP2
				 && this.serverVariant != ServerVariant.WinSSHD3
				 && this.serverVariant != ServerVariant.JSCAPE)
				{
					try
					{
						stream.SetLength(0);
					}
					catch (SftpException exception)
					{
						if (exception.Status == SftpExceptionStatus.ProtocolError)
						{
							stream.Close();
						}

						throw;
					}
				}
				else
				{
					// For IsSFTP2, WinSSHD3 and JSCAPE servers, the file is reopened with Create
					// and Truncate instead of truncating it through the handle. The first handle is
					// closed before the second one is opened.
					stream.Close();
					stream = this.OpenStreamInternal(path, flags | SftpOpenFlags.Create | SftpOpenFlags.Truncate, context);
				}
			}

			return stream;
		}

		/// <summary>
		/// Opens a server handle with the final flags and wraps it in an SftpFileStream that keeps
		/// the channel, the handle and those flags.
		/// </summary>
		internal Stream OpenStreamInternal(string path, SftpOpenFlags flags, ChannelContext context)
		{
			try
			{
				SftpChannel ssh;
				lock (this.syncLock)
				{
					this.EnsureReady();

					ssh = this.protocol;

					path = this.CreatePathString(path, true);
				}

				bool emulateAppend = false;

				// How append is handled depends on the server. mod_sftp keeps Append as it is.
				// VShell drops Append and emulates appending. WinSSHD, WinSSHD3 and JSCAPE keep
				// Append and also emulate. Any other server kind is sent Append unchanged.
				if ((flags & SftpOpenFlags.Append) != 0)
				{
					// A server variant not named in this switch keeps Append and gets no
					// emulation.
					switch (this.serverVariant)
					{
						case ServerVariant.mod_sftp:
							break;

						case ServerVariant.VShell:
							flags &= ~SftpOpenFlags.Append;
							emulateAppend = true;
							break;

						case ServerVariant.WinSSHD:
						case ServerVariant.WinSSHD3:
						case ServerVariant.JSCAPE:
							emulateAppend = true;
							break;
					}
				}

				SftpHandle handle = ssh.OpenHandle(path, flags, true, context);
				SftpFileStream stream = new SftpFileStream(ssh, handle, flags);

				// The emulation in InitializeLength is applied after the handle is opened, so the server
				// sees the flags chosen above.
				if (emulateAppend)
				{
					stream.InitializeLength();
				}

				return stream;
			}
			catch (SocketException socketException)
			{
				throw this.HandleSocketException(socketException, context);
			}
			catch (SshException sshException)
			{
				throw this.HandleSshException(sshException, context);
			}
			catch (Exception exception)
			{
				this.HandleException(exception);
				throw;
			}
		}

		[AsyncPattern]
		public long PutFile(Stream sourceStream, string remotePath)
		{
			// Offset 0 with length -1, the value these overloads use when no length is given, plus
			// Truncate so the remote file is emptied before writing.
			return this.UploadStream(SftpOpenFlags.Truncate, remotePath, sourceStream, 0L, -1L, this.CreateTransferInfo(FileTransferType.Upload, remotePath, sourceStream));
		}

		[AsyncPattern]
		public long PutFile(string localPath, string remotePath)
		{
			return this.DownloadFile(SftpOpenFlags.Truncate, remotePath, localPath, 0L, 0L, -1L, this.CreateTransferInfo(FileTransferType.Upload, remotePath, localPath));
		}

		[AsyncPattern]
		public long PutFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
		{
			// Truncate is chosen only when remoteOffset is 0 or less and
			// DisablePutFileZeroOffsetTruncate is off. With remoteOffset 0 the remote file is
			// emptied first. With remoteOffset 100, flags stay None and existing data is kept.
			SftpOpenFlags remoteFlags = ((remoteOffset > 0) || this.Settings.DisablePutFileZeroOffsetTruncate) ?
				SftpOpenFlags.None : SftpOpenFlags.Truncate;

			return this.UploadStream(remoteFlags, remotePath, sourceStream, remoteOffset, length, this.CreateTransferInfo(FileTransferType.Upload, remotePath, sourceStream));
		}

		[AsyncPattern]
		public long PutFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
		{
			// Uses the same truncate rule as the stream overload. Both offsets and the length are
			// passed through as given.
			SftpOpenFlags remoteFlags = ((remoteOffset > 0) || this.Settings.DisablePutFileZeroOffsetTruncate) ?
				SftpOpenFlags.None : SftpOpenFlags.Truncate;

			return this.DownloadFile(remoteFlags, remotePath, localPath, remoteOffset, localOffset, length, this.CreateTransferInfo(FileTransferType.Upload, remotePath, localPath));
		}

		[Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void PutFiles(string localPath, string remoteDirectoryPath, SftpBatchTransferOptions transferOptions)
		{
			// Logs the call and then delegates with OverwriteMode.ThrowException as the
			// existing-file mode.
			this.WriteLog(AlsaVia.LogLevel.Debug, "Batch", "Calling PutFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}').", new object[] { localPath, remoteDirectoryPath, transferOptions });
			this.PutFiles(localPath, remoteDirectoryPath, transferOptions, OverwriteMode.ThrowException);
		}

		[Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false)]
		[AsyncPattern(OldStyleOnly = true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void PutFiles(string localPath, string remoteDirectoryPath, SftpBatchTransferOptions transferOptions, OverwriteMode existingFileMode)
		{
			ValidateLocalPath(localPath);
			ValidateRemoteDirectoryPath(remoteDirectoryPath);
			this.WriteLog(AlsaVia.LogLevel.Debug, "Batch", "Calling PutFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}', FtpActionOnExistingFiles = '{3}').", new object[] { localPath, remoteDirectoryPath, transferOptions, existingFileMode });
			// The legacy options become a SearchMode through ToSearchMode and a LinkFollowMode
			// through ToLinkFollowMode. Copy type and move mode use their defaults, and the
			// request is built with true where Upload passes false.
			this.TransferFiles(FileTransferType.Upload, null, new TransferRequest(this.GetPathSeparators(), localPath, Sftp.ToSearchMode(transferOptions), FileTransferType.Upload, true), remoteDirectoryPath, default(FileCopyType), default(FileModeMode), ToLinkFollowMode(transferOptions), existingFileMode);
		}

		public void Upload(string localPath, string remoteDirectoryPath)
		{
			// The shorter Upload overloads fill in default SearchMode, FileCopyType and
			// OverwriteMode.
			this.Upload(localPath, remoteDirectoryPath, default(SearchMode), default(FileCopyType), default(OverwriteMode));
		}

		public void Upload(string localPath, string remoteDirectoryPath, SearchMode traversalMode)
		{
			this.Upload(localPath, remoteDirectoryPath, traversalMode, default(FileCopyType), default(OverwriteMode));
		}

		[AsyncPattern]
		public void Upload(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			ValidateLocalPath(localPath);
			ValidateRemoteDirectoryPath(remoteDirectoryPath);
			ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
			ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
			// After the enum checks, the local path is checked against traversalMode as well. Move
			// and link handling come from Settings, not from arguments.
			PathArgumentValidator.ValidatePath(localPath, traversalMode, "localPath");
			this.WriteLog(AlsaVia.LogLevel.Debug, "Batch", "Calling Upload(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', ActionOnExistingFiles = '{4}').", new object[] { localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode });
			this.TransferFiles(FileTransferType.Upload, null, new TransferRequest(this.GetPathSeparators(), localPath, traversalMode, FileTransferType.Upload, false), remoteDirectoryPath, transferMethod, this.Settings.MultiFileMoveMode, this.Settings.MultiFileLinkMode, existingFileMode);
		}

		public void Upload(TransferFileList set, string remoteDirectoryPath)
		{
			this.Upload(set, remoteDirectoryPath, default(FileCopyType), default(OverwriteMode));
		}

		[AsyncPattern]
		public void Upload(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			// The set is checked for null first. No local path validation follows, because the set
			// supplies its own base path, which is the value written to the log.
			if (set == null)
			{
				throw new ArgumentNullException("set", "Set cannot be null.");
			}

			ValidateRemoteDirectoryPath(remoteDirectoryPath);
			ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
			this.WriteLog(AlsaVia.LogLevel.Debug, "Batch", "Calling Upload(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').", new object[] { set.BasePath, remoteDirectoryPath, transferMethod, existingFileMode });
			this.TransferFiles(FileTransferType.Upload, null, new TransferRequest(set), remoteDirectoryPath, transferMethod, this.Settings.MultiFileMoveMode, this.Settings.MultiFileLinkMode, existingFileMode);
		}

		[AsyncPattern]
		public long GetFile(string remotePath, Stream outputStream)
		{
			// Downloads the whole remote file from offset 0 into the caller's stream, with length
			// -1.
			return this.DownloadStream(remotePath, outputStream, 0L, -1L, CreateTransferInfo(FileTransferType.Download, remotePath, outputStream));
		}

		[AsyncPattern]
		public long GetFile(string remotePath, string localPath)
		{
			// Passes FileMode.Create for the local file. The ranged overload below passes
			// OpenOrCreate instead.
			return this.DownloadFileWithMode(FileMode.Create, remotePath, localPath, 0L, 0L, -1L, CreateTransferInfo(FileTransferType.Download, remotePath, localPath));
		}

		[AsyncPattern]
		public long GetFile(string remotePath, Stream outputStream, long remoteOffset, long length)
		{
			return this.DownloadStream(remotePath, outputStream, remoteOffset, length, CreateTransferInfo(FileTransferType.Download, remotePath, outputStream));
		}

		long IFtpClient.GetFile(string remotePath, Stream outputStream, long remoteOffset)
		{
			// The IFtpClient overloads without a length pass -1.
			return this.GetFile(remotePath, outputStream, remoteOffset, -1);
		}

		[AsyncPattern]
		public long GetFile(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			return this.DownloadFileWithMode(FileMode.OpenOrCreate, remotePath, localPath, remoteOffset, localOffset, length, CreateTransferInfo(FileTransferType.Download, remotePath, localPath));
		}

		long IFtpClient.GetFile(string remotePath, string localPath, long remoteOffset, long localOffset)
		{
			return this.GetFile(remotePath, localPath, remoteOffset, localOffset, -1);
		}

		[Obsolete("GetFiles method is obsolete. Please use Download method instead.", false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void GetFiles(string remotePath, string localDirectoryPath, SftpBatchTransferOptions transferOptions)
		{
			this.WriteLog(AlsaVia.LogLevel.Debug, "Batch", "Calling GetFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}').", new object[] { remotePath, localDirectoryPath, transferOptions });
			this.GetFiles(remotePath, localDirectoryPath, transferOptions, OverwriteMode.ThrowException);
		}

		[AsyncPattern(OldStyleOnly = true)]
		[Obsolete("GetFiles method is obsolete. Please use the Upload method instead.", false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void GetFiles(string remotePath, string localDirectoryPath, SftpBatchTransferOptions transferOptions, OverwriteMode existingFileMode)
		{
			ValidateRemotePath(remotePath);
			ValidateLocalDirectoryPath(localDirectoryPath);
			this.WriteLog(AlsaVia.LogLevel.Debug, "Batch", "Calling GetFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}', FtpActionOnExistingFiles = '{3}').", new object[] { remotePath, localDirectoryPath, transferOptions, existingFileMode });
			// Mirrors the obsolete PutFiles for downloads, converting the legacy options the same
			// way.
			this.TransferFiles(FileTransferType.Download, null, new TransferRequest(this.GetPathSeparators(), remotePath, Sftp.ToSearchMode(transferOptions), FileTransferType.Download, true), localDirectoryPath, default(FileCopyType), default(FileModeMode), ToLinkFollowMode(transferOptions), existingFileMode);
		}

		public void Download(string remotePath, string localDirectoryPath)
		{
			// Both Download overloads forward to the full Download overload with default
			// traversal, copy and overwrite values.
			this.Download(remotePath, localDirectoryPath, default(SearchMode), default(FileCopyType), default(OverwriteMode));
		}

		public void Download(string remotePath, string localDirectoryPath, SearchMode traversalMode)
		{
			this.Download(remotePath, localDirectoryPath, traversalMode, default(FileCopyType), default(OverwriteMode));
		}

		/// <summary>
		/// When no context is given, a new ChannelContext is created and registered in
		/// activeOperations under the lock after EnsureReady. flag records that this call owns the
		/// context, so the finally block removes only contexts created here, even when the transfer
		/// throws. A caller-supplied context is never added or removed.
		/// </summary>
		void TransferFiles(AlsaVia.FileSystem.FileTransferType transferAction, ChannelContext context, TransferRequest request, string targetPath, AlsaVia.FileSystem.FileCopyType transferMethod, AlsaVia.FileSystem.FileModeMode moveMode, AlsaVia.FileSystem.LinkFollowMode linkProcessingMode, AlsaVia.FileSystem.OverwriteMode existingFileMode)
		{
			bool flag = false;

			lock (this.syncLock)
			{
				this.EnsureReady();
				
				if (context == null)
				{
					flag = true;
					context = new ChannelContext(null);
					this.activeOperations.Add(context);
				}
			}

			try
			{
				new SftpTransferAdapter(this, context).TransferFiles(transferAction, request, targetPath, transferMethod, moveMode, linkProcessingMode, existingFileMode);
			}
			finally
			{
				if (flag)
				{
					lock (this.syncLock)
					{
						this.activeOperations.Remove(context);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same context ownership rule as TransferFiles, but collects items with the
		/// MultiFileLinkMode setting instead of transferring them.
		/// </summary>
		SftpItemCollection GetItemCollectionInternal(ChannelContext context, TransferRequest request)
		{
			bool flag = false;

			lock (this.syncLock)
			{
				this.EnsureReady();

				if (context == null)
				{
					flag = true;
					context = new ChannelContext(null);
					this.activeOperations.Add(context);
				}
			}

			try
			{
				return new SftpTransferAdapter(this, context).CollectItems(request, this.Settings.MultiFileLinkMode);
			}
			finally
			{
				if (flag)
				{
					lock (this.syncLock)
					{
						this.activeOperations.Remove(context);
					}
				}
			}
		}

		#endregion

		#region Maintenance

		/// <summary>
		/// Returns null when the connection looks healthy. Otherwise it closes the connection and
		/// returns SocketException 10054, or it throws. A disposed client throws
		/// ObjectDisposedException before any probe. Checks run in this order: socket state, SSH
		/// channel, the outstanding SFTP probe, then the session keepalive. Each check returns
		/// early on failure.
		/// </summary>
		System.Net.Sockets.SocketException DetectConnectionError()
		{
			lock (this.syncLock)
			{
				if (state == SftpState.Disposed)
				{
					throw new ObjectDisposedException(ProtocolName);
				}

				this.EnsureConnected();
			}

			try
			{
				var socket = this.socket;
				// Each failure path below first calls CloseConnection and then returns error code 10054
				// instead of throwing. CheckConnectionState maps that code to ConnectionClosed.
				if (socket != null && socket.GetConnectionState() != SocketState.Connected)
				{
					WriteLog(AlsaVia.LogLevel.Info, "Info", "Connection closed.", new object[0]);
					this.CloseConnection(null, false);
					return new System.Net.Sockets.SocketException(10054);
				}

				var channel = this.channel;
				if (channel != null)
				{
					if (channel.State == SshSecureChannelState.Opened)
					{
						// A zero-length send probes the channel. If the send leaves the channel
						// out of the Opened state, the next check sees it.
						channel.Send(new byte[0], 0, 0);
					}

					if (channel.State != SshSecureChannelState.Opened)
					{
						WriteLog(AlsaVia.LogLevel.Info, "Info", "SSH channel closed.", new object[0]);
						this.CloseConnection(null, false);
						return new System.Net.Sockets.SocketException(10054);
					}
				}

				var sftpChannel = this.protocol;
				if (sftpChannel != null)
				{
					// A null commandTimeout means no SFTP probe is outstanding. If more than
					// 120000 ms have passed since the channel's last activity, a current-directory
					// request is sent and its id is kept. For example, LastActivityTick 1000 and
					// TickCount 125000 give 124000, which is above the limit, so a probe is sent.
					if (commandTimeout.HasValue == false)
					{
						// TickCount differences are taken in int arithmetic, so they stay correct
						// across the counter's wraparound as long as the gap is under about 24.9
						// days.
						int timeSinceLastResponse = Environment.TickCount - sftpChannel.LastActivityTick;
						if (timeSinceLastResponse > 120000)
						{
							pendingRequestId = sftpChannel.BeginGetCurrentDirectory();
							// Setting lastKeepAliveTick here as well delays the SSH session
							// keepalive below by up to 10000 ms after a probe.
							commandTimeout = lastKeepAliveTick = Environment.TickCount;
						}
					}
					else
					{
						// While a probe is outstanding, a matching reply clears it. Otherwise the
						// elapsed time since the probe was sent is compared against the limit on
						// the next line.
						if (sftpChannel.TryReceiveReply(pendingRequestId))
						{
							pendingRequestId = 0;
							commandTimeout = null;
						}
						else
						{
							int timeSinceExpectedResponse = Environment.TickCount - commandTimeout.Value;
							if (timeSinceExpectedResponse > protocolVersion && protocolVersion > 0)
							{
								WriteLog(AlsaVia.LogLevel.Info, "Info", "Server is unresponsive, closing connection.", new object[0]);
								this.CloseConnection(null, false);
								return new System.Net.Sockets.SocketException(10054);
							}
						}
					}
				}

				{
					var localSshSession = this.session;

					if (localSshSession != null)
					{
						// With no earlier keepalive the elapsed time counts as int.MaxValue, so
						// the first call always sends one. After that, a keepalive is sent once
						// more than 10000 ms have passed.
						int timeSinceKeepAliveCheck = lastKeepAliveTick.HasValue ? Environment.TickCount - lastKeepAliveTick.Value : int.MaxValue;
						if (timeSinceKeepAliveCheck > 10000)
						{
							localSshSession.KeepAlive();

							lastKeepAliveTick = Environment.TickCount;
						}
					}
				}

				return null;
			}
			catch (SshException e)
			{
				// A closed-connection SSH error is turned into the same 10054 result as the checks
				// above. Any other SSH error is converted by HandleSshException and thrown.
				if (e.Status != SshExceptionStatus.ConnectionClosed)
				{
					throw this.HandleSshException(e, null);
				}

				return new System.Net.Sockets.SocketException(10054);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
		}

		/// <summary>
		/// Checks to determine if the connection is in a usable state.  If not, it will throw an exception.
		/// </summary>
		/// <exception cref="SftpException">Thrown with a socket-related element if the connection is unusable.</exception>
		public void CheckConnectionState()
		{
			// Code 10054 becomes ConnectionClosed and any other code becomes SocketError, and the
			// original SocketException is kept on the thrown SftpException.
			var connState = this.DetectConnectionError();
			if (connState != null)
			{
				SftpExceptionStatus status;
				int nativeErrorCode = connState.NativeErrorCode;

				switch (nativeErrorCode)
				{
					case 10054:
						status = SftpExceptionStatus.ConnectionClosed;
						break;

					default:
						status = SftpExceptionStatus.SocketError;
						break;
				}

				throw new SftpException(connState, status);
			}
		}

		/// <summary>
		/// A client that is not connected, or is disposed, reports (false, 0) without probing.
		/// Otherwise the full probe runs while syncLock is held. The nested lock inside
		/// DetectConnectionError is taken again by the same thread, which C# lock allows. A
		/// returned error's native code is placed in the state.
		/// </summary>
		public SftpConnectionState GetConnectionState()
		{
			lock (this.syncLock)
			{
				if ((this.isConnected) && (this.state != SftpState.Disposed))
				{
					var e = this.DetectConnectionError();
					if (e != null)
					{
						return new SftpConnectionState(false, e.NativeErrorCode);
					}
					return SftpConnectionState.ConnectedState;
				}

				return new SftpConnectionState(false, 0);
			}
		}

		#endregion

		#endregion Secondary Interface
	}
}
