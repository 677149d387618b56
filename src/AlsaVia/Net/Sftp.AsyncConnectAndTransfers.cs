using System;
using System.ComponentModel;
using System.IO;
using System.Security.Permissions;
using System.Threading.Tasks;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	/// <summary>
	/// Provides SSH client implementation of SSH File Transfer Protocol specification.
	/// This class can be used to connect to SSH servers that support SFTP protocol.
	/// </summary>
	public partial class Sftp : NetConnection, IDisposable, IFtpClient
	{
		#region Methods
		#region Connection
		#region ConnectAsync
		/// <summary>
		/// Connects to SSH Servers listening on the specified port.
		/// </summary>
		/// <param name="serverName">IP address or host name of the SSH server to connect.</param>
		/// <param name="serverPort">Port to connect on.</param>
		/// <param name="sshParameters">Parameters that control the underlying SSH transport.</param>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>Reference to unconsumed asynchronous operation.</returns>
		internal IAsyncResult BeginConnect(string serverName, int serverPort, SshParameters sshParameters, AsyncCallback callback,
			object state)
		{
			if (serverName == null) {
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			}
			// Trimming happens before the empty check, so a name made only of whitespace is
			// rejected as empty rather than passed on to the host check.
			serverName = serverName.Trim();
			if (serverName.Length == 0) {
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			if (!ProxySocket.IsValidHost(serverName)) {
				throw new ArgumentException("Hostname is invalid.", "serverName");
			}
			// Valid TCP ports run from 1 to 65535. Port 0 is rejected as well, since it cannot
			// name a listening server.
			if ((serverPort < 1) || (serverPort > 65535)) {
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort,
					"Port is out of range of valid values.");
			}
			// The disposed check comes after every argument check, so on a disposed instance a bad
			// argument still reports the argument error first.
			CheckIfDisposed();
			// The operation arguments are positional: host, port, SSH parameters, then a
			// ChannelContext built from the caller's state. The executor reads them in this order,
			// so the order must match the other Connect entry point.
			return BeginAsyncOperation(false, this, SftpOperation.Connect, callback, state, serverName, serverPort, sshParameters,
				new ChannelContext(state));
		}

		/// <summary>
		/// Connects to SSH Servers listening on the specified port.
		/// </summary>
		/// <param name="serverName">IP address or host name of the SSH server to connect.</param>
		/// <param name="serverPort">Port to connect on.</param>
		/// <param name="sshParameters">Parameters that control the underlying SSH transport.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		internal Task ConnectAsync2(string serverName, int serverPort, SshParameters sshParameters, object state = null) {
			if (serverName == null) {
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			}
			// This repeats the validation of BeginConnect. Keep both in step, so the begin/end
			// form and the task form accept and reject the same input.
			serverName = serverName.Trim();
			if (serverName.Length == 0) {
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			if (!ProxySocket.IsValidHost(serverName)) {
				throw new ArgumentException("Hostname is invalid.", "serverName");
			}
			if (serverPort < 1 || serverPort > 65535) {
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort,
					"Port is out of range of valid values.");
			}
			CheckIfDisposed();
			// The task completes with an object result; connect yields no value the caller uses.
			return StartAsyncTyped<object>(this, SftpOperation.Connect, state, serverName, serverPort, sshParameters,
				new ChannelContext(state));
		}
		#endregion ConnectAsync

		#region EndConnect
		/// <summary>
		/// Called by user to signal that the user is no more interested in the specified unconsumed asynchronous operation.
		/// </summary>
		/// <param name="asyncResult">The unconsumed operation.</param>
		/// <param name="what">Name of the operation being consumed.</param>
		/// <remarks>
		/// Successful consumption of asynchronous operation is guranteed by first making a call to <see cref="BeginConnect"/>,
		/// then awaiting for a signal it gets complete and finally calling this method to acknowledge that the user's
		/// callback process is complete. This methods does not return any value.
		/// </remarks>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private void EndConnect(IAsyncResult asyncResult, string what)
		{
			// The caller supplies the operation name used in diagnostics. The result is only
			// accepted if it was started as a Connect operation.
			EndAsyncOperation(asyncResult, this, what, SftpOperation.Connect);
		}
		#endregion EndConnect
		#endregion Connection

		#region Disconnect
		#region BeginDisconnect
		/// <summary>
		/// Begins an asynchronous request to gracefully terminate SSH connection with the remote server.
		/// </summary>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		internal IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
		{
			// Disconnect takes no arguments apart from the channel context, and it does no
			// disposed check before it starts.
			return BeginAsyncOperation(false, this, SftpOperation.Disconnect, callback, state, new ChannelContext(state));
		}

		/// <summary>
		/// Begins an asynchronous request to gracefully terminate SSH connection with the remote server.
		/// </summary>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task DisconnectAsync(object state = null) {
			return StartAsyncTyped<object>(this, SftpOperation.Disconnect, state, new ChannelContext(state));
		}

		#endregion BeginDisconnect

		#region EndDisconnect
		/// <summary>
		/// Called by user to signal that the user is no more interested in the specified unconsumed asynchronous operation.
		/// </summary>
		/// <param name="asyncResult">The unconsumed operation.</param>
		/// <remarks>
		/// Successful consumption of asynchronous operation is guranteed by first making a call to <see cref="BeginDisconnect"/>,
		/// then awaiting for a signal it gets complete and finally calling this method to acknowledge that the user's
		/// callback process is complete. This methods does not return any value.
		/// </remarks>
		internal void EndDisconnect(IAsyncResult asyncResult)
		{
			EndAsyncOperation(asyncResult, this, "Disconnect", SftpOperation.Disconnect);
		}
		#endregion EndDisconnect
		#endregion Disconnect

		#region Authentication
		#region BeginLogin
		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		internal IAsyncResult BeginLogin(AsyncCallback callback, object state)
		{
			// Login with no user name or with only a user name gets its credentials by raising the
			// AuthenticationRequest event. Without a handler it could never proceed, so it fails
			// at once.
			if (authenticationRequestHandler == null) {
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			// The user name, password and private key slots are passed as nulls. Every Login
			// overload passes the same three positional slots, so the executor can tell from which
			// slots are filled which method to use.
			return BeginAsyncOperation(false, this, SftpOperation.Login, callback, state, null, null, null, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task LoginAsync(object state = null) {
			if (authenticationRequestHandler == null) {
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			return StartAsyncTyped<object>(this, SftpOperation.Login, state, null, null, null, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="userName">User name for authentication login.</param>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		/// <remarks>
		/// This method requires caller to have registered the <c>AuthenticationRequest</c>
		/// event.
		/// </remarks>
		internal IAsyncResult BeginLogin(string userName, AsyncCallback callback, object state)
		{
			if (authenticationRequestHandler == null) {
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			// Only the user name is supplied; the password or key is still expected from the
			// AuthenticationRequest handler, which is why the handler check stays.
			return BeginAsyncOperation(false, this, SftpOperation.Login, callback, state, userName, null, null, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="userName">User name for authentication login.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		/// <remarks>
		/// This method requires caller to have registered the <c>AuthenticationRequest</c>
		/// event.
		/// </remarks>
		public Task LoginAsync(string userName, object state = null) {
			if (authenticationRequestHandler == null) {
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			return StartAsyncTyped<object>(this, SftpOperation.Login, state, userName, null, null, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="userName">User name for authentication login.</param>
		/// <param name="password">Password for authentication login.</param>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		internal IAsyncResult BeginLogin(string userName, string password, AsyncCallback callback, object state)
		{
			// The password and private-key overloads do not require the AuthenticationRequest
			// handler, because the credential is passed in directly.
			if (userName == null) {
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0) {
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			// An empty password is allowed; only null is rejected.
			if (password == null) {
				throw new ArgumentNullException("password");
			}
			return BeginAsyncOperation(false, this, SftpOperation.Login, callback, state, userName, password, null, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="userName">User name for authentication login.</param>
		/// <param name="password">Password for authentication login.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task LoginAsync(string userName, string password, object state = null) {
			if (userName == null) {
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0) {
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (password == null) {
				throw new ArgumentNullException("password");
			}
			return StartAsyncTyped<object>(this, SftpOperation.Login, state, userName, password, null, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="userName">User name for authentication login.</param>
		/// <param name="privateKey">Private key for public-key algorithm based authentication.</param>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		internal IAsyncResult BeginLogin(string userName, SshPrivateKey privateKey, AsyncCallback callback, object state)
		{
			if (userName == null) {
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0) {
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (privateKey == null) {
				throw new ArgumentNullException("privateKey");
			}
			// The password slot is null here, so the executor is given only the key.
			return BeginAsyncOperation(false, this, SftpOperation.Login, callback, state, userName, null, privateKey, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="userName">User name for authentication login.</param>
		/// <param name="privateKey">Private key for public-key algorithm based authentication.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task LoginAsync(string userName, SshPrivateKey privateKey, object state = null) {
			if (userName == null) {
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0) {
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (privateKey == null) {
				throw new ArgumentNullException("privateKey");
			}
			return StartAsyncTyped<object>(this, SftpOperation.Login, state, userName, null, privateKey, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="userName">User name for authentication login.</param>
		/// <param name="password">
		/// Password for authentication login. Cannot be null, unless <c>privateKey</c> is not null instead.
		/// </param>
		/// <param name="privateKey">
		/// Private key for public-key algorithm based authentication.
		/// Cannot be null unles <c>password</c> is not null instead.
		/// </param>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		/// <remarks>
		/// At least one of the two should not be <c>null</c>.
		/// </remarks>
		internal IAsyncResult BeginLogin(string userName, string password, SshPrivateKey privateKey,
			AsyncCallback callback, object state)
		{
			if (userName == null) {
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0) {
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			// Both may be non-null, and then both go to the executor. The call fails only when
			// neither is given.
			if ((password == null) && (privateKey == null)) {
				throw new ArgumentException("Either private key or password must be specified.");
			}
			return BeginAsyncOperation(false, this, SftpOperation.Login, callback, state, userName, password, privateKey, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="userName">User name for authentication login.</param>
		/// <param name="password">
		/// Password for authentication login. Cannot be null, unless <c>privateKey</c> is not null instead.
		/// </param>
		/// <param name="privateKey">
		/// Private key for public-key algorithm based authentication.
		/// Cannot be null unles <c>password</c> is not null instead.
		/// </param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		/// <remarks>
		/// At least one of the two should not be <c>null</c>.
		/// </remarks>
		public Task LoginAsync(string userName, string password, SshPrivateKey privateKey, object state = null) {
			if (userName == null) {
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0) {
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if ((password == null) && (privateKey == null)) {
				throw new ArgumentException("Either private key or password must be specified.");
			}
			return StartAsyncTyped<object>(this, SftpOperation.Login, state, userName, password, privateKey, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="credentials">
		/// GSSAPI context state to be used for involved in authentication.
		/// </param>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		internal IAsyncResult BeginLogin(SshGssApiCredentials credentials, AsyncCallback callback, object state)
		{
			if (credentials == null) {
				throw new ArgumentNullException("credentials");
			}
			// GSSAPI uses its own operation kind with a single credentials argument, not the
			// three-slot Login layout.
			return BeginAsyncOperation(false, this, SftpOperation.LoginGssApi, callback, state, credentials, new ChannelContext(state));
		}

		/// <summary>
		/// Begins authentication with the SSH server.
		/// </summary>
		/// <param name="credentials">
		/// GSSAPI context state to be used for involved in authentication.
		/// </param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task LoginAsync(SshGssApiCredentials credentials, object state = null) {
			if (credentials == null) {
				throw new ArgumentNullException("credentials");
			}
			return StartAsyncTyped<object>(this, SftpOperation.LoginGssApi, state, credentials, new ChannelContext(state));
		}
		#endregion BeginLogin

		#region EndLogin
		/// <summary>
		/// Called by user to signal that the user is no more interested in the specified unconsumed asynchronous operation.
		/// </summary>
		/// <param name="asyncResult">The unconsumed operation.</param>
		/// <remarks>
		/// Successful consumption of asynchronous operation is guranteed by first making a call to <see cref="BeginLogin(AsyncCallback, object)"/>,
		/// then awaiting for a signal it gets complete and finally calling this method to acknowledge that the user's
		/// callback process is complete. This methods does not return any value.
		/// </remarks>
		internal void EndLogin(IAsyncResult asyncResult)
		{
			// Both Login and LoginGssApi results are accepted, so one EndLogin serves every
			// BeginLogin overload.
			EndAsyncOperation(asyncResult, this, "Login", SftpOperation.Login, SftpOperation.LoginGssApi);
		}
		#endregion EndLogin
		#endregion Authentication

		#region FileSystem
		#region Bind
		#region BeginBind
		/// <summary>
		/// Begins SSH File Transfer Protocol initialization phase on the specified SSH session.
		/// </summary>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		/// <param name="session">SSH session to be used for SSH transport layer</param>
		internal IAsyncResult BeginBind(SshSession session, AsyncCallback callback, object state)
		{
			if (session == null) {
				throw new ArgumentNullException("session");
			}
			// Binding the file transfer subsystem needs a session that has already signed in. This
			// check moves that failure to the call site instead of the async completion.
			if (!session.IsAuthenticated) {
				throw new InvalidOperationException("Not authenticated to the server.");
			}
			CheckIfDisposed();
			return BeginAsyncOperation(false, this, SftpOperation.BindSession, callback, state, session, new ChannelContext(state));
		}

		/// <summary>
		/// Begins SSH File Transfer Protocol initialization phase on the specified SSH session.
		/// </summary>
		/// <param name="session">SSH session to be used for SSH transport layer</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task BindAsync(SshSession session, object state = null) {
			if (session == null) {
				throw new ArgumentNullException("session");
			}
			if (!session.IsAuthenticated) {
				throw new InvalidOperationException("Not authenticated to the server.");
			}
			CheckIfDisposed();
			return StartAsyncTyped<object>(this, SftpOperation.BindSession, state, session, new ChannelContext(state));
		}
		#endregion BeginBind

		#region EndBind
		/// <summary>
		/// Called by user to signal that the user is no more interested in the specified unconsumed asynchronous operation.
		/// </summary>
		/// <param name="asyncResult">The unconsumed operation.</param>
		/// <remarks>
		/// Successful consumption of asynchronous operation is guranteed by first making a call to <see cref="BeginBind"/>,
		/// then awaiting for a signal it gets complete and finally calling this method to acknowledge that the user's
		/// callback process is complete. This methods does not return any value.
		/// </remarks>
		internal void EndBind(IAsyncResult asyncResult)
		{
			EndAsyncOperation(asyncResult, this, "Bind", SftpOperation.BindSession);
		}
		#endregion EndBind
		#endregion Bind

		#region Upload
		#region BeginUpload
		private IAsyncResult BeginUpload(SftpOpenFlags openFlags, string destination, string source, long remoteOffset, long localOffset, long length,
			TransferContext context, AsyncCallback callback, object state)
		{
			// The checks run in order local path, local offset, remote path, remote offset, then
			// length, so that is the order in which errors are reported when several arguments are
			// bad.
			ValidateLocalPath(source);
			if (localOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("localOffset", localOffset, "Argument is out of range of valid values.");
			}
			ValidateRemotePath(destination);
			if (remoteOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			// A length of -1 is the one allowed negative value, kept apart from real byte counts;
			// values from 0 upward are passed on as given.
			if (length < -1) {
				throw ArgumentErrors.ArgumentOutOfRange("length", length, "Argument is out of range of valid values.");
			}
			// The argument order here is flags, channel context, destination, source, remote
			// offset, local offset, length, transfer context. The file and stream uploads differ
			// in these slots, so keep each in step with its operation kind.
			return BeginAsyncOperation(false, this, SftpOperation.DownloadFile, callback, state, openFlags, new ChannelContext(state),
				destination, source, remoteOffset, localOffset, length, context);
		}

		private Task<long> UploadAsync2(SftpOpenFlags openFlags, string destination, string source, long remoteOffset, long localOffset, long length,
			TransferContext context, object state = null) {
			ValidateLocalPath(source);
			if (localOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("localOffset", localOffset, "Argument is out of range of valid values.");
			}
			ValidateRemotePath(destination);
			if (remoteOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			if (length < -1) {
				throw ArgumentErrors.ArgumentOutOfRange("length", length, "Argument is out of range of valid values.");
			}
			// The task yields a long, the same type EndUpload casts the boxed result to.
			return StartAsyncTyped<long>(this, SftpOperation.DownloadFile, state, openFlags, new ChannelContext(state),
				destination, source, remoteOffset, localOffset, length, context);
		}

		private IAsyncResult BeginUploadStream(SftpOpenFlags openFlags, string destination, Stream source, long remoteOffset, long length,
			TransferContext context, AsyncCallback callback, object state)
		{
			ValidateRemotePath(destination);
			if (source == null) {
				// The parameter name reported is "sourceStream", not "source", so callers see that
				// name in the exception.
				throw new ArgumentNullException("sourceStream", "Stream cannot be null.");
			}
			if (remoteOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			if (length < -1) {
				throw ArgumentErrors.ArgumentOutOfRange("length", length, "Argument is out of range of valid values.");
			}
			// A stream upload has no local offset slot; it starts wherever the source stream is
			// positioned.
			return BeginAsyncOperation(false, this, SftpOperation.UploadStream, callback, state, openFlags, new ChannelContext(state),
				destination, source, remoteOffset, length, context);
		}

		private Task<long> UploadStreamAsync(SftpOpenFlags openFlags, string destination, Stream source, long remoteOffset, long length,
			TransferContext context, object state = null) {
			ValidateRemotePath(destination);
			if (source == null) {
				throw new ArgumentNullException("sourceStream", "Stream cannot be null.");
			}
			if (remoteOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			if (length < -1) {
				throw ArgumentErrors.ArgumentOutOfRange("length", length, "Argument is out of range of valid values.");
			}
			return StartAsyncTyped<long>(this, SftpOperation.UploadStream, state, openFlags, new ChannelContext(state),
				destination, source, remoteOffset, length, context);
		}
		#endregion BeginUpload

		#region EndUpload
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private long EndUpload(IAsyncResult asyncResult, string what) {
			// The boxed result is unboxed straight to long, which works only if the executor
			// completes both upload kinds with a long value.
			return (long)EndAsyncOperation(asyncResult, this, what,
				SftpOperation.DownloadFile, SftpOperation.UploadStream);
		}
		#endregion EndUpload
		#endregion Upload

		#region Download
		#region BeginDownload
		private IAsyncResult BeginDownload(FileMode fileMode, string source, string destination,
			long remoteOffset, long localOffset, long length,
			TransferContext context, AsyncCallback callback, object state)
		{
			ValidateRemotePath(source);
			ValidateLocalPath(destination);
			// Download does not check length, unlike Upload; any length value is passed straight
			// to the executor.
			if (remoteOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			if (localOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("localOffset", localOffset, "Argument is out of range of valid values.");
			}
			// Here the file mode comes first, and the channel context follows it, as in Upload.
			return BeginAsyncOperation(false, this, SftpOperation.DownloadFileWithMode, callback, state,
				fileMode, new ChannelContext(state), source, destination,
					remoteOffset, localOffset, length, context);
		}

		private Task<long> DownloadAsync2(FileMode fileMode, string source, string destination,
			long remoteOffset, long localOffset, long length,
			TransferContext context, object state = null) {
			ValidateRemotePath(source);
			ValidateLocalPath(destination);
			if (remoteOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			if (localOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("localOffset", localOffset, "Argument is out of range of valid values.");
			}
			return StartAsyncTyped<long>(this, SftpOperation.DownloadFileWithMode, state,
				fileMode, new ChannelContext(state), source, destination,
					remoteOffset, localOffset, length, context);
		}

		private IAsyncResult BeginDownloadStream(string source, Stream destination,
			long remoteOffset, long length,
			TransferContext context, AsyncCallback callback, object state)
		{
			ValidateRemotePath(source);
			if (destination == null) {
				// The parameter name reported is "outputStream", not "destination".
				throw new ArgumentNullException("outputStream", "Stream cannot be null.");
			}
			if (remoteOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			// A stream download has no file mode slot, so the channel context is the first
			// argument.
			return BeginAsyncOperation(false, this, SftpOperation.DownloadToStream, callback, state, new ChannelContext(state), source, destination,
				remoteOffset, length, context);
		}

		private Task<long> DownloadStreamAsync(string source, Stream destination,
			long remoteOffset, long length,
			TransferContext context, object state = null) {
			ValidateRemotePath(source);
			if (destination == null) {
				throw new ArgumentNullException("outputStream", "Stream cannot be null.");
			}
			if (remoteOffset < 0) {
				throw ArgumentErrors.ArgumentOutOfRange("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
			}
			return StartAsyncTyped<long>(this, SftpOperation.DownloadToStream, state, new ChannelContext(state), source, destination,
				remoteOffset, length, context);
		}
		#endregion BeginDownload

		#region EndDownload
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private long EndDownload(IAsyncResult asyncResult, string what)
		{
			// Both download kinds complete with a long, so one End method serves both.
			return (long)EndAsyncOperation(asyncResult, this, what,
				SftpOperation.DownloadFileWithMode, SftpOperation.DownloadToStream);
		}
		#endregion EndDownload
		#endregion Download

		#region Rename
		#region BeginRename
		internal IAsyncResult BeginRename(string fromPath, string toPath, AsyncCallback callback, object state)
		{
			// Rename checks only the characters in each path, through ValidatePath with
			// invalidPathChars, and not through ValidateRemotePath. Whether the source exists is
			// left to the server.
			ValidatePath(fromPath, "fromPath", invalidPathChars);
			ValidatePath(toPath, "toPath", invalidPathChars);
			return BeginAsyncOperation(false, this, SftpOperation.Rename, callback, state, fromPath, toPath, new ChannelContext(state));
		}

		/// <summary>
		/// Begins an asychronous file or directory rename request.
		/// </summary>
		/// <param name="fromPath">Current name of the file or directory.</param>
		/// <param name="toPath">New name of the file or directory</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task RenameAsync(string fromPath, string toPath, object state = null) {
			ValidatePath(fromPath, "fromPath", invalidPathChars);
			ValidatePath(toPath, "toPath", invalidPathChars);
			return StartAsyncTyped<object>(this, SftpOperation.Rename, state, fromPath, toPath, new ChannelContext(state));
		}
		#endregion BeginRename

		#region EndRename
		/// <summary>
		/// Called by user to signal that the user is no more interested in the specified unconsumed asynchronous operation.
		/// </summary>
		/// <param name="asyncResult">The unconsumed operation.</param>
		/// <remarks>
		/// Successful consumption of asynchronous operation is guranteed by first making a call to <see cref="BeginRename"/>,
		/// then awaiting for a signal it gets complete and finally calling this method to acknowledge that the user's
		/// callback process is complete. This methods does not return any value.
		/// </remarks>
		internal void EndRename(IAsyncResult asyncResult)
		{
			EndAsyncOperation(asyncResult, this, "Rename", SftpOperation.Rename);
		}
		#endregion EndRename
		#endregion Rename

		#region Delete
		#region BeginDeleteFile
		/// <summary>
		/// Begins deletion of the specified file on server.
		/// </summary>
		/// <param name="remotePath">Name of the file on server.</param>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		internal IAsyncResult BeginDeleteFile(string remotePath, AsyncCallback callback, object state)
		{
			ValidateRemotePath(remotePath);
			return BeginAsyncOperation(false, this, SftpOperation.DeleteFile, callback, state, new ChannelContext(state), remotePath,
				CreateRemoteEntry(remotePath));
		}

		/// <summary>
		/// Deletes the specified file on server asynchronously.
		/// </summary>
		/// <param name="remotePath">Name of the file on server.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task DeleteFileAsync(string remotePath, object state = null) {
			ValidateRemotePath(remotePath);
			return StartAsyncTyped<object>(this, SftpOperation.DeleteFile, state, new ChannelContext(state), remotePath, CreateRemoteEntry(remotePath));
		}

		#endregion BeginDeleteFile

		#region EndDeleteFile
		/// <summary>
		/// Called by user to signal that the user is no more interested in the specified unconsumed asynchronous operation.
		/// </summary>
		/// <param name="asyncResult">The unconsumed operation.</param>
		/// <remarks>
		/// Successful consumption of asynchronous operation is guranteed by first making a call to <see cref="BeginDeleteFile"/>,
		/// then awaiting for a signal it gets complete and finally calling this method to acknowledge that the user's
		/// callback process is complete. This methods does not return any value.
		/// </remarks>
		internal void EndDeleteFile(IAsyncResult asyncResult)
		{
			EndAsyncOperation(asyncResult, this, "DeleteFile", SftpOperation.DeleteFile);
		}
		#endregion
		#endregion Delete

		#region BeginDelete
		/// <summary>
		/// Deletes the filesystem entities under the specified source path with the specified traversal mode.
		/// </summary>
		/// <param name="remotePath">Remote path from which filesystem entities needs deletion.</param>
		/// <param name="traversalMode">Strategy to select or omit filesystem entities during the traversal.</param>
		/// <param name="callback">Called back on completion of this asynchronous request ; <c>null</c>
		/// if caller does not wants to be notified of completion.</param>
		/// <param name="state">Application defined arbitrary object.</param>
		/// <returns>Reference to an (unconsumed) asynchronous operation.</returns>
		internal IAsyncResult BeginDelete(string remotePath, SearchMode traversalMode, AsyncCallback callback, object state)
		{
			ValidateRemotePath(remotePath);
			ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
			// The path is checked against the current file system for the chosen traversal mode
			// before anything is queued. A bad combination therefore fails synchronously.
			PathArgumentValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");
			// The call is logged before the operation starts, so it appears in the log even if the
			// operation later fails.
			WriteLog(LogLevel.Info, "Batch", "Calling Delete(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);
			// Delete reuses the batch transfer request shape. The target slot is null, and the
			// copy, mode, link and overwrite settings are fixed, since no data is copied. Only the
			// link mode comes from Settings.
			return BeginAsyncOperation(false, this, SftpOperation.TransferFiles, callback, state,
				FileTransferType.Delete, new ChannelContext(state), new TransferRequest(GetPathSeparators(), remotePath, traversalMode, FileTransferType.Delete, false),
				null, FileCopyType.Copy, FileModeMode.None, Settings.MultiFileLinkMode, OverwriteMode.Overwrite);
		}

		/// <summary>
		/// Deletes the filesystem entities under the specified source path with the specified traversal mode.
		/// </summary>
		/// <param name="remotePath">Remote path from which filesystem entities needs deletion.</param>
		/// <param name="traversalMode">Strategy to select or omit filesystem entities during the traversal.</param>
		/// <param name="state">Application defined arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task DeleteAsync(string remotePath, SearchMode traversalMode, object state = null) {
			ValidateRemotePath(remotePath);
			ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
			PathArgumentValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");
			WriteLog(LogLevel.Info, "Batch", "Calling Delete(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);
			return StartAsyncTyped<object>(this, SftpOperation.TransferFiles, state,
				FileTransferType.Delete, new ChannelContext(state), new TransferRequest(GetPathSeparators(), remotePath, traversalMode, FileTransferType.Delete, false),
				null, FileCopyType.Copy, FileModeMode.None, Settings.MultiFileLinkMode, OverwriteMode.Overwrite);
		}

		internal IAsyncResult BeginDelete(TransferFileList fileSet, AsyncCallback callback, object state)
		{
			if (fileSet == null) {
				// The parameter name reported is "set", not "fileSet", matching the public
				// DeleteAsync overload.
				throw new ArgumentNullException("set", "Set cannot be null.");
			}
			WriteLog(LogLevel.Info, "Batch", "Calling Delete(FileSet = '{0}').", fileSet.BasePath);
			// The set is wrapped as is; its contents are not checked here.
			return BeginAsyncOperation(false, this, SftpOperation.TransferFiles, callback, state,
				FileTransferType.Delete, new ChannelContext(state), new TransferRequest(fileSet),
				null, FileCopyType.Copy, FileModeMode.None, Settings.MultiFileLinkMode, OverwriteMode.Overwrite);
		}

		/// <summary>
		/// Deletes the filesystem entities within the specified set.
		/// </summary>
		/// <param name="set">The filesystem entities to be deeted.</param>
		/// <param name="state">Application defined arbitrary object.</param>
		/// <returns>A task that represents the asynchronous operation.</returns>
		public Task DeleteAsync(TransferFileList set, object state = null) {
			if (set == null) {
				throw new ArgumentNullException("set", "Set cannot be null.");
			}
			WriteLog(LogLevel.Info, "Batch", "Calling Delete(FileSet = '{0}').", set.BasePath);
			return StartAsyncTyped<object>(this, SftpOperation.TransferFiles, state,
				FileTransferType.Delete, new ChannelContext(state), new TransferRequest(set),
				null, FileCopyType.Copy, FileModeMode.None, Settings.MultiFileLinkMode, OverwriteMode.Overwrite);
		}
		#endregion BeginDelete
		#endregion FileSystem

		#region EndDelete
		/// <summary>
		/// Called by user to signal that the user is no more interested in the specified unconsumed asynchronous operation.
		/// </summary>
		/// <param name="asyncResult">The unconsumed operation.</param>
		/// <remarks>
		/// Successful consumption of asynchronous operation is guranteed by first making a call to one of the <see cref="BeginDelete(string, SearchMode, AsyncCallback, object)"/> overloads,
		/// then awaiting for a signal it gets complete and finally calling this method to acknowledge that the user's
		/// callback process is complete. This methods does not return any value.
		/// </remarks>
		internal void EndDelete(IAsyncResult asyncResult)
		{
			// Both Delete overloads share one operation kind, so one End method completes either.
			EndAsyncOperation(asyncResult, this, "Delete", SftpOperation.TransferFiles);
		}
		#endregion EndDelete
		#endregion Methods

		#region Methods (private)
		#region BeginCreateLink
		/// <summary>
		/// Begins creation of a link on the server pointing to an existing path.
		/// </summary>
		/// <param name="newLinkPath">Path of the link to be created.</param>
		/// <param name="existingPath">Existing path the link points to.</param>
		/// <param name="callback">Called back on completion of this asynchronous request ;
		/// <c>null</c> if caller does not wants to be notified of completion of this asynchronous task.</param>
		/// <param name="state">User defined, user specified arbitrary object.</param>
		/// <returns>A reference to unconsumed asynchronous operation.</returns>
		internal IAsyncResult BeginCreateLink(string newLinkPath, string existingPath, AsyncCallback callback, object state)
		{
			// A link is validated like a rename: both paths are checked for invalid characters
			// only, and the link target is not required to exist here.
			ValidatePath(newLinkPath, "newLinkPath", invalidPathChars);
			ValidatePath(existingPath, "existingPath", invalidPathChars);
			return BeginAsyncOperation(false, this, SftpOperation.CreateSymlink, callback, state, newLinkPath, existingPath, new ChannelContext(state));
		}
		#endregion BeginCreateLink
		#endregion Methods (private)
	}
}
