using AlsaVia.FileSystem;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

using AlsaVia.IO;

namespace AlsaVia.Net
{
	partial class Ftp
	{
		#region Login

		/// <summary>
		/// All begin methods pass false as the first argument to the shared executor; the account
		/// may be null.
		/// </summary>
		internal IAsyncResult __BeginLogin( string userName, string password, string account, AsyncCallback callback, object state )
			=> __BeginExecute( false, this, __Command.Login, callback, state, userName, password, account );

		/// <summary>
		/// This operation can be used by (other) modules to login, given a user name, password, and optionally, an account.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="password">Password.</param>
		/// <param name="account">Account.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The server's response text, can be <c>null</c>.</returns>
		public Task<string> LoginAsync( string userName, string password, string account, object state = null )
			=> __ExecuteAsync<string>( this, __Command.Login, state, userName, password, account );

		/// <summary>
		/// This is the overload without an account; it forwards null as the account.
		/// </summary>
		internal IAsyncResult __BeginLogin( string userName, string password, AsyncCallback callback, object state )
			=> __BeginLogin( userName, password, null, callback, state );

		/// <summary>
		/// This operation can be used by (other) modules to login, given a user name, password, and optionally, an account.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="password">Password.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The server's response text, can be <c>null</c>.</returns>
		public Task<string> LoginAsync( string userName, string password, object state = null )
			=> LoginAsync( userName, password, null, state );

		internal string __EndLogin( IAsyncResult ar )
			=> ( string )__EndExecute( ar, this, "Login", __Command.Login );

		#endregion
		#region Reinitialize

		/// <summary>
		/// Hidden from designers and IntelliSense; there is no task-based counterpart in this file.
		/// </summary>
		[Browsable( false ), EditorBrowsable( EditorBrowsableState.Never )]
		internal IAsyncResult __BeginReinitialize( AsyncCallback callback, object state )
			=> __BeginExecute( false, this, __Command.Reinitialize, callback, state );

		[Browsable( false ), EditorBrowsable( EditorBrowsableState.Never )]
		internal void __EndReinitialize( IAsyncResult ar )
			=> __EndExecute( ar, this, "Reinitialize", __Command.Reinitialize );

		#endregion
		#region SetFileDateTime

		internal IAsyncResult __BeginSetFileDateTime( string remotePath, DateTime newDateTime, AsyncCallback callback, object state )
		{
			__ValidateRemotePath( remotePath );
			// The trailing false is passed to the shared executor along with the path and time;
			// GetFileDateTime passes the same flag.
			return __BeginExecute( false, this, __Command.SetFileDateTime, callback, state, remotePath, newDateTime, false );
		}

		/// <summary>
		/// Sets the date and time of a file.
		/// </summary>
		/// <param name="remotePath">The file for which to set the date and time information.</param>
		/// <param name="newDateTime">A <see cref="System.DateTime"/> object that represents the last modified time of the specified file.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task SetFileDateTimeAsync( string remotePath, DateTime newDateTime, object state = null )
		{
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<object>( this, __Command.SetFileDateTime, state, remotePath, newDateTime, false );
		}

		internal void __EndSetFileDateTime( IAsyncResult ar )
			=> __EndExecute( ar, this, "SetFileDateTime", __Command.SetFileDateTime );

		#endregion
		#region GetFileLength

		internal IAsyncResult __BeginGetFileLength( string remotePath, AsyncCallback callback, object state )
		{
			__ValidateRemotePath( remotePath );
			return __BeginExecute( false, this, __Command.GetFileLength, callback, state, remotePath );
		}

		/// <summary>
		/// Determines the length of the specified file on the server using FTP.
		/// </summary>
		/// <param name="remotePath">The file name for which the length is being determined.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task<long> GetFileLengthAsync( string remotePath, object state = null )
		{
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<long>( this, __Command.GetFileLength, state, remotePath );
		}

		internal long __EndGetFileLength( IAsyncResult ar )
			=> ( long )__EndExecute( ar, this, "GetFileLength", __Command.GetFileLength );

		#endregion
		#region FileExists

		internal IAsyncResult __BeginFileExists( string remotePath, AsyncCallback callback, object state )
		{
			__ValidateRemotePath( remotePath );
			return __BeginExecute( false, this, __Command.FileExists, callback, state, remotePath );
		}

