using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Net;
using System.Net.Security;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Collections.Generic;
using System.ComponentModel;
using AlsaVia.IO;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using AlsaVia.Mail;
using System.Net.Sockets;
using System.Security.Authentication;
using AlsaVia;

namespace AlsaVia.Net
{
    public partial class Imap
    {
        #region Methods

        #region Message management

        #region SetMessageFlags

        /// <summary>
        /// Sets messages flags.
        /// </summary>
        /// <param name="sequenceNumber">Sequence number of the message.</param>
        /// <param name="action">Action to perform.</param>
        /// <param name="flags">Message flags.</param>
        /// <param name="keywords">Specifies list of flags as strings.</param>
        public void SetMessageFlags(int sequenceNumber, ImapFlagAction action, ImapMessageFlags flags, params string[] keywords)
        {
            // Wraps the single sequence number in a message set so that every flag change goes
            // through the set-based overload.
            this.SetMessageFlags(ImapMessageSet.FromSingle(sequenceNumber), action, flags, keywords);
        }
        /// <summary>
        /// Sets messages flags.
        /// </summary>
        /// <param name="uniqueId">Unique identifier of the message.</param>
        /// <param name="action">Action to perform.</param>
        /// <param name="flags">Message flags.</param>
        /// <param name="keywords">Specifies list of flags as strings.</param>
        public void SetMessageFlags(string uniqueId, ImapFlagAction action, ImapMessageFlags flags, params string[] keywords)
        {
            // Same as the sequence-number overload, but the message is identified by its unique
            // id.
            this.SetMessageFlags(ImapMessageSet.FromSingle(uniqueId), action, flags, keywords);
        }

        #endregion

        #region DeleteMessage

        /// <summary>
        /// Deletes a message.
        /// </summary>
        /// <param name="sequenceNumber">Sequence number of the message.</param>
        public void DeleteMessage(int sequenceNumber)
        {
            // Deleting only adds the Deleted flag. It calls SetMessageFlagsCore directly with no
            // keywords, so the message stays in the folder until a purge.
            this.SetMessageFlagsInternal(ImapMessageSet.FromSingle(sequenceNumber), ImapFlagAction.Add, ImapMessageFlags.Deleted, null);
        }
        /// <summary>
        /// Deletes a message.
        /// </summary>
        /// <param name="uniqueId">Unique identifier of the message.</param>
        public void DeleteMessage(string uniqueId)
        {
            this.SetMessageFlagsInternal(ImapMessageSet.FromSingle(uniqueId), ImapFlagAction.Add, ImapMessageFlags.Deleted, null);
        }

        #endregion

        #region UndeleteMessage

        /// <summary>
        /// Undeletes a message.
        /// </summary>
        /// <param name="sequenceNumber">Sequence number of the message.</param>
        public void UndeleteMessage(int sequenceNumber)
        {
            // Undeleting removes the Deleted flag. This only helps before a purge has removed the
            // message.
            this.SetMessageFlagsInternal(ImapMessageSet.FromSingle(sequenceNumber), ImapFlagAction.Remove, ImapMessageFlags.Deleted, null);
        }
        /// <summary>
        /// Undeletes a message.
        /// </summary>
        /// <param name="uniqueId">Unique identifier of the message.</param>
        public void UndeleteMessage(string uniqueId)
        {
            this.SetMessageFlagsInternal(ImapMessageSet.FromSingle(uniqueId), ImapFlagAction.Remove, ImapMessageFlags.Deleted, null);
        }

        #endregion

        #region CopyMessage

