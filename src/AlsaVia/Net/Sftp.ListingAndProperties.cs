/*
 * Provides batch download, directory listing, existence checks, the client's connection-wide
 * properties, and the routing of asynchronous calls. Public methods validate their arguments, log
 * the call and hand a path or a TransferRequest to shared internal workers such as TransferFiles,
 * GetItemCollectionInternal and ListDirectory; the synchronous entry points here pass a null
 * ChannelContext. The asynchronous path goes through StartAsync, which wraps a
 * TaskCompletionSource and begins an operation. InvokeAsyncOperation then unpacks that operation's
 * arguments by position and calls the same internal workers. Property setters take syncLock and
 * push new values into the live session, protocol, socket or channel when one exists, so changes
 * reach an open connection as well as later ones.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AlsaVia;
using AlsaVia.FileSystem;
using AlsaVia.Net;

namespace AlsaVia.Net
{
	public partial class Sftp : NetConnection, IDisposable, IFtpClient
	{
		/// <summary>
		/// Validates every argument before anything is logged or transferred, so a bad argument
		/// throws and leaves no log entry. The multi-file move and link modes are not parameters;
		/// they come from Settings when the transfer starts.
		/// </summary>
		[AsyncPattern]
		public void Download(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			ValidateRemotePath(remotePath);
			ValidateLocalDirectoryPath(localDirectoryPath);
			ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
			ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
			// The remote path is checked against the traversal mode and the value from GetPathSeparators
			// before any transfer begins.
			PathArgumentValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");
			WriteLog(LogLevel.Debug, "Batch", "Calling Download(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', ActionOnExistingFiles = '{4}').", remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode);
			// The TransferRequest carries the separators, the path, the traversal mode and the
			// Download direction. GetPathSeparators is called again here rather than reusing the
			// value used for validation.
			TransferFiles(FileTransferType.Download, null, new TransferRequest(GetPathSeparators(), remotePath, traversalMode, FileTransferType.Download, false), localDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
		}

		/// <summary>
		/// Convenience overload that copies rather than moves and overwrites existing local files.
		/// </summary>
		public void Download(TransferFileList set, string localDirectoryPath)
		{
			Download(set, localDirectoryPath, FileCopyType.Copy, OverwriteMode.Overwrite);
		}

		/// <summary>
		/// Null is rejected explicitly because set.BasePath is read for the log line. No remote
		/// path is validated here; the TransferRequest is built from the set alone.
		/// </summary>
		[AsyncPattern]
		public void Download(TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			if (set == null)
			{
				throw new ArgumentNullException("set", "Set cannot be null.");
			}
			ValidateLocalDirectoryPath(localDirectoryPath);
			ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
			WriteLog(LogLevel.Debug, "Batch", "Calling Download(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').", set.BasePath, localDirectoryPath, transferMethod, existingFileMode);
			TransferFiles(FileTransferType.Download, null, new TransferRequest(set), localDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
		}

		/// <summary>
		/// Lists the current directory: ListDirectory gets a null path and a null filter, and
		/// CreateListInfo gets the same null path.
		/// </summary>
		[AsyncPattern]
		public SftpItemCollection GetList()
		{
			return ListDirectory(null, null, null, CreateListInfo(null));
		}

		/// <summary>
		/// Unlike GetItems, the path is not passed through ValidateRemotePath before splitting.
		/// CreateListInfo receives the path after SplitListPath has rewritten it, not the caller's
		/// original string.
		/// </summary>
		[AsyncPattern]
		public SftpItemCollection GetList(string path)
		{
			Regex arg;
			// SplitListPath may rewrite the path and yields a Regex; both are passed on together to
			// the listing.
			path = SplitListPath(path, out arg);
			return ListDirectory(path, arg, null, CreateListInfo(path));
		}

		/// <summary>
		/// Defaults to a recursive search.
		/// </summary>
		public SftpItemCollection GetItems(string remotePath)
		{
			return GetItems(remotePath, SearchMode.Recurse);
		}

		/// <summary>
		/// Uses the same validation sequence as the path-based Download, but builds the request
		/// with FileTransferType.List, so GetItemCollectionInternal returns the matching items
		/// instead of transferring them.
		/// </summary>
		[AsyncPattern]
		public SftpItemCollection GetItems(string remotePath, SearchMode traversalMode)
		{
			ValidateRemotePath(remotePath);
			ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
			PathArgumentValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");
			WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);
			return GetItemCollectionInternal(null, new TransferRequest(GetPathSeparators(), remotePath, traversalMode, FileTransferType.List, false));
		}

		[AsyncPattern]
		public SftpItemCollection GetItems(TransferFileList set)
		{
			if (set == null)
			{
				throw new ArgumentNullException("set", "Set cannot be null.");
			}
			WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(FileSet = '{0}').", set.BasePath);
			return GetItemCollectionInternal(null, new TransferRequest(set));
		}

		/// <summary>
		/// Raw and name listings share SplitListPath with GetList but skip CreateListInfo, passing
		/// only the path, the filter and a null context.
		/// </summary>
		[AsyncPattern]
		public string[] GetRawList()
		{
			return GetRawListing(null, null, null);
		}

		[AsyncPattern]
		public string[] GetRawList(string path)
		{
			Regex arg;
			path = SplitListPath(path, out arg);
			return GetRawListing(path, arg, null);
		}

		[AsyncPattern]
		public string[] GetNameList()
		{
			return GetNameListing(null, null, null);
		}

		[AsyncPattern]
		public string[] GetNameList(string path)
		{
			Regex arg;
			path = SplitListPath(path, out arg);
			return GetNameListing(path, arg, null);
		}

		/// <summary>
		/// Returns false both when nothing exists at remotePath and when the item there is not a
		/// file.
		/// </summary>
		[AsyncPattern]
		public bool FileExists(string remotePath)
		{
			ValidateRemotePath(remotePath);
			return ExistsAsFile(remotePath, null);
		}

		/// <summary>
		/// GetItemInternal is called with the flags false, true, false. A null result counts as not
		/// found and becomes false instead of an exception.
		/// </summary>
		private bool ExistsAsFile(string path, ChannelContext context)
		{
			var file = GetItemInternal(path, false, true, false, context);
			if (file == null) return false;
			return file.IsFile;
		}

		[AsyncPattern]
		public bool DirectoryExists(string remotePath)
		{
			ValidateRemotePath(remotePath);
			return ExistsAsDirectory(remotePath, null);
		}

		/// <summary>
		/// A null item normally means false. When the server variant is NoDirectoryStat and the
		/// workaround is not disabled in Settings, existence is probed by opening the path as a
		/// directory instead. A non-null handle proves the directory exists and is closed at once,
		/// so the probe leaves no handle open. When the item is not null, IsDirectory alone decides
		/// the result and no probe runs.
		/// </summary>
		private bool ExistsAsDirectory(string path, ChannelContext context)
		{
			var item = this.GetItemInternal(path, false, true, false, context);
			if (item == null)
			{
				if (this.serverVariant == ServerVariant.NoDirectoryStat)
				{
					if (!Settings.DisableFxpStatWorkaround)
					{
						WriteLog(LogLevel.Info, "Info", "Trying SSH_FXP_STAT problem workaround.");
						SftpStatusPacket status;
						SftpHandle handle = protocol.OpenDirectory(path, false, out status, context);
						if (handle == null)
						{
							return false;
						}
						protocol.CloseHandle(handle, false, context);
						return true;
					}
				}
				return false;
			}
			return item.IsDirectory;
		}

		/// <summary>
		/// XCopy and Recursive each map to Recurse; options with neither flag, including none at
		/// all, give Single. Each test requires all bits of its flag to be set.
		/// </summary>
		private static SearchMode ToSearchMode(SftpBatchTransferOptions options)
		{
			if ((options & SftpBatchTransferOptions.XCopy) == SftpBatchTransferOptions.XCopy)
			{
				return SearchMode.Recurse;
			}
			if ((options & SftpBatchTransferOptions.Recursive) == SftpBatchTransferOptions.Recursive)
			{
				return SearchMode.Recurse;
			}
			return SearchMode.Single;
		}

		/// <summary>
		/// The status is OperationFailure whatever the message or inner exception.
		/// </summary>
		private SftpException CreateException(string message, Exception innerException)
		{
			return new SftpException(message, innerException, SftpExceptionStatus.OperationFailure);
		}

		/// <summary>
		/// The getter creates a NetProxy under the lock when no factory is set. If a different
		/// ISocketFactory was installed through SetSocketFactory, the as-cast yields null instead
		/// of throwing, so this getter can return null.
		/// </summary>
		public NetProxy Proxy
		{
			get
			{
				lock (this.syncLock)
				{
					if (this.socketFactory == null)
					{
						this.socketFactory = new NetProxy();
					}
					return (this.socketFactory as NetProxy);
				}
			}
			// Null is rejected here, while SetSocketFactory accepts any value. Assigning a proxy
			// replaces whatever factory was set before.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				lock (this.syncLock)
				{
					this.socketFactory = value;
				}
			}
		}

		/// <summary>
		/// Writes the same socketFactory field as Proxy. A later Proxy read returns this factory
		/// only if it is a NetProxy; if factory is null, that read creates a new NetProxy.
		/// </summary>
		public void SetSocketFactory(ISocketFactory factory)
		{
			lock (this.syncLock)
			{
				this.socketFactory = factory;
			}
		}

		/// <summary>
		/// Sets the base logger first, then mirrors it onto the session present at this moment.
		/// Null clears the session's logger; any other value reaches the session wrapped in a
		/// PrefixedLogger built with this instance's type and id.
		/// </summary>
		public override IVerboseLogger LogWriter
		{
			get
			{
				return base.LogWriter;
			}
			set
			{
				base.LogWriter = value;
				// The field is read once into a local, so the null check and the assignment use
				// the same session object; this setter takes no lock.
				SshSession currentSession = this.session;
				if (currentSession != null)
				{
					if (value == null)
					{
						currentSession.LogWriter = null;
						return;
					}
					currentSession.LogWriter = new PrefixedLogger(value, base.GetType(), base.InstanceId, null);
				}
			}
		}

		/// <summary>
		/// Null throws, and a value equal under == to the current encoding returns early. Otherwise
		/// the new encoding goes to the protocol's TextEncoding and the session's Encoding when
		/// either exists, without taking syncLock.
		/// </summary>
		public Encoding Encoding
		{
			get
			{
				return this.encoding;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (this.encoding == value)
				{
					return;
				}
				this.encoding = value;
				if (this.protocol != null)
				{
					this.protocol.TextEncoding = value;
				}
				if (this.session != null)
				{
					this.session.Encoding = value;
				}
			}
		}

		/// <summary>
		/// Only Binary and Ascii are stored. Any other value, such as an integer cast to the enum,
		/// throws and leaves transferType unchanged.
		/// </summary>
		public SftpTransferType TransferType
		{
			get
			{
				return this.transferType;
			}
			set
			{
				switch (value)
				{
				case SftpTransferType.Binary:
				case SftpTransferType.Ascii:
					this.transferType = value;
					return;
				default:
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
				}
			}
		}

		/// <summary>
		/// Maps between the interface's TransferType and SftpTransferType. The getter reports Ascii
		/// as Ascii and every other stored value as Binary. The setter accepts only Ascii or Binary
		/// and goes through the public setter, so that setter's range check runs too.
		/// </summary>
		AlsaVia.FileSystem.TransferType IFtpClient.TransferType
		{
			get
			{
				if (this.TransferType == SftpTransferType.Ascii)
				{
					return AlsaVia.FileSystem.TransferType.Ascii;
				}
				return AlsaVia.FileSystem.TransferType.Binary;
			}
			set
			{
				if (value == AlsaVia.FileSystem.TransferType.Ascii)
				{
					this.TransferType = SftpTransferType.Ascii;
					return;
				}
				if (value != AlsaVia.FileSystem.TransferType.Binary)
				{
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
				}
				this.TransferType = SftpTransferType.Binary;
			}
		}

		/// <summary>
		/// Unknown, Windows and Unix are the only accepted values; anything else throws before
		/// serverType changes.
		/// </summary>
		public SftpServerType ServerType
		{
			get
			{
				return this.serverType;
			}
			set
			{
				switch (value)
				{
				case SftpServerType.Unknown:
				case SftpServerType.Windows:
				case SftpServerType.Unix:
					this.serverType = value;
					return;
				default:
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
				}
			}
		}

		/// <summary>
		/// Reads and writes go through the current settings object's GetOptions and SetOptions, so
		/// this obsolete view reflects whichever Settings instance is assigned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Options property is obsolete. Please use Settings property instead.", false)]
		[Browsable(false)]
		public SftpOptions Options
		{
			get
			{
				return this.settings.GetOptions();
			}
			set
			{
				// useCount is increased each time Settings is assigned, so once Settings has been set
				// more than once, this obsolete setter always throws.
				if (this.settings.useCount > 1)
				{
					throw new InvalidOperationException("Invalid call of old API. Use the Settings properties instead.");
				}
				// Only SetOptions runs under the lock; the useCount check above runs outside it.
				lock (this.syncLock)
				{
					this.settings.SetOptions(value);
				}
			}
		}

		/// <summary>
		/// Null is rejected. The assigned object itself is kept, not a copy, and its useCount rises
		/// by one on every assignment; the obsolete Options setter reads that count.
		/// </summary>
		public SftpSettings Settings
		{
			get
			{
				return this.settings;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value", "Value cannot be null.");
				}
				lock (this.syncLock)
				{
					this.settings = value;
					this.settings.useCount++;
				}
			}
		}

		/// <summary>
		/// Exposes the same settings object through the interface, read-only.
		/// </summary>
		IFtpClientSettings IFtpClient.Settings
		{
			get
			{
				return this.Settings;
			}
		}

		/// <summary>
		/// Negative values throw and zero is accepted. The value is stored in channelBufferSize
		/// and, when an SFTP channel exists, applied at once as its ReceiveWindow inside the same
		/// lock.
		/// </summary>
		public int MaxDownloadSpeed
		{
			get
			{
				return this.channelBufferSize;
			}
			set
			{
				if (value < 0)
				{
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
				}
				lock (this.syncLock)
				{
					this.channelBufferSize = value;
					if (this.sftpChannel != null)
					{
						this.sftpChannel.ReceiveWindow = this.channelBufferSize;
					}
				}
			}
		}

		/// <summary>
		/// Follows the same rules as MaxDownloadSpeed, but the value is stored in requestLimit and
		/// applied as the channel's SendWindow.
		/// </summary>
		public int MaxUploadSpeed
		{
			get
			{
				return this.requestLimit;
			}
			set
			{
				if (value < 0)
				{
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
				}
				lock (this.syncLock)
				{
					this.requestLimit = value;
					if (this.sftpChannel != null)
					{
						this.sftpChannel.SendWindow = this.requestLimit;
					}
				}
			}
		}

		public int Timeout
		{
			get
			{
				// 0x7FFFFFFF is the stored form for "no limit" and is reported back as -1.
				if (this.protocolVersion == 0x7FFFFFFF)
				{
					return -1;
				}
				return this.protocolVersion;
			}
			set
			{
				if (value < -1)
				{
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Timeout is out of range of valid values.");
				}
				// Worked values: -1 or 0 become 0x7FFFFFFF, so the getter then returns -1; 250 is
				// raised to 0x3E8, which is 1000; 5000 is kept as is. Anything below -1 has
				// already thrown.
				if (value < 1)
				{
					value = 0x7FFFFFFF;
				}
				else if (value < 0x3E8)
				{
					value = 0x3E8;
				}
				// The normalised value goes into the field and into the session, the protocol and
				// the socket, each only if present, all under one lock.
				lock (this.syncLock)
				{
					this.protocolVersion = value;
					if (this.session != null)
					{
						this.session.Timeout = value;
					}
					if (this.protocol != null)
					{
						this.protocol.Timeout = value;
					}
					if (this.socket != null)
					{
						this.socket.Timeout = value;
					}
				}
			}
		}

		/// <summary>
		/// Returns protocol.ServerVersion; the value is copied out before the lock is released.
		/// </summary>
		public int ProtocolVersion
		{
			get
			{
				int result;
				lock (this.syncLock)
				{
					// EnsureReady runs under the lock before protocol is read, so the version is
					// read in the same locked step.
					this.EnsureReady();
					result = this.protocol.ServerVersion;
				}
				return result;
			}
		}

		/// <summary>
		/// Returns the state field without taking syncLock.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public SftpState State
		{
			get
			{
				return this.state;
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when no session exists. The null check and the read
		/// happen in one locked step, and the fingerprint is returned as its ToString text.
		/// </summary>
		public string Fingerprint
		{
			get
			{
				string result;
				lock (this.syncLock)
				{
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					result = this.session.Fingerprint.ToString();
				}
				return result;
			}
		}

		/// <summary>
		/// Like Fingerprint, this throws when no session exists rather than returning null.
		/// </summary>
		public SshSession Session
		{
			get
			{
				SshSession result;
				lock (this.syncLock)
				{
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					result = this.session;
				}
				return result;
			}
		}

		/// <summary>
		/// Both endpoints come from the session's socket; with no session they throw rather than
		/// return null.
		/// </summary>
		public EndPoint LocalEndPoint
		{
			get
			{
				EndPoint localEndPoint;
				lock (this.syncLock)
				{
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					localEndPoint = this.session.Socket.LocalEndPoint;
				}
				return localEndPoint;
			}
		}

		public EndPoint RemoteEndPoint
		{
			get
			{
				EndPoint remoteEndPoint;
				lock (this.syncLock)
				{
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					remoteEndPoint = this.session.Socket.RemoteEndPoint;
				}
				return remoteEndPoint;
			}
		}

		/// <summary>
		/// This property is static: the version comes from the Sftp type via LibraryInitializer,
		/// not from any connection.
		/// </summary>
		public static Version Version
		{
			get
			{
				return LibraryInitializer.GetVersion(typeof(Sftp));
			}
		}

		/// <summary>
		/// IsConnected returns the stored flag, while IsAuthenticated is derived from whether a
		/// protocol object exists, so the two are tracked separately.
		/// </summary>
		public override bool IsConnected
		{
			get
			{
				return this.isConnected;
			}
		}

		public override bool IsAuthenticated
		{
			get
			{
				return this.protocol != null;
			}
		}


		/// <summary>
		/// Forwards to AbortTransfer.
		/// </summary>
		void IFtpClient.Abort()
		{
			AbortTransfer();
		}

		Stream IFtpClient.GetDownloadStream(string remotePath, SeekOrigin origin, long offset)
		{
			return OpenDownloadStream(remotePath, origin, offset);
		}

		/// <summary>
		/// Checks the path and the origin/offset pair before opening, then hands over a null
		/// context as a synchronous call.
		/// </summary>
		[AsyncPattern]
		internal Stream OpenDownloadStream(string remotePath, SeekOrigin origin, long offset)
		{
			ValidateRemotePath(remotePath);
			ValidateSeekOrigin(origin, offset);
			return OpenDownloadStreamCore(remotePath, origin, offset, null);
		}

		/// <summary>
		/// Opens with Read only, then positions the stream with Seek, so offset is interpreted
		/// relative to origin as with any Stream.
		/// </summary>
		private Stream OpenDownloadStreamCore(string remotePath, SeekOrigin origin, long offset, ChannelContext context)
		{
			var stream = OpenStreamInternal(remotePath, SftpOpenFlags.Read, context);
			stream.Seek(offset, origin);
			return stream;
		}

		Stream IFtpClient.GetUploadStream(string remotePath, SeekOrigin origin, long offset)
		{
			return OpenUploadStream(remotePath, origin, offset);
		}

		[AsyncPattern]
		internal Stream OpenUploadStream(string remotePath, SeekOrigin origin, long offset)
		{
			ValidateRemotePath(remotePath);
			ValidateSeekOrigin(origin, offset);
			return OpenUploadStreamCore(remotePath, origin, offset, null);
		}

		/// <summary>
		/// Every upload stream opens with Write and Create. Truncate is added only when origin is
		/// not End and offset is 0. For example, Begin with 0 truncates the file; Begin with 100
		/// keeps existing content and writes from byte 100; End with 0 keeps the content and writes
		/// at the end.
		/// </summary>
		private Stream OpenUploadStreamCore(string remotePath, SeekOrigin origin, long offset, ChannelContext context)
		{
			var flags = SftpOpenFlags.Write | SftpOpenFlags.Create;
			if (origin != SeekOrigin.End && offset == 0L) flags |= SftpOpenFlags.Truncate;
			var stream = OpenStreamInternal(remotePath, flags, context);
			stream.Seek(offset, origin);
			return stream;
		}

		[AsyncPattern]
		public void KeepAlive()
		{
			KeepAliveCore();
		}

		/// <summary>
		/// EnsureConnected and the copy of the session happen under the lock, but the session's
		/// KeepAlive runs after the lock is released, so syncLock is not held during that call.
		/// </summary>
		private void KeepAliveCore()
		{
			SshSession sshSession;
			lock (this.syncLock)
			{
				EnsureConnected();
				sshSession = this.session;
			}
			if (sshSession != null)
			{
				sshSession.KeepAlive();
			}
		}

		/// <summary>
		/// Forwards to ReadCurrentDirectory, the same worker the GetCurrentDirectory async
		/// operation uses.
		/// </summary>
		[AsyncPattern]
		internal string CurrentDirectoryName()
		{
			return ReadCurrentDirectory();
		}

		Task IFtpClient.KeepAliveAsync(object state)
		{
			return KeepAliveAsync(null);
		}

		/// <summary>
		/// These explicit interface members forward to the typed async methods: upload streams map
		/// to OpenFileStreamForWriteAsync and download streams to OpenFileStreamAsync.
		/// </summary>
		Task<Stream> IFtpClient.GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state)
		{
			return OpenFileStreamForWriteAsync(remotePath, origin, offset, state);
		}

		Task<Stream> IFtpClient.GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state)
		{
			return OpenFileStreamAsync(remotePath, origin, offset, state);
		}

		/// <summary>
		/// The public GetFileAsync overloads take one more long than the interface provides; -1L
		/// fills that position.
		/// </summary>
		Task<long> IFtpClient.GetFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, object state)
		{
			return GetFileAsync(remotePath, localPath, remoteOffset, localOffset, -1L, state);
		}

		Task<long> IFtpClient.GetFileAsync(string remotePath, Stream outputStream, long remoteOffset, object state)
		{
			return GetFileAsync(remotePath, outputStream, remoteOffset, -1L, state);
		}

		Task<string> IFtpClient.GetCurrentDirectoryAsync(object state)
		{
			return GetWorkingDirectoryAsync(state);
		}

		/// <summary>
		/// TaskConverter.ConvertTask adapts the task with the SFTP-specific result to the
		/// interface's base result type; the listing and item members below use the same adapter.
		/// </summary>
		Task<FileItem> IFtpClient.GetInfoAsync(string remotePath, bool failIfNotFound, object state)
		{
			return TaskConverter.ConvertTask<FileItem, SftpItem>(GetInfoAsync(remotePath, failIfNotFound, state));
		}

		Task<FileItemCollection> IFtpClient.GetListAsync(string arguments, object state)
		{
			return TaskConverter.ConvertTask<FileItemCollection, SftpItemCollection>(GetListAsync(arguments, state));
		}

		Task<FileItemCollection> IFtpClient.GetListAsync(object state)
		{
			// The cast selects the string overload among GetListAsync's overloads.
			return TaskConverter.ConvertTask<FileItemCollection, SftpItemCollection>(GetListAsync((string)null, state));
		}

		Task<FileItemCollection> IFtpClient.GetItemsAsync(string remotePath, SearchMode traversalMode, object state)
		{
			Task<SftpItemCollection> itemsAsync = GetItemsAsync(remotePath, traversalMode, state);
			return TaskConverter.ConvertTask<FileItemCollection, SftpItemCollection>(itemsAsync);
		}

		Task<FileItemCollection> IFtpClient.GetItemsAsync(TransferFileList set, object state)
		{
			Task<SftpItemCollection> itemsAsync = GetItemsAsync(set, state);
			return TaskConverter.ConvertTask<FileItemCollection, SftpItemCollection>(itemsAsync);
		}

		/// <summary>
		/// Every operation started through the asynchronous machinery lands here. The target is
		/// cast to Sftp and the operation to SftpOperation, then args are unpacked by position and
		/// cast to the worker's parameter types, so callers must pack them in exactly this order.
		/// Void workers return null, and an unknown operation throws InvalidOperationException.
		/// </summary>
		private static object InvokeAsyncOperation(object target, Enum operation, object[] args)
		{
			Sftp sftp = (Sftp)target;
			SftpOperation op = (SftpOperation)operation;
			switch (op)
			{
			case SftpOperation.Connect:
				sftp.ConnectCore((string)args[0], (int)args[1], (SshParameters)args[2], (ChannelContext)args[3]);
				return null;
			case SftpOperation.Disconnect:
				sftp.DisconnectCore((ChannelContext)args[0]);
				return null;
			case SftpOperation.Login:
				sftp.AuthenticateWithCredentials((string)args[0], (string)args[1], (SshPrivateKey)args[2], (ChannelContext)args[3]);
				return null;
			case SftpOperation.LoginGssApi:
				sftp.AuthenticateWithGssApi((SshGssApiCredentials)args[0], (ChannelContext)args[1]);
				return null;
			case SftpOperation.BindSession:
				sftp.BindSshSession((SshSession)args[0], (ChannelContext)args[1]);
				return null;
			case SftpOperation.BindSocket:
				sftp.BindSocket((ISocket)args[0], (ChannelContext)args[1]);
				return null;
			// Positions differ per operation. For DownloadFile the open flags come first and the
			// context second, while for DeleteFile and RemoveDirectory the context is first and
			// the path second.
			case SftpOperation.DownloadFile:
				return sftp.DownloadFileCore((SftpOpenFlags)args[0], (ChannelContext)args[1], (string)args[2], (string)args[3], (long)args[4], (long)args[5], (long)args[6], (TransferContext)args[7]);
			case SftpOperation.UploadStream:
				return sftp.UploadStreamCore((SftpOpenFlags)args[0], (ChannelContext)args[1], (string)args[2], (Stream)args[3], (long)args[4], (long)args[5], (TransferContext)args[6]);
			case SftpOperation.DownloadFileWithMode:
				return sftp.DownloadFileWithModeCore((FileMode)args[0], (ChannelContext)args[1], (string)args[2], (string)args[3], (long)args[4], (long)args[5], (long)args[6], (TransferContext)args[7]);
			case SftpOperation.DownloadToStream:
				return sftp.DownloadToStream((ChannelContext)args[0], (string)args[1], (Stream)args[2], (long)args[3], (long)args[4], (TransferContext)args[5]);
			case SftpOperation.Rename:
				sftp.RenameCore((string)args[0], (string)args[1], (ChannelContext)args[2]);
				return null;
			case SftpOperation.GetList:
				return sftp.ListDirectory((string)args[0], (Regex)args[1], (ChannelContext)args[2], (TransferContext)args[3]);
			case SftpOperation.GetRawList:
				return sftp.GetRawListing((string)args[0], (Regex)args[1], (ChannelContext)args[2]);
			case SftpOperation.GetNameList:
				return sftp.GetNameListing((string)args[0], (Regex)args[1], (ChannelContext)args[2]);
			case SftpOperation.DeleteFile:
				sftp.DeleteFileCore((ChannelContext)args[0], (string)args[1], (TransferContext)args[2]);
				return null;
			case SftpOperation.CreateSymlink:
				sftp.CreateSymlinkCore((string)args[0], (string)args[1], (ChannelContext)args[2]);
				return null;
			case SftpOperation.ChangeDirectory:
				sftp.ChangeDirectoryCore((string)args[0], (ChannelContext)args[1]);
				return null;
			case SftpOperation.CreateDirectory:
				return sftp.CreateDirectoryCore((string)args[0], (ChannelContext)args[1]);
			case SftpOperation.RemoveDirectory:
				sftp.RemoveDirectoryCore((ChannelContext)args[0], (string)args[1], (TransferContext)args[2]);
				return null;
			case SftpOperation.ResolveSymlink:
				return sftp.ResolveSymlinkCore((string)args[0], (ChannelContext)args[1]);
			case SftpOperation.GetItem:
				// The three booleans go straight into GetItemInternal's flag positions;
				// ExistsAsFile passes false, true, false in the same positions.
				return sftp.GetItemInternal((string)args[0], (bool)args[1], (bool)args[2], (bool)args[3], (ChannelContext)args[4]);
			case SftpOperation.SetAttributes:
				sftp.SetAttributesInternal((string)args[0], (SftpAttributes)args[1], (ChannelContext)args[2]);
				return null;
			case SftpOperation.SetFileDateTime:
				sftp.SetFileDateTimeInternal((string)args[0], (DateTime)args[1], (ChannelContext)args[2]);
				return null;
			case SftpOperation.OpenStream:
				return sftp.OpenStreamInternal((string)args[0], (SftpOpenFlags)args[1], (ChannelContext)args[2]);
			case SftpOperation.TransferFiles:
				sftp.TransferFiles((FileTransferType)args[0], (ChannelContext)args[1], (TransferRequest)args[2], (string)args[3], (FileCopyType)args[4], (FileModeMode)args[5], (LinkFollowMode)args[6], (OverwriteMode)args[7]);
				return null;
			case SftpOperation.GetItems:
				return sftp.GetItemCollectionInternal((ChannelContext)args[0], (TransferRequest)args[1]);
			case SftpOperation.OpenStreamTruncating:
				return sftp.OpenStreamTruncating((string)args[0], (SftpOpenFlags)args[1], (bool)args[2], (ChannelContext)args[3]);
			// GetCurrentDirectory and KeepAlive read nothing from args.
			case SftpOperation.GetCurrentDirectory:
				return sftp.ReadCurrentDirectory();
			case SftpOperation.FileExists:
				return sftp.ExistsAsFile((string)args[0], (ChannelContext)args[1]);
			case SftpOperation.DirectoryExists:
				return sftp.ExistsAsDirectory((string)args[0], (ChannelContext)args[1]);
			case SftpOperation.OpenDownloadStream:
				return sftp.OpenDownloadStreamCore((string)args[0], (SeekOrigin)args[1], (long)args[2], (ChannelContext)args[3]);
			case SftpOperation.OpenUploadStream:
				return sftp.OpenUploadStreamCore((string)args[0], (SeekOrigin)args[1], (long)args[2], (ChannelContext)args[3]);
			case SftpOperation.KeepAlive:
				sftp.KeepAliveCore();
				return null;
			default:
				throw new InvalidOperationException("Invalid asynchronous method.");
			}
		}

		/// <summary>
		/// Builds the state that links one operation to its Task. The TaskCompletionSource carries
		/// the caller's state as the Task's AsyncState, completesSynchronously is decided up front
		/// from the instance and the operation, and HandleCompletion is passed to
		/// BeginAsyncOperation as the callback. The Task is returned immediately and completes
		/// through HandleCompletion.
		/// </summary>
		private static Task<T> StartAsync<T, U>(Sftp sftp, SftpOperation operation, AsyncCompletedCallback<T, U> callback, object state, params object[] args)
		{
			var operationState = new AsyncOperationState<T, U>();
			operationState.sftp = sftp;
			operationState.operation = operation;
			operationState.callback = callback;
			operationState.completionSource = new TaskCompletionSource<T>(state);
			operationState.completesSynchronously = IsCompletedSynchronously(operationState.sftp, operationState.operation);
			AsyncCallback asyncCallback = new AsyncCallback(operationState.HandleCompletion);
			BeginAsyncOperation(true, operationState.sftp, operationState.operation, asyncCallback, state, args);
			return operationState.completionSource.Task;
		}

		/// <summary>
		/// Shortcut for operations whose worker result already has type T: no converting callback
		/// is given, and U equals T.
		/// </summary>
		private static Task<T> StartAsyncTyped<T>(Sftp sftp, SftpOperation operation, object state, params object[] args)
		{
			return StartAsync<T, T>(sftp, operation, null, state, args);
		}

		/// <summary>
		/// These overloads fill in DefaultPort and a null SshParameters where the caller omits
		/// them; the Task-returning versions pass the same defaults to ConnectAsync2.
		/// </summary>
		internal IAsyncResult BeginConnect(string serverName, AsyncCallback callback, object state)
		{
			return BeginConnect(serverName, DefaultPort, null, callback, state);
		}

		public Task ConnectAsync(string serverName, object state = null)
		{
			return ConnectAsync2(serverName, DefaultPort, null, state);
		}

		internal IAsyncResult BeginConnectWithPort(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			return BeginConnect(serverName, serverPort, null, callback, state);
		}

		public Task ConnectAsync(string serverName, int serverPort, object state = null)
		{
			return ConnectAsync2(serverName, serverPort, null, state);
		}

		/// <summary>
		/// The only overload here that passes caller-supplied SshParameters through to
		/// BeginConnect.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings.SshParameters instead.", false)]
		[Browsable(false)]
		internal IAsyncResult BeginConnectWithParameters(string serverName, int serverPort, SshParameters parameters, AsyncCallback callback, object state)
		{
			return BeginConnect(serverName, serverPort, parameters, callback, state);
		}

		/// <summary>
		/// Completes the operation under the name "Connect".
		/// </summary>
		internal void EndConnect(IAsyncResult asyncResult)
		{
			EndConnect(asyncResult, "Connect");
		}
	}
}
