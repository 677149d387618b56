/*
 * Handles login, binding and the upload and download entry points of the Sftp client. Each Login
 * overload checks its arguments and then calls AuthenticateWithCredentials or
 * AuthenticateWithGssApi. Those methods authenticate the shared session under syncLock and then
 * call OpenSftpChannel, which opens an "sftp" subsystem channel, builds the SftpChannel engine,
 * settles the server OS type and reads the working directory. Bind instead takes over a session
 * that is already authenticated, or runs the protocol straight over a socket. The transfer methods
 * check offsets and lengths, and their Core counterparts open local files, move data in pipelined
 * write requests and can copy timestamps; serverVariant steers the OS guess, the directory lookup
 * and how uploads open the remote file.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AlsaVia;
using AlsaVia.FileSystem;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	public partial class Sftp : NetConnection, IDisposable, IFtpClient
	{
		#region Private methods

		/// <summary>
		/// Sets serverVariant by testing the session's identification string against substrings,
		/// using ordinal (case-sensitive) comparison. The first match in the chain wins, so a
		/// narrower check must stay ahead of a broader one. For example, a string containing
		/// "WeOnlyDo 1" maps to IsSFTP, while any other string containing "WeOnlyDo" falls through
		/// to IsSFTP2. Two exact strings map to SSHD, and anything unmatched becomes Generic.
		/// </summary>
		void DetectServerFamily ()
		{
			// Both numbered substring checks below yield WinSSHD3, and the unnumbered check after
			// them yields WinSSHD.
			string systemType = session.ServerIdentification;

			// Examples:
			// SSH-2.0-sshlib: WinSSHD-1.3.0
			// SSH-2.0-sshlib: WinSSHD-4.12
			// SSH-2.0-sshlib GlobalSCAPE TransferAgent Build 3.11.09
			// SSH-2.0-WeOnlyDo 2.0.1
			// SSH-2.0-WeOnlyDo 1.6
			// SSH-2.0-FTPshellSSH_1.2.80
			// SSH-2.0-OpenSSH_4.6
			// SSH-2.0-WS_FTP-SSH_2.00.35
			// SSH-2.0-CoreFTP-0.3.1 build 67
			// SSH-2.0-JSCAPE_MFT_SERVER_4.0_1_4
			// SSH-2.0-mod_sftp/0.9.9 
			// SSH-2.0-VShell 3.5.3 WIN32
			// SSH-2.0-SSHD
			// SSH-2.0-PSFTPd
            
			if (systemType.IndexOf ("sshlib: WinSSHD 4", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.WinSSHD3;

			else if (systemType.IndexOf ("sshlib: WinSSHD 3", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.WinSSHD3;
            
			else if (systemType.IndexOf ("sshlib: WinSSHD", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.WinSSHD;

			else if (systemType.IndexOf ("sshlib: GlobalScape", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.EFT0;

			else if (systemType.IndexOf ("sshlib GlobalSCAPE", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.EFT;

			else if (systemType.IndexOf ("WeOnlyDo 1", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.IsSFTP;

			else if (systemType.IndexOf ("WeOnlyDo", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.IsSFTP2;

			else if (systemType.IndexOf ("FTPshellSSH", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.FTPshellSSH;

			else if (systemType.IndexOf ("-OpenSSH", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.OpenSSH;

			else if (systemType.IndexOf ("WS_FTP", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.WS_FTP;

			else if (systemType.IndexOf ("CoreFTP", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.CoreFTP;

			else if (systemType.IndexOf ("JSCAPE", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.JSCAPE;

			else if (systemType.IndexOf ("mod_sftp", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.mod_sftp;

			else if (systemType.IndexOf ("VShell", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.VShell;

			else if (systemType.IndexOf ("PSFTPd", StringComparison.Ordinal) >=0)
				serverVariant = ServerVariant.PSFTPd;

			else if (systemType == "SSH-2.0-SSHD")
				serverVariant = ServerVariant.SSHD;

			else if (systemType == "SSH-2.0-0")
				serverVariant = ServerVariant.SSHD;

			else
				serverVariant = ServerVariant.Generic;
		}

		/// <summary>
		/// Resets currentDirectory to the root. For every variant except IsSFTP and IsSFTP2 it then
		/// asks the server to resolve "." through protocol.ReadLink, so the protocol engine must
		/// already exist. A reply of "/home/user/" is trimmed to "/home/user". A reply of "/" trims
		/// to an empty string, which leaves the root in place.
		/// </summary>
		void ApplyWorkingDirectory (ChannelContext component)
		{
			// Set first so that every way out of the switch, including the skipped variants and a
			// failed lookup, leaves a usable directory.
			currentDirectory = "/";

			switch (serverVariant)
			{
				// These two variants keep "/" without any round trip to the server.
				case ServerVariant.IsSFTP:
				case ServerVariant.IsSFTP2:
					break;
		
				default:
				{
					// Acquire current directory
					string path = protocol.ReadLink (".", true, component);

					// A null result is only logged; the root set above stays in place.
					if (path == null)
					{
						WriteLog(LogLevel.Info, "Info",
							"Unable to determine current directory.");

						break;
					}

					WriteLog(LogLevel.Info, "Info",
						"Current directory is '{0}'.", path);

					path = path.TrimEnd ('/');

					if (path.Length != 0)
						currentDirectory = path;
				}

				break;
			}
		}

		#endregion

		#region Session/Bind

		/// <summary>
		/// Every credential is passed on as null, so this overload refuses to run unless an
		/// AuthenticationRequest handler is registered.
		/// </summary>
		[AsyncPattern]
		public void Login ()
		{
			if (authenticationRequestHandler == null)
			{
				throw new InvalidOperationException
					("AuthenticationRequest event must be registered first.");
			}

			AuthenticateWithCredentials (null, null, null, null);
		}

		/// <summary>
		/// Uses the same handler check as the parameterless overload; only the user name is
		/// supplied, and the password and key stay null.
		/// </summary>
		[AsyncPattern]
		public void Login (string userName)
		{
			if (authenticationRequestHandler == null)
			{
				throw new InvalidOperationException
					("AuthenticationRequest event must be registered first.");
			}

			AuthenticateWithCredentials (userName, null, null, null);
		}

		/// <summary>
		/// Only a null password is rejected; an empty password string passes through.
		/// </summary>
		[AsyncPattern]
		public void Login (string userName, string password)
		{
			if (userName == null)
				throw new ArgumentNullException ("userName");

			else if (userName.Length == 0)
				throw new ArgumentException ("String cannot have zero length.",
					"userName");

			if (password == null)
				throw new ArgumentNullException ("password");

			AuthenticateWithCredentials (userName, password, null, null);
		}

		/// <summary>
		/// Key-only login; the password handed on is null.
		/// </summary>
		[AsyncPattern]
		public void Login (string userName, SshPrivateKey privateKey)
		{
			if (userName == null)
				throw new ArgumentNullException ("userName");

			else if (userName.Length == 0)
				throw new ArgumentException ("String cannot have zero length.",
					"userName");

			if (privateKey == null)
				throw new ArgumentNullException ("privateKey");

			AuthenticateWithCredentials (userName, null, privateKey, null);
		}

		/// <summary>
		/// Either or both of the password and key may be given; only the case where both are null
		/// is rejected.
		/// </summary>
		[AsyncPattern]
		public void Login (string userName, string password, SshPrivateKey privateKey)
		{
			if (userName == null)
				throw new ArgumentNullException ("userName");

			else if (userName.Length == 0)
				throw new ArgumentException ("String cannot have zero length.",
					"userName");

			if (password == null && privateKey == null)
			{
				throw new ArgumentException ("Either private key or password " +
					"must be specified.");
			}

			AuthenticateWithCredentials (userName, password, privateKey, null);
		}

		/// <summary>
		/// Runs the whole login under syncLock. It requires a session with no channel or socket
		/// yet, pushes the current settings into session.Options, authenticates, records the user
		/// name the session reports and opens the SFTP channel. When both the password and key are
		/// null, the session authenticates by user name alone. SetState moves to Ready only after
		/// the lock is released and every step has succeeded.
		/// </summary>
		void AuthenticateWithCredentials (string userName, string password,
			SshPrivateKey privateKey, ChannelContext component)
		{
			lock (syncLock)
			{
				try
				{
					// A busy client or a missing session counts as not connected; an existing
					// channel or socket means an earlier login or Bind already finished.
					if (isBusy || session == null)
						throw new InvalidOperationException ("Not connected to the server.");

					else if (channel != null || socket != null)
					{
						throw new InvalidOperationException
							("Already authenticated to the server.");
					}

					// Apply settings selected by user for just before connect
					session.Options = settings.GetSshOptions();

					// A session of type AuthenticatingSshSession receives the component along with
					// the credentials; any other session uses the plain Authenticate overloads.
					Sftp.AuthenticatingSshSession fs_p2p = session as Sftp.AuthenticatingSshSession;

					if (fs_p2p == null)
					{
						if (password == null && privateKey == null)
							session.Authenticate (userName);

						else
							session.Authenticate (userName, password, privateKey);
					}

					else
						fs_p2p.AuthenticateUser (userName, password, privateKey, component);

					// Read back from the session rather than taken from the argument, so the
					// parameterless login ends with whatever name the session used.
					UserName	      = session.UserName;
					OpenSftpChannel (component);
				}
				catch (SocketException socketException)
				{
					throw HandleSocketException(socketException, component);
				}
				catch (SshException exception)
				{
					// A local SSH error (SshRemote false) with protocol code "13" is rethrown as
					// an SftpException with OperationFailure and skips HandleSshException.
					if (!(bool) exception.Data ["SshRemote"] && 
						exception.ProtocolCode == "13")
					{
						throw new SftpException (exception.Message,
							exception, SftpExceptionStatus.OperationFailure);
					}

					throw HandleSshException(exception, component);
				}
				catch (Exception exception)
				{
					// Any other failure calls CloseConnection, then HandleException, and rethrows
					// the original exception with its stack trace intact.
					CloseConnection(component, false);

					HandleException(exception);
					throw;
				}
			}

			// Reached only on success, and outside the lock.
			SetState(SftpState.Ready, component);
		}

		[AsyncPattern]
		public void Login (SshGssApiCredentials credentials)
		{
			if (credentials == null)
				throw new ArgumentNullException ("credentials");

			AuthenticateWithGssApi (credentials, null);
		}

		/// <summary>
		/// GSSAPI counterpart of AuthenticateWithCredentials. It runs the same checks with a
		/// disposed check added first, and fills in a default target name.
		/// </summary>
		void AuthenticateWithGssApi (SshGssApiCredentials credentials, ChannelContext component)
		{
			lock (syncLock)
			{
				try
				{
					if (state == SftpState.Disposed)
						throw new ObjectDisposedException (ProtocolName);

					else if (isBusy || session == null)
						throw new InvalidOperationException ("Not connected to the server.");

					else if (channel != null || socket != null)
					{
						throw new InvalidOperationException
							("Already authenticated to the server.");
					}

					// Clone it so we can override target name
					credentials = credentials.Clone ();

					// Only the clone gets its TargetName filled in, so the caller's credentials
					// object is not changed. A missing target falls back to ServerName, and if
					// that is also null the call fails.
					if (credentials.TargetName == null)
					{
						if (ServerName == null)
						{
							throw new InvalidOperationException ("Target host name needs to " +
								"be specified for GSSAPI authentication.");
						}

						credentials.TargetName = ServerName;
					}

					// Apply settings selected by user for just before connect
					session.Options = settings.GetSshOptions();

					// Same dispatch as the credentials path: the authenticating session type
					// receives the component, and other sessions take the plain Authenticate call.
					Sftp.AuthenticatingSshSession fs_p2p = session as Sftp.AuthenticatingSshSession;

					if (fs_p2p == null)
						session.Authenticate (credentials);

					else
						fs_p2p.AuthenticateGssApi (credentials, component);

					UserName	      = session.UserName;
					OpenSftpChannel (component);
				}
				catch (SocketException socketException)
				{
					throw HandleSocketException(socketException, component);
				}
				catch (SshException exception)
				{
					// Same rule as the credentials path: a local error with code "13" becomes an
					// SftpException with OperationFailure.
					if (!(bool) exception.Data ["SshRemote"] && 
						exception.ProtocolCode == "13")
					{
						throw new SftpException (exception.Message,
							exception, SftpExceptionStatus.OperationFailure);
					}

					throw HandleSshException(exception, component);
				}
				catch (Exception exception)
				{
					CloseConnection(component, false);

					HandleException(exception);
					throw;
				}
			}

			SetState(SftpState.Ready, component);
		}

		/// <summary>
		/// Opens an SSH session channel with a 128 KiB window (2 MiB when UseLargeBuffers is set)
		/// and requests the "sftp" subsystem. It then wraps the channel in ChannelThrottle, builds
		/// the engine, runs its handshake and reads the working directory. Each step uses the
		/// result of the one before, so the order cannot be changed.
		/// </summary>
		void OpenSftpChannel (ChannelContext component)
		{
			int windowSize = 131072;

			if (settings.UseLargeBuffers)
				windowSize = 2 * 1024 * 1024;

			this.channel = session.OpenChannel (SshSecureChannelType.Session,
					windowSize);

			this.channel.RequestSubsystem ("sftp");

			// Create subsystem stream object
			this.sftpChannel = new ChannelThrottle (this.channel);

			// The send window comes from requestLimit, the same field that caps upload chunk
			// sizes.
			this.sftpChannel.ReceiveWindow = channelBufferSize;
			this.sftpChannel.SendWindow = requestLimit;

			// The engine takes serverVariant, so serverVariant must already be set when this
			// method runs.
			this.protocol = new SftpChannel
				(this, encoding, serverVariant);

			this.protocol.Timeout = protocolVersion;

			SftpServerType detectedType;

			// The variants in this list start the handshake with a Windows hint; every other
			// variant starts as Unknown and leaves the decision to InitializeOverChannel.
			switch (serverVariant)
			{
				case ServerVariant.EFT0:
				case ServerVariant.EFT:
				case ServerVariant.IsSFTP:
				case ServerVariant.IsSFTP2:
				case ServerVariant.WinSSHD:
				case ServerVariant.WinSSHD3:
				case ServerVariant.CoreFTP:
				case ServerVariant.PSFTPd:

					// We've encountered definite Windows OSes.
					detectedType = SftpServerType.Windows;
					break;

				default:
					detectedType = SftpServerType.Unknown;
					break;
			}

			// The handshake returns the final guess, which can replace the hint passed in; below,
			// it fills serverType only when the caller left serverType Unknown.
			detectedType = this.protocol.InitializeOverChannel (this.sftpChannel,
				detectedType, component);

			// Choose operating system of server in case the user hasn't done
			// that. Sometimes we'll never be sure, eg. OpenSSH may run on Windows
			// or Unix

			if (this.serverType == SftpServerType.Unknown)
				this.serverType = detectedType;

			// Acquire current directory
			ApplyWorkingDirectory (component);
		}

		/// <summary>
		/// Takes over a session authenticated elsewhere. An unauthenticated session is rejected
		/// before the disposed check runs.
		/// </summary>
		[AsyncPattern]
		public void Bind (SshSession session)
		{
			if (session == null)
				throw new ArgumentNullException ("session");

			else if (!session.IsAuthenticated)
				throw new InvalidOperationException ("Not authenticated to the server.");

			CheckIfDisposed();
			BindSshSession (session, null);
		}

		/// <summary>
		/// Adopts the session under syncLock. It refuses if a connection, a busy operation, a
		/// channel or a socket already exists. It then copies the server name, port and user from
		/// the session, detects the server family and opens the SFTP channel. isConnected is set to
		/// true before the channel opens, and isLoggedIn is set to false.
		/// </summary>
		void BindSshSession (SshSession session, ChannelContext component)
		{
			lock (syncLock)
			{
				try
				{
					if (state == SftpState.Disposed)
						throw new ObjectDisposedException (ProtocolName);

					else if (isConnected || isBusy || this.channel != null ||
						this.socket != null)
					{
						throw new InvalidOperationException("Already connected to the server.");
					}

					this.session		 = session;
					isLoggedIn			 = false;

					isConnected			 = true;

					// Assign server and user information
					ServerName			 = session.ServerName;
					ServerPort			 = session.ServerPort;
					UserName			 = session.UserName;

					// Must run before OpenSftpChannel, which reads serverVariant.
					DetectServerFamily ();
					OpenSftpChannel (component);
				}
				catch (SocketException socketException)
				{
					throw HandleSocketException(socketException, component);
				}
				catch (SshException exception)
				{
					// Unlike the login paths, every SSH error here goes straight to
					// HandleSshException.
					throw HandleSshException(exception, component);
				}
				catch (Exception exception)
				{
					CloseConnection(component, false);

					HandleException(exception);
					throw;
				}
			}

			SetState(SftpState.Ready, component);
		}

		/// <summary>
		/// Runs SFTP straight over the given socket with no SSH channel; this method does not check
		/// the socket for null.
		/// </summary>
		public void Bind (ISocket socket)
		{
			CheckIfDisposed();
			BindSocket (socket, null);
		}

		/// <summary>
		/// The disposed and already-connected checks sit outside the try block, so they throw
		/// without calling CloseConnection. The engine is always built with the Generic variant,
		/// whatever serverVariant holds.
		/// </summary>
		void BindSocket (ISocket socket, ChannelContext component)
		{
			lock (syncLock)
			{
				if (state == SftpState.Disposed)
					throw new ObjectDisposedException (ProtocolName);

				if (isConnected || isBusy)
					throw new InvalidOperationException ("Already connected to the server.");

				try
				{
					this.socket		 = socket;
					isConnected		 = true;

					protocol		 = new SftpChannel
						(this, encoding, ServerVariant.Generic);

					protocol.Timeout = protocolVersion;

					SftpServerType currentSerType =
						protocol.InitializeOverSocket (this.socket, component);

					// The detected type fills serverType only when the caller left it Unknown.
					if (serverType == SftpServerType.Unknown)
						serverType = currentSerType;

					// Acquire current directory

					ApplyWorkingDirectory (component);
				}
				catch (SocketException socketException)
				{
					// There is no SshException handler here; socket errors go to
					// HandleSocketException, and anything else closes the connection and is
					// rethrown.
					throw HandleSocketException(socketException, component);
				}
				catch (Exception exception)
				{
					CloseConnection(component, false);

					HandleException(exception);
					throw;
				}
			}

			SetState(SftpState.Ready, component);
		}

		#endregion

		#region Transfers

		/// <summary>
		/// Checks the local path and offset first, then the remote ones; both offsets must be zero
		/// or more. A length of -1 means no limit, and anything below -1 is rejected.
		/// </summary>
		[AsyncPattern]
		long DownloadFile (SftpOpenFlags flags, string remotePath, string localPath,
			long remoteOffset, long localOffset, long length,
			TransferContext context)
		{
			ValidateLocalPath (localPath);

			if (localOffset < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("localOffset",
					localOffset, "Argument is out of range of valid values.");
			}

			ValidateRemotePath (remotePath);

			if (remoteOffset < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset",
					remoteOffset, "Argument is out of range of valid values.");
			}

			else if (length < -1)
			{
				throw ArgumentErrors.ArgumentOutOfRange("length",
					length, "Argument is out of range of valid values.");
			}

			return DownloadFileCore (flags, null,
				remotePath, localPath, remoteOffset, localOffset,
				length, context);
		}

		/// <summary>
		/// Opens localPath for reading with shared read access, seeks to localOffset and streams
		/// the file to remotePath through UploadStreamCore, returning that method's byte count.
		/// When RestoreDateTime is set, the local creation and last-write times are then copied
		/// onto the remote file.
		/// </summary>
		internal long DownloadFileCore (SftpOpenFlags flags, ChannelContext component, string remotePath,
			string localPath, long remoteOffset, long localOffset, long length,
			TransferContext context)
		{
			FileStream fileStream = null;

			try
			{
				try
				{
					// Open failures pass through the CreateException callback, then through
					// HandleException, and are rethrown.
					fileStream = FileHelper.OpenFileChecked(localPath,
						System.IO.FileMode.Open,
						System.IO.FileAccess.Read, System.IO.FileShare.Read,
						new FileHelper.FileOpenCallback (CreateException));

					if (localOffset > 0)
						fileStream.Seek (localOffset, SeekOrigin.Begin);
				}
				catch (Exception exception)
				{
					HandleException(exception);
					throw;
				}

				long transferredCount = UploadStreamCore (flags, component,
					remotePath, fileStream, remoteOffset, length, context);

				// Closed and nulled before the timestamp step, so the finally block only closes
				// the stream when the open or the upload threw.
				fileStream.Close ();
				fileStream = null;

				// Restore file timestamps

				if (settings.RestoreDateTime != FileItemDateTimeType.None)
				{
					// Uses context.Item when it is a LocalFileItem; otherwise the times are read
					// from localPath.
					LocalFileItem localFileItem =
						context.Item as LocalFileItem;

					if (localFileItem == null)
						localFileItem = new LocalFileItem (localPath);

					SftpAttributes attributes =
						new SftpAttributes ();

					if (localFileItem.CreationTime != null)
						attributes.Created = localFileItem.CreationTime.Value;

					if (localFileItem.LastWriteTime != null)
						attributes.Modified = localFileItem.LastWriteTime.Value;

					// SetAttributesInternal runs only if at least one attribute flag ended up set.
					if (attributes.Flags != 0)
						SetAttributesInternal (remotePath, attributes, component);
				}

				return transferredCount;
			}
			finally
			{
				if (fileStream != null)
					fileStream.Close ();
			}
		}

		/// <summary>
		/// A length of -1 reads to the end of the stream.
		/// </summary>
		[AsyncPattern]
		long UploadStream (SftpOpenFlags flags, string remotePath, Stream sourceStream,
			long remoteOffset, long length, TransferContext context)
		{
			ValidateRemotePath (remotePath);

			if (sourceStream == null)
				throw new ArgumentNullException ("sourceStream", "Stream cannot be null.");

			if (remoteOffset < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset",
					remoteOffset, "Argument is out of range of valid values.");
			}

			else if (length < -1)
			{
				throw ArgumentErrors.ArgumentOutOfRange("length",
					length, "Argument is out of range of valid values.");
			}

			return UploadStreamCore (flags, null, remotePath, sourceStream, remoteOffset,
				length, context);
		}

		/// <summary>
		/// Opens the remote file, then loops: it reads at most one chunk from sourceStream,
		/// converts CR+LF to LF when needed and sends the chunk with BeginWrite. Write requests
		/// queue up and the oldest is awaited once more than queueLength are pending. The loop ends
		/// when a read returns nothing or length bytes have been sent. Finally blocks drain the
		/// queue, close the handle and update the counters.
		/// </summary>
		long UploadStreamCore (SftpOpenFlags flags, ChannelContext component, string remotePath,
			Stream sourceStream, long remoteOffset, long length, TransferContext context)
		{
			long transferredCount = 0;
			bool fileTransferSucceeded = false;

			try
			{
				// With no component passed in, one is created and registered in activeOperations
				// for the length of the transfer, and removed in the inner finally.
				bool ownsComponent = false;
				SftpChannel engine;

				lock (syncLock)
				{
					// EnsureReady, the engine capture and path resolution all happen under
					// syncLock; the loop afterwards uses the captured engine.
					EnsureReady();

					engine = protocol;

					if (component == null)
					{
						ownsComponent = true;
						component = new ChannelContext (null);

						activeOperations.Add (component);
					}

					// Assign resource information
					remotePath = CreatePathString(remotePath, true);
					context.RemotePath = remotePath;
				}

				long bytesTotal;

				// Example: with 10,000 bytes left in the stream and a length of 4,000, bytesTotal
				// ends at 4,000. A single operation on an unseekable stream, or one with
				// percentages disabled, takes length itself, which is -1 when unlimited.
				if (! context.IsForSingleOperation)
					bytesTotal = sourceStream.Length - sourceStream.Position;

				else if (sourceStream.CanSeek && ! settings.DisableProgressPercentage)
					bytesTotal = sourceStream.Length - sourceStream.Position;

				else
					bytesTotal = length; // Probably -1

				if (length >= 0)
					bytesTotal = Math.Min (bytesTotal, length);

				context.CurrentFileBytesTotal = bytesTotal;

				// Only a single operation sets BytesTotal and UserState and raises the
				// initializing event.
				if (context.IsForSingleOperation)
				{
					context.BytesTotal = bytesTotal;
					context.UserState = component.Context;

					RaiseTransferProgressChanged(FileTransferProgressState.InitializingTransfer, context, component);
				}

				// Open remote file for writing
				flags |= SftpOpenFlags.Write;

				SftpHandle handle = null;

				// When not appending and a remote offset is given, try to open
				// the existing file first
				if ((flags & SftpOpenFlags.Append) == 0 && remoteOffset > 0 ||
					serverVariant == ServerVariant.EFT0)
				{
					handle = engine.OpenHandle (remotePath,
						flags, false, component);
				}

				// Reached when the existing-file open was skipped or returned null; the file is
				// then created or truncated.
				if (handle == null)
				{
					flags |= (SftpOpenFlags.Create | SftpOpenFlags.Truncate);

					handle = engine.OpenHandle (remotePath,
						flags, true, component);
				}

				int queueLength;

				// queueLength is the number of writes allowed to stay unacknowledged between
				// iterations; with 0, every write waits for its own reply.
				if (! settings.DisableTransferQueue)
					queueLength = settings.UploadQueueLength;

				else
				{
					queueLength = 0;
					WriteLog(LogLevel.Trace, "Info", "Request queuing disabled.");
				}

				Queue requestQueue = new Queue ();

				// Keeps track of the boundaries when progress indicator
				// is to be updated

				long boundaryPosition = 0;
				// boundaryPosition, tickCount and localOffset are passed by ref through every
				// UpdateTransferProgress call, so their values carry over between calls.
				int tickCount = Environment.TickCount;

				// This localOffset is not a file position; it only travels by ref through
				// UpdateTransferProgress.
				long localOffset = 0;

				int bufferSize;

				if (settings.UseSmallPackets)
					bufferSize = 4096;

				else
					bufferSize = settings.UploadBufferSize;

				UpdateTransferProgress (SftpTransferState.Uploading, false, 0,
					context, ref localOffset, ref boundaryPosition, ref tickCount,
					component);

				try
				{
					// SHA-1 checksum for integrity checking, if enabled

					IHashTransform hashTransform;

					// When LogChecksums is set, the hash covers the bytes actually sent, after
					// line-ending conversion.
					if (settings.LogChecksums)
						hashTransform = new HashingAlgorithm (HashingAlgorithmId.Sha1).CreateTransform ();

					else
						hashTransform = null;

					byte [] dataRead = new byte [bufferSize + 1];

					// Boolean will be set when a stray CR (carriage return
					// character, ASCII 0x0D) will be read, checked and removed
					// from buffer
					bool strayCR = false;

					// Read loop
					while (true)
					{
						// Checked under syncLock on every pass; the exception carries the byte
						// count transferred so far.
						lock (syncLock)
						{
							// Abort check
							if (component.IsActive)
							{
								WriteLog(LogLevel.Trace, "Info", "Aborting operation.");

								throw new SftpException ("The operation was aborted.",
									null, SftpExceptionStatus.OperationAborted,
									transferredCount);
							}
						}

						int dataLength = bufferSize;

						// When requestLimit is between 1 and 1023, a chunk is capped at
						// requestLimit * 256 bytes; for example, a limit of 16 caps chunks at
						// 4,096 bytes.
						if (requestLimit > 0 && requestLimit < 1024)
						{
							dataLength = Math.Min (dataLength,
								requestLimit * 256);
						}

						// Read from data stream
						if (! strayCR)
						{
							// Never reads past length. For example, with a length of 10,000, 9,000
							// already sent and a 4,096-byte chunk, only 1,000 bytes are read.
							if (length >= 0)
								dataLength = (int) Math.Min (length - transferredCount, dataLength);

							// When nothing remains, no read happens; dataLength stays 0 and the
							// loop ends.
							if (dataLength > 0)
								dataLength = sourceStream.Read (dataRead, 0, dataLength);
						}

						else
						{
							// The CR held back from the previous chunk goes back in front, and the
							// read fills from index 1, so a CR+LF split across two reads still
							// collapses to LF.
							strayCR = false;

							if (length >= 0)
								dataLength = (int) Math.Min (length - transferredCount, dataLength);

							// Add CR to buffer
							dataRead [0] = (byte) '\r';

							if (dataLength > 1)
								dataLength = (1 + sourceStream.Read (dataRead, 1, dataLength - 1));

							// If it was the last byte, send immediately without write buffering
							if (dataLength <= 1)
							{
								// When nothing followed the CR, the lone CR is written as a
								// one-byte request and counted, and dataLength 0 then ends the
								// loop.
								uint pendingPacketId =
									engine.BeginWrite (handle, remoteOffset,
									dataRead, 0,
									1, component);

								requestQueue.Enqueue (pendingPacketId);

								if (hashTransform != null) hashTransform.Process (dataRead, 0, dataLength);

								transferredCount++;
								remoteOffset++;

								// Fire progress event

								UpdateTransferProgress (SftpTransferState.Uploading, false,
									transferredCount, context, ref localOffset,
									ref boundaryPosition, ref tickCount, component);

								dataLength = 0;
							}
						}

						// Do not proceed any further if we've no more to read
						// from source stream
						if (dataLength == 0)
							break;

						// Conversion applies only to ASCII mode toward a Unix server; otherwise
						// bytes pass through unchanged.
						if	(transferType == SftpTransferType.Ascii &&
							serverType == SftpServerType.Unix)
						{
							// Convert CR+LF to LF
							for (int index = 1; index < dataLength; index++)
							{
								// Each CR+LF pair shifts the tail left by one over the CR and
								// shortens the chunk, so "a\r\nb" becomes "a\nb".
								if (dataRead [index] == '\n' && dataRead [index - 1] == '\r')
								{
									Array.Copy (dataRead, index, dataRead,
										index - 1, dataLength - index);

									dataLength--;
								}
							}

							// Check for stray CR
							if (dataRead [dataLength - 1] == '\r')
							{
								// Set boolean
								strayCR = true;
								// Exclude last character from write operation
								dataLength--;

								// A chunk made only of the CR sends nothing; the CR waits for the
								// next read.
								if (dataLength == 0)
									continue;
							}
						}

						// Send chunk to server

						uint packetId =
							engine.BeginWrite (handle, remoteOffset,
							dataRead, 0,
							dataLength, component);

						requestQueue.Enqueue (packetId);

						if (hashTransform != null) hashTransform.Process (dataRead, 0, dataLength);

						// For example, with queueLength 4, the fifth queued id makes the oldest
						// request wait, so at most four stay pending between iterations.
						if (requestQueue.Count > queueLength)
						{
							packetId = (uint) requestQueue.Dequeue ();
							engine.EndWrite (packetId, component);
						}

						// Both counters advance by the bytes sent after conversion, so the remote
						// offset tracks the converted file.
						transferredCount += dataLength;
						remoteOffset += dataLength;

						// Fire progress event

						UpdateTransferProgress (SftpTransferState.Uploading, false,
							transferredCount, context, ref localOffset,
							ref boundaryPosition, ref tickCount, component);
					}

					if (hashTransform != null)
					{
						byte[] hashBytes = hashTransform.GetHash ();

						WriteLog(LogLevel.Trace, "Info", "SHA-1 checksum of data uploaded to " +
							"'{0}': {1}", remotePath, BitConverter.ToString (hashBytes).
							Replace ("-", "").ToLower (CultureInfo.InvariantCulture));
					}

					// Final progress fire

					UpdateTransferProgress (SftpTransferState.Uploading,
						true, transferredCount, context, ref localOffset,
						ref boundaryPosition, ref tickCount, component);

					fileTransferSucceeded = true;

					return transferredCount;
				}
				finally
				{
					// Removed before draining, so the component leaves activeOperations even if a
					// pending reply throws.
					if (ownsComponent)
					{
						lock (syncLock)
						{
							activeOperations.Remove (component);
						}
					}

					// Dequeue remaining requests, whether operation was successful or not, otherwise next
					// transfer may fail because of remaining responses sent by current request

					while (requestQueue.Count > 0)
					{
						uint packetId = (uint) requestQueue.Dequeue ();
						engine.EndWrite (packetId, component);
					}

					// Closed only after every queued write has been awaited.
					engine.CloseHandle (handle, true, component);
				}
			}
			catch (SocketException socketException)
			{
				throw HandleSocketException(socketException, component);
			}
			catch (SshException exception)
			{
				throw HandleSshException(exception, component);
			}
			catch (Exception exception)
			{
				HandleException(exception);
				throw;
			}
			finally
			{
				// Increment counters

				if (fileTransferSucceeded && context.IsForSingleOperation)
				{
					// Counters and the completion event are updated only when the transfer
					// succeeded and is a single operation.
					context.FilesProcessed++;
					context.FilesTransferred++;

					context.BytesProcessed += transferredCount;

					RaiseTransferProgressChanged(FileTransferProgressState.TransferComplete,
						context, component);
				}
			}
		}

		/// <summary>
		/// Checks both paths and both offsets; length is passed on unchecked.
		/// </summary>
		[AsyncPattern]
		long DownloadFileWithMode (System.IO.FileMode fileMode, string remotePath,
			string localPath, long remoteOffset, long localOffset,
			long length, TransferContext context)
		{
			ValidateRemotePath (remotePath);
			ValidateLocalPath (localPath);

			if (remoteOffset < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset",
					remoteOffset, "Argument is out of range of valid values.");
			}

			else if (localOffset < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("localOffset",
					localOffset, "Argument is out of range of valid values.");
			}

			return DownloadFileWithModeCore (fileMode, null,
				remotePath, localPath, remoteOffset, localOffset,
				length, context);
		}

		/// <summary>
		/// Confirms readiness under syncLock, opens localPath for writing, fills it from remotePath
		/// through DownloadToStream and can then apply timestamps to the local file.
		/// </summary>
		internal long DownloadFileWithModeCore (System.IO.FileMode fileMode, ChannelContext component,
			string remotePath, string localPath, long remoteOffset,
			long localOffset, long length, TransferContext context)
		{
			lock (syncLock)
			{
				EnsureReady();
			}

			FileStream fileStream = null;

			try
			{
				try
				{
					// fileMode applies only when resuming with localOffset > 0, and the stream
					// then seeks forward by localOffset from its current position. Otherwise the
					// file is opened with FileMode.Create, which truncates any existing content
					// and ignores fileMode.
					if (localOffset > 0)
					{
						fileStream = FileHelper.OpenFileChecked(localPath,
							fileMode, System.IO.FileAccess.Write,
							System.IO.FileShare.Read, new FileHelper.FileOpenCallback (CreateException));

						fileStream.Seek (localOffset, SeekOrigin.Current);
					}

					else
					{
						// Refer ->
						// http://msdn.microsoft.com/en-us/library/system.io.filemode.aspx
						fileStream = FileHelper.OpenFileChecked(localPath,
							FileMode.Create, System.IO.FileAccess.Write,
							System.IO.FileShare.Read, new FileHelper.FileOpenCallback (CreateException));
					}
				}
				catch (Exception exception)
				{
					HandleException(exception);
					throw;
				}

				long transferredBytes = DownloadToStream (component, remotePath, fileStream,
					remoteOffset, length, context);

				// Closed before timestamps are applied, so a flush on close cannot come after
				// them; nulling it leaves the finally block for failure paths only.
				fileStream.Close ();
				fileStream = null;

				// Transfer date and time stamp from source to destination

				if (settings.RestoreDateTime != FileItemDateTimeType.None)
				{
					// If `context.Item' is defined, it refers to the source file. Its date
					// and time stamps are transferred to the local destination.
					//
					// If it is not defined or none of its time stamps are set, the remote
					// file is queried for them.

					FileItem file = context.Item;

					// Falls back to querying the remote item when context.Item is missing or
					// carries none of the three times.
					if (file == null ||
						(file.LastWriteTime == null && file.LastAccessTime == null && file.CreationTime == null))

						file = GetItemInternal (remotePath, true, true, false, component);

					// Modify timestamps on local machine to reflect server-side timestamps

					try
					{
						// A failure here is logged through HandleException and rethrown after the
						// data has already been written.
						FileHelper.ApplyItemDateTimes(localPath,
							file, settings.RestoreDateTime);

					} catch (Exception exception)
					{
						HandleException(exception);
						throw;
					}
				}

				return transferredBytes;
			}
			finally
			{
				if (fileStream != null)
					fileStream.Close ();
			}
		}

		/// <summary>
		/// Checks the path, the stream and the remote offset only. Data goes into the caller's
		/// stream, which this method neither positions nor closes.
		/// </summary>
		[AsyncPattern]
		long DownloadStream (string remotePath, Stream targetStream,
			long remoteOffset, long length, TransferContext context)
		{
			ValidateRemotePath (remotePath);

			if (targetStream == null)
				throw new ArgumentNullException ("outputStream", "Stream cannot be null.");

			if (remoteOffset < 0)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset",
					remoteOffset, "Argument is out of range of valid values.");
			}

			return DownloadToStream (null, remotePath, targetStream, remoteOffset, length,
				context);
		}

		#endregion
	}
}
