/*
 * Wraps an inner file system so that each path operation is first checked through the server's
 * authorization event, then logged with its outcome, and then passed through. Open calls return a
 * PathNode that wraps the inner handle and records the path. Later handle calls unwrap that node,
 * and reads and writes add to the byte totals kept on it. CloseFile uses those totals to raise the
 * download and upload events. The rest of the file declares the enums and interfaces that the
 * server, stream, command and SSH layers share.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using AlsaVia.Commands;
using AlsaVia.Net.Protocols;

namespace AlsaVia.Net.Servers
{
	/// <summary>
	/// Decorator over IFileSystem: every handle it gives out is a PathNode, and handle methods
	/// accept only such nodes.
	/// </summary>
	internal class AuthorizedFileSystem : global::FileSystem.IFileSystem
	{
		private readonly FileServer server;

		private readonly global::FileSystem.IFileSystem innerFileSystem;

		/// <summary>
		/// Used only to fill the transfer event arguments.
		/// </summary>
		private readonly string rootPath;

		private readonly FileServerUser user;

		/// <summary>
		/// Receives the per-operation log lines and any exceptions thrown by event handlers.
		/// </summary>
		private readonly AlsaVia.Net.Protocols.IProtocolSession session;

		/// <summary>
		/// Read once from the server settings, so a later change to the setting does not affect
		/// file systems that already exist.
		/// </summary>
		private readonly bool showHiddenItems;

		public AuthorizedFileSystem(FileServer server, global::FileSystem.IFileSystem innerFileSystem, string rootPath, FileServerUser user, AlsaVia.Net.Protocols.IProtocolSession session)
		{
			this.server = server;
			this.innerFileSystem = innerFileSystem;
			this.rootPath = rootPath;
			this.user = user;
			this.session = session;
			showHiddenItems = server.Settings.ShowHiddenItems;
		}

		/// <summary>
		/// Any handle not made by this wrapper throws InvalidHandle, so inner handles cannot be
		/// passed in directly; the node is returned so callers can update its counters.
		/// </summary>
		private static global::FileSystem.IEntryEnumerator GetInnerHandle(global::FileSystem.IEntryEnumerator handle, out PathNode node)
		{
			node = handle as PathNode;
			if (node == null)
			{
				throw new global::FileSystem.FileSystemException(global::FileSystem.FileErrorCode.InvalidHandle, "Invalid handle.");
			}
			return node.Enumerator;
		}

		private static global::FileSystem.IEntryEnumerator UnwrapHandle(global::FileSystem.IEntryEnumerator handle)
		{
			PathNode node;
			return GetInnerHandle(handle, out node);
		}

		private static string FormatResult(bool success)
		{
			if (!success)
			{
				return "failure";
			}
			return "success";
		}

		/// <summary>
		/// A handler that throws is only logged; access is then decided by whatever IsAllowed value
		/// the arguments hold. A denial surfaces as an AccessDenied FileSystemException.
		/// </summary>
		private void Authorize(string path, FileSystemOperation operation)
		{
			PathAccessAuthorizationEventArgs pathAccessAuthorizationEventArgs = new PathAccessAuthorizationEventArgs(user, path, operation);
			try
			{
				server.OnPathAccessAuthorization(pathAccessAuthorizationEventArgs);
			}
			catch (Exception arg)
			{
				session.Log(AlsaVia.LogLevel.Error, "Error inside custom event handler: {0}.", arg);
			}
			if (!pathAccessAuthorizationEventArgs.IsAllowed)
			{
				throw new global::FileSystem.FileSystemException(global::FileSystem.FileErrorCode.AccessDenied, "Access denied.");
			}
		}

		/// <summary>
		/// Handler failures are logged and swallowed so that a faulty subscriber cannot fail a
		/// close that has already succeeded.
		/// </summary>
		private void RaiseFileDownloaded(string path, long bytes)
		{
			FileTransferredEventArgs fileTransferredEventArgs = new FileTransferredEventArgs(user, path, rootPath, bytes);
			try
			{
				server.OnFileDownloaded(fileTransferredEventArgs);
			}
			catch (Exception arg)
			{
				session.Log(AlsaVia.LogLevel.Error, "Error inside custom event handler: {0}.", arg);
			}
		}

		private void RaiseFileUploaded(string path, long bytes)
		{
			FileTransferredEventArgs fileTransferredEventArgs = new FileTransferredEventArgs(user, path, rootPath, bytes);
			try
			{
				server.OnFileUploaded(fileTransferredEventArgs);
			}
			catch (Exception arg)
			{
				session.Log(AlsaVia.LogLevel.Error, "Error inside custom event handler: {0}.", arg);
			}
		}

		/// <summary>
		/// If authorization or the inner open throws, success stays false, the finally block logs
		/// "failure", and the exception still reaches the caller.
		/// </summary>
		global::FileSystem.IEntryEnumerator global::FileSystem.IFileSystem.OpenDirectory(string path, string filter)
		{
			bool success = false;
			try
			{
				Authorize(path, FileSystemOperation.List);
				global::FileSystem.IEntryEnumerator inner = innerFileSystem.OpenDirectory(path, filter);
				success = true;
				// The third argument is false because a directory listing never counts as a new
				// file.
				return new PathNode(inner, path, false);
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Opening directory '{0}': {1}.", path, FormatResult(success));
			}
		}

		/// <summary>
		/// Builds the permission set from both the access mode and the open mode. For example, Read
		/// with CreateNew asks for Read|Create, and Write with Create asks for Write|Create. An
		/// access value outside the three cases leaves the operation at 0 before the mode bits are
		/// added.
		/// </summary>
		global::FileSystem.IEntryEnumerator global::FileSystem.IFileSystem.OpenFile(string path, global::FileSystem.FileOpenMode mode, global::FileSystem.FileAccessMode access)
		{
			FileSystemOperation operation = 0;
			switch (access)
			{
			case global::FileSystem.FileAccessMode.Read:
				operation = FileSystemOperation.Read;
				break;
			case global::FileSystem.FileAccessMode.Write:
				operation = FileSystemOperation.Write;
				break;
			case global::FileSystem.FileAccessMode.ReadWrite:
				operation = (FileSystemOperation.Write | FileSystemOperation.Read);
				break;
			}
			// Null means the open mode alone cannot tell whether the file will be new; only
			// OpenOrCreate leaves it null.
			bool? isNew = null;
			switch (mode)
			{
			case global::FileSystem.FileOpenMode.CreateNew:
				operation |= FileSystemOperation.Create;
				isNew = true;
				break;
			case global::FileSystem.FileOpenMode.Create:
				operation |= (FileSystemOperation.Create | FileSystemOperation.Write);
				isNew = true;
				break;
			case global::FileSystem.FileOpenMode.Open:
				isNew = false;
				break;
			case global::FileSystem.FileOpenMode.OpenOrCreate:
				operation |= FileSystemOperation.Create;
				break;
			case global::FileSystem.FileOpenMode.Truncate:
				operation |= FileSystemOperation.Write;
				isNew = true;
				break;
			}
			bool success = false;
			try
			{
				Authorize(path, operation);
				// The extra lookup happens only when upload handlers exist. It calls the inner
				// file system directly, so it is neither authorized nor logged a second time.
				if (server.HasFileUploadedHandlers && !isNew.HasValue)
				{
					global::FileSystem.FileEntry info = innerFileSystem.GetItemInfo(path);
					isNew = (info == null);
				}
				global::FileSystem.IEntryEnumerator inner = innerFileSystem.OpenFile(path, mode, access);
				success = true;
				return new PathNode(inner, path, isNew.GetValueOrDefault());
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Opening file '{0}' ({1}, {2}): {3}.", path, mode, access, FormatResult(success));
			}
		}

		/// <summary>
		/// No authorization here, because the path was checked when the handle was opened.
		/// </summary>
		void global::FileSystem.IFileSystem.CloseFile(global::FileSystem.IEntryEnumerator handle)
		{
			PathNode node;
			handle = GetInnerHandle(handle, out node);
			string path = node.Path;
			bool success = false;
			try
			{
				innerFileSystem.CloseFile(handle);
				success = true;
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Closing file '{0}': {1}.", path, FormatResult(success));
			}
			// Offset is set only after at least one ReadBytes call. For example, reads of 4096 and
			// 1000 bytes raise a download of 5096.
			if (node.Offset.HasValue)
			{
				RaiseFileDownloaded(path, node.Offset.Value);
			}
			// A handle that was both read and written raises both events. Neither event is raised
			// if the inner close throws, because the exception leaves the method before this
			// point.
			if (node.Recursive || node.Size > 0L)
			{
				RaiseFileUploaded(path, node.Size);
			}
		}

		/// <summary>
		/// Keeps reading past hidden entries unless hidden items are shown. A null entry ends the
		/// enumeration and is returned as-is.
		/// </summary>
		global::FileSystem.FileEntry global::FileSystem.IFileSystem.ReadEntry(global::FileSystem.IEntryEnumerator handle)
		{
			handle = UnwrapHandle(handle);
			global::FileSystem.FileEntry entry;
			do
			{
				entry = innerFileSystem.ReadEntry(handle);
			}
			while (entry != null && !showHiddenItems && (entry.Attributes & global::FileSystem.ItemAttributes.Hidden) != 0);
			return entry;
		}

		int global::FileSystem.IFileSystem.ReadBytes(global::FileSystem.IEntryEnumerator handle, byte[] buffer, int offset, int count)
		{
			PathNode node;
			handle = GetInnerHandle(handle, out node);
			int num = innerFileSystem.ReadBytes(handle, buffer, offset, count);
			// The first read turns null into the byte count, which is what lets CloseFile tell
			// that a download happened.
			node.Offset = node.Offset.GetValueOrDefault() + num;
			return num;
		}

		void global::FileSystem.IFileSystem.WriteBytes(global::FileSystem.IEntryEnumerator handle, byte[] buffer, int offset, int count)
		{
			PathNode node;
			handle = GetInnerHandle(handle, out node);
			innerFileSystem.WriteBytes(handle, buffer, offset, count);
			// Adds the requested count, not a count reported by the inner write, since the inner
			// write returns nothing.
			node.Size += count;
		}

		/// <summary>
		/// Seeking does not change the Offset or Size totals, so they count bytes moved rather than
		/// the file position.
		/// </summary>
		long global::FileSystem.IFileSystem.Seek(global::FileSystem.IEntryEnumerator handle, global::FileSystem.SeekMode origin, long position)
		{
			handle = UnwrapHandle(handle);
			return innerFileSystem.Seek(handle, origin, position);
		}

		void global::FileSystem.IFileSystem.CreateDirectory(string path)
		{
			bool success = false;
			try
			{
				Authorize(path, FileSystemOperation.Create);
				innerFileSystem.CreateDirectory(path);
				success = true;
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Creating directory '{0}': {1}.", path, FormatResult(success));
			}
		}

		void global::FileSystem.IFileSystem.RemoveDirectory(string path)
		{
			bool success = false;
			try
			{
				Authorize(path, FileSystemOperation.Delete);
				innerFileSystem.RemoveDirectory(path);
				success = true;
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Removing directory '{0}': {1}.", path, FormatResult(success));
			}
		}

		void global::FileSystem.IFileSystem.DeleteFile(string path)
		{
			bool success = false;
			try
			{
				Authorize(path, FileSystemOperation.Delete);
				innerFileSystem.DeleteFile(path);
				success = true;
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Deleting file '{0}': {1}.", path, FormatResult(success));
			}
		}

		global::FileSystem.FileEntry global::FileSystem.IFileSystem.GetItemInfo(string path)
		{
			bool success = false;
			try
			{
				Authorize(path, FileSystemOperation.Read);
				global::FileSystem.FileEntry result = innerFileSystem.GetItemInfo(path);
				success = true;
				return result;
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Getting item info on '{0}': {1}.", path, FormatResult(success));
			}
		}

		void global::FileSystem.IFileSystem.SetHandleItemInfo(global::FileSystem.IEntryEnumerator handle, global::FileSystem.FileEntry info)
		{
			PathNode node;
			handle = GetInnerHandle(handle, out node);
			string path = node.Path;
			bool success = false;
			try
			{
				innerFileSystem.SetHandleItemInfo(handle, info);
				success = true;
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Setting item info on '{0}': {1}.", path, FormatResult(success));
			}
		}

		/// <summary>
		/// Authorization runs outside the try block here, so a denied request throws without
		/// writing the log line that the other methods write.
		/// </summary>
		void global::FileSystem.IFileSystem.SetPathItemInfo(string path, global::FileSystem.FileEntry info)
		{
			Authorize(path, FileSystemOperation.Write);
			bool success = false;
			try
			{
				innerFileSystem.SetPathItemInfo(path, info);
				success = true;
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Setting item info on '{0}': {1}.", path, FormatResult(success));
			}
		}

		/// <summary>
		/// Renaming needs read and delete rights on the source and write and create rights on the
		/// target; the source check runs first.
		/// </summary>
		void global::FileSystem.IFileSystem.Rename(string oldPath, string newPath)
		{
			bool success = false;
			try
			{
				Authorize(oldPath, FileSystemOperation.Read | FileSystemOperation.Delete);
				Authorize(newPath, FileSystemOperation.Write | FileSystemOperation.Create);
				innerFileSystem.Rename(oldPath, newPath);
				success = true;
			}
			finally
			{
				session.Log(AlsaVia.LogLevel.Info, "Renaming '{0}' to '{1}': {2}.", oldPath, newPath, FormatResult(success));
			}
		}

		/// <summary>
		/// This method and the two path helpers pass straight through with no authorization or
		/// logging.
		/// </summary>
		global::FileSystem.PathInfo global::FileSystem.IFileSystem.GetVolumeInfo()
		{
			return innerFileSystem.GetVolumeInfo();
		}

		string global::FileSystem.IFileSystem.ResolvePath(string path)
		{
			return innerFileSystem.ResolvePath(path);
		}

		string global::FileSystem.IFileSystem.GetRelativePath(string basePath, string path)
		{
			return innerFileSystem.GetRelativePath(basePath, path);
		}
	}

	/// <summary>
	/// Flag values that combine; Any (7) is Password|PublicKey|External, and None is 0.
	/// </summary>
	[Flags]
	public enum AuthenticationMethods
	{
		None,
		Password,
		PublicKey = 2,
		External = 4,
		Any = 7
	}

	/// <summary>
	/// Numbering starts at 1, so 0 is not a named protocol. Scp is hidden from editor completion
	/// and property grids but can still be used.
	/// </summary>
	public enum FileServerProtocol
	{
		Sftp = 1,
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.ComponentModel.Browsable(false)]
		Scp,
		Shell,
		Tunneling
	}

	/// <summary>
	/// Backed by long. All (2047) sets the low eleven bits, which include the five named
	/// operations.
	/// </summary>
	[Flags]
	public enum FileSystemOperation : long
	{
		Read = 1L,
		Write = 2L,
		Create = 4L,
		Delete = 8L,
		List = 16L,
		All = 2047L
	}

	public enum SessionState
	{
		Closed,
		Initializing,
		KeyExchange,
		Authentication,
		Running,
		Closing
	}

	public enum ShellType
	{
		Default,
		Empty,
		Scp
	}
}

namespace AlsaVia
{
	internal enum ResultKind
	{
		Success,
		Warning,
		Failure
	}

	internal enum ActionKind
	{
		None,
		Read,
		Write,
		Execute
	}

	internal enum ParseMode
	{
		Strict,
		Lenient,
		Auto
	}
}

namespace Streams
{
	/// <summary>
	/// Both limits are bit counts, not byte counts.
	/// </summary>
	internal static class BufferLimits
	{
		internal const int MinBufferBits = 15;

		internal const int MaxBufferBits = 16;
	}

	internal enum TransformDirection
	{
		Encode,
		Decode
	}

	/// <summary>
	/// FlushAll (3) and Reset (5) both include the Flush bit, so testing for Flush matches all
	/// three.
	/// </summary>
	[Flags]
	internal enum TransformFlags
	{
		None = 0,
		Flush = 1,
		FlushAll = 3,
		Reset = 5
	}

	/// <summary>
	/// Starts at 1, so default(StreamState) is not a named state.
	/// </summary>
	internal enum StreamState
	{
		Open = 1,
		Closing,
		Closed
	}

	/// <summary>
	/// Values are not contiguous: 2 and 7 to 14 have no name.
	/// </summary>
	internal enum TransformError
	{
		None,
		Invalid,
		Truncated = 3,
		Checksum,
		Overflow,
		Unsupported,
		Corrupt = 15
	}

	internal enum FlushMode
	{
		None,
		Partial,
		Full
	}

	internal interface IStreamTransform
	{
		StreamState State
		{
			get;
		}

		void Transform(byte[] buffer, int offset, int count, TransformFlags flags);

		int Read(byte[] buffer, int offset, int count);

		int GetPending();
	}
}

namespace FileSystem
{
	internal enum StatusCode
	{
		Code2 = 2,
		Code3 = 3,
		Code5 = 5,
		Code6 = 6,
		Code18 = 18,
		Code25 = 25,
		Code29 = 29,
		Code30 = 30,
		Code32 = 32,
		Code39 = 39,
		Code80 = 80,
		Code87 = 87,
		Code110 = 110,
		Code112 = 112,
		Code123 = 123,
		Code145 = 145,
		Code183 = 183,
		Code206 = 206,
		Code267 = 267
	}

	/// <summary>
	/// The names line up with the System.IO.FileMode choices, which AuthorizedFileSystem.OpenFile
	/// maps to permissions.
	/// </summary>
	internal enum FileOpenMode
	{
		CreateNew = 1,
		Create,
		Open,
		OpenOrCreate,
		Truncate
	}

	/// <summary>
	/// ReadWrite (3) is Read|Write.
	/// </summary>
	[Flags]
	internal enum FileAccessMode
	{
		Read = 1,
		Write,
		ReadWrite = 3
	}

	internal enum SeekMode
	{
		Begin,
		Current,
		End
	}

	internal enum ItemKind
	{
		File,
		Directory,
		Device,
		Offline
	}

	[Flags]
	internal enum ItemAttributes
	{
		ReadOnly = 1,
		Hidden = 2,
		SystemFile = 4,
		Archive = 0x20,
		SparseFile = 0x200,
		ReparsePoint = 0x400,
		/// <summary>
		/// Special (0x627) combines all six named attributes.
		/// </summary>
		Special = 0x627
	}

	[Flags]
	internal enum ItemInfoFields
	{
		Name = 1,
		Size = 2,
		Created = 4,
		Modified = 8,
		Accessed = 0x10,
		Owner = 0x20,
		Permissions = 0x40,
		/// <summary>
		/// All (0x6F) combines every named field except Accessed (0x10).
		/// </summary>
		All = 0x6F
	}

	internal enum FileErrorCode
	{
		None,
		NotFound,
		AlreadyExists,
		AccessDenied,
		InvalidHandle,
		NotEmpty,
		IsDirectory,
		NotDirectory,
		DiskFull,
		ReadOnly,
		NameTooLong,
		InvalidPath,
		Unsupported,
		GenericFailure
	}

	/// <summary>
	/// Handle-based contract: Open calls return a handle that ReadEntry, ReadBytes, WriteBytes,
	/// Seek, SetHandleItemInfo and CloseFile then use.
	/// </summary>
	internal interface IFileSystem
	{
		IEntryEnumerator OpenDirectory(string path, string filter);

		IEntryEnumerator OpenFile(string path, FileOpenMode mode, FileAccessMode access);

		void CloseFile(IEntryEnumerator handle);

		FileEntry ReadEntry(IEntryEnumerator handle);

		int ReadBytes(IEntryEnumerator handle, byte[] buffer, int offset, int count);

		void WriteBytes(IEntryEnumerator handle, byte[] buffer, int offset, int count);

		long Seek(IEntryEnumerator handle, SeekMode origin, long position);

		void CreateDirectory(string path);

		void RemoveDirectory(string path);

		void DeleteFile(string path);

		FileEntry GetItemInfo(string path);

		void SetHandleItemInfo(IEntryEnumerator handle, FileEntry info);

		void SetPathItemInfo(string path, FileEntry info);

		void Rename(string oldPath, string newPath);

		PathInfo GetVolumeInfo();

		string ResolvePath(string path);

		string GetRelativePath(string basePath, string path);
	}

	internal interface IRequestSink
	{
		void Notify(ByteBuffer buffer);
	}
}

namespace AlsaVia.Commands
{
	/// <summary>
	/// Everything a shell command needs: the session, its channel, the file system, a mutable
	/// working directory and variables.
	/// </summary>
	internal interface ICommandContext
	{
		Net.Protocols.IProtocolSession Session
		{
			get;
		}

		Net.Protocols.Ssh.ISshStream Channel
		{
			get;
		}

		global::FileSystem.IFileSystem FileSystem
		{
			get;
		}

		string WorkingDirectory
		{
			get;
			set;
		}

		Dictionary<string, string> Variables
		{
			get;
		}

		TerminalWriter State
		{
			get;
		}

		int Run(ICommand command);

		bool Matches(string name);
	}

	internal interface ICommandFactory
	{
		ICommand Create(ICommandContext context, string name, CommandLineSplitter options);
	}
}

namespace AlsaVia.Net
{
	internal interface IConnectionHandler
	{
		void Accept(Socket socket);

		void Report(LogLevel level, string message, Exception exception);
	}
}

namespace AlsaVia.Net.Protocols
{
	/// <summary>
	/// Close and Open share the value 9. Rename to Stat continue from 10.
	/// </summary>
	internal enum RequestKind : uint
	{
		None,
		Start,
		Stop,
		Pause,
		Resume,
		ReadRequest,
		WriteRequest,
		Seek,
		Flush,
		Close,
		Open = 9u,
		Rename,
		Delete,
		List,
		Stat
	}

	internal enum ProtocolFeatures : uint
	{
		Compression = 1u,
		Encryption = 2u,
		Authentication = 4u,
		Integrity = 8u,
		Multiplexing = 0x10u,
		Keepalive = 0x20u,
		Tunneling = 0x40u,
		/// <summary>
		/// All (0x7F) is the OR of the seven named features.
		/// </summary>
		All = 0x7Fu
	}

	internal interface ILogOutput
	{
		void WriteInfo(string format, params object[] args);

		void WriteDebug(string format, params object[] args);

		void Attach(object target);

		void Detach(object target);

		void Flush();
	}

	/// <summary>
	/// Log takes a composite format string with arguments, as AuthorizedFileSystem uses it.
	/// </summary>
	internal interface IProtocolSession
	{
		object Tag
		{
			get;
		}

		string UserName
		{
			get;
		}

		string Localize(ShellInfoField field, string value);

		global::FileSystem.IFileSystem GetFileSystem();

		string GetCurrentDirectory();

		bool TryExecuteCommand(Commands.ICommandContext context, ILogOutput output, string commandName, CommandLineSplitter arguments, out int exitCode, out Commands.ICommand command);

		System.Text.Encoding GetEncoding();

		void ReportException(Net.Protocols.Ssh.ISshStream stream, Exception exception);

		void Log(LogLevel level, string format, params object[] args);
	}
}

namespace AlsaVia.Net.Protocols.Ssh
{
	internal enum ChannelType
	{
		Session,
		Direct
	}

	internal enum ConnectionPhase
	{
		Idle,
		Connecting,
		Authenticating,
		Active,
		Closing,
		Closed
	}

	/// <summary>
	/// Client-side SSH operations; each connect variant returns a session handle that opens
	/// channels.
	/// </summary>
	internal interface ISshClient
	{
		bool CanAuthenticate(string userName, string serviceName);

		bool AuthenticateWithKey(string userName, string serviceName, EndPoint endPoint, SshPublicKey key);

		ISshSessionHandle Connect(string userName, string serviceName, EndPoint endPoint);

		ISshSessionHandle ConnectWithKey(string userName, string serviceName, EndPoint endPoint, SshPublicKey key);

		ISshSessionHandle ConnectWithPassword(string userName, string serviceName, EndPoint endPoint, string password);

		ISshInteractiveAuth OpenSession(string userName, string serviceName, EndPoint endPoint);

		bool VerifyHostKey(string userName, EndPoint endPoint, string algorithm, string fingerprint);

		string[] GetSupportedAlgorithms(string userName, string serviceName, EndPoint endPoint);
	}

	internal interface ISshSessionHandle
	{
		object GetNative();

		ISshChannel OpenChannel(string channelType, string name);

		bool TryOpenChannel(string name, int port, Action<ISshChannel> callback);
	}

	internal interface ISshChannel
	{
		string WorkingDirectory
		{
			get;
		}

		int WindowSize
		{
			get;
		}

		void RequestPty(string terminal, int columns, int rows);

		void Attach(ISshStream stream, string command);

		void Start();

		void Write(byte[] buffer, int offset, int count);

		void SendEof();

		void Close();
	}

	internal interface ISshAlgorithmRegistry
	{
		string[] GetKexAlgorithms();

		Security.HashingAlgorithm GetHashAlgorithm(string name);

		bool TryGetDhParameters(int keySize, out Security.DiffieHellmanParameters parameters);

		int[] GetKeySizes();

		string[] GetCipherNames();

		SshPrivateKey LoadPrivateKey(string name, out Security.SignatureHashAlgorithm hashAlgorithm);

		string[] GetHostKeyAlgorithms();

		Security.Cryptography.CipherAlgorithm CreateCipher(string name, bool encrypt);

		string[] GetMacNames();

		Security.HashingAlgorithm GetMac(string name, out int keyLength);

		string[] GetCompressionNames();

		ISshRequestHandler CreateCompression(string name, bool compress);
	}

	internal interface ISshRequestHandler
	{
		global::FileSystem.ByteBuffer Process(global::FileSystem.ByteBuffer buffer);

		void Respond(global::FileSystem.IRequestSink sink, global::FileSystem.ByteBuffer buffer);
	}

	/// <summary>
	/// Keyboard-interactive flow: read the prompts, submit one response per prompt, then create the
	/// session or cancel.
	/// </summary>
	internal interface ISshInteractiveAuth
	{
		void ReadPrompts(out string name, out string instruction, out string[] prompts, out bool[] echo);

		ISshSessionHandle CreateSession();

		bool TrySubmit(string[] responses);

		void Cancel();
	}

	internal interface ISshStream
	{
		bool IsClosed
		{
			get;
		}

		int SessionId
		{
			get;
		}

		int ChannelId
		{
			get;
		}

		int Send(byte[] buffer, int offset, int count);

		void AdjustWindow();

		/// <summary>
		/// A null status closes the stream without reporting an exit code.
		/// </summary>
		void SendExitStatusAndClose(int? exitStatus);

		void SendEof();

		string Name {get;}
	}

	internal interface ISshKeyProvider
	{
		string KeyPath
		{
			get;
		}

		string GetFingerprint();

		SshPrivateKey LoadKey();
	}

	internal interface ISshServer
	{
		int Id
		{
			get;
		}

		object Tag
		{
			get;
		}

		string Name
		{
			get;
		}

		EndPoint RemoteEndPoint
		{
			get;
		}

		IVerboseLogger LogWriter
		{
			get;
			set;
		}

		IChannel[] GetChannels();

		void Start();

		void Stop();

		event EventHandler<DataEventArgs<Exception>> ErrorOccurred;

		ConnectionPhase Phase
		{
			get;
		}

		DateTime StartedAt
		{
			get;
		}
	}
}

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	/// <summary>
	/// Numbers 30 to 49 depend on the negotiated key exchange and 60 to 79 on the authentication
	/// method. That is why several names share 30 and 60, and why names that follow them continue
	/// from the shared value (KexDhReply, KexGexGroup and KexEcdhReply are all 31).
	/// </summary>
	internal enum MessageType
	{
		Disconnect = 1,
		Ignore,
		Unimplemented,
		Debug,
		ServiceRequest,
		ServiceAccept,
		KexInit = 20,
		NewKeys = 21,
		KexDhInit = 30,
		KexDhReply,
		KexGexRequestOld = 30,
		KexGexGroup,
		KexGexInit,
		KexGexReply,
		KexGexRequest,
		KexEcdhInit = 30,
		KexEcdhReply,
		KexRsaReply,
		KexRsaInit,
		KexGssInit,
		KexGssGroupRequest = 40,
		KexGssGroup,
		UserAuthRequest = 50,
		UserAuthFailure,
		UserAuthSuccess,
		UserAuthBanner,
		UserAuthPkOk = 60,
		UserAuthInfoRequest = 60,
		UserAuthPasswordChangeRequest = 60,
		UserAuthInfoResponse = 61,
		GlobalRequest = 80,
		RequestSuccess,
		RequestFailure,
		ChannelOpen = 90,
		ChannelOpenConfirm,
		ChannelOpenFailure,
		ChannelWindowAdjust,
		ChannelData,
		ChannelExtendedData,
		ChannelEof,
		ChannelClose,
		ChannelRequest,
		ChannelSuccess,
		ChannelFailure
	}

	/// <summary>
	/// Numbered 1 to 15 in declaration order, so 0 is not a named reason.
	/// </summary>
	internal enum DisconnectReason
	{
		HostNotAllowedToConnect = 1,
		ProtocolError,
		KeyExchangeFailed,
		Reserved,
		MacError,
		CompressionError,
		ServiceNotAvailable,
		ProtocolVersionNotSupported,
		HostKeyNotVerifiable,
		ConnectionLost,
		ByApplication,
		TooManyConnections,
		AuthCancelledByUser,
		NoMoreAuthMethodsAvailable,
		IllegalUserName
	}
}