        /// <summary>
        /// Copies message to the specific folder.
        /// </summary>
        /// <param name="sequenceNumber">Sequence number of the message.</param>
        /// <param name="destinationFolder">Destination folder of new message.</param>
        /// <returns>An object containing copy operation results.</returns>
        /// <remarks>If you want to check if this method is supported by server and/or enabled, see
        /// <see cref="M:AlsaVia.Net.Imap.EnabledExtensions"/>
        /// property and <see cref="M:AlsaVia.Net.Imap.SupportedExtensions"/> property.</remarks>
        public ImapCopyResult CopyMessage(int sequenceNumber, string destinationFolder)
        {
            // Builds a one-message set and delegates, so single-message and multi-message copies
            // share one code path.
            return this.CopyMessage(ImapMessageSet.FromSingle(sequenceNumber), destinationFolder);
        }
        /// <summary>
        /// Copies message to the specific folder.
        /// </summary>
        /// <param name="uniqueId">Unique identifier of the message.</param>
        /// <param name="destinationFolder">Destination folder of new message.</param>
        /// <returns>An object containing copy operation results.</returns>
        /// <remarks>If you want to check if this method is supported by server and/or enabled, see
        /// <see cref="M:AlsaVia.Net.Imap.EnabledExtensions"/>
        /// property and <see cref="M:AlsaVia.Net.Imap.SupportedExtensions"/> property.</remarks>
        public ImapCopyResult CopyMessage(string uniqueId, string destinationFolder)
        {
            return this.CopyMessage(ImapMessageSet.FromSingle(uniqueId), destinationFolder);
        }

        #endregion

        #endregion

        #region Asynchronous operations

        // Runs the synchronous implementation that belongs to the given asynchronous method.
        private static object InvokeMethod(object client, Enum method, object[] args)
        {
            // The cast must succeed because the task and Begin paths only ever pass this class as
            // the client.
            Imap imap = (Imap)client;