		/// <summary>
		/// Determines whether specified file exists on the server using FTP.
		/// </summary>
		/// <param name="remotePath">The file name whose existence is being determined.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task<bool> FileExistsAsync( string remotePath, object state = null )
		{
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<bool>( this, __Command.FileExists, state, remotePath );
		}

		internal bool __EndFileExists( IAsyncResult ar )
			=> ( bool )__EndExecute( ar, this, "FileExists", __Command.FileExists );

		#endregion
		#region DirectoryExists

		internal IAsyncResult __BeginDirectoryExists( string remotePath, AsyncCallback callback, object state )
		{
			__ValidateRemotePath( remotePath );
			return __BeginExecute( false, this, __Command.DirectoryExists, callback, state, remotePath );
		}

		/// <summary>
		/// Determines whether specified directory exists on the server using FTP.
		/// </summary>
		/// <param name="remotePath">The directory name whose existence is being determined.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task<bool> DirectoryExistsAsync( string remotePath, object state = null )
		{
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<bool>( this, __Command.DirectoryExists, state, remotePath );
		}

		internal bool __EndDirectoryExists( IAsyncResult ar )
			=> ( bool )__EndExecute( ar, this, "DirectoryExists", __Command.DirectoryExists );

		#endregion
		#region SendCommand

		internal IAsyncResult __BeginSendCommand( string command, AsyncCallback callback, object state )
		{
			// Null and empty commands are rejected up front; any other text is sent as given.
			if ( command == null )
				throw new ArgumentNullException( nameof( command ) );
			if ( command.Length == 0 )
				throw new ArgumentException( "Command has zero length.", nameof( command ) );

			// The reply to this command is not read here; call ReadResponse afterwards, or the
			// next operation on the connection may see this reply.
			return __BeginExecute( false, this, __Command.SendCommand, callback, state, command );
		}

		/// <summary>
		/// This operation can be used by (other) modules to send a command straight to the server. Do not use for commands that involve
		/// other connections, as AlsaVia.Net.Ftp manages these transparently. The response is expected to be read separately, using
		/// the <see cref="ReadResponseAsync"/> operation.
		/// </summary>
		/// <param name="command">Command.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task SendCommandAsync( string command, object state = null )
		{
			if ( command == null )
				throw new ArgumentNullException( nameof( command ) );
			if ( command.Length == 0 )
				throw new ArgumentException( "Command has zero length.", nameof( command ) );

			return __ExecuteAsync<object>( this, __Command.SendCommand, state, command );
		}

		internal void __EndSendCommand( IAsyncResult ar )
			=> __EndExecute( ar, this, "SendCommand", __Command.SendCommand );

		#endregion
		#region ReadResponse

		internal IAsyncResult __BeginReadResponse( AsyncCallback callback, object state )
			=> __BeginExecute( false, this, __Command.ReadResponse, callback, state );

		/// <summary>
		/// Read a response from the server.
		/// </summary>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>A <see cref="AlsaVia.Net.FtpResponse"/> object that contains information about the last command invoked.</returns>
		public Task<FtpResponse> ReadResponseAsync( object state = null )
			=> __ExecuteAsync<FtpResponse>( this, __Command.ReadResponse, state );

		internal FtpResponse __EndReadResponse( IAsyncResult ar )
			=> ( FtpResponse )__EndExecute( ar, this, "ReadResponse", __Command.ReadResponse );

		#endregion
		#region PutUniqueFile

		#region PutUniqueFile to Write

		internal IAsyncResult __BeginPutUniqueFile( Stream sourceStream, AsyncCallback callback, object state )
		{
			__AssertStreamCanRead( sourceStream, 0L );
			// STOU lets the server choose the name, so no remote path is passed (null) and the
			// created name is read back from the transfer result instead of a length. The pair 0L,
			// -1L is the remote offset and length; -1 is the value passed when no length limit is
			// given.
			return __BeginExecute( false, this, __Command.PutFileFromStream, callback, state, "STOU", null, sourceStream, 0L, -1L, __GetBaseStream( TransferAction.Write, null, sourceStream ) );
		}

