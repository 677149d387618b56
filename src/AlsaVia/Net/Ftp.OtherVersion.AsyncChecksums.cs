/*
 * Computes checksums for the Ftp client in two asynchronous styles: Begin/End pairs that return
 * IAsyncResult, and methods that return Task. Each public entry point checks its arguments first,
 * so bad input throws straight to the caller before any operation starts. It then hands an
 * Operation tag and the arguments to BeginOperation or RunOperationAsync. The End methods give the
 * IAsyncResult back to EndOperation along with the tags they accept, and cast the result to
 * string. Remote checksums run on this instance, while the static local-checksum methods pass
 * default(Ftp), a null instance, and work on a local file or stream.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace AlsaVia.Net
{
	public partial class Ftp : ClientConnector, IFileTransferClient
	{
		#region F CONSTS

		/// <summary>
		/// Static readonly fixes the array reference, but its elements can still be overwritten by
		/// any code in the assembly.
		/// </summary>
		internal static readonly char[] ForbiddenControlChars = { '\0', '\b', '\x10', '\x11', '\x12', '\x14', '\x15', '\x16', '\x17', '\x18', '\x19' };

		#endregion F CONSTS

		#region TYPES

		/// <summary>
		/// Tags each operation for the shared start and completion helpers; EndOperation is given
		/// the tag or tags it will accept for a given IAsyncResult.
		/// </summary>
		private enum Operation
		{
			#region Synchronous

			ReadResponse,
			SendCommand,
			OpenDataConnection,
			CloseDataConnection,

			#endregion Synchronous

			#region SyncAsync

			#region Protected

			ExecuteCommand,

			#endregion Protected

			#region Public General

			Connect,
			Disconnect,
			Login,
			Logout,
			ChangeDirectory,
			ChangeDirectoryUp,
			GetCurrentDirectory,
			CreateDirectory,
			RemoveDirectory,
			DeleteFile,
			Rename,
			GetFileSize,
			GetFileDateTime,
			SetFileDateTime,
			GetList,
			GetNameList,
			GetRawList,
			SendCustomCommand,
			SetTransferType,
			KeepAlive,
			GetFeatures,
			GetSystemType,
			FileExists,
			DirectoryExists,
			Noop,

			#endregion Public General

			#region File Transmission

			GetRemoteChecksum,
			GetFile,
			PutFile,
			AppendFile,
			ResumeGetFile,
			ResumePutFile,
			GetFiles,
			PutFiles,
			GetStream,
			PutStream,
			DeleteFiles,
			Synchronize,

			#endregion File Transmission

			#region Utility

			CalculateLocalChecksum,
			CalculateLocalChecksumStream,

			#endregion Utility

			#endregion SyncAsync
		}

		/// <summary>
		/// Pairs a server response with a length; as a struct it is copied on assignment, so
		/// changing a copy's fields leaves the original unchanged.
		/// </summary>
		internal struct TransferResult
		{
			/// <summary>
			/// Computed on every read from the response description and never cached, so it follows
			/// any later change to Response.
			/// </summary>
			public string FileName
			{
				get { return global::FtpPathParser.ExtractQuotedName( Response.Description ); }
			}

			public long Length;

			public FtpResponse Response;

			public TransferResult( FtpResponse response, long length )
			{
				Response = response;
				Length   = length;
			}
		}

		#region MISC

		/// <summary>
		/// The out modifier makes the delegate covariant in its result, so a Transform returning
		/// string can be used where one returning object is expected.
		/// </summary>
		private delegate TOutput Transform<out TOutput, TInput>( TInput arg );

		#endregion MISC

		#endregion TYPES

		#region METHODS

		#region Async

		internal IAsyncResult BeginGetRemoteChecksum( FtpChecksumType  type, string remotePath,
		                                              AsyncCallback    callback, object state )
		{
			// Forwards offset 0 and count -1, the only pairing in which the overload below accepts
			// a count of -1.
			return BeginGetRemoteChecksum( type, remotePath, offset: 0, count: -1, callback: callback, state: state );
		}

		internal IAsyncResult BeginGetRemoteChecksum( FtpChecksumType  type, string remotePath, int offset, long count,
		                                              AsyncCallback    callback, object state )
		{
			// Worked cases: offset 0 with count -1 passes; offset 10 with count 100 passes; offset
			// 10 with count -1 throws on count; count -2 throws whatever the offset.
			if( offset < 0 )
				throw global::ExceptionFactory.ArgumentOutOfRange( nameof( offset ), offset, "Argument is out of range of valid values." );

			if( count < -1 )
				throw global::ExceptionFactory.ArgumentOutOfRange( nameof( count ), count, "Argument is out of range of valid values." );

			if( count == -1 && offset != 0 )
				throw global::ExceptionFactory.ArgumentOutOfRange( nameof( count ), count, "Argument is out of range of valid values." );

			// The enum and path are checked after the numeric ranges, so a bad offset is reported
			// before a bad type or path.
			global::EnumValidator.Validate( type, "type" );
			ValidateRemotePath( remotePath );
			return BeginOperation( false, this, Operation.GetRemoteChecksum, callback, state, type, remotePath, offset, count, true );
		}

		public Task<string> GetRemoteChecksumAsync( FtpChecksumType type, string remotePath, object state = null )
		{
			return GetRemoteChecksumAsync( type: type, remotePath: remotePath, offset: 0, count: -1, state: state );
		}

		/// <summary>
		/// Applies the same checks as the Begin overload, but the result comes back as a
		/// Task&lt;string&gt; from RunOperationAsync instead of an IAsyncResult.
		/// </summary>
		public Task<string> GetRemoteChecksumAsync( FtpChecksumType type, string remotePath,
		                                                 int offset, long count, object state = null )
		{
			if( offset < 0 )
				throw global::ExceptionFactory.ArgumentOutOfRange( nameof( offset ), offset, "Argument is out of range of valid values." );

			if( count < -1 )
				throw global::ExceptionFactory.ArgumentOutOfRange( nameof( count ), count, "Argument is out of range of valid values." );

			if( count == -1 && offset != 0 )
				throw global::ExceptionFactory.ArgumentOutOfRange( nameof( count ), count, "Argument is out of range of valid values." );

			global::EnumValidator.Validate( type, "type" );
			ValidateRemotePath( remotePath );
			return RunOperationAsync<string>( this, Operation.GetRemoteChecksum, state, type, remotePath, offset, count, true );
		}

		internal string EndGetRemoteChecksum( IAsyncResult asyncResult )
		{
			// Accepts only the GetRemoteChecksum tag; the object EndOperation returns is cast to
			// string, which is how the checksum reaches the caller.
			return (string)EndOperation( asyncResult, this, "GetRemoteChecksum", Operation.GetRemoteChecksum );
		}

		#endregion Async

		#region SyncAsync

		#region Public General

		#region Utility

		/// <summary>
		/// The attributes hide these Begin/End methods from designers and code completion, leaving
		/// the Task-returning overloads as the visible API. The -1L literal keeps the length
		/// argument a long, the same type the explicit-length overloads pass.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public static IAsyncResult BeginCalculateLocalChecksum( FtpChecksumType type, string localPath, AsyncCallback callback, object state )
		{
			ValidateLocalFile( localPath, localOffset: 0, length: 0 );
			return BeginOperation( false, default( Ftp ), Operation.CalculateLocalChecksum, callback, state, type, localPath, 0, -1L );
		}

		public static Task<string > CalculateLocalChecksumAsync( FtpChecksumType type, string localPath, object state = null )
		{
			ValidateLocalFile( localPath, localOffset: 0, length: 0 );
			return RunOperationAsync<string >( default( Ftp ), Operation.CalculateLocalChecksum, state, type, localPath, 0, -1L );
		}

		/// <summary>
		/// Passes the caller's offset and length through unchanged once ValidateLocalFile has
		/// accepted them.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public static IAsyncResult BeginCalculateLocalChecksum( FtpChecksumType type, string localPath,
		                                                            int localOffset, long length,
		                                                            AsyncCallback callback, object state )
		{
			ValidateLocalFile( localPath, localOffset, length  );
			return BeginOperation( false, default( Ftp ), Operation.CalculateLocalChecksum, callback, state, type, localPath, localOffset, length );
		}

		public static Task<string> CalculateLocalChecksumAsync( FtpChecksumType type, string localPath,
		                                                            int localOffset, long length,
		                                                            object state = null )
		{
			ValidateLocalFile( localPath, localOffset, length  );
			return RunOperationAsync<string>( default( Ftp ), Operation.CalculateLocalChecksum, state, type, localPath, localOffset, length );
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public static IAsyncResult BeginCalculateLocalChecksum( FtpChecksumType type, Stream sourceStream,
		                                                            AsyncCallback callback, object state )
		{
			// The stream overloads carry no offset, so the operation receives only the stream and
			// a length.
			ValidateSourceStream( sourceStream, 0 );
			return BeginOperation( false, default( Ftp ), Operation.CalculateLocalChecksumStream, callback, state, type, sourceStream, -1L );
		}

		public static Task<string> CalculateLocalChecksumAsync( FtpChecksumType type, Stream sourceStream, object state = null )
		{
			ValidateSourceStream( sourceStream, 0 );
			return RunOperationAsync< string >( default( Ftp ), Operation.CalculateLocalChecksumStream, state, type, sourceStream, -1L );
		}

		public static Task<string > CalculateLocalChecksumAsync( FtpChecksumType type, Stream sourceStream, long length, object state = null )
		{
			ValidateSourceStream( sourceStream, length );
			return RunOperationAsync< string >( default( Ftp ), Operation.CalculateLocalChecksumStream, state, type, sourceStream, length );
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public static IAsyncResult BeginCalculateLocalChecksum( FtpChecksumType type, Stream sourceStream,
		                                                            long length,
		                                                            AsyncCallback callback, object state )
		{
			ValidateSourceStream( sourceStream, length );
			return BeginOperation( false, default( Ftp ), Operation.CalculateLocalChecksumStream, callback, state, type, sourceStream, length );
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public static string EndCalculateLocalChecksum( IAsyncResult asyncResult )
		{
			// Both local tags are accepted because the path and stream Begin overloads start
			// different operations, yet both finish through this one End method.
			return (string)EndOperation( asyncResult, default( Ftp ), "CalculateLocalChecksum", Operation.CalculateLocalChecksum, Operation.CalculateLocalChecksumStream );
		}

		#endregion Utility

		#endregion Public General

		#endregion SyncAsync

		#endregion METHODS

		#region INTERFACE Impl

		#region IClientConnector

		/// <summary>
		/// These explicit implementations forward to the ClientConnector values, so they can be
		/// reached only through an IFileTransferClient reference.
		/// </summary>
		string IFileTransferClient.UserName   => base.UserName;

		string IFileTransferClient.ServerName => base.ServerName;

		int IFileTransferClient.ServerPort    => base.ServerPort;

		#endregion IClientConnector


		#endregion INTERFACE Impl
	}
}
