/*
 * Starts FTP operations asynchronously: connecting with TLS, disconnecting, upgrading to a secure
 * channel, listing, renaming, copying between servers, downloading and uploading. Most operations
 * come as a Begin/End pair built on BeginOperation and EndOperation, plus a Task-returning variant
 * built on StartAsyncFunction; both tag the work with an FtpOperation value and pass its inputs as
 * trailing positional arguments. Argument checks run synchronously in the calling method, so bad
 * input throws right away instead of coming back through the IAsyncResult or the Task. Each End
 * method passes the tags it accepts and casts the returned object to its result type, and the
 * Begin and Task variants of one operation pass their trailing values in the same order.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using AlsaVia;
using AlsaVia.Net;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    public partial class Ftp : NetConnection, IDisposable, IFtpSession, IFtpClient
    {
        internal Task<string> ConnectWithSslAsync(string serverName, int serverPort, TlsParameters parameters, SslMode sslMode, FtpSecureUpgradeType upgradeType, object state = null)
        {
            // The null check has to come before Trim, which would otherwise throw a
            // NullReferenceException instead of the documented ArgumentNullException.
            if (serverName == null)
                throw new ArgumentNullException("serverName", "Hostname cannot be null.");

            // Trimming first means a whitespace-only name such as "   " becomes empty and is
            // rejected by the next check.
            serverName = serverName.Trim();

            if (serverName.Length == 0)
                throw new ArgumentException("Hostname cannot be empty.", "serverName");

            // A port of 0 means "use the default for this mode": implicit TLS gets
            // DefaultImplicitSslPort and every other mode gets DefaultPort. This runs before the
            // URI is parsed, so the port conflict check below compares against the defaulted
            // value, never against 0.
            if (serverPort == 0)
            {
                if (sslMode != SslMode.Implicit)
                    serverPort = DefaultPort;
                else
                    serverPort = DefaultImplicitSslPort;
            }

            if (serverName.StartsWith("ftp://", StringComparison.Ordinal))
            {
                Uri Host;
                
                try
                {
                    Host = new Uri(serverName);
                }
                catch
                {
                    Host = null;
                }

                if (Host != null)
                {
                    if (Host.Port != Ftp.DefaultPort && Host.Port != serverPort)
                    {
                        if (serverPort != Ftp.DefaultPort)
                            throw new InvalidOperationException("Two different server ports specified.");

                        serverPort = Host.Port;
                    }

                    // Only the host part of the URI is kept; any path, user info or query in the
                    // URI does not reach the connect operation.
                    serverName = Host.Host;
                }
            }

            // Perform basic checks.

            if (!ProxySocket.IsValidHost(serverName))
                throw new ArgumentException("Hostname is invalid.", "serverName");

            // The range check comes after the URI merge, so a port taken from the URI is checked
            // here as well as one passed directly.
            if (serverPort < 1 || serverPort > 65535)
                throw ArgumentChecks.CreateArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");

            // The license check can fail in two ways, by returning false or by throwing
            // LicensingException. Both are logged at Info level and turned into an FtpException,
            // so callers only need to handle one exception type.
            try
            {
                if (!LicenseKeyInitializer.TrySetLicenseKey())
                {
                    string strError = ArgumentChecks.GetNotLicensedMessage("FTP/SSL");
                    WriteLog(LogLevel.Info, "Info", strError);
                    throw new FtpException(strError);
                }
            }
            catch (LicensingException exception)
            {
                WriteLog(LogLevel.Info, "Info", exception.Message);
                throw new FtpException(exception.Message, exception);
            }

            // The Connect operation gets its inputs in this order: host, port, TLS parameters, SSL
            // mode, upgrade type. The result is a string.
            return StartAsyncFunction<string>(this, Ftp.FtpOperation.Connect, state, serverName, serverPort, parameters, sslMode, upgradeType);
        }

        /// <summary>
        /// Unlike the other End methods, which pass a fixed name, this one forwards a method name
        /// chosen by its caller to EndOperation. It accepts only results started with the Connect
        /// tag.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private string EndConnect(IAsyncResult asyncResult, string methodName)
        {
            return (string)EndOperation(asyncResult,
                this,
                methodName,
                new Enum[]
                    {
                        Ftp.FtpOperation.Connect
                    });
        }

        /// <summary>
        /// The disconnect takes no inputs beyond callback and state. Its string result is read back
        /// through EndDisconnect, which names the same tag.
        /// </summary>
        internal IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
        {
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.Reconnect,
                callback,
                state);
        }

        /// <summary>
        /// This is the Task form of BeginDisconnect. It uses the same operation tag and also has no
        /// extra arguments.
        /// </summary>
        public Task<string> DisconnectAsync(object state = null)
        {
            return StartAsyncFunction<string>(this, Ftp.FtpOperation.Reconnect, state);
        }

        internal string EndDisconnect(IAsyncResult asyncResult)
        {
            return (string)EndOperation(asyncResult,
                this,
                "Disconnect",
                new Enum[]
                    {
                        Ftp.FtpOperation.Reconnect
                    });
        }
        
        /// <summary>
        /// The TLS parameters and upgrade type are both supplied by the caller here, instead of
        /// being taken from the active settings as the overload below does.
        /// </summary>
        [Obsolete("This overload of the Secure method is deprecated. Please use another variant and specify parameters using Settings object instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal IAsyncResult BeginSecure(TlsParameters parameters, FtpSecureUpgradeType upgradeType, AsyncCallback callback, object state)
        {
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.SecureUpgrade,
                callback,
                state,
                parameters,
                upgradeType);
        }

        /// <summary>
        /// Passes null TLS parameters and reads the upgrade type from activeSettings at the moment
        /// of the call, so a later change to the settings does not affect an upgrade already
        /// started.
        /// </summary>
        internal IAsyncResult BeginSecure(AsyncCallback callback, object state)
        {
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.SecureUpgrade,
                callback,
                state,
                null,
                this.activeSettings.SslUpgradeType);
        }

        /// <summary>
        /// Same arguments as the settings-based BeginSecure. The result is typed as object and
        /// exposed only as a plain Task, because the upgrade has no value to return.
        /// </summary>
        public Task SecureAsync(object state = null)
        {
            return StartAsyncFunction<object>(this, Ftp.FtpOperation.SecureUpgrade, state, null, activeSettings.SslUpgradeType);
        }

        /// <summary>
        /// This single End method completes both BeginSecure overloads, since they share the
        /// SecureUpgrade tag.
        /// </summary>
        [Obsolete("This overload of the Secure method is deprecated. Please use another variant and specify parameters using Settings object instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void EndSecure(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult,
                this,
                "Secure",
                new Enum[]
                    {
                        Ftp.FtpOperation.SecureUpgrade
                    });
        }

        /// <summary>
        /// The remote path is checked before queuing. The isDirectory flag is passed through after
        /// it unchanged.
        /// </summary>
        internal IAsyncResult BeginGetObjectInfo(string remotePath, bool isDirectory, AsyncCallback callback, object state)
        {
            Ftp.ValidateRemotePath(remotePath);

            return BeginOperation(false,
                this,
                Ftp.FtpOperation.Login2,
                callback,
                state,
                remotePath,
                isDirectory);
        }

        /// <summary>
        /// The Task form takes the same checks and arguments as BeginGetObjectInfo and yields an
        /// FtpItem.
        /// </summary>
        internal Task<FtpItem> GetObjectInfoAsync(string remotePath, bool isDirectory, object state = null)
        {
            Ftp.ValidateRemotePath(remotePath);

            return StartAsyncFunction<FtpItem>(this, Ftp.FtpOperation.Login2, state, remotePath, isDirectory);
        }

        /// <summary>
        /// The caller chooses the name passed to EndOperation, as EndConnect does. The result is
        /// cast to FtpItem.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private FtpItem EndGetObjectInfo(IAsyncResult asyncResult, string methodName)
        {
            return (FtpItem)EndOperation(asyncResult,
                this,
                methodName,
                new Enum[]
                    {
                        Ftp.FtpOperation.Login2
                    });
        }

        /// <summary>
        /// The destination connection is checked for null before either path, so a null server is
        /// reported even when the paths are also bad. Both paths are checked against the same
        /// invalid character set. The operation runs on this instance and receives the destination
        /// instance as its first value.
        /// </summary>
        internal IAsyncResult BeginCopyToAnotherServer(Ftp destinationServer, string sourcePath, string destinationPath, AsyncCallback callback, object state)
        {
            if (destinationServer == null)
                throw new ArgumentNullException("destinationServer");

            ValidatePath(sourcePath, "sourcePath", InvalidPathChars);
            ValidatePath(destinationPath, "destinationPath", InvalidPathChars);

            return BeginOperation(false,
                this,
                Ftp.FtpOperation.Rename2,
                callback,
                state,
                destinationServer,
                sourcePath,
                destinationPath);
        }

        /// <summary>
        /// This must stay in step with BeginCopyToAnotherServer: same checks, in the same order,
        /// and the same argument order (destination server, source path, destination path).
        /// </summary>
        public Task CopyToAnotherServerAsync(Ftp destinationServer, string sourcePath, string destinationPath, object state = null)
        {
            if (destinationServer == null)
                throw new ArgumentNullException("destinationServer");

            ValidatePath(sourcePath, "sourcePath", InvalidPathChars);
            ValidatePath(destinationPath, "destinationPath", InvalidPathChars);

            return StartAsyncFunction<object>(this, Ftp.FtpOperation.Rename2, state, destinationServer, sourcePath, destinationPath);
        }

        /// <summary>
        /// The copy returns no value, so the object from EndOperation is discarded; calling this
        /// still completes the operation.
        /// </summary>
        internal void EndCopyToAnotherServer(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult,
                this,
                "CopyToAnotherServer",
                new Enum[]
                    {
                        Ftp.FtpOperation.Rename2
                    });
        }

        /// <summary>
        /// Takes no inputs beyond callback and state, and returns nothing through
        /// EndClearCommandChannel.
        /// </summary>
        internal IAsyncResult BeginClearCommandChannel(AsyncCallback callback, object state)
        {
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.Disconnect2,
                callback,
                state);
        }

        /// <summary>
        /// The Task form has no result value; the object type argument only satisfies
        /// StartAsyncFunction.
        /// </summary>
        public Task ClearCommandChannelAsync(object state = null)
        {
            return StartAsyncFunction<object>(this, Ftp.FtpOperation.Disconnect2, state);
        }

        internal void EndClearCommandChannel(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult,
                this,
                "ClearCommandChannel",
                new Enum[]
                    {
                        Ftp.FtpOperation.Disconnect2
                    });
        }

        /// <summary>
        /// Each path is checked in full (null, then illegal characters, then empty) before the next
        /// one, so a bad fromPath is always reported before any problem with toPath. An empty
        /// string passes the IndexOfAny test, since it has no characters, and is caught by the
        /// length check.
        /// </summary>
        internal IAsyncResult BeginRename(string fromPath, string toPath, AsyncCallback callback, object state)
        {
            if (fromPath == null)
                throw new ArgumentNullException("fromPath", "Path cannot be null.");

            if (fromPath.IndexOfAny(Ftp.InvalidPathChars) >= 0)
                throw new ArgumentException("Illegal characters in path.", "fromPath");

            if (fromPath.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fromPath");

            if (toPath == null)
                throw new ArgumentNullException("toPath", "Path cannot be null.");

            if (toPath.IndexOfAny(Ftp.InvalidPathChars) >= 0)
                throw new ArgumentException("Illegal characters in path.", "toPath");

            if (toPath.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "toPath");

            return BeginOperation(false,
                this,
                Ftp.FtpOperation.MoveFile,
                callback,
                state,
                fromPath,
                toPath);
        }

        /// <summary>
        /// These checks repeat BeginRename's exactly. A change to one set of checks needs the same
        /// change in the other, or the two entry points will accept different input.
        /// </summary>
        public Task RenameAsync(string fromPath, string toPath, object state = null)
        {
            if (fromPath == null)
                throw new ArgumentNullException("fromPath", "Path cannot be null.");

            if (fromPath.IndexOfAny(Ftp.InvalidPathChars) >= 0)
                throw new ArgumentException("Illegal characters in path.", "fromPath");

            if (fromPath.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fromPath");

            if (toPath == null)
                throw new ArgumentNullException("toPath", "Path cannot be null.");

            if (toPath.IndexOfAny(Ftp.InvalidPathChars) >= 0)
                throw new ArgumentException("Illegal characters in path.", "toPath");

            if (toPath.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "toPath");

            return StartAsyncFunction<object>(this, Ftp.FtpOperation.MoveFile, state, fromPath, toPath);
        }

        internal void EndRename(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult,
                this,
                "Rename",
                new Enum[]
                    {
                        Ftp.FtpOperation.MoveFile
                    });
        }

        /// <summary>
        /// No checks are made on the arguments: null is allowed and is what the overloads below
        /// pass for "no arguments". The listing type is passed through after them.
        /// </summary>
        internal IAsyncResult BeginGetRawList(string arguments, FtpListingType listingType, AsyncCallback callback, object state)
        {
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.GetListing,
                callback,
                state,
                arguments,
                listingType);
        }

        public Task<string[]> GetRawListAsync(string arguments, FtpListingType listingType, object state = null)
        {
            return StartAsyncFunction<string[]>(this, Ftp.FtpOperation.GetListing, state, arguments, listingType);
        }

        /// <summary>
        /// Equivalent to calling the full overload with null arguments and FtpListingType.List.
        /// </summary>
        internal IAsyncResult BeginGetRawList(AsyncCallback callback, object state)
        {
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.GetListing,
                callback,
                state,
                null,
                FtpListingType.List);
        }

        public Task<string[]> GetRawListAsync(object state = null)
        {
            return StartAsyncFunction<string[]>(this, Ftp.FtpOperation.GetListing, state, null, FtpListingType.List);
        }

        /// <summary>
        /// Uses the caller's arguments with the default FtpListingType.List.
        /// </summary>
        internal IAsyncResult BeginGetRawList(string arguments, AsyncCallback callback, object state)
        {
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.GetListing,
                callback,
                state,
                arguments,
                FtpListingType.List);
        }

        public Task<string[]> GetRawListAsync(string arguments, object state = null)
        {
            return StartAsyncFunction<string[]>(this, Ftp.FtpOperation.GetListing, state, arguments, FtpListingType.List);
        }

        /// <summary>
        /// All three raw-list Begin overloads end here, since they share the GetListing tag. The
        /// result is an array of strings.
        /// </summary>
        internal string[] EndGetRawList(IAsyncResult asyncResult)
        {
            return (string[])EndOperation(asyncResult,
                this,
                "GetRawList",
                new Enum[]
                    {
                        Ftp.FtpOperation.GetListing
                    });
        }

        /// <summary>
        /// A new path completion is built on every call with a null argument and passed as the last
        /// value, after the listing arguments.
        /// </summary>
        internal IAsyncResult BeginGetList(string arguments, AsyncCallback callback, object state)
        {
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.GetNameListing,
                callback,
                state,
                arguments,
                CreatePathCompletion(null));
        }

        public Task<FtpItemCollection> GetListAsync(string arguments, object state = null)
        {
            return StartAsyncFunction<FtpItemCollection>(this, Ftp.FtpOperation.GetNameListing, state, arguments, CreatePathCompletion(null));
        }

        /// <summary>
        /// Passes null listing arguments, so this behaves exactly like BeginGetList(null, ...).
        /// </summary>
        internal IAsyncResult BeginGetList(AsyncCallback callback, object state)
        {
            return BeginGetList(null, callback, state);
        }

        public Task<FtpItemCollection> GetListAsync(object state = null)
        {
            return GetListAsync(null, state);
        }

        /// <summary>
        /// Completes every GetList overload and casts the result to FtpItemCollection.
        /// </summary>
        internal FtpItemCollection EndGetList(IAsyncResult asyncResult)
        {
            return (FtpItemCollection)EndOperation(asyncResult,
                this,
                "GetList",
                new Enum[]
                    {
                        Ftp.FtpOperation.GetNameListing
                    });
        }

        /// <summary>
        /// The checks run in order: the path itself, then the search mode enum, then the path's
        /// separators. The separator check needs a traversal mode that has already passed the enum
        /// check.
        /// </summary>
        internal IAsyncResult BeginGetItems(string remotePath, SearchMode traversalMode, AsyncCallback callback, object state)
        {
            Ftp.ValidateRemotePath(remotePath);
            EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");
            PathValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");
            WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);
            // The trailing arguments are varied (zero to six across this class), so BeginOperation
            // takes a params object array. Passing an object[] directly makes that array the
            // argument list itself, so the operation receives the file set as its single input.
            // The set is built with FileTransferType.List and false.
            object[] objArray = new object[1] { new RemotePathFileSet(remotePath, traversalMode, FileTransferType.List, false) };
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.GetObjectInfo,
                callback,
                state,
                objArray);
        }

        /// <summary>
        /// Same checks, log entry and wrapped file set as BeginGetItems. Keep the two in sync.
        /// </summary>
        public Task<FtpItemCollection> GetItemsAsync(string remotePath, SearchMode traversalMode, object state = null)
        {
            Ftp.ValidateRemotePath(remotePath);
            EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");
            PathValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");

            WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);

            object[] objArray = new object[1] { new RemotePathFileSet(remotePath, traversalMode, FileTransferType.List, false) };
            return StartAsyncFunction<FtpItemCollection>(this, Ftp.FtpOperation.GetObjectInfo, state, objArray);
        }

        /// <summary>
        /// The set is only checked for null; its BasePath is then logged and the set is wrapped in
        /// a RemotePathFileSet, which reaches the operation as its single input.
        /// </summary>
        internal IAsyncResult BeginGetItems(TransferFileList set, AsyncCallback callback, object state)
        {
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");

            WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(FileSet = '{0}').", set.BasePath);

            object[] objArray = new object[1] { new RemotePathFileSet(set) };
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.GetObjectInfo,
                callback,
                state,
                objArray);
        }

        /// <summary>
        /// The Task form of the set-based BeginGetItems, with the same null check, log entry and
        /// wrapping.
        /// </summary>
        public Task<FtpItemCollection> GetItemsAsync(TransferFileList set, object state = null)
        {
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");

            WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(FileSet = '{0}').", set.BasePath);

            object[] objArray = new object[1] { new RemotePathFileSet(set) };
            return StartAsyncFunction<FtpItemCollection>(this, Ftp.FtpOperation.GetObjectInfo, state, objArray);
        }

        /// <summary>
        /// Both the path-based and the set-based GetItems overloads end here under the
        /// GetObjectInfo tag.
        /// </summary>
        internal FtpItemCollection EndGetItems(IAsyncResult asyncResult)
        {
            return (FtpItemCollection)EndOperation(asyncResult,
                this,
                "GetItems",
                new Enum[]
                    {
                        Ftp.FtpOperation.GetObjectInfo
                    });
        }

        /// <summary>
        /// ValidateRemoteOffset checks the remote path and offset together, before the stream null
        /// check. So with both an invalid path and a null stream, the path error is the one
        /// reported.
        /// </summary>
        internal IAsyncResult BeginGetFile(string remotePath, Stream outputStream, long remoteOffset, AsyncCallback callback, object state)
        {
            Ftp.ValidateRemoteOffset(remotePath, remoteOffset);

            if (outputStream == null)
                throw new ArgumentNullException("outputStream", "Stream cannot be null.");

            return BeginOperation(false,
                this,
                Ftp.FtpOperation.AppendStream,
                callback,
                state,
                remotePath,
                outputStream,
                remoteOffset);
        }

        /// <summary>
        /// Yields a long result. The argument order (path, stream, offset) matches BeginGetFile.
        /// </summary>
        public Task<long> GetFileAsync(string remotePath, Stream outputStream, long remoteOffset, object state = null)
        {
            Ftp.ValidateRemoteOffset(remotePath, remoteOffset);

            if (outputStream == null)
                throw new ArgumentNullException("outputStream", "Stream cannot be null.");

            return StartAsyncFunction<long>(this, Ftp.FtpOperation.AppendStream, state, remotePath, outputStream, remoteOffset);
        }

        /// <summary>
        /// The local file is checked with a fixed third argument of 0. A transfer completion is
        /// built for each call from the download direction and both paths, and is passed as the
        /// last value after the two offsets.
        /// </summary>
        internal IAsyncResult BeginGetFile(string remotePath, string localPath, long remoteOffset, long localOffset, AsyncCallback callback, object state)
        {
            Ftp.ValidateRemoteOffset(remotePath, remoteOffset);
            ValidateLocalTransfer(localPath, localOffset, 0L);

            return BeginOperation(false,
                this,
                Ftp.FtpOperation.DownloadFileRange,
                callback,
                state,
                remotePath,
                localPath,
                remoteOffset,
                localOffset,
                CreateTransferCompletion(FileTransferType.Download, remotePath, localPath));
        }

        /// <summary>
        /// Mirrors BeginGetFile for local files, down to the completion object created on each
        /// call.
        /// </summary>
        public Task<long> GetFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, object state = null)
        {
            Ftp.ValidateRemoteOffset(remotePath, remoteOffset);
            ValidateLocalTransfer(localPath, localOffset, 0L);

            return StartAsyncFunction<long>(this, Ftp.FtpOperation.DownloadFileRange, state, remotePath, localPath, remoteOffset, localOffset, CreateTransferCompletion(FileTransferType.Download, remotePath, localPath));
        }

        /// <summary>
        /// An offset of 0 starts the download at the start of the remote file.
        /// </summary>
        internal IAsyncResult BeginGetFile(string remotePath, Stream outputStream, AsyncCallback callback, object state)
        {
            return BeginGetFile(remotePath, outputStream, 0L, callback, state);
        }

        public Task<long> GetFileAsync(string remotePath, Stream outputStream, object state = null)
        {
            return GetFileAsync(remotePath, outputStream, 0L, state);
        }

        /// <summary>
        /// Both offsets are 0, so the whole remote file goes to the start of the local file.
        /// </summary>
        internal IAsyncResult BeginGetFile(string remotePath, string localPath, AsyncCallback callback, object state)
        {
            return BeginGetFile(remotePath, localPath, 0L, 0L, callback, state);
        }

        public Task<long> GetFileAsync(string remotePath, string localPath, object state = null)
        {
            return GetFileAsync(remotePath, localPath, 0L, 0L, state);
        }

        /// <summary>
        /// Accepts two tags because the stream-based and the local-file downloads both complete
        /// through this method. The long result comes from whichever operation was started.
        /// </summary>
        internal long EndGetFile(IAsyncResult asyncResult)
        {
            return (long)EndOperation(asyncResult,
                this,
                "GetFile",
                new Enum[]
                    {
                        Ftp.FtpOperation.AppendStream,
                        Ftp.FtpOperation.DownloadFileRange
                    });
        }

        /// <summary>
        /// No checks are made here; the arguments are logged and then passed through in the order
        /// given.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false)]
        internal IAsyncResult BeginPutFiles(string localPath, string remotePath, FtpMultiFileTransferOptions batchTransferOptions, FtpActionOnExistingFiles actionOnExistingFiles, AsyncCallback callback, object state)
        {
            WriteLog(LogLevel.Debug, "Batch", "Calling PutFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}', FtpActionOnExistingFiles = '{3}').", localPath, remotePath, batchTransferOptions, actionOnExistingFiles);

            return BeginOperation(false,
                this,
                Ftp.FtpOperation.DownloadMultipleFiles,
                callback,
                state,
                localPath,
                remotePath,
                batchTransferOptions,
                actionOnExistingFiles);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false)]
        internal void EndPutFiles(IAsyncResult asyncResult)
        {
            // Discards the EndOperation result and only completes the operation started by
            // BeginPutFiles.
            EndOperation(asyncResult,
                this,
                "PutFiles",
                new Enum[]
                    {
                        Ftp.FtpOperation.DownloadMultipleFiles
                    });
        }

        /// <summary>
        /// Forwards to BeginUploadFiles with the move mode and link mode taken from Settings at
        /// call time, plus a fixed false flag. Any checks on the paths and enums happen in
        /// BeginUploadFiles.
        /// </summary>
        internal IAsyncResult BeginUpload(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state)
        {
            WriteLog(LogLevel.Debug, "Batch", "Calling Upload(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', ActionOnExistingFiles = '{4}').", localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode);

            return BeginUploadFiles(localPath, remoteDirectoryPath, traversalMode, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false, callback, state);
        }

        /// <summary>
        /// Has the same log entry and forwarded values as BeginUpload, but goes through
        /// UploadFilesAsyncCore to produce a Task.
        /// </summary>
        public Task UploadAsync(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
        {
            WriteLog(LogLevel.Debug, "Batch", "Calling Upload(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', ActionOnExistingFiles = '{4}').", localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode);

            return UploadFilesAsyncCore(localPath, remoteDirectoryPath, traversalMode, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false, state);
        }

        /// <summary>
        /// All checks run before logging, so an invalid call does not produce a log entry. The
        /// overwrite-mode check is given true as its third argument.
        /// </summary>
        internal IAsyncResult BeginUpload(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state)
        {
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");

            Ftp.ValidateRemoteDirectoryPath(remoteDirectoryPath);
            EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");
            EnumValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", true);

            WriteLog(LogLevel.Debug, "Batch", "Calling Upload(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').", set.BasePath, remoteDirectoryPath, transferMethod, existingFileMode);

            // The set is wrapped in a RemotePathFileSet. It is followed by the remote directory,
            // copy type, the move and link modes from Settings, and the overwrite mode, in that
            // order.
            return BeginOperation(false,
                this,
                Ftp.FtpOperation.CopyFileTo,
                callback,
                state,
                new RemotePathFileSet(set),
                remoteDirectoryPath,
                transferMethod,
                Settings.MultiFileMoveMode,
                Settings.MultiFileLinkMode,
                existingFileMode);
        }

        /// <summary>
        /// Same checks, log entry and argument order as the set-based BeginUpload. Settings is read
        /// once, when the Task is started.
        /// </summary>
        public Task UploadAsync(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
        {
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");

            Ftp.ValidateRemoteDirectoryPath(remoteDirectoryPath);
            EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");
            EnumValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", true);

            WriteLog(LogLevel.Debug, "Batch", "Calling Upload(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').", set.BasePath, remoteDirectoryPath, transferMethod, existingFileMode);

            return StartAsyncFunction<object>(this, Ftp.FtpOperation.CopyFileTo, state, new RemotePathFileSet(set), remoteDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
        }
    }
}