		/// <summary>
		/// Asynchronously uploads a local stream to a file with a unique name on the server. While the operation is in progress,
		/// any attempts to use this method again will result in an exception stating that the connection is busy.
		/// </summary>
		/// <param name="sourceStream">The local file stream to upload.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The name of the file created on the server.</returns>
		public Task<string> PutUniqueFileAsync( Stream sourceStream, object state = null )
		{
			__AssertStreamCanRead( sourceStream, 0L );
			// The task projects the transfer info to its FileName, matching the end method for the
			// same overload.
			return __ExecuteAsync<string, __TransferInfo>( this, __Command.PutFileFromStream, source => source.FileName, state, "STOU", null, sourceStream, 0L, -1L, __GetBaseStream( TransferAction.Write, null, sourceStream ) );
		}

		internal IAsyncResult __BeginPutUniqueFile( string localPath, AsyncCallback callback, object state )
		{
			__AssertPathCanRead( localPath, 0L, 0L );
			// The path overload takes one more offset than the stream overload: the order is
			// remote offset, local offset, length, so here both offsets are zero and the length is
			// -1.
			return __BeginExecute( false, this, __Command.PutFileFromPath, callback, state, "STOU", null, localPath, 0L, 0L, -1L, __GetBaseStream( TransferAction.Write, null, localPath ) );
		}

		/// <summary>
		/// Asynchronously uploads a local file to a path on the server. The filename is returned by the operation. While the operation
		/// is in progress, any attempts to use this method again will result in an exception stating that the connection is busy.
		/// </summary>
		/// <param name="localPath">The local file path.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The name of the file created on the server.</returns>
		public Task<string> PutUniqueFileAsync( string localPath, object state = null )
		{
			__AssertPathCanRead( localPath, 0L, 0L );
			return __ExecuteAsync<string, __TransferInfo>( this, __Command.PutFileFromPath, source => source.FileName, state, "STOU", null, localPath, 0L, 0L, -1L, __GetBaseStream( TransferAction.Write, null, localPath ) );
		}

		internal string __EndPutUniqueFile( IAsyncResult ar )
			=> ( ( __TransferInfo )__EndExecute( ar, this, "PutUniqueFile", __Command.PutFileFromStream, __Command.PutFileFromPath ) ).FileName;

		#endregion
		#endregion
		#region KeepAlive

		internal IAsyncResult __BeginKeepAlive( AsyncCallback callback, object state )
			=> __BeginExecute( false, this, __Command.NoOp, callback, state );

		/// <summary>
		/// Attempts to tell the server that the client is still alive, so that the connection doesn't time out.
		/// </summary>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task KeepAliveAsync( object state = null )
			=> __ExecuteAsync<object>( this, __Command.NoOp, state );

		internal void __EndKeepAlive( IAsyncResult ar )
			=> __EndExecute( ar, this, "KeepAlive", __Command.NoOp );

		#endregion
		#region GetNameList

		#region GetNameList(string arguments)

		internal IAsyncResult __BeginGetNameList( string arguments, AsyncCallback callback, object state )
			=> __BeginExecute( false, this, __Command.Listing, callback, state, arguments, FtpListingType.NameList );

		/// <summary>
		/// List file and directory names from directories.
		/// </summary>
		/// <param name="arguments">FTP control command arguments, can be <c>null</c>. Usual arguments are path and list options (e.g. "-R /Path"), or just an argument (e.g. "-R"or "/Path").</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>A FTP listing.</returns>
		public Task<string[]> GetNameListAsync( string arguments, object state = null )
			=> __ExecuteAsync<string[]>( this, __Command.Listing, state, arguments, FtpListingType.NameList );

		#endregion
		#region GetNameList()

		internal IAsyncResult __BeginGetNameList( AsyncCallback callback, object state )
			=> __BeginExecute( false, this, __Command.Listing, callback, state, null, FtpListingType.NameList );

		/// <summary>
		/// List file and directory names from directories.
		/// </summary>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>A FTP listing.</returns>
		public Task<string[]> GetNameListAsync( object state = null )
			=> __ExecuteAsync<string[]>( this, __Command.Listing, state, null, FtpListingType.NameList );

		#endregion
		internal string[] __EndGetNameList( IAsyncResult ar )
			=> ( string[] )__EndExecute( ar, this, "GetNameList", __Command.Listing );
		#endregion
		#region GetSystemName

		internal IAsyncResult __BeginGetSystemName( AsyncCallback callback, object state )
			=> __BeginExecute( false, this, __Command.GetSystemName, callback, state );

