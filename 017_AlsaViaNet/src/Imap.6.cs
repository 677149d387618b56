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
using AlsaVia.Text;
using System.Net.Sockets;
using System.Security.Authentication;
using AlsaVia.Connection;
using AlsaVia;

namespace AlsaVia.Net
{
    public partial class Imap : AlsaVia.Net.ClientConnector, TlsSocketContainer, IDisposable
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
            this.SetMessageFlags(ImapMessageSet.CreateFromSequenceNumber(sequenceNumber), action, flags, keywords);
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
            this.SetMessageFlags(ImapMessageSet.CreateFromUniqueId(uniqueId), action, flags, keywords);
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
            this.SetMessageFlagsCore(ImapMessageSet.CreateFromSequenceNumber(sequenceNumber), ImapFlagAction.Add, ImapMessageFlags.Deleted, null);
        }
        /// <summary>
        /// Deletes a message.
        /// </summary>
        /// <param name="uniqueId">Unique identifier of the message.</param>
        public void DeleteMessage(string uniqueId)
        {
            this.SetMessageFlagsCore(ImapMessageSet.CreateFromUniqueId(uniqueId), ImapFlagAction.Add, ImapMessageFlags.Deleted, null);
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
            this.SetMessageFlagsCore(ImapMessageSet.CreateFromSequenceNumber(sequenceNumber), ImapFlagAction.Remove, ImapMessageFlags.Deleted, null);
        }
        /// <summary>
        /// Undeletes a message.
        /// </summary>
        /// <param name="uniqueId">Unique identifier of the message.</param>
        public void UndeleteMessage(string uniqueId)
        {
            this.SetMessageFlagsCore(ImapMessageSet.CreateFromUniqueId(uniqueId), ImapFlagAction.Remove, ImapMessageFlags.Deleted, null);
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
            return this.CopyMessage(ImapMessageSet.CreateFromSequenceNumber(sequenceNumber), destinationFolder);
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
            return this.CopyMessage(ImapMessageSet.CreateFromUniqueId(uniqueId), destinationFolder);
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
            switch ((AsyncMethod)method)
            {
                case AsyncMethod.ExecuteCommand:
                    return imap.ExecuteCommandCore((string)args[0], (object[])args[1]);
                case AsyncMethod.Connect:
                    // The port reaching this point has already been defaulted and range-checked,
                    // so ConnectCore never sees zero.
                    return imap.ConnectCore((string)args[0], (int)args[1], (TlsParameters)args[2], (ImapSecurity)args[3]);
                case AsyncMethod.Disconnect:
                    return imap.DisconnectCore();
                case AsyncMethod.Secure:
                    imap.SecureCore((TlsParameters)args[0]);
                    return null;
                case AsyncMethod.Login:
                    imap.LoginCore((ImapAuthentication)args[0]);
                    return null;
                case AsyncMethod.LoginGssApi:
                    imap.LoginCore((GssApiProvider)args[0]);
                    return null;
                case AsyncMethod.LoginPassword:
                    // For token login args[0] is null and args[1] holds the token, because the
                    // token overloads reuse the password slot.
                    imap.LoginCore((string)args[0], (string)args[1], (ImapAuthentication)args[2]);
                    return null;
                case AsyncMethod.CheckForUpdates:
                    return imap.CheckForUpdatesCore((int)args[0]);
                case AsyncMethod.FolderExists:
                    return imap.FolderExistsCore((string)args[0]);
                case AsyncMethod.GetFolderList:
                    return imap.GetFolderListCore((string)args[0], (ImapFolderListMode)args[1], (bool)args[2]);
                case AsyncMethod.UnselectFolder:
                    imap.UnselectFolderCore((bool)args[0]);
                    return null;
                case AsyncMethod.SelectFolder:
                    imap.SelectFolderCore((string)args[0], (bool)args[1]);
                    return null;
                case AsyncMethod.GetFolderInfo:
                    return imap.GetFolderInfoCore((string)args[0]);
                case AsyncMethod.Purge:
                    imap.PurgeCore();
                    return null;
                case AsyncMethod.PurgeMessageSet:
                    imap.PurgeCore((ImapMessageSet)args[0]);
                    return null;
                case AsyncMethod.Search:
                    return imap.SearchCore((ImapMessageSet)args[0], (ImapListFields)args[1], (ImapSearchParameter[])args[2]);
                case AsyncMethod.SetMessageFlags:
                    imap.SetMessageFlagsCore((ImapMessageSet)args[0], (ImapFlagAction)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                    return null;
                case AsyncMethod.CopyMessage:
                    return imap.CopyMessageCore((ImapMessageSet)args[0], (string)args[1]);
                case AsyncMethod.StoreMimeMessage:
                    // The Store cases all overload StoreMessageCore. The cast types in each case
                    // select the overload, so the arity of each args array must stay as it is.
                    return imap.StoreMessageCore((string)args[0], (AlsaVia.Mime.MimeMessage)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                case AsyncMethod.StoreMailMessage:
                    return imap.StoreMessageCore((string)args[0], (AlsaVia.Mail.MailMessage)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                case AsyncMethod.StoreTextMessage:
                    return imap.StoreMessageCore((string)args[0], (string)args[1], (string)args[2], (string)args[3], (string)args[4], (ImapMessageFlags)args[5], (string[])args[6]);
                case AsyncMethod.StoreStreamMessage:
                    return imap.StoreMessageCore((string)args[0], (Stream)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                case AsyncMethod.StoreStreamMessageWithDate:
                    return imap.StoreMessageWithDateCore((string)args[0], (Stream)args[1], (ImapMessageFlags)args[2], (AlsaVia.Mime.Headers.MailDateTime)args[3], (string[])args[4]);
                case AsyncMethod.StoreFileMessage:
                    return imap.StoreMessageCore((string)args[0], (string)args[1], (ImapMessageFlags)args[2], (string[])args[3]);
                case AsyncMethod.SendCommand:
                    imap.SendCommandCore((string)args[0], (object[])args[1]);
                    return null;
                case AsyncMethod.ReadResponse:
                    return imap.ReadResponseCore();
                case AsyncMethod.GetMessageRange:
                    return imap.GetMessageCore((int)args[0], (Stream)args[1], (long)args[2], (int)args[3]);
                case AsyncMethod.GetMessageRangeById:
                    return imap.GetMessageCore((string)args[0], (Stream)args[1], (long)args[2], (int)args[3]);
                case AsyncMethod.GetMessageFileRange:
                    return imap.GetMessageCore((int)args[0], (string)args[1], (long)args[2], (int)args[3]);
                case AsyncMethod.GetMessageFileRangeById:
                    return imap.GetMessageCore((string)args[0], (string)args[1], (long)args[2], (int)args[3]);
                case AsyncMethod.GetMessageFile:
                    return imap.GetMessageCore((int)args[0], (string)args[1]);
                case AsyncMethod.GetMessageFileById:
                    return imap.GetMessageCore((string)args[0], (string)args[1]);
                case AsyncMethod.GetMailMessage:
                    return imap.GetMailMessageCore((int)args[0]);
                case AsyncMethod.GetMailMessageById:
                    return imap.GetMailMessageCore((string)args[0]);
                case AsyncMethod.GetMimeMessage:
                    return imap.GetMimeMessageCore((int)args[0]);
                case AsyncMethod.GetMimeMessageById:
                    return imap.GetMimeMessageCore((string)args[0]);
                case AsyncMethod.GetMessageHeaders:
                    return imap.GetMessageHeadersCore((int)args[0], (Stream)args[1]);
                case AsyncMethod.GetMessageHeadersById:
                    return imap.GetMessageHeadersCore((string)args[0], (Stream)args[1]);
                case AsyncMethod.GetMessagePart:
                    return imap.GetMessagePartCore((ImapMessageSet)args[0], (string)args[1], (Stream)args[2], (bool)args[3]);
                case AsyncMethod.GetMessageList:
                    return imap.GetMessageListCore((ImapMessageSet)args[0], (ImapListFields)args[1]);
                case AsyncMethod.GetMessageInfo:
                    return imap.GetMessageInfoCore((int)args[0], (ImapListFields)args[1]);
                case AsyncMethod.GetMessageInfoById:
                    return imap.GetMessageInfoCore((string)args[0], (ImapListFields)args[1]);
                default:
                    // This is reached only if an AsyncMethod value is added without a matching
                    // case here.
                    throw new InvalidOperationException("Invalid asynchronous method.");
            }
        }

        // Starts an asynchronous method and exposes its completion as a task.
        private static Task<TResult> StartTask<TResult, TInnerResult>(Imap client, AsyncMethod method, ResultConverter<TResult, TInnerResult> converter, object state, params object[] args)
        {
            // The caller's state becomes Task.AsyncState, so the task carries the same user state
            // as the IAsyncResult path.
            TaskCompletionSource<TResult> completion = new TaskCompletionSource<TResult>(state);
            // This is computed once, before the operation starts, so it cannot change while the
            // callback runs.
            bool observeException = ShouldObserveException(client, method);

            // The callback runs when the background operation finishes. It turns the outcome into
            // exactly one terminal task state.
            AsyncCallback callback = delegate(IAsyncResult asyncResult)
            {
                try
                {
                    Exception error;
                    // Errors come back through the out parameter instead of being thrown, so they
                    // can be sorted into cancellation and failure below.
                    object result = EndMethodCore(asyncResult, client, null, out error, new Enum[] { method });

                    if (error == null)
                    {
                        TResult value;
                        // Without a converter, the raw result is cast straight to TResult. For
                        // void operations that is null, cast to object.
                        if (converter != null)
                            value = converter((TInnerResult)result);
                        else
                            value = (TResult)result;

                        // The TrySet* calls are used so that a second completion attempt is
                        // ignored rather than throwing.
                        completion.TrySetResult(value);
                    }
                    else if (error is OperationCanceledException)
                    {
                        // Cancellation is reported as a cancelled task, not as a faulted one, so
                        // awaiting callers see TaskCanceledException.
                        completion.TrySetCanceled();
                    }
                    else
                    {
                        completion.TrySetException(error);
                    }
                }
                catch (OperationCanceledException)
                {
                    completion.TrySetCanceled();
                }
                catch (Exception ex)
                {
                    completion.TrySetException(ex);
                }

                if (observeException)
                {
                    // Reading Task.Exception marks a fault as observed. On .NET 4.0 an unobserved
                    // task exception is otherwise rethrown on the finalizer thread and ends the
                    // process.
                    Exception observed = completion.Task.Exception;
                }
            };

            // The task path passes true as the first argument, while the IAsyncResult Begin
            // methods pass false.
            BeginMethod(true, client, method, callback, state, args);

            return completion.Task;
        }

        /// <summary>
        /// This shortcut applies when the operation's result already has the task's type and needs
        /// no conversion.
        /// </summary>
        private static Task<TResult> StartTask<TResult>(Imap client, AsyncMethod method, object state, params object[] args)
        {
            return StartTask<TResult, TResult>(client, method, null, state, args);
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

            return BeginMethod(false, this, AsyncMethod.Connect, callback, state, new object[] { serverName, serverPort, parameters, security });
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

            return StartTask<string>(this, AsyncMethod.Connect, state, new object[] { serverName, serverPort, parameters, security });
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        private string EndConnectCore(IAsyncResult asyncResult, string methodName)
        {
            // Only an IAsyncResult started as Connect is accepted here. The method name is passed
            // along for the error raised when it does not match.
            return (string)EndMethod(asyncResult, this, methodName, new Enum[] { AsyncMethod.Connect });
        }

        #endregion

        #region Disconnect

        internal IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
        {
            return BeginMethod(false, this, AsyncMethod.Disconnect, callback, state, new object[0]);
        }

        /// <summary>
        /// Disconnects from the server asynchronously.
        /// </summary>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task returning the server response.</returns>
        public Task<string> DisconnectAsync(object state = null)
        {
            return StartTask<string>(this, AsyncMethod.Disconnect, state, new object[0]);
        }

        internal string EndDisconnect(IAsyncResult asyncResult)
        {
            return (string)EndMethod(asyncResult, this, "Disconnect", new Enum[] { AsyncMethod.Disconnect });
        }

        #endregion

        #region Secure

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal IAsyncResult BeginSecure(TlsParameters parameters, AsyncCallback callback, object state)
        {
            return BeginMethod(false, this, AsyncMethod.Secure, callback, state, new object[] { parameters });
        }

        internal IAsyncResult BeginSecure(AsyncCallback callback, object state)
        {
            // Null parameters let SecureCore use its default TLS settings.
            return BeginMethod(false, this, AsyncMethod.Secure, callback, state, new object[] { null });
        }

        /// <summary>
        /// Secures the connection asynchronously.
        /// </summary>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task representing the operation.</returns>
        public Task SecureAsync(object state = null)
        {
            return StartTask<object>(this, AsyncMethod.Secure, state, new object[] { null });
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void EndSecure(IAsyncResult asyncResult)
        {
            EndMethod(asyncResult, this, "Secure", new Enum[] { AsyncMethod.Secure });
        }

        #endregion

        #region Login

        internal IAsyncResult BeginLogin(ImapAuthentication method, AsyncCallback callback, object state)
        {
            return BeginMethod(false, this, AsyncMethod.Login, callback, state, new object[] { method });
        }

        /// <summary>
        /// Authenticates the session asynchronously using the specified method.
        /// </summary>
        /// <param name="method">Authentication method.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task representing the operation.</returns>
        public Task LoginAsync(ImapAuthentication method, object state = null)
        {
            return StartTask<object>(this, AsyncMethod.Login, state, new object[] { method });
        }

        internal IAsyncResult BeginLogin(GssApiProvider provider, AsyncCallback callback, object state)
        {
            return BeginMethod(false, this, AsyncMethod.LoginGssApi, callback, state, new object[] { provider });
        }

        /// <summary>
        /// Authenticates the session asynchronously using the specified GSSAPI provider.
        /// </summary>
        /// <param name="provider">GSSAPI provider.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task representing the operation.</returns>
        public Task LoginAsync(GssApiProvider provider, object state = null)
        {
            return StartTask<object>(this, AsyncMethod.LoginGssApi, state, new object[] { provider });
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

            return BeginMethod(false, this, AsyncMethod.LoginPassword, callback, state, new object[] { userName, password, method });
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

            return StartTask<object>(this, AsyncMethod.LoginPassword, state, new object[] { userName, password, method });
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
            // LoginCore.
            return BeginMethod(false, this, AsyncMethod.LoginPassword, callback, state, new object[] { null, token, method });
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

            return StartTask<object>(this, AsyncMethod.LoginPassword, state, new object[] { null, token, method });
        }

        internal void EndLogin(IAsyncResult asyncResult)
        {
            // One End method serves all three login variants, so any of the three method kinds is
            // accepted.
            EndMethod(asyncResult, this, "Login", new Enum[] { AsyncMethod.Login, AsyncMethod.LoginGssApi, AsyncMethod.LoginPassword });
        }

        #endregion

        #region CheckForUpdates

        internal IAsyncResult BeginCheckForUpdates(int duration, AsyncCallback callback, object state)
        {
            // Durations below 1 are rejected; the overloads without a duration use 1.
            if (duration < 1)
                throw new ArgumentOutOfRangeException("duration", duration, "Argument is out of range of valid values.");

            return BeginMethod(false, this, AsyncMethod.CheckForUpdates, callback, state, new object[] { duration });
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

            return StartTask<bool>(this, AsyncMethod.CheckForUpdates, state, new object[] { duration });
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
            return (bool)EndMethod(asyncResult, this, "CheckForUpdates", new Enum[] { AsyncMethod.CheckForUpdates });
        }

        #endregion

        #region FolderExists

        internal IAsyncResult BeginFolderExists(string folder, AsyncCallback callback, object state)
        {
            // A null folder is allowed through. A name containing any character of
            // FolderFilterArgs is refused, because it would be read as a list pattern.
            if (folder != null && folder.IndexOfAny(FolderFilterArgs) >= 0)
                throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");

            return BeginMethod(false, this, AsyncMethod.FolderExists, callback, state, new object[] { folder });
        }

        /// <summary>
        /// Checks asynchronously whether the specified folder exists.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <param name="state">User state of the task.</param>
        /// <returns>A task returning a value indicating whether the folder exists.</returns>
        public Task<bool> FolderExistsAsync(string folder, object state = null)
        {
            if (folder != null && folder.IndexOfAny(FolderFilterArgs) >= 0)
                throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");

            return StartTask<bool>(this, AsyncMethod.FolderExists, state, new object[] { folder });
        }

        internal bool EndFolderExists(IAsyncResult asyncResult)
        {
            return (bool)EndMethod(asyncResult, this, "FolderExists", new Enum[] { AsyncMethod.FolderExists });
        }

        #endregion

        #region GetFolderList

        internal IAsyncResult BeginGetFolderList(string folder, ImapFolderListMode mode, bool recursive, AsyncCallback callback, object state)
        {
            return BeginMethod(false, this, AsyncMethod.GetFolderList, callback, state, new object[] { folder, mode, recursive });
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
            return StartTask<ImapFolderCollection>(this, AsyncMethod.GetFolderList, state, new object[] { folder, mode, recursive });
        }

        internal ImapFolderCollection EndGetFolderList(IAsyncResult asyncResult)
        {
            return (ImapFolderCollection)EndMethod(asyncResult, this, "GetFolderList", new Enum[] { AsyncMethod.GetFolderList });
        }

        #endregion

        #region UnselectFolder

        internal IAsyncResult BeginUnselectFolder(bool purge, AsyncCallback callback, object state)
        {
            return BeginMethod(false, this, AsyncMethod.UnselectFolder, callback, state, new object[] { purge });
        }

        #endregion

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets information about containing IMAP folder.
        /// </summary>
        /// <returns>A structure that contains information about current IMAP folder.</returns>
        public ImapFolder CurrentFolder
        {
            [DebuggerStepThrough]
            get
            {
                // This read goes through EnsureNotBusy under lockObject, unlike State or
                // Connected, which read their fields without a check.
                lock (this.lockObject)
                {
                    this.EnsureNotBusy();

                    return this.currentFolder;
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating proxy settings.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="value"/> is null.</exception>
        /// <exception cref="T:System.InvalidOperationException">An asynchronous operation has not ended yet,
        /// or client is still attached to the server which prevents you from changing this property value.</exception>
        public Proxy Proxy
        {
            [DebuggerStepThrough]
            get
            {
                // The default Proxy is created lazily under the lock. If SetSocketFactory
                // installed a factory that is not a Proxy, the "as" cast makes this getter return
                // null.
                lock (this.lockObject)
                    return (this.factory == null) ?
                        (this.factory = new Proxy()) as Proxy : this.factory as Proxy;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                // Setters follow the order CheckChange, assign, OnMethodCompleted. Keep that
                // sequence when adding settable properties.
                this.CheckChange();
                this.factory = value;
                this.OnMethodCompleted();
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
            this.CheckChange();
            // Null is accepted here. The Proxy getter then creates a fresh Proxy on its next read.
            this.factory = factory;
            this.OnMethodCompleted();
        }

        /// <summary>
        /// Gets or sets character encoding used while sending/receiving data.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="value"/> is null.</exception>
        /// <exception cref="T:System.InvalidOperationException">An asynchronous operation has not ended yet,
        /// or client is still attached to the server which prevents you from changing this property value.</exception>
        public Encoding Encoding
        {
            get
            {
                return this.encoding;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                this.CheckChange();
                this.encoding = value;
                this.OnMethodCompleted();
            }
        }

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
                // Assigning Settings increments Version. Once Version exceeds 1, the old Options
                // setter refuses to run, so the two APIs are not mixed.
                if (this.settings.Version > 1)
                    throw new InvalidOperationException("Invalid call of old API. Use the Settings properties instead.");

                this.CheckChange();

                this.settings.SetOptions(value);

                this.OnMethodCompleted();
            }
        }
        /// <summary>
        /// Gets or sets value indicating client configuration parameters.
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="value"/> is null.</exception>
        public ImapSettings Settings
        {
            [DebuggerStepThrough]
            get
            {
                return this.settings;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value", "Value cannot be null.");

                // The assigned object itself is stored and its Version is bumped, so the caller's
                // instance is changed too. No CheckChange is done here.
                this.settings = value;
                this.settings.Version++;
            }
        }

        /// <summary>
        /// The explicit interface member hands the TLS layer the same settings object that the
        /// Settings property exposes.
        /// </summary>
        SslSettings TlsSocketContainer.TlsSettings { get { return this.Settings; } }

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
                lock (this.lockObject)
                {
                    this.EnsureNotBusy();

                    return this.availableExtensions;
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
                this.CheckChange();

                this.enabledExtensions = value;

                this.OnMethodCompleted();
            }
        }

        /// <summary>
        /// Gets supported authentication methods.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">Client is disconnected.</exception>
        public ImapAuthentication[] GetSupportedAuthenticationMethods()
        {
            lock (this.lockObject)
            {
                this.EnsureNotBusy();

                // The stored array itself is returned, not a copy, so callers can see and change
                // the client's own list.
                return this.authenticationMethods;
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
                lock (this.lockObject)
                {
                    this.EnsureNotBusy();

                    return this.isSecured;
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
                lock (this.lockObject)
                {
                    this.EnsureNotBusy();

                    // This comes from the connector. Per the summary above, it is null when the
                    // connection is not encrypted.
                    return this.connector.TlsSocket;
                }
            }
        }

        /// <summary>
        /// Gets or sets socket timeout in milliseconds. Minimum value is 1000. This timeout is used
        /// in commands that block thread, i.e. wait for response until this timeout elapses. -1 means indefinite socket timeout.
        /// </summary>
        /// <exception cref="T:System.ArgumentOutOfRangeException">Argument is out of range of valid values.</exception>
        /// <exception cref="T:System.InvalidOperationException">An asynchronous operation has not ended yet,
        /// or client is still attached to the server which prevents you from changing this property value.</exception>
        public int Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                // Values below -1 throw. For example, -1 and 0 become -1 (no limit), 500 becomes
                // 1000, and 5000 stays 5000.
                if (value < -1)
                    throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");

                // Clamping happens before CheckChange. A value outside the range therefore throws
                // before any change check takes place.
                if (value < 1)
                    value = -1;
                else if (value < 1000)
                    value = 1000;

                this.CheckChange();

                this.timeout = value;

                this.OnMethodCompleted();
            }
        }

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

                this.CheckChange();

                this.abortTimeout = value;

                this.OnMethodCompleted();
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
                lock (this.lockObject)
                {
                    this.EnsureNotBusy();

                    return this.connector.LocalEndPoint;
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
                lock (this.lockObject)
                {
                    this.EnsureNotBusy();

                    return this.connector.RemoteEndPoint;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether client is connected to the server.
        /// </summary>
        public override bool Connected
        {
            [DebuggerStepThrough]
            get
            {
                // This is read without EnsureNotBusy, so it is usable during a background
                // operation.
                return this.connected;
            }
        }
        /// <summary>
        /// Gets a value indicating whether current session is authenticated to the server.
        /// </summary>
        public override bool Authenticated
        {
            [DebuggerStepThrough]
            get { return this.authenticated; }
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
                return this.cleartextAuthenticationDenied;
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
                return Assembly.Version;
            }
        }

        #endregion
    }
}
