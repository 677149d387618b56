/*
 * Exposes remote file-system operations on an SFTP connection in two asynchronous styles:
 * Task-returning methods that go through StartAsyncTyped or StartAsync, and internal Begin/End
 * pairs that go through BeginAsyncOperation and EndAsyncOperation. Each entry point checks its
 * arguments before anything is queued, so bad input throws from the call itself rather than
 * faulting the task or callback. The method then queues an SftpOperation code with positional
 * arguments and a fresh ChannelContext built from the caller's state object. An End method must
 * pass the same operation code as the Begin method that produced its IAsyncResult; the name it
 * passes is used in error messages.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;
using AlsaVia;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	public partial class Sftp : NetConnection, IDisposable, IFtpClient
	{
		/// <summary>
		/// Both paths are checked against invalidPathChars before queuing. They are passed in the
		/// order new link, then existing target, and the CreateSymlink handler reads them
		/// positionally, so that order must be kept.
		/// </summary>
		public Task CreateSymlinkAsync(string newLinkPath, string existingPath, object state = null)
		{
			ValidatePath(newLinkPath, "newLinkPath", invalidPathChars);
			ValidatePath(existingPath, "existingPath", invalidPathChars);
			return StartAsyncTyped<object>(this, SftpOperation.CreateSymlink, state, newLinkPath, existingPath, new ChannelContext(state));
		}
		/// <summary>
		/// The result is discarded; calling this still waits for the operation and surfaces its
		/// failure, and it checks the IAsyncResult against the CreateSymlink code.
		/// </summary>
		internal void EndCreateSymlink(IAsyncResult iasyncResult)
		
{
			EndAsyncOperation(iasyncResult, this, "CreateSymlink", SftpOperation.CreateSymlink);
		}

		/// <summary>
		/// The null and illegal-character checks are written inline instead of calling
		/// ValidateRemotePath. An empty string passes both, because IndexOfAny returns -1 on an
		/// empty string.
		/// </summary>
		public Task ChangeDirectoryAsync(string remotePath, object state = null)
		{
			if(remotePath == null)
				throw new ArgumentNullException("remotePath", "Path cannot be null.");
			if(remotePath.IndexOfAny(invalidPathChars) >= 0)
				throw new ArgumentException("Illegal characters in path.", "remotePath");
			return StartAsyncTyped<object>(this, SftpOperation.ChangeDirectory, state, remotePath, new ChannelContext(state));
		}
		internal void EndChangeDirectory(IAsyncResult iasyncResult)
		
{
			EndAsyncOperation(iasyncResult, this, "ChangeDirectory", SftpOperation.ChangeDirectory);
		}
		/// <summary>
		/// Uses the same inline checks as ChangeDirectoryAsync, so both styles reject the same
		/// inputs; the first argument to BeginAsyncOperation is false here, as in every Begin
		/// method in this class.
		/// </summary>
		internal IAsyncResult BeginChangeDirectory(string remotePath, AsyncCallback asyncCallback, object asyncState)
		
{
			if(remotePath == null)
				throw new ArgumentNullException("remotePath", "Path cannot be null.");
			if(remotePath.IndexOfAny(invalidPathChars) >= 0)
				throw new ArgumentException("Illegal characters in path.", "remotePath");
			return BeginAsyncOperation(false, this, SftpOperation.ChangeDirectory, asyncCallback, asyncState, remotePath, new ChannelContext(asyncState));
		}

		/// <summary>
		/// The task's result is the string the CreateDirectory operation returns;
		/// EndCreateDirectory gives the Begin/End caller the same value.
		/// </summary>
		public Task<string> CreateDirectoryAsync(string remotePath, object state = null)
		{
			ValidateRemotePath(remotePath);
			return StartAsyncTyped<string>(this, SftpOperation.CreateDirectory, state, remotePath, new ChannelContext(state));
		}
		internal string EndCreateDirectory(IAsyncResult iasyncResult)
		
{
			// A null result passes through the cast as null; a result of any other non-string type
			// would throw InvalidCastException here.
			return (string)EndAsyncOperation(iasyncResult, this, "CreateDirectory", SftpOperation.CreateDirectory);
		}
		internal IAsyncResult BeginCreateDirectory(string remotePath, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateRemotePath(remotePath);
			return BeginAsyncOperation(false, this, SftpOperation.CreateDirectory, asyncCallback, asyncState, remotePath, new ChannelContext(asyncState));
		}

		/// <summary>
		/// The argument order differs from the other single-path operations: the ChannelContext
		/// comes first, then the path, then the entry built from it. BeginRemoveDirectory keeps the
		/// same order.
		/// </summary>
		public Task RemoveDirectoryAsync(string remotePath, object state = null)
		{
			ValidateRemotePath(remotePath);
			// CreateRemoteEntry runs synchronously at call time, before the operation is queued.
			return StartAsyncTyped<object>(this, SftpOperation.RemoveDirectory, state, new ChannelContext(state), remotePath, CreateRemoteEntry(remotePath));
		}
		internal void EndRemoveDirectory(IAsyncResult iasyncResult)
		
{
			EndAsyncOperation(iasyncResult, this, "RemoveDirectory", SftpOperation.RemoveDirectory);
		}
		internal IAsyncResult BeginRemoveDirectory(string remotePath, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateRemotePath(remotePath);
			return BeginAsyncOperation(false, this, SftpOperation.RemoveDirectory, asyncCallback, asyncState, new ChannelContext(asyncState), remotePath, CreateRemoteEntry(remotePath));
		}

		/// <summary>
		/// The task's result is the string produced by the ResolveSymlink operation for the given
		/// path.
		/// </summary>
		public Task<string> ResolveSymlinkAsync(string remotePath, object state = null)
		{
			ValidateRemotePath(remotePath);
			return StartAsyncTyped<string>(this, SftpOperation.ResolveSymlink, state, remotePath, new ChannelContext(state));
		}
		internal string EndResolveSymlink(IAsyncResult iasyncResult)
		
{
			return (string)EndAsyncOperation(iasyncResult, this, "ResolveSymlink", SftpOperation.ResolveSymlink);
		}
		internal IAsyncResult BeginResolveSymlink(string remotePath, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateRemotePath(remotePath);
			return BeginAsyncOperation(false, this, SftpOperation.ResolveSymlink, asyncCallback, asyncState, remotePath, new ChannelContext(asyncState));
		}

		/// <summary>
		/// failIfNotFound is passed straight through to the GetItem operation, followed by two true
		/// flags. GetFileLengthAsync and GetFileDateTimeAsync reuse the same operation, but pass
		/// true for failIfNotFound and false for the last flag.
		/// </summary>
		public Task<SftpItem> GetInfoAsync(string remotePath, bool failIfNotFound, object state = null)
		{
			ValidateRemotePath(remotePath);
			return StartAsyncTyped<SftpItem>(this, SftpOperation.GetItem, state, remotePath, failIfNotFound, true, true, new ChannelContext(state));
		}
		internal SftpItem EndGetInfo(IAsyncResult iasyncResult)
		
{
			// The End name is "GetInfo", but the code it checks is GetItem, the same code used by
			// the length and date-time End methods.
			return (SftpItem)EndAsyncOperation(iasyncResult, this, "GetInfo", SftpOperation.GetItem);
		}
		internal IAsyncResult BeginGetInfo(string remotePath, bool failIfNotFound, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateRemotePath(remotePath);
			return BeginAsyncOperation(false, this, SftpOperation.GetItem, asyncCallback, asyncState, remotePath, failIfNotFound, true, true, new ChannelContext(asyncState));
		}

		/// <summary>
		/// The attributes object is passed through without checks here; only the path is validated
		/// before queuing.
		/// </summary>
		public Task SetAttributesAsync(string remotePath, SftpAttributes attributes, object state = null)
		{
			ValidateRemotePath(remotePath);
			return StartAsyncTyped<object>(this, SftpOperation.SetAttributes, state, remotePath, attributes, new ChannelContext(state));
		}
		internal void EndSetAttributes(IAsyncResult iasyncResult)
		
{
			EndAsyncOperation(iasyncResult, this, "SetAttributes", SftpOperation.SetAttributes);
		}
		internal IAsyncResult BeginSetAttributes(string remotePath, SftpAttributes sftpAttributes, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateRemotePath(remotePath);
			return BeginAsyncOperation(false, this, SftpOperation.SetAttributes, asyncCallback, asyncState, remotePath, sftpAttributes, new ChannelContext(asyncState));
		}
	
		/// <summary>
		/// Servers whose serverVariant is Variant2 or Variant11 are rejected with
		/// NotSupportedException before anything is queued. Any other variant goes on to the
		/// SetFileDateTime operation, so the check depends on serverVariant already holding the
		/// connected server's value.
		/// </summary>
		public Task SetFileDateTimeAsync(string remotePath, DateTime newDateTime, object state = null)
		{
			ValidateRemotePath(remotePath);
			if(serverVariant == ServerVariant.Variant2 || serverVariant == ServerVariant.Variant11)
				throw new NotSupportedException("The requested operation is not supported.");
			return StartAsyncTyped<object>(this, SftpOperation.SetFileDateTime, state, remotePath, newDateTime, new ChannelContext(state));
		}
		internal void EndSetFileDateTime(IAsyncResult iasyncResult)
		
{
			EndAsyncOperation(iasyncResult, this, "SetFileDateTime", SftpOperation.SetFileDateTime);
		}
		/// <summary>
		/// Repeats the server-variant check from SetFileDateTimeAsync, so both calling styles
		/// refuse the same servers.
		/// </summary>
		internal IAsyncResult BeginSetFileDateTime(string remotePath, DateTime newDateTime, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateRemotePath(remotePath);
			if(serverVariant == ServerVariant.Variant2 || serverVariant == ServerVariant.Variant11)
				throw new NotSupportedException("The requested operation is not supported.");
			return BeginAsyncOperation(false, this, SftpOperation.SetFileDateTime, asyncCallback, asyncState, remotePath, newDateTime, new ChannelContext(asyncState));
		}

		/// <summary>
		/// Picks an access level for the caller: Append gets Write and every other mode gets
		/// ReadWrite. For example, FileMode.Open yields ReadWrite, and the flag mapping in
		/// BeginOpenRemoteStream then sets both Read and Write.
		/// </summary>
		internal IAsyncResult BeginGetStream(string remotePath, FileMode mode, AsyncCallback asyncCallback, object asyncState)
		
{
			FileAccess access;
			if(mode == FileMode.Append)
				access = FileAccess.Write;
			else
				access = FileAccess.ReadWrite;
			return BeginOpenRemoteStream(remotePath, mode, access, asyncCallback, asyncState);
		}
		internal IAsyncResult BeginGetStream(string remotePath, FileMode mode, FileAccess access, AsyncCallback asyncCallback, object asyncState)
		
{
			return BeginOpenRemoteStream(remotePath, mode, access, asyncCallback, asyncState);
		}
		/// <summary>
		/// Only forwards to OpenStreamAsync, which does all the validation and flag mapping.
		/// </summary>
		public Task<Stream> GetStreamAsync(string remotePath, FileMode mode, FileAccess access, object state = null)
		{
			return OpenStreamAsync(remotePath, mode, access, state);
		}
		internal Stream EndGetStream(IAsyncResult iasyncResult)
		
{
			return EndStreamOperation(iasyncResult, "GetStream");
		}
		/// <summary>
		/// Shared by stream-open End calls; the method name only affects error messages.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		private Stream EndStreamOperation(IAsyncResult iasyncResult, string methodName)
		
{
			// Every stream open is checked against the OpenStreamTruncating operation code, whatever
			// method name is passed in for error messages.
			return (Stream)EndAsyncOperation(iasyncResult, this, methodName, SftpOperation.OpenStreamTruncating);
		}
		/// <summary>
		/// Translates a .NET FileMode and FileAccess pair into SFTP open flags plus a separate
		/// truncate switch, then queues the open. The mode is mapped first, then the access bits
		/// are ORed on, so the access switch must run after the mode switch has assigned openFlags.
		/// </summary>
		internal IAsyncResult BeginOpenRemoteStream(string remotePath, FileMode mode, FileAccess access, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateRemotePath(remotePath);
			ValidateFileModeAccess(mode, access);
			// Starts from no flags, so FileMode.Open and FileMode.Truncate add nothing in the mode
			// switch and end up with only the Read/Write bits.
			SftpOpenFlags openFlags = 0;
			bool truncate = false;
			switch(mode)
			{
				// For example, CreateNew with Write gives Create | Exclusive | Write, and Create
				// with ReadWrite gives Create | Truncate | Read | Write.
				case FileMode.CreateNew:
				openFlags = SftpOpenFlags.Create | SftpOpenFlags.Exclusive;
				break;
				case FileMode.Create:
				openFlags = SftpOpenFlags.Create | SftpOpenFlags.Truncate;
				break;
				case FileMode.OpenOrCreate:
				openFlags = SftpOpenFlags.Create;
				break;
				// Truncate sets no Create flag; the truncation is requested through the separate
				// truncate argument, so the open itself does not create a missing file.
				case FileMode.Truncate:
				truncate = true;
				break;
				// Append also sets Create, so appending to a path that does not exist asks the
				// server to create it.
				case FileMode.Append:
				openFlags = SftpOpenFlags.Append | SftpOpenFlags.Create;
				break;
				case FileMode.Open:
				break;
				// FileMode values outside the defined set, for example an integer cast to
				// FileMode, throw here instead of being sent to the server.
				default:
				throw ArgumentErrors.ArgumentOutOfRange("mode", mode, "Argument is out of range of valid values.");
			}
			switch(access)
			{
				case FileAccess.Read:
				openFlags |= SftpOpenFlags.Read;
				break;
				case FileAccess.Write:
				openFlags |= SftpOpenFlags.Write;
				break;
				case FileAccess.ReadWrite:
				openFlags |= SftpOpenFlags.Read | SftpOpenFlags.Write;
				break;
				default:
				throw ArgumentErrors.ArgumentOutOfRange("access", access, "Argument is out of range of valid values.");
			}
			// Every mode uses the OpenStreamTruncating code; whether truncation happens is decided
			// by the truncate argument, not by a different operation.
			return BeginAsyncOperation(false, this, SftpOperation.OpenStreamTruncating, asyncCallback, asyncState, remotePath, openFlags, truncate, new ChannelContext(asyncState));
		}
		/// <summary>
		/// Repeats the FileMode and FileAccess mapping of BeginOpenRemoteStream step by step. Any
		/// change to one mapping must be made in both, or the Task and Begin/End styles will open
		/// files differently.
		/// </summary>
		internal Task<Stream> OpenStreamAsync(string remotePath, FileMode mode, FileAccess access, object state = null)
		
{
			ValidateRemotePath(remotePath);
			ValidateFileModeAccess(mode, access);
			SftpOpenFlags openFlags = 0;
			bool truncate = false;
			switch(mode)
			{
				case FileMode.CreateNew:
				openFlags = SftpOpenFlags.Create | SftpOpenFlags.Exclusive;
				break;
				case FileMode.Create:
				openFlags = SftpOpenFlags.Create | SftpOpenFlags.Truncate;
				break;
				case FileMode.OpenOrCreate:
				openFlags = SftpOpenFlags.Create;
				break;
				case FileMode.Truncate:
				truncate = true;
				break;
				case FileMode.Append:
				openFlags = SftpOpenFlags.Append | SftpOpenFlags.Create;
				break;
				case FileMode.Open:
				break;
				default:
				throw ArgumentErrors.ArgumentOutOfRange("mode", mode, "Argument is out of range of valid values.");
			}
			switch(access)
			{
				case FileAccess.Read:
				openFlags |= SftpOpenFlags.Read;
				break;
				case FileAccess.Write:
				openFlags |= SftpOpenFlags.Write;
				break;
				case FileAccess.ReadWrite:
				openFlags |= SftpOpenFlags.Read | SftpOpenFlags.Write;
				break;
				default:
				throw ArgumentErrors.ArgumentOutOfRange("access", access, "Argument is out of range of valid values.");
			}
			// The Task result is the Stream produced by the open; passing the same arguments in
			// the same order as the Begin path keeps both styles identical.
			return StartAsyncTyped<Stream>(this, SftpOperation.OpenStreamTruncating, state, remotePath, openFlags, truncate, new ChannelContext(state));
		}
	
		/// <summary>
		/// Runs the GetItem operation and projects the SftpItem result to its Length through the
		/// selector lambda. True in the failIfNotFound position means a missing file faults the
		/// task instead of producing a length.
		/// </summary>
		public Task<long> GetFileLengthAsync(string remotePath, object state = null)
		{
			ValidateRemotePath(remotePath);
			return StartAsync<long, SftpItem>(this, SftpOperation.GetItem, sftpItem => sftpItem.Length, state, remotePath, true, true, false, new ChannelContext(state));
		}
		internal long EndGetFileLength(IAsyncResult iasyncResult)
		
{
			// Performs the same projection as GetFileLengthAsync, but after the End call and cast.
			// A result that is not an SftpItem would throw InvalidCastException.
			return ((SftpItem)EndAsyncOperation(iasyncResult, this, "GetFileLength", SftpOperation.GetItem)).Length;
		}
		internal IAsyncResult BeginGetFileLength(string remotePath, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateRemotePath(remotePath);
			return BeginAsyncOperation(false, this, SftpOperation.GetItem, asyncCallback, asyncState, remotePath, true, true, false, new ChannelContext(asyncState));
		}

		/// <summary>
		/// Identical to GetFileLengthAsync except that the selector returns the item's Modified
		/// value.
		/// </summary>
		public Task<DateTime> GetFileDateTimeAsync(string remotePath, object state = null)
		{
			ValidateRemotePath(remotePath);
			return StartAsync<DateTime, SftpItem>(this, SftpOperation.GetItem, sftpItem => sftpItem.Modified, state, remotePath, true, true, false, new ChannelContext(state));
		}
		internal DateTime EndGetFileDateTime(IAsyncResult iasyncResult)
		
{
			// Performs the same cast and projection as EndGetFileLength, but reads Modified.
			return ((SftpItem)EndAsyncOperation(iasyncResult, this, "GetFileDateTime", SftpOperation.GetItem)).Modified;
		}
		internal IAsyncResult BeginGetFileDateTime(string remotePath, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateRemotePath(remotePath);
			return BeginAsyncOperation(false, this, SftpOperation.GetItem, asyncCallback, asyncState, remotePath, true, true, false, new ChannelContext(asyncState));
		}

		/// <summary>
		/// Always passes the Truncate flag with remote offset 0 and length -1, the same values
		/// PutFileAsync uses for a stream. The transfer info is built from the path and stream at
		/// call time.
		/// </summary>
		internal IAsyncResult BeginPutFile(Stream sourceStream, string remotePath, AsyncCallback asyncCallback, object asyncState)
		
{
			return BeginUploadStream(SftpOpenFlags.Truncate, remotePath, sourceStream, 0L, -1L, CreateTransferInfo(FileTransferType.Upload, remotePath, sourceStream), asyncCallback, asyncState);
		}
		public Task<long> PutFileAsync(Stream sourceStream, string remotePath, object state = null)
		{
			return UploadStreamAsync(SftpOpenFlags.Truncate, remotePath, sourceStream, 0L, -1L, CreateTransferInfo(FileTransferType.Upload, remotePath, sourceStream), state);
		}
	
		/// <summary>
		/// The four numbers passed to BeginUpload are the remote offset, the local offset and the
		/// length, in that order.
		/// </summary>
		internal IAsyncResult BeginPutFile(string localPath, string remotePath, AsyncCallback asyncCallback, object asyncState)
		
{
			return BeginUpload(SftpOpenFlags.Truncate, remotePath, localPath, 0L, 0L, -1L, CreateTransferInfo(FileTransferType.Upload, remotePath, localPath), asyncCallback, asyncState);
		}
		public Task<long> PutFileAsync(string localPath, string remotePath, object state = null)
		{
			return UploadAsync2(SftpOpenFlags.Truncate, remotePath, localPath, 0L, 0L, -1L, CreateTransferInfo(FileTransferType.Upload, remotePath, localPath), state);
		}
	
		/// <summary>
		/// Adds Truncate only when remoteOffset is not positive and
		/// Settings.DisablePutFileZeroOffsetTruncate is false. For example, remoteOffset 100 gives
		/// flags 0, so the remote file is opened without truncation; remoteOffset 0 with the
		/// setting false gives Truncate; a negative offset also gives Truncate, because the test is
		/// &gt; 0.
		/// </summary>
		internal IAsyncResult BeginPutFile(Stream sourceStream, string remotePath, long remoteOffset, long length, AsyncCallback asyncCallback, object asyncState)
		
{
			SftpOpenFlags flags = remoteOffset > 0L || Settings.DisablePutFileZeroOffsetTruncate ? 0 : SftpOpenFlags.Truncate;
			return BeginUploadStream(flags, remotePath, sourceStream, remoteOffset, length, CreateTransferInfo(FileTransferType.Upload, remotePath, sourceStream), asyncCallback, asyncState);
		}
		public Task<long> PutFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length, object state = null)
		{
			SftpOpenFlags flags = remoteOffset > 0L || Settings.DisablePutFileZeroOffsetTruncate ? 0 : SftpOpenFlags.Truncate;
			return UploadStreamAsync(flags, remotePath, sourceStream, remoteOffset, length, CreateTransferInfo(FileTransferType.Upload, remotePath, sourceStream), state);
		}
	
		/// <summary>
		/// The public order of the parameters is localOffset, remoteOffset, but BeginUpload takes
		/// remoteOffset before localOffset. The swap on the next call is needed, and any new caller
		/// must keep it.
		/// </summary>
		internal IAsyncResult BeginPutFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length, AsyncCallback asyncCallback, object asyncState)
		
{
			SftpOpenFlags flags = remoteOffset > 0L || Settings.DisablePutFileZeroOffsetTruncate ? 0 : SftpOpenFlags.Truncate;
			return BeginUpload(flags, remotePath, localPath, remoteOffset, localOffset, length, CreateTransferInfo(FileTransferType.Upload, remotePath, localPath), asyncCallback, asyncState);
		}
		/// <summary>
		/// Uses the same truncation rule and the same offset swap as the Begin overload above.
		/// </summary>
		public Task<long> PutFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, object state = null)
		{
			SftpOpenFlags flags = remoteOffset > 0L || Settings.DisablePutFileZeroOffsetTruncate ? 0 : SftpOpenFlags.Truncate;
			return UploadAsync2(flags, remotePath, localPath, remoteOffset, localOffset, length, CreateTransferInfo(FileTransferType.Upload, remotePath, localPath), state);
		}
	
		/// <summary>
		/// Returns the long produced by the upload; it shares EndUpload with the single-file upload
		/// helpers, passing "PutFile" as the name.
		/// </summary>
		internal long EndPutFile(IAsyncResult iasyncResult)
		
{
			return EndUpload(iasyncResult, "PutFile");
		}

		/// <summary>
		/// Completes a call that was started with the TransferFiles operation, the same code the
		/// multi-file Upload methods use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false)]
		internal void EndPutFiles(IAsyncResult iasyncResult)
		
{
			EndAsyncOperation(iasyncResult, this, "PutFiles", SftpOperation.TransferFiles);
		}
		/// <summary>
		/// Multi-file upload from a local path. The mode enums and then the path against the search
		/// mode are validated before anything is logged or queued. The TransferRequest, with the
		/// path separators, is built at call time, and Settings.MultiFileMoveMode and
		/// MultiFileLinkMode are read when the call is made.
		/// </summary>
		internal IAsyncResult BeginUpload(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode actionOnExistingFiles, AsyncCallback asyncCallback, object asyncState)
		
{
			ValidateLocalPath(localPath);
			ValidateRemoteDirectoryPath(remoteDirectoryPath);
			ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
			ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			// The name passed for this check is "existingFileMode", not the parameter name
			// actionOnExistingFiles, so errors report the name used by UploadAsync.
			ArgumentValidator.ValidateOverwriteMode(actionOnExistingFiles, "existingFileMode", false);
			PathArgumentValidator.ValidatePath(localPath, traversalMode, "localPath");
			WriteLog(LogLevel.Info, "Batch", "Calling Upload(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', ActionOnExistingFiles = '{4}').", localPath, remoteDirectoryPath, traversalMode, transferMethod, actionOnExistingFiles);
			return BeginAsyncOperation(false, this, SftpOperation.TransferFiles, asyncCallback, asyncState, FileTransferType.Upload, new ChannelContext(asyncState), new TransferRequest(GetPathSeparators(), localPath, traversalMode, FileTransferType.Upload, false), remoteDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, actionOnExistingFiles);
		}
		/// <summary>
		/// Same validation order and arguments as the path-based BeginUpload, so both styles reject
		/// the same inputs and log the same message before queuing.
		/// </summary>
		public Task UploadAsync(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
		{
			ValidateLocalPath(localPath);
			ValidateRemoteDirectoryPath(remoteDirectoryPath);
			ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
			ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
			PathArgumentValidator.ValidatePath(localPath, traversalMode, "localPath");
			WriteLog(LogLevel.Info, "Batch", "Calling Upload(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', ActionOnExistingFiles = '{4}').", localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode);
			return StartAsyncTyped<object>(this, SftpOperation.TransferFiles, state, FileTransferType.Upload, new ChannelContext(state), new TransferRequest(GetPathSeparators(), localPath, traversalMode, FileTransferType.Upload, false), remoteDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
		}
	
		/// <summary>
		/// The null check on set must come before the log call, which reads set.BasePath and would
		/// otherwise throw NullReferenceException.
		/// </summary>
		internal IAsyncResult BeginUpload(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode actionOnExistingFiles, AsyncCallback asyncCallback, object asyncState)
		
{
			if(set == null)
				throw new ArgumentNullException("set", "Set cannot be null.");
			ValidateRemoteDirectoryPath(remoteDirectoryPath);
			ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			ArgumentValidator.ValidateOverwriteMode(actionOnExistingFiles, "existingFileMode", false);
			WriteLog(LogLevel.Info, "Batch", "Calling Upload(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').", set.BasePath, remoteDirectoryPath, transferMethod, actionOnExistingFiles);
			return BeginAsyncOperation(false, this, SftpOperation.TransferFiles, asyncCallback, asyncState, FileTransferType.Upload, new ChannelContext(asyncState), new TransferRequest(set), remoteDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, actionOnExistingFiles);
		}
		/// <summary>
		/// Task counterpart of the set-based BeginUpload; the TransferRequest is built from the set
		/// itself, not from a path and search mode.
		/// </summary>
		public Task UploadAsync(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
		{
			if(set == null)
				throw new ArgumentNullException("set", "Set cannot be null.");
			ValidateRemoteDirectoryPath(remoteDirectoryPath);
			ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
			ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
			WriteLog(LogLevel.Info, "Batch", "Calling Upload(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').", set.BasePath, remoteDirectoryPath, transferMethod, existingFileMode);
			return StartAsyncTyped<object>(this, SftpOperation.TransferFiles, state, FileTransferType.Upload, new ChannelContext(state), new TransferRequest(set), remoteDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
		}
	
		/// <summary>
		/// Has no result, unlike the long-returning EndUpload overload used by EndPutFile; it
		/// checks the TransferFiles code.
		/// </summary>
		internal void EndUpload(IAsyncResult iasyncResult)
		
{
			EndAsyncOperation(iasyncResult, this, "Upload", SftpOperation.TransferFiles);
		}

		/// <summary>
		/// Downloads to the caller's stream from offset 0 with length -1, the same values
		/// GetFileAsync passes for a stream.
		/// </summary>
		internal IAsyncResult BeginGetFile(string remotePath, Stream outputStream, AsyncCallback asyncCallback, object asyncState)
		
{
			return BeginDownloadStream(remotePath, outputStream, 0L, -1L, CreateTransferInfo(FileTransferType.Download, remotePath, outputStream), asyncCallback, asyncState);
		}
		public Task<long> GetFileAsync(string remotePath, Stream outputStream, object state = null)
		{
			return DownloadStreamAsync(remotePath, outputStream, 0L, -1L, CreateTransferInfo(FileTransferType.Download, remotePath, outputStream), state);
		}
	
		/// <summary>
		/// Passes FileMode.Create to BeginDownload for the local target, with both offsets 0 and
		/// length -1.
		/// </summary>
		internal IAsyncResult BeginGetFile(string remotePath, string localPath, AsyncCallback asyncCallback, object asyncState)
		
{
			return BeginDownload(FileMode.Create, remotePath, localPath, 0L, 0L, -1L, CreateTransferInfo(FileTransferType.Download, remotePath, localPath), asyncCallback, asyncState);
		}
		/// <summary>
		/// Uses the same mode, offsets and length as the Begin overload, so both styles download
		/// the same way.
		/// </summary>
		public Task<long> GetFileAsync(string remotePath, string localPath, object state = null)
		{
			return DownloadAsync2(FileMode.Create, remotePath, localPath, 0L, 0L, -1L, CreateTransferInfo(FileTransferType.Download, remotePath, localPath), state);
		}
	}
}