		/// <summary>
		/// Gets the operating system name of the remote server.
		/// </summary>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task<string> GetSystemNameAsync( object state = null )
			=> __ExecuteAsync<string>( this, __Command.GetSystemName, state );

		internal string __EndGetSystemName( IAsyncResult ar )
			=> ( string )__EndExecute( ar, this, "GetSystemName", __Command.GetSystemName );

		#endregion
		#region Site

		internal IAsyncResult __BeginSite( string command, AsyncCallback callback, object state )
		{
			// Same argument rules as SendCommand, but Site returns the server's reply text rather
			// than leaving it to be read.
			if ( command == null )
				throw new ArgumentNullException( nameof( command ) );
			if ( command.Length == 0 )
				throw new ArgumentException( "Command has zero length.", nameof( command ) );
			return __BeginExecute( false, this, __Command.Site, callback, state, command );
		}

		/// <summary>
		/// This operation can be used by (other) modules to send a command that is specific to the server.
		/// </summary>
		/// <param name="command">Command.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task<string> SiteAsync( string command, object state = null )
		{
			if ( command == null )
				throw new ArgumentNullException( nameof( command ) );
			if ( command.Length == 0 )
				throw new ArgumentException( "Command has zero length.", nameof( command ) );
			return __ExecuteAsync<string>( this, __Command.Site, state, command );
		}

		internal string __EndSite( IAsyncResult ar )
			=> ( string )__EndExecute( ar, this, "Site", __Command.Site );

		#endregion
		#region DeleteFile

		internal IAsyncResult __BeginDeleteFile( string remotePath, AsyncCallback callback, object state )
		{
			__ValidateRemotePath( remotePath );
			// The path kind is computed from the string before sending, so the command knows how
			// to treat the path before the server is asked.
			return __BeginExecute( false, this, __Command.DeleteFile, callback, state, remotePath, __GetPathKind( remotePath ) );
		}

		/// <summary>
		/// Attempts to delete a file given a remote path. Fails if the path does not exist. The path may optionally be relative, in which case the server would try to locate the path
		/// in the current remote directory.
		/// </summary>
		/// <param name="remotePath">Remote file path.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task DeleteFileAsync( string remotePath, object state = null )
		{
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<object>( this, __Command.DeleteFile, state, remotePath, __GetPathKind( remotePath ) );
		}

		internal void __EndDeleteFile( IAsyncResult ar )
			=> __EndExecute( ar, this, "DeleteFile", __Command.DeleteFile );

		#endregion
		#region Delete

		#region Delete(string)