            // Each case unpacks args by position. The order and types must match the object arrays
            // built by the matching Begin or Async method, or the casts throw
            // InvalidCastException.
            switch ((ImapCommand)method)
            {
                case ImapCommand.ExecuteCommand:
                    return imap.SendCommandSafely((string)args[0], (object[])args[1]);
                case ImapCommand.Connect:
                    // The port reaching this point has already been defaulted and range-checked,
                    // so ConnectSession (Connect's licence check, then ConnectCore) never sees zero.
                    return imap.ConnectSession((string)args[0], (int)args[1], (TlsParameters)args[2], (SslMode)(ImapSecurity)args[3]);
                case ImapCommand.Disconnect:
                    return imap.Disconnect();
                case ImapCommand.Secure:
                    imap.SecureConnection((TlsParameters)args[0]);
                    return null;
                case ImapCommand.Login:
                    imap.LoginWithMethod((ImapAuthentication)args[0]);
                    return null;
                case ImapCommand.LoginGssApi:
                    imap.LoginInternal((GssApiProvider)args[0]);
                    return null;
                case ImapCommand.LoginPassword:
                    // For token login args[0] is null and args[1] holds the token, because the
                    // token overloads reuse the password slot.
                    imap.LoginInternal((string)args[0], (string)args[1], (ImapAuthentication)args[2]);
                    return null;
                case ImapCommand.CheckForUpdates:
                    return imap.CheckForUpdatesInternal((int)args[0]);
                case ImapCommand.FolderExists:
                    return imap.FolderExistsInternal((string)args[0]);
                case ImapCommand.GetFolderList:
                    return imap.GetFolderListInternal((string)args[0], (ImapFolderListMode)args[1], (bool)args[2]);
                case ImapCommand.UnselectFolder:
                    imap.UnselectFolderInternal((bool)args[0]);
                    return null;
                case ImapCommand.SelectFolder:
                    imap.SelectFolderInternal((string)args[0], (bool)args[1]);
                    return null;
                case ImapCommand.GetFolderInfo:
                    return imap.GetFolderInfoInternal((string)args[0]);
                case ImapCommand.Purge:
                    imap.PurgeInternal(null);
                    return null;
                case ImapCommand.PurgeMessageSet:
                    imap.PurgeInternal((ImapMessageSet)args[0]);
                    return null;
                case ImapCommand.Search:
                    return imap.SearchInternal((ImapMessageSet)args[0], (ImapListFields)args[1], (ImapSearchParameter[])args[2]);
                case ImapCommand.SetMessageFlags:
                    imap.SetMessageFlagsInternal((ImapMessageSet)args[0], (ImapFlagAction)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                    return null;
                case ImapCommand.CopyMessage:
                    return imap.CopyMessageInternal((ImapMessageSet)args[0], (string)args[1]);
                case ImapCommand.StoreMimeMessage:
                    // The Store cases all overload StoreMessageCore. The cast types in each case
                    // select the overload, so the arity of each args array must stay as it is.
                    return imap.StoreMessageCore((string)args[0], (AlsaVia.Mime.MimeMessage)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                case ImapCommand.StoreMailMessage:
                    return imap.StoreMessageCore((string)args[0], (AlsaVia.Mail.MailMessage)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                case ImapCommand.StoreTextMessage:
                    return imap.StoreMessageCore((string)args[0], (string)args[1], (string)args[2], (string)args[3], (string)args[4], (ImapMessageFlags)args[5], (string[])args[6]);
                case ImapCommand.StoreStreamMessage:
                    return imap.StoreMessageCore((string)args[0], (Stream)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                case ImapCommand.StoreStreamMessageWithDate:
                    return imap.StoreRawMessageCore((string)args[0], (Stream)args[1], (ImapMessageFlags)args[2], (AlsaVia.Mime.Headers.MailDateTime)args[3], (string[])args[4]);
                case ImapCommand.StoreFileMessage:
                    return imap.StoreMessageCore((string)args[0], (string)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                case ImapCommand.SendCommand:
                    imap.SendCommandCore((string)args[0], (object[])args[1]);
                    return null;
                case ImapCommand.ReadResponse:
                    return imap.ReadResponseCore();
                case ImapCommand.RequestCheckpoint:
                    imap.RequestCheckpointInternal();
                    return null;
                case ImapCommand.DeleteMessage:
                    imap.SetMessageFlagsInternal((ImapMessageSet)args[0], (ImapFlagAction)args[1], (ImapMessageFlags)args[2], null);
                    return null;
                default:
                    // This is reached only if an ImapCommand value is added without a matching
                    // case here.
                    throw new InvalidOperationException("Invalid asynchronous method.");
            }
        }


        #region Connect

        internal IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
        {
            return this.BeginConnectCore(serverName, serverPort, null, ImapSecurity.Unsecure, callback, state);
        }

        internal IAsyncResult BeginConnect(string serverName, int serverPort, TlsParameters parameters, ImapSecurity security, AsyncCallback callback, object state)
        {
            return this.BeginConnectCore(serverName, serverPort, parameters, security, callback, state);
        }

        internal IAsyncResult BeginConnect(string serverName, SslMode security, AsyncCallback callback, object state)
        {
            // Port zero means "use the default port of the mode." The SslMode value is cast to
            // ImapSecurity, so the numeric values of the two enums must line up.
            return this.BeginConnectCore(serverName, 0, null, (ImapSecurity)security, callback, state);
        }

        /// <summary>
        /// Connects to the server asynchronously using the default port of the specified security mode.
        /// </summary>
        /// <param name="serverName">Host name of the server.</param>
        /// <param name="security">Security mode.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task returning the server greeting.</returns>
        public Task<string> ConnectAsync(string serverName, SslMode security, object state = null)
        {
            // Passing port zero makes ConnectAsyncCore pick DefaultImplicitSslPort for Implicit
            // and DefaultPort for any other mode.
            return this.ConnectAsyncCore(serverName, 0, null, (ImapSecurity)security, state);
        }

        internal IAsyncResult BeginConnect(string serverName, int serverPort, SslMode security, AsyncCallback callback, object state)
        {
            return this.BeginConnectCore(serverName, serverPort, null, (ImapSecurity)security, callback, state);
        }

        /// <summary>
        /// Connects to the server asynchronously.
        /// </summary>
        /// <param name="serverName">Host name of the server.</param>
        /// <param name="serverPort">Port of the server. Zero means the default port of the security mode.</param>
        /// <param name="security">Security mode.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task returning the server greeting.</returns>
        public Task<string> ConnectAsync(string serverName, int serverPort, SslMode security, object state = null)
        {
            return this.ConnectAsyncCore(serverName, serverPort, null, (ImapSecurity)security, state);
        }

        internal string EndConnect(IAsyncResult asyncResult)
        {
            return this.EndConnectCore(asyncResult, "Connect");
        }

        /// <summary>
        /// The checks run in the calling thread, so bad arguments throw immediately instead of
        /// surfacing later through End or the task.
        /// </summary>
        internal IAsyncResult BeginConnectCore(string serverName, int serverPort, TlsParameters parameters, ImapSecurity security, AsyncCallback callback, object state)
        {
            if (serverName == null)
                throw new ArgumentNullException("serverName");

            // The name is trimmed before the empty check and host validation, so a value of spaces
            // only counts as empty.
            serverName = serverName.Trim();
            if (serverName.Length == 0)
                throw new ArgumentException("Hostname cannot be empty.", "serverName");

            // Zero is replaced before the range check below, which is why zero is accepted while
            // other values below 1 are rejected.
            if (serverPort == 0)
            {
                if (security != ImapSecurity.Implicit)
                    serverPort = DefaultPort;
                else
                    serverPort = DefaultImplicitSslPort;
            }

            if (!ProxySocket.IsValidHost(serverName))
                throw new ArgumentException("Hostname is invalid.", "serverName");

            // Valid TCP ports are 1 to 65535. For example, 0 becomes the default port, but -5 or
            // 70000 throw.
            if (serverPort < 1 || serverPort > 65535)
                throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");

            return BeginOperation(false, this, ImapCommand.Connect, callback, state, new object[] { serverName, serverPort, parameters, security });
        }

        /// <summary>
        /// This repeats the validation of BeginConnectCore. Keep both in step so the task API and
        /// the Begin API accept the same input.
        /// </summary>
        internal Task<string> ConnectAsyncCore(string serverName, int serverPort, TlsParameters parameters, ImapSecurity security, object state = null)
        {
            if (serverName == null)
                throw new ArgumentNullException("serverName");

            serverName = serverName.Trim();
            if (serverName.Length == 0)
                throw new ArgumentException("Hostname cannot be empty.", "serverName");

            if (serverPort == 0)
            {
                if (security != ImapSecurity.Implicit)
                    serverPort = DefaultPort;
                else
                    serverPort = DefaultImplicitSslPort;
            }

            if (!ProxySocket.IsValidHost(serverName))
                throw new ArgumentException("Hostname is invalid.", "serverName");

            if (serverPort < 1 || serverPort > 65535)
                throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");

            return StartTask<string>(this, ImapCommand.Connect, state, new object[] { serverName, serverPort, parameters, security });
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        private string EndConnectCore(IAsyncResult asyncResult, string methodName)
        {
            // Only an IAsyncResult started as Connect is accepted here. The method name is passed
            // along for the error raised when it does not match.
            return (string)EndOperation(asyncResult, this, methodName, new Enum[] { ImapCommand.Connect });
        }

        #endregion

        #region Disconnect

        internal IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
        {
            return BeginOperation(false, this, ImapCommand.Disconnect, callback, state, new object[0]);
        }

        /// <summary>
        /// Disconnects from the server asynchronously.
        /// </summary>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task returning the server response.</returns>
        public Task<string> DisconnectAsync(object state = null)
        {
            return StartTask<string>(this, ImapCommand.Disconnect, state, new object[0]);
        }

        internal string EndDisconnect(IAsyncResult asyncResult)
        {
            return (string)EndOperation(asyncResult, this, "Disconnect", new Enum[] { ImapCommand.Disconnect });
        }

        #endregion

        #region Secure

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal IAsyncResult BeginSecure(TlsParameters parameters, AsyncCallback callback, object state)
        {
            return BeginOperation(false, this, ImapCommand.Secure, callback, state, new object[] { parameters });
        }

        internal IAsyncResult BeginSecure(AsyncCallback callback, object state)
        {
            // Null parameters let SecureConnection use its default TLS settings.
            return BeginOperation(false, this, ImapCommand.Secure, callback, state, new object[] { null });
        }

        /// <summary>
        /// Secures the connection asynchronously.
        /// </summary>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task representing the operation.</returns>
        public Task SecureAsync(object state = null)
        {
            return StartTask<object>(this, ImapCommand.Secure, state, new object[] { null });
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void EndSecure(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, this, "Secure", new Enum[] { ImapCommand.Secure });
        }

        #endregion

        #region Login

        internal IAsyncResult BeginLogin(ImapAuthentication method, AsyncCallback callback, object state)
        {
            return BeginOperation(false, this, ImapCommand.Login, callback, state, new object[] { method });
        }

        /// <summary>
        /// Authenticates the session asynchronously using the specified method.
        /// </summary>
        /// <param name="method">Authentication method.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task representing the operation.</returns>
        public Task LoginAsync(ImapAuthentication method, object state = null)
        {
            return StartTask<object>(this, ImapCommand.Login, state, new object[] { method });
        }

        internal IAsyncResult BeginLogin(GssApiProvider provider, AsyncCallback callback, object state)
        {
            return BeginOperation(false, this, ImapCommand.LoginGssApi, callback, state, new object[] { provider });
        }

        /// <summary>
        /// Authenticates the session asynchronously using the specified GSSAPI provider.
        /// </summary>
        /// <param name="provider">GSSAPI provider.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task representing the operation.</returns>
        public Task LoginAsync(GssApiProvider provider, object state = null)
        {
            return StartTask<object>(this, ImapCommand.LoginGssApi, state, new object[] { provider });
        }

        internal IAsyncResult BeginLogin(string userName, string password, ImapAuthentication method, AsyncCallback callback, object state)
        {
            // User name and password are rejected when null, empty or whitespace only. The trimmed
            // values are only tested; the untrimmed strings are sent.
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName.Trim().Length == 0)
                throw new ArgumentException("String cannot have zero length.", "userName");
            if (password == null)
                throw new ArgumentNullException("password");
            if (password.Trim().Length == 0)
                throw new ArgumentException("String cannot have zero length.", "password");

            return BeginOperation(false, this, ImapCommand.LoginPassword, callback, state, new object[] { userName, password, method });
        }

        /// <summary>
        /// Authenticates the session asynchronously using user name and password.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <param name="method">Authentication method.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task representing the operation.</returns>
        public Task LoginAsync(string userName, string password, ImapAuthentication method, object state = null)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userName.Trim().Length == 0)
                throw new ArgumentException("String cannot have zero length.", "userName");
            if (password == null)
                throw new ArgumentNullException("password");
            if (password.Trim().Length == 0)
                throw new ArgumentException("String cannot have zero length.", "password");

            return StartTask<object>(this, ImapCommand.LoginPassword, state, new object[] { userName, password, method });
        }

        internal IAsyncResult BeginLogin(string token, ImapAuthentication method, AsyncCallback callback, object state)
        {
            if (token == null)
                throw new ArgumentNullException("token");
            if (token.Trim().Length == 0)
                throw new ArgumentException("String cannot have zero length.", "token");
            // Only OAuth20 is treated as token-based. Any other method throws ImapException with
            // OperationFailure before anything is started.
            if (method != ImapAuthentication.OAuth20)
                throw new ImapException(string.Format("Authentication method {0} is not token-based.", method), ImapExceptionStatus.OperationFailure);

            // A null user name in the first slot is what marks this as token login inside
            // LoginInternal.
            return BeginOperation(false, this, ImapCommand.LoginPassword, callback, state, new object[] { null, token, method });
        }

        /// <summary>
        /// Authenticates the session asynchronously using an access token.
        /// </summary>
        /// <param name="token">Access token.</param>
        /// <param name="method">Token-based authentication method.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task representing the operation.</returns>
        public Task LoginAsync(string token, ImapAuthentication method, object state = null)
        {
            if (token == null)
                throw new ArgumentNullException("token");
            if (token.Trim().Length == 0)
                throw new ArgumentException("String cannot have zero length.", "token");
            if (method != ImapAuthentication.OAuth20)
                throw new ImapException(string.Format("Authentication method {0} is not token-based.", method), ImapExceptionStatus.OperationFailure);

            return StartTask<object>(this, ImapCommand.LoginPassword, state, new object[] { null, token, method });
        }

        internal void EndLogin(IAsyncResult asyncResult)
        {
            // One End method serves all three login variants, so any of the three method kinds is
            // accepted.
            EndOperation(asyncResult, this, "Login", new Enum[] { ImapCommand.Login, ImapCommand.LoginGssApi, ImapCommand.LoginPassword });
        }

        #endregion

        #region CheckForUpdates

        internal IAsyncResult BeginCheckForUpdates(int duration, AsyncCallback callback, object state)
        {
            // Durations below 1 are rejected; the overloads without a duration use 1.
            if (duration < 1)
                throw new ArgumentOutOfRangeException("duration", duration, "Argument is out of range of valid values.");

            return BeginOperation(false, this, ImapCommand.CheckForUpdates, callback, state, new object[] { duration });
        }

        /// <summary>
        /// Checks for updates of the current folder asynchronously.
        /// </summary>
        /// <param name="duration">Duration of the check.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task returning a value indicating whether updates were found.</returns>
        public Task<bool> CheckForUpdatesAsync(int duration, object state = null)
        {
            if (duration < 1)
                throw new ArgumentOutOfRangeException("duration", duration, "Argument is out of range of valid values.");

            return StartTask<bool>(this, ImapCommand.CheckForUpdates, state, new object[] { duration });
        }

        internal IAsyncResult BeginCheckForUpdates(AsyncCallback callback, object state)
        {
            return this.BeginCheckForUpdates(1, callback, state);
        }

        /// <summary>
        /// Checks for updates of the current folder asynchronously.
        /// </summary>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task returning a value indicating whether updates were found.</returns>
        public Task<bool> CheckForUpdatesAsync(object state = null)
        {
            return this.CheckForUpdatesAsync(1, state);
        }

        internal bool EndCheckForUpdates(IAsyncResult asyncResult)
        {
            return (bool)EndOperation(asyncResult, this, "CheckForUpdates", new Enum[] { ImapCommand.CheckForUpdates });
        }

        #endregion

        #region FolderExists

        internal IAsyncResult BeginFolderExists(string folder, AsyncCallback callback, object state)
        {
            // A null folder is allowed through. A name containing any character of
            // FolderFilterArgs is refused, because it would be read as a list pattern.
            if (folder != null && folder.IndexOfAny(WildcardChars) >= 0)
                throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");

            return BeginOperation(false, this, ImapCommand.FolderExists, callback, state, new object[] { folder });
        }

        /// <summary>
        /// Checks asynchronously whether the specified folder exists.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task returning a value indicating whether the folder exists.</returns>
        public Task<bool> FolderExistsAsync(string folder, object state = null)
        {
            if (folder != null && folder.IndexOfAny(WildcardChars) >= 0)
                throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");

            return StartTask<bool>(this, ImapCommand.FolderExists, state, new object[] { folder });
        }

        internal bool EndFolderExists(IAsyncResult asyncResult)
        {
            return (bool)EndOperation(asyncResult, this, "FolderExists", new Enum[] { ImapCommand.FolderExists });
        }

        #endregion

        #region GetFolderList

        internal IAsyncResult BeginGetFolderList(string folder, ImapFolderListMode mode, bool recursive, AsyncCallback callback, object state)
        {
            return BeginOperation(false, this, ImapCommand.GetFolderList, callback, state, new object[] { folder, mode, recursive });
        }

        /// <summary>
        /// Gets the list of folders asynchronously.
        /// </summary>
        /// <param name="folder">Parent folder.</param>
        /// <param name="mode">Listing mode.</param>
        /// <param name="recursive">Specifies whether subfolders are listed too.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task returning the folder collection.</returns>
        public Task<ImapFolderCollection> GetFolderListAsync(string folder, ImapFolderListMode mode, bool recursive, object state = null)
        {
            return StartTask<ImapFolderCollection>(this, ImapCommand.GetFolderList, state, new object[] { folder, mode, recursive });
        }

        internal ImapFolderCollection EndGetFolderList(IAsyncResult asyncResult)
        {
            return (ImapFolderCollection)EndOperation(asyncResult, this, "GetFolderList", new Enum[] { ImapCommand.GetFolderList });
        }

        #endregion

        #region UnselectFolder

        internal IAsyncResult BeginUnselectFolder(bool purge, AsyncCallback callback, object state)
        {
            return BeginOperation(false, this, ImapCommand.UnselectFolder, callback, state, new object[] { purge });
        }

        #endregion

        #endregion

        #endregion

        #region Properties

        /// <summary>

        /// <summary>
        /// Gets or sets value indicating proxy settings.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="value"/> is null.</exception>
        /// <exception cref="T:System.InvalidOperationException">An asynchronous operation has not ended yet,
        /// or client is still attached to the server which prevents you from changing this property value.</exception>
        public NetProxy Proxy
        {
            [DebuggerStepThrough]
            get
            {
                // The default NetProxy is created lazily under the lock. If SetSocketFactory
                // installed a factory that is not a NetProxy, the "as" cast makes this getter return
                // null.
                lock (this.syncRoot)
                    return (this.socketFactory == null) ?
                        (this.socketFactory = new NetProxy()) as NetProxy : this.socketFactory as NetProxy;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // Setters follow the order CheckChange, assign, OnMethodCompleted. Keep that
                // sequence when adding settable properties.
                this.LockOperation();
                this.socketFactory = value;
                this.UnlockOperation();
            }
        }

        /// <summary>
        /// Sets a custom socket factory to serve as a proxy.
        /// </summary>
        /// <param name="factory">Proxy factory to be set. This value can be null.</param>
        /// <exception cref="T:System.InvalidOperationException">An asynchronous operation has not ended yet,
        /// or client is still attached to the server which prevents you from changing this property value.</exception>
        public void SetSocketFactory(ISocketFactory factory)
        {
            this.LockOperation();
            // Null is accepted here. The Proxy getter then creates a fresh NetProxy on its next read.
            this.socketFactory = factory;
            this.UnlockOperation();
        }

        /// <summary>

        /// <summary>
        /// Obsolete. Use <see cref="M:AlsaVia.Net.Imap.Settings"/> property instead.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">Trying to set value of this property when new API is already used.</exception>
        public ImapOptions Options
        {
            [DebuggerStepThrough]
            get
            {
                return this.settings.GetOptions();
            }
            set
            {
                // Assigning Settings increments usageCount. Once it exceeds 1, the old Options
                // setter refuses to run, so the two APIs are not mixed.
                if (this.settings.usageCount > 1)
                    throw new InvalidOperationException("Invalid call of old API. Use the Settings properties instead.");

                this.LockOperation();

                this.settings.SetOptions(value);

                this.UnlockOperation();
            }
        }
        /// <summary>

        /// <summary>

        // What 017's base (ClientConnector, built nowhere) checked before the reads below: no
        // operation runs and the client is connected (the exceptions their documentation names).
        private void EnsureNotBusy()
        {
            if (this.isBusy)
                throw new ImapException("Another operation is pending.", ImapExceptionStatus.Pending);
            this.EnsureConnected();
        }

        /// <summary>
        /// Gets IMAP extensions available on server.
        /// </summary>
        /// <returns>A value indicating IMAP extensions supported by server.</returns>
        /// <exception cref="T:System.InvalidOperationException">Client is disconnected.</exception>
        public ImapExtensions SupportedExtensions
        {
            [DebuggerStepThrough]
            get
            {
                lock (this.syncRoot)
                {
                    this.EnsureNotBusy();

                    return this.serverExtensions;
                }
            }
        }
        /// <summary>
        /// Gets or sets IMAP extensions enabled for current session. Value of this property is taken into account while
        /// sending commands.
        /// </summary>
        /// <returns>A value indicating IMAP extensions supported by server.</returns>
        public ImapExtensions EnabledExtensions
        {
            [DebuggerStepThrough]
            get
            {
                return this.enabledExtensions;
            }
            set
            {
                this.LockOperation();

                this.enabledExtensions = value;

                this.UnlockOperation();
            }
        }

        /// <summary>
        /// Gets supported authentication methods.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">Client is disconnected.</exception>
        public ImapAuthentication[] GetSupportedAuthenticationMethods()
        {
            lock (this.syncRoot)
            {
                this.EnsureNotBusy();

                // The stored array itself is returned, not a copy, so callers can see and change
                // the client's own list.
                return this.supportedAuthentications;
            }
        }

        /// <summary>
        /// Gets a value indicating whether client connection is encrypted.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">Client is disconnected.</exception>
        public bool IsSecured
        {
            [DebuggerStepThrough]
            get
            {
                lock (this.syncRoot)
                {
                    this.EnsureNotBusy();

                    return this.isTlsActive;
                }
            }
        }


        /// <summary>
        /// Gets TLS socket information.
        /// </summary>
        /// <returns>Information about TLS socket used to communicate with server. Returns null if client is disconnected, or
        /// plain (not encrypted) connection is used.</returns>
        /// <exception cref="T:System.InvalidOperationException">Client is disconnected.</exception>
        public TlsSocket TlsSocket
        {
            [DebuggerStepThrough]
            get
            {
                lock (this.syncRoot)
                {
                    this.EnsureNotBusy();

                    // This comes from the connection. Per the summary above, it is null when the
                    // connection is not encrypted.
                    return this.connection.SecureSocket;
                }
            }
        }

        /// <summary>

        /// <summary>
        /// Gets or sets value indicating duration before abort timeout occurs when thread executing asynchronous request is aborted.
        /// Minimum value is 1000.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">An asynchronous operation has not ended yet,
        /// or client is still attached to the server which prevents you from changing this property value.</exception>
        public int AbortTimeout
        {
            get
            {
                return this.abortTimeout;
            }
            set
            {
                // There is no rejection here, only a floor: for example, 0 or -3 becomes 1000.
                if (value < 1000)
                    value = 1000;

                this.LockOperation();

                this.abortTimeout = value;

                this.UnlockOperation();
            }
        }

        /// <summary>
        /// Gets value indicating current IMAP client state.
        /// </summary>
        public ImapState State
        {
            [DebuggerStepThrough]
            get
            {
                // This is read without the lock or the busy check, so it can be polled while an
                // operation is running.
                return this.state;
            }
        }

        /// <summary>
        /// The <see cref="P:AlsaVia.Imap.LocalEndPoint"/> property gets the IPEndPoint that the connector uses to send and receive data.
        /// </summary>
        public EndPoint LocalEndPoint
        {
            [DebuggerStepThrough]
            get
            {
                lock (this.syncRoot)
                {
                    this.EnsureNotBusy();

                    return this.connection.LocalEndPoint;
                }
            }
        }

        /// <summary>
        /// The <see cref="P:AlsaVia.Imap.RemoteEndPoint"/> property gets the IPEndPoint that the connector uses to send and receive data.
        /// </summary>
        public EndPoint RemoteEndPoint
        {
            [DebuggerStepThrough]
            get
            {
                lock (this.syncRoot)
                {
                    this.EnsureNotBusy();

                    return this.connection.RemoteEndPoint;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether client is connected to the server.
        /// </summary>
        public bool Connected
        {
            [DebuggerStepThrough]
            get
            {
                // This is read without EnsureNotBusy, so it is usable during a background
                // operation.
                return this.isConnected;
            }
        }
        /// <summary>
        /// Gets a value indicating whether current session is authenticated to the server.
        /// </summary>
        public bool Authenticated
        {
            [DebuggerStepThrough]
            get { return this.isAuthenticated; }
        }
        /// <summary>
        /// Gets a value indicating whether server denies access to the cleartext authentication unless connection is secured.
        /// You must connect to the server using implicit/explicit SSL/TLS to be able to use password-based authentication.
        /// </summary>
        public bool ClearTextLoginDisabled
        {
            [DebuggerStepThrough]
            get
            {
                return this.loginDisabled;
            }
        }
        /// <summary>
        /// Gets a value indicating whether IMAP client is busy executing long-running communication with IMAP server.
        /// </summary>
        public bool IsBusy
        {
            [DebuggerStepThrough]
            get { return this.isBusy; }
        }
        /// <summary>
        /// The <see cref="P:AlsaVia.Imap.Version"/> property gets current assembly version.
        /// </summary>
        public static Version Version
        {
            [DebuggerStepThrough]
            get
            {
                // This is the assembly version, shared by all instances.
                return PathUtilities.GetTypeVersion(typeof(Imap));
            }
        }

        #endregion
    }
}