		internal IAsyncResult __BeginDelete( string remotePath, SearchMode traversalMode, AsyncCallback callback, object state )
		{
			__ValidateRemotePath( remotePath );
			// Validation runs in this order: first the path, then the enum, then the path against
			// the mode.
			__EnumCheck.Validate( traversalMode, nameof( traversalMode ) );
			__PathCheck.Validate( remotePath, traversalMode, __GetEncoding(), nameof( remotePath ) );

			// Logs the call before the work starts, so a failed batch still leaves a record of its
			// arguments.
			__Log( LogLevel.Verbose, "Batch", "Calling Delete(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode );

			// The traversal mode is checked as an enum value and then against the path and the
			// client encoding before the delete is queued, so invalid input throws here and not
			// during the batch.
			return __BeginExecute( false, this, __Command.Delete, callback, state, new __TransferParameters( remotePath, traversalMode, TransferAction.Delete, false ) );
		}

		/// <summary>
		/// Attempts to delete a file or directory given a remote path. Fails if the path does not exist. A path to a directory may optionally be relative, in which case the server would
		/// try to locate the path in the current remote directory.
		/// </summary>
		/// <param name="remotePath">Remote file path.</param>
		/// <param name="traversalMode">File traversal mode for directory operations.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task DeleteAsync( string remotePath, SearchMode traversalMode, object state = null )
		{
			__ValidateRemotePath( remotePath );
			__EnumCheck.Validate( traversalMode, nameof( traversalMode ) );
			__PathCheck.Validate( remotePath, traversalMode, __GetEncoding(), nameof( remotePath ) );

			__Log( LogLevel.Verbose, "Batch", "Calling Delete(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode );

			return __ExecuteAsync<object>( this, __Command.Delete, state, new __TransferParameters( remotePath, traversalMode, TransferAction.Delete, false ) );
		}

		#endregion
		#region Delete(TransferFileList)

		internal IAsyncResult __BeginDelete( TransferFileList set, AsyncCallback callback, object state )
		{
			// Unlike the single-path overload, no traversal mode or encoding check runs for a file
			// set.
			if ( set == null )
				throw new ArgumentNullException( nameof( set ), "Set cannot be null." );

			__Log( LogLevel.Verbose, "Batch", "Calling Delete(FileSet = '{0}').", set.BasePath );

			// A null set is rejected here; the base path and entries are otherwise passed through
			// unchecked into the transfer parameters.
			return __BeginExecute( false, this, __Command.Delete, callback, state, new __TransferParameters( set ) );
		}

		/// <summary>
		/// Attempts to delete a set of files or directories given a base bath and a collection of remote paths on the server. Fails if the
		/// base path or one of the remote paths do not exist.
		/// </summary>
		/// <param name="set">The file set that contains the base path and the remote file path collection that resides beneath the base path.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task DeleteAsync( TransferFileList set, object state = null )
		{
			if ( set == null )
				throw new ArgumentNullException( nameof( set ), "Set cannot be null." );

			__Log( LogLevel.Verbose, "Batch", "Calling Delete(FileSet = '{0}').", set.BasePath );
			return __ExecuteAsync<object>( this, __Command.Delete, state, new __TransferParameters( set ) );
		}

		#endregion

		internal void __EndDelete( IAsyncResult ar )
			=> __EndExecute( ar, this, "Delete", __Command.Delete );

		#endregion
		#region ChangeDirectory

		internal IAsyncResult __BeginChangeDirectory( string remotePath, AsyncCallback callback, object state )
		{
			if ( remotePath == null )
				throw new ArgumentNullException( nameof( remotePath ), "Path cannot be null." );
			// ChangeDirectory does its own null and character checks instead of the shared remote
			// path check, so an empty path is not rejected here.
			if ( remotePath.IndexOfAny( ___ddCAD ) >= 0 )
				throw new ArgumentException( "Illegal characters in path.", nameof( remotePath ) );
			// The trailing false is passed through to the change-directory command unchanged.
			return __BeginExecute( false, this, __Command.ChangeDirectory, callback, state, remotePath, false );
		}

		/// <summary>
		/// Set the current working directory used by the FTP client object, given a remote path.
		/// </summary>
		/// <param name="remotePath">Remote directory path.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task ChangeDirectoryAsync( string remotePath, object state = null )
		{
			if ( remotePath == null )
				throw new ArgumentNullException( nameof( remotePath ), "Path cannot be null." );
			if ( remotePath.IndexOfAny( ___ddCAD ) >= 0 )
				throw new ArgumentException( "Illegal characters in path.", nameof( remotePath ) );
			return __ExecuteAsync<object>( this, __Command.ChangeDirectory, state, remotePath, false );
		}

		internal void __EndChangeDirectory( IAsyncResult ar )
			=> __EndExecute( ar, this, "ChangeDirectory", __Command.ChangeDirectory );

		#endregion
		#region RemoveDirectory

		internal IAsyncResult __BeginRemoveDirectory( string remotePath, AsyncCallback callback, object state )
		{
			__ValidateRemotePath( remotePath );
			// Same path-kind step as DeleteFile, so relative and absolute paths are sent in the
			// same way.
			return __BeginExecute( false, this, __Command.RemoveDirectory, callback, state, remotePath, __GetPathKind( remotePath ) );
		}

		/// <summary>
		/// Attempts to remove a directory given a remote path. Fails if the path does not exist. The path may optionally be relative, in which case the server would try to locate the path
		/// in the current remote directory.
		/// </summary>
		/// <param name="remotePath">Remote directory path.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		public Task RemoveDirectoryAsync( string remotePath, object state = null )
		{
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<object>( this, __Command.RemoveDirectory, state, remotePath, __GetPathKind( remotePath ) );
		}

		internal void __EndRemoveDirectory( IAsyncResult ar )
			=> __EndExecute( ar, this, "RemoveDirectory", __Command.RemoveDirectory );

		#endregion
		#region GetCurrentDirectory

		internal IAsyncResult __BeginGetCurrentDirectory( AsyncCallback callback, object state )
			=> __BeginExecute( false, this, __Command.GetCurrentDirectory, callback, state );

		/// <summary>
		/// Get the current working directory used by the FTP client object.
		/// </summary>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The remote path of the current working directory.</returns>
		public Task<string> GetCurrentDirectoryAsync( object state = null )
			=> __ExecuteAsync<string>( this, __Command.GetCurrentDirectory, state );

		internal string __EndGetCurrentDirectory( IAsyncResult ar )
			=> ( string )__EndExecute( ar, this, "GetCurrentDirectory", __Command.GetCurrentDirectory );

		#endregion
		#region GetFileDateTime

		internal IAsyncResult __BeginGetFileDateTime( string remotePath, AsyncCallback callback, object state )
		{
			__ValidateRemotePath( remotePath );
			return __BeginExecute( false, this, __Command.GetFileDateTime, callback, state, remotePath, false );
		}

		/// <summary>
		/// Gets the date and time that a file was last modified.
		/// </summary>
		/// <param name="remotePath">The path to a file for which to request the date and time information.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>Returns a <see cref="System.DateTime"/> object that contains the last modified time of the specified file on the server.</returns>
		public Task<DateTime> GetFileDateTimeAsync( string remotePath, object state = null )
		{
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<DateTime>( this, __Command.GetFileDateTime, state, remotePath, false );
		}

		internal DateTime __EndGetFileDateTime( IAsyncResult ar )
			=> ( DateTime )__EndExecute( ar, this, "GetFileDateTime", __Command.GetFileDateTime );

		#endregion
		#region PutFile

		#region PutFile to Write

		#region PutFile(Stream, string)

		internal IAsyncResult __BeginPutFile( Stream sourceStream, string remotePath, AsyncCallback callback, object state )
		{
			__AssertStreamCanRead( sourceStream, 0L );
			__ValidateRemotePath( remotePath );
			// The store command is taken from the client at call time rather than fixed, unlike
			// the STOU and APPE overloads, which hard-code their verb.
			return __BeginExecute( false, this, __Command.PutFileFromStream, callback, state, __GetStoreCommand(), remotePath, sourceStream, 0L, -1L, __GetBaseStream( TransferAction.Write, remotePath, sourceStream ) );
		}

		/// <summary>
		/// Asynchronously uploads a local file to a path on the server. While the operation is in progress, any attempts to use this
		/// method again will result in an exception stating that the connection is busy.
		/// </summary>
		/// <param name="sourceStream">The local file stream to upload.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The length of the file created on the server.</returns>
		public Task<long> PutFileAsync( Stream sourceStream, string remotePath, object state = null )
		{
			__AssertStreamCanRead( sourceStream, 0L );
			__ValidateRemotePath( remotePath );
			// Unbounded upload: the remote offset is 0 and the length is -1, and the task result
			// is the transfer length.
			return __ExecuteAsync<long, __TransferInfo>( this, __Command.PutFileFromStream, source => source.Length, state, __GetStoreCommand(), remotePath, sourceStream, 0L, -1L, __GetBaseStream( TransferAction.Write, remotePath, sourceStream ) );
		}

		#endregion
		#region PutFile(string, string)

		internal IAsyncResult __BeginPutFile( string localPath, string remotePath, AsyncCallback callback, object state )
		{
			__AssertPathCanRead( localPath, 0L, 0L );
			__ValidateRemotePath( remotePath );
			return __BeginExecute( false, this, __Command.PutFileFromPath, callback, state, __GetStoreCommand(), remotePath, localPath, 0L, 0L, -1L, __GetBaseStream( TransferAction.Write, remotePath, localPath ) );
		}

		/// <summary>
		/// Asynchronously uploads a local file to a path on the server.
		/// While the operation is in progress, any attempts to use this method again will result in an exception stating that the connection
		/// is busy.
		/// </summary>
		/// <param name="localPath">The local file path.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The length of the file created on the server.</returns>
		public Task<long> PutFileAsync( string localPath, string remotePath, object state = null )
		{
			__AssertPathCanRead( localPath, 0L, 0L );
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<long, __TransferInfo>( this, __Command.PutFileFromPath, source => source.Length, state, __GetStoreCommand(), remotePath, localPath, 0L, 0L, -1L, __GetBaseStream( TransferAction.Write, remotePath, localPath ) );
		}

		#endregion
		#region PutFile(Stream, string, long, long)

		internal IAsyncResult __BeginPutFile( Stream sourceStream, string remotePath, long remoteOffset, long length, AsyncCallback callback, object state )
		{
			// The requested length is passed to the stream check, while the unbounded overloads
			// pass 0 here.
			__AssertStreamCanRead( sourceStream, length );
			// The remote offset is validated together with the path, so a resume position is
			// checked before the transfer starts.
			__ValidateRemotePath( remotePath, remoteOffset );
			return __BeginExecute( false, this, __Command.PutFileFromStream, callback, state, __GetStoreCommand(), remotePath, sourceStream, remoteOffset, length, __GetBaseStream( TransferAction.Write, remotePath, sourceStream ) );
		}

		/// <summary>
		/// Asynchronously uploads a local file to a path on the server. The operation fails if the offsets are out of range.
		/// While the operation is in progress, any attempts to use this method again will result in an exception stating that the connection
		/// is busy.
		/// </summary>
		/// <param name="sourceStream">The local file stream to upload.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="remoteOffset">A value from 0 to the length of the file on the server amounting to the starting position for the upload operation.</param>
		/// <param name="length">The number of bytes to upload from the local file to the file on the configured server.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The length of the file created on the server.</returns>
		public Task<long> PutFileAsync( Stream sourceStream, string remotePath, long remoteOffset, long length, object state = null )
		{
			__AssertStreamCanRead( sourceStream, length );
			__ValidateRemotePath( remotePath, remoteOffset );
			return __ExecuteAsync<long, __TransferInfo>( this, __Command.PutFileFromStream, source => source.Length, state, __GetStoreCommand(), remotePath, sourceStream, remoteOffset, length, __GetBaseStream( TransferAction.Write, remotePath, sourceStream ) );
		}

		#endregion
		#region PutFile(string, string, long, long, long)

		internal IAsyncResult __BeginPutFile( string localPath, string remotePath, long localOffset, long remoteOffset, long length, AsyncCallback callback, object state )
		{
			// The local offset and length are checked against the local file before anything is
			// sent, so a bad range fails on the calling thread rather than inside the task.
			__AssertPathCanRead( localPath, localOffset, length );
			__ValidateRemotePath( remotePath, remoteOffset );
			// Argument order differs from the method signature: the remote offset comes before the
			// local offset in the command arguments, so swapping them here would read from and
			// write to the wrong positions.
			return __BeginExecute( false, this, __Command.PutFileFromPath, callback, state, __GetStoreCommand(), remotePath, localPath, remoteOffset, localOffset, length, __GetBaseStream( TransferAction.Write, remotePath, localPath ) );
		}

		/// <summary>
		/// Asynchronously uploads a local file to a path on the server. The operation fails if the offsets are out of range.
		/// While the operation is in progress, any attempts to use this method again will result in an exception stating that the connection
		/// is busy.
		/// </summary>
		/// <param name="localPath">The local file path.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="localOffset">A value from zero to the length of the local file amounting to the starting position for the upload operation.</param>
		/// <param name="remoteOffset">A value from 0 to the length of the file on the server amounting to the starting position for the upload operation.</param>
		/// <param name="length">The number of bytes to upload from the local file.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The length of the file created on the server.</returns>
		public Task<long> PutFileAsync( string localPath, string remotePath, long localOffset, long remoteOffset, long length, object state = null )
		{
			__AssertPathCanRead( localPath, localOffset, length );
			__ValidateRemotePath( remotePath, remoteOffset );
			return __ExecuteAsync<long, __TransferInfo>( this, __Command.PutFileFromPath, source => source.Length, state, __GetStoreCommand(), remotePath, localPath, remoteOffset, localOffset, length, __GetBaseStream( TransferAction.Write, remotePath, localPath ) );
		}

		#endregion

		internal long __EndPutFile( IAsyncResult ar )
			=> ( ( __TransferInfo )__EndExecute( ar, this, "PutFile", __Command.PutFileFromStream, __Command.PutFileFromPath ) ).Length;

		#endregion
		#region PutFile to Append

		#region AppendFile(Stream, string)

		internal IAsyncResult __BeginAppendFile( Stream sourceStream, string remotePath, AsyncCallback callback, object state )
		{
			__AssertStreamCanRead( sourceStream, 0L );
			__ValidateRemotePath( remotePath );
			// APPE with a remote offset of 0 and a length of -1 appends the whole stream from its
			// current state.
			return __BeginExecute( false, this, __Command.PutFileFromStream, callback, state, "APPE", remotePath, sourceStream, 0L, -1L, __GetBaseStream( TransferAction.Write, remotePath, sourceStream ) );
		}

		internal IAsyncResult __BeginAppendFile( string localPath, string remotePath, AsyncCallback callback, object state )
		{
			// This overload calls the single-argument path check, unlike the others, which pass an
			// offset and a length.
			__AssertPathCanRead( localPath );
			__ValidateRemotePath( remotePath );
			// APPE always passes a remote offset of zero; only the local offset and the length
			// vary between the append overloads.
			return __BeginExecute( false, this, __Command.PutFileFromPath, callback, state, "APPE", remotePath, localPath, 0L, 0L, -1L, __GetBaseStream( TransferAction.Write, remotePath, localPath ) );
		}

		#endregion
		#region AppendFile(Stream, string, long, long)

		internal IAsyncResult __BeginAppendFile( Stream sourceStream, string remotePath, long length, AsyncCallback callback, object state )
		{
			__AssertStreamCanRead( sourceStream, length );
			__ValidateRemotePath( remotePath );
			// The requested length is forwarded and the remote offset stays zero, since appending
			// always writes at the server's end of file.
			return __BeginExecute( false, this, __Command.PutFileFromStream, callback, state, "APPE", remotePath, sourceStream, 0L, length, __GetBaseStream( TransferAction.Write, remotePath, sourceStream ) );
		}

		/// <summary>
		/// Asynchronously appends a local file to a file on the server. The operation fails if the file does not exist on the server or if the offsets are out of range.
		/// While the operation is in progress, any attempts to use this method again will result in an exception stating that the connection
		/// is busy.
		/// </summary>
		/// <param name="sourceStream">The local file stream to append.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="length">The number of bytes to append from the local file.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The length of the file created on the server.</returns>
		public Task<long> AppendFileAsync( Stream sourceStream, string remotePath, long length, object state = null )
		{
			__AssertStreamCanRead( sourceStream, length );
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<long, __TransferInfo>( this, __Command.PutFileFromStream, source => source.Length, state, "APPE", remotePath, sourceStream, 0L, length, __GetBaseStream( TransferAction.Write, remotePath, sourceStream ) );
		}

		#endregion
		#region AppendFile(string, string, long, long, long)

		internal IAsyncResult __BeginAppendFile( string localPath, string remotePath, long localOffset, long length, AsyncCallback callback, object state )
		{
			__AssertPathCanRead( localPath, localOffset, length );
			__ValidateRemotePath( remotePath );
			// The remote offset is fixed at 0 and the local offset selects where reading starts in
			// the local file.
			return __BeginExecute( false, this, __Command.PutFileFromPath, callback, state, "APPE", remotePath, localPath, 0L, localOffset, length, __GetBaseStream( TransferAction.Write, remotePath, localPath ) );
		}

		/// <summary>
		/// Asynchronously appends a local file to a file on the server. The operation fails if the file does not exist on the server or if the file's length exceeds the provided args.
		/// While the operation is in progress, any attempts to use this method again will result in an exception stating that the connection
		/// is busy.
		/// </summary>
		/// <param name="localPath">The local file path.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="localOffset">A value from zero to the length of the local file amounting to the starting position for the upload operation.</param>
		/// <param name="length">The number of bytes to append from the local file.</param>
		/// <param name="state">An object that contains any additional user-defined data.</param>
		/// <returns>The length of the file created on the server.</returns>
		public Task<long> AppendFileAsync( string localPath, string remotePath, long localOffset, long length, object state = null )
		{
			__AssertPathCanRead( localPath, localOffset, length );
			__ValidateRemotePath( remotePath );
			return __ExecuteAsync<long, __TransferInfo>( this, __Command.PutFileFromPath, source => source.Length, state, "APPE", remotePath, localPath, 0L, localOffset, length, __GetBaseStream( TransferAction.Write, remotePath, localPath ) );
		}

		#endregion

		internal long __EndAppendFile( IAsyncResult ar )
			=> ( ( __TransferInfo )__EndExecute( ar, this, "AppendFile", __Command.PutFileFromStream, __Command.PutFileFromPath ) ).Length;

		#endregion
		#endregion
	}
}
