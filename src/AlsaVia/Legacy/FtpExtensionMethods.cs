/*
 * Exposes the Begin/End asynchronous operations of Ftp as extension methods, so callers can write
 * ftp.BeginX(...) and ftp.EndX(result). Each method is a single statement that passes its
 * arguments, unchanged and in order, to an Ftp member and returns that member's result. A caller
 * starts an operation with a Begin method, keeps the IAsyncResult it returns, and later passes
 * that same object to the matching End method to complete it. Most wrappers call a member of the
 * same name, but several overloads route to differently named members. The local checksum helpers
 * at the end take no Ftp instance and call static Ftp members.
 */
namespace AlsaVia.Legacy {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using AlsaVia.FileSystem;
    using AlsaVia.Net;
    using System.ComponentModel;

    /// <summary>
    /// Container class for routine extension methods.
    /// </summary>
    /// <exclude />
    public static class FtpExtensionMethods {
        #region Asynchronous helpers

        /// <summary>
        /// The IAsyncResult returned here is the one EndGetDownloadStream expects. This wrapper
        /// does not check origin or offset; both go through exactly as given.
        /// </summary>
        public static IAsyncResult BeginGetDownloadStream(this Ftp instance, string remotePath, SeekOrigin origin, long offset, AsyncCallback callback, Object state) {
            return instance.BeginGetDownloadStream(remotePath, origin, offset, callback, state);
        }

        /// <summary>
        /// Returns the Stream produced by the Ftp member for a BeginGetDownloadStream result
        /// without wrapping it, so the caller gets that object directly.
        /// </summary>
        public static Stream EndGetDownloadStream(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetDownloadStream(asyncResult);
        }

        /// <summary>
        /// Upload counterpart of BeginGetDownloadStream with the same parameter list. Its
        /// IAsyncResult must go to EndGetUploadStream, not to the download End method.
        /// </summary>
        public static IAsyncResult BeginGetUploadStream(this Ftp instance, string remotePath, SeekOrigin origin, long offset, AsyncCallback callback, Object state) {
            return instance.BeginGetUploadStream(remotePath, origin, offset, callback, state);
        }

        public static Stream EndGetUploadStream(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetUploadStream(asyncResult);
        }

        /// <summary>
        /// The four public BeginConnect overloads differ only in whether they take serverPort and
        /// SslMode. The compiler picks one by argument types, and each routes to its own Ftp
        /// member: BeginConnect, BeginConnectWithPort, BeginConnectWithSslMode or
        /// BeginConnectWithSslModeOnly.
        /// </summary>
        public static IAsyncResult BeginConnect(this Ftp instance, string serverName, AsyncCallback callback, Object state) {
            return instance.BeginConnect(serverName, callback, state);
        }

        /// <summary>
        /// Int32 here and int in the next overload name the same type. This overload is chosen when
        /// a port is given but no SslMode.
        /// </summary>
        public static IAsyncResult BeginConnect(this Ftp instance, string serverName, Int32 serverPort, AsyncCallback callback, Object state) {
            return instance.BeginConnectWithPort(serverName, serverPort, callback, state);
        }

        public static IAsyncResult BeginConnect(this Ftp instance, string serverName, int serverPort, SslMode security, AsyncCallback callback, Object state) {
            return instance.BeginConnectWithSslMode(serverName, serverPort, security, callback, state);
        }

        /// <summary>
        /// Chosen when an SslMode is given without a port. Whatever port is used is left to
        /// BeginConnectWithSslModeOnly.
        /// </summary>
        public static IAsyncResult BeginConnect(this Ftp instance, string serverName, SslMode security, AsyncCallback callback, Object state) {
            return instance.BeginConnectWithSslModeOnly(serverName, security, callback, state);
        }

        /// <summary>
        /// Obsolete with error set to false, so calls still compile but produce a warning.
        /// Browsable(false) and EditorBrowsableState.Never keep it out of property grids and
        /// IntelliSense. It forwards TlsParameters and FtpSecurity to BeginConnectLegacy.
        /// </summary>
        [Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings object instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginConnect(this Ftp instance, string serverName, Int32 serverPort, TlsParameters parameters, FtpSecurity security, AsyncCallback callback, Object state) {
            return instance.BeginConnectLegacy(serverName, serverPort, parameters, security, callback, state);
        }

        /// <summary>
        /// This is the only EndConnect in this class, so it is the completion method for every
        /// BeginConnect overload above, the obsolete one included. The returned string is whatever
        /// the Ftp member gives back.
        /// </summary>
        public static String EndConnect(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndConnect(asyncResult);
        }

        public static IAsyncResult BeginDisconnect(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginDisconnect(callback, state);
        }

        /// <summary>
        /// Returns a string from the Ftp member, as EndConnect and EndLogin do; this wrapper does
        /// not inspect it.
        /// </summary>
        public static string EndDisconnect(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndDisconnect(asyncResult);
        }

        /// <summary>
        /// Takes explicit TlsParameters and an FtpSecureUpgradeType. Like the legacy BeginConnect,
        /// it is marked obsolete and hidden from editors but stays callable.
        /// </summary>
        [Obsolete("This overload of the Secure method is deprecated. Please use another variant and specify parameters using Settings object instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginSecure(this Ftp instance, TlsParameters parameters, FtpSecureUpgradeType type, AsyncCallback callback, Object state) {
            return instance.BeginSecure(parameters, type, callback, state);
        }

        /// <summary>
        /// Overload without TLS arguments. It is not marked obsolete and forwards only callback and
        /// state.
        /// </summary>
        public static IAsyncResult BeginSecure(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginSecure(callback, state);
        }

        /// <summary>
        /// This is the only EndSecure in this class. Completing either BeginSecure overload
        /// therefore goes through this obsolete-marked method.
        /// </summary>
        [Obsolete("This overload of the Secure method is deprecated. Please use another variant and specify parameters using Settings object instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void EndSecure(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndSecure(asyncResult);
        }

        /// <summary>
        /// Passes a second Ftp instance as the destination, along with both paths. This wrapper
        /// does not check destinationServer's state or whether it is the same object as instance.
        /// </summary>
        public static IAsyncResult BeginCopyToAnotherServer(this Ftp instance, Ftp destinationServer, String sourcePath, String destinationPath, AsyncCallback callback, Object state) {
            return instance.BeginCopyToAnotherServer(destinationServer, sourcePath, destinationPath, callback, state);
        }

        public static void EndCopyToAnotherServer(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndCopyToAnotherServer(asyncResult);
        }

        public static IAsyncResult BeginClearCommandChannel(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginClearCommandChannel(callback, state);
        }

        public static void EndClearCommandChannel(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndClearCommandChannel(asyncResult);
        }

        public static IAsyncResult BeginRename(this Ftp instance, String fromPath, String toPath, AsyncCallback callback, Object state) {
            return instance.BeginRename(fromPath, toPath, callback, state);
        }

        public static void EndRename(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndRename(asyncResult);
        }

        /// <summary>
        /// The three BeginGetRawList overloads share EndGetRawList, which yields a String array.
        /// This overload also passes an FtpListingType; the other two leave that choice to the Ftp
        /// member.
        /// </summary>
        public static IAsyncResult BeginGetRawList(this Ftp instance, String arguments, FtpListingType listingType, AsyncCallback callback, Object state) {
            return instance.BeginGetRawList(arguments, listingType, callback, state);
        }

        public static IAsyncResult BeginGetRawList(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginGetRawList(callback, state);
        }

        public static IAsyncResult BeginGetRawList(this Ftp instance, String arguments, AsyncCallback callback, Object state) {
            return instance.BeginGetRawList(arguments, callback, state);
        }

        public static String[] EndGetRawList(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetRawList(asyncResult);
        }

        /// <summary>
        /// Same shape as BeginGetRawList without a listing type, but EndGetList returns an
        /// FtpItemCollection instead of strings.
        /// </summary>
        public static IAsyncResult BeginGetList(this Ftp instance, String arguments, AsyncCallback callback, Object state) {
            return instance.BeginGetList(arguments, callback, state);
        }

        public static IAsyncResult BeginGetList(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginGetList(callback, state);
        }

        public static FtpItemCollection EndGetList(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetList(asyncResult);
        }

        /// <summary>
        /// BeginGetItems takes either a path with a SearchMode or a ready TransferFileList. Both
        /// overloads complete through EndGetItems.
        /// </summary>
        public static IAsyncResult BeginGetItems(this Ftp instance, string remotePath, SearchMode traversalMode, AsyncCallback callback, Object state) {
            return instance.BeginGetItems(remotePath, traversalMode, callback, state);
        }

        public static IAsyncResult BeginGetItems(this Ftp instance, TransferFileList set, AsyncCallback callback, Object state) {
            return instance.BeginGetItems(set, callback, state);
        }

        public static FtpItemCollection EndGetItems(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetItems(asyncResult);
        }

        /// <summary>
        /// There are four BeginGetFile overloads, writing either to a caller-supplied Stream or to
        /// a local path, each with or without offsets. The Stream form with offsets takes only
        /// remoteOffset; the path form takes remoteOffset and then localOffset. All four complete
        /// via EndGetFile, which returns a long.
        /// </summary>
        public static IAsyncResult BeginGetFile(this Ftp instance, String remotePath, Stream outputStream, long remoteOffset, AsyncCallback callback, Object state) {
            return instance.BeginGetFile(remotePath, outputStream, remoteOffset, callback, state);
        }

        public static IAsyncResult BeginGetFile(this Ftp instance, String remotePath, String localPath, long remoteOffset, long localOffset, AsyncCallback callback, Object state) {
            return instance.BeginGetFile(remotePath, localPath, remoteOffset, localOffset, callback, state);
        }

        public static IAsyncResult BeginGetFile(this Ftp instance, String remotePath, Stream outputStream, AsyncCallback callback, Object state) {
            return instance.BeginGetFile(remotePath, outputStream, callback, state);
        }

        public static IAsyncResult BeginGetFile(this Ftp instance, String remotePath, String localPath, AsyncCallback callback, Object state) {
            return instance.BeginGetFile(remotePath, localPath, callback, state);
        }

        public static long EndGetFile(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetFile(asyncResult);
        }

        /// <summary>
        /// Obsolete in favour of BeginUpload. It keeps the older FtpMultiFileTransferOptions and
        /// FtpActionOnExistingFiles parameter types instead of SearchMode, FileCopyType and
        /// OverwriteMode.
        /// </summary>
        [Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginPutFiles(this Ftp instance, String localPath, string remoteDirectoryPath, FtpMultiFileTransferOptions transferOptions, FtpActionOnExistingFiles existingFileMode, AsyncCallback callback, Object state) {
            return instance.BeginPutFiles(localPath, remoteDirectoryPath, transferOptions, existingFileMode, callback, state);
        }

        [Obsolete("PutFiles method is obsolete. Please use Upload method instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void EndPutFiles(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndPutFiles(asyncResult);
        }

        /// <summary>
        /// BeginUpload accepts either a local path with a SearchMode or a TransferFileList. The
        /// TransferFileList overload takes no SearchMode.
        /// </summary>
        public static IAsyncResult BeginUpload(this Ftp instance, string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, Object state) {
            return instance.BeginUpload(localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode, callback, state);
        }

        public static IAsyncResult BeginUpload(this Ftp instance, TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, Object state) {
            return instance.BeginUpload(set, remoteDirectoryPath, transferMethod, existingFileMode, callback, state);
        }

        /// <summary>
        /// Named EndUpload here but calls EndUploadFiles on the instance. Both BeginUpload
        /// overloads complete through it.
        /// </summary>
        public static void EndUpload(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndUploadFiles(asyncResult);
        }

        /// <summary>
        /// Obsolete counterpart of BeginDownload. It uses the same older option types as
        /// BeginPutFiles and is completed by EndGetFiles.
        /// </summary>
        [Obsolete("GetFiles method is obsolete. Please use Download method instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginGetFiles(this Ftp instance, String remotePath, String localDirectoryPath, FtpMultiFileTransferOptions transferOptions, FtpActionOnExistingFiles existingFileMode, AsyncCallback callback, Object state) {
            return instance.BeginGetFiles(remotePath, localDirectoryPath, transferOptions, existingFileMode, callback, state);
        }

        [Obsolete("GetFiles method is obsolete. Please use Download method instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void EndGetFiles(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndGetFiles(asyncResult);
        }

        /// <summary>
        /// Routes to BeginDownloadFiles, while the TransferFileList overload below routes to
        /// BeginDownloadFileSet.
        /// </summary>
        public static IAsyncResult BeginDownload(this Ftp instance, string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, Object state) {
            return instance.BeginDownloadFiles(remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode, callback, state);
        }

        public static IAsyncResult BeginDownload(this Ftp instance, TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, Object state) {
            return instance.BeginDownloadFileSet(set, localDirectoryPath, transferMethod, existingFileMode, callback, state);
        }

        /// <summary>
        /// Calls EndDownloadFiles and completes either BeginDownload overload.
        /// </summary>
        public static void EndDownload(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndDownloadFiles(asyncResult);
        }

        public static IAsyncResult BeginCreateDirectory(this Ftp instance, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginCreateDirectory(remotePath, callback, state);
        }

        public static string EndCreateDirectory(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndCreateDirectory(asyncResult);
        }

        /// <summary>
        /// With an account argument this goes to BeginLogin. The two-argument overload below goes
        /// to BeginLoginWithoutAccount rather than passing some placeholder account.
        /// </summary>
        public static IAsyncResult BeginLogin(this Ftp instance, string userName, string password, string account, AsyncCallback callback, Object state) {
            return instance.BeginLogin(userName, password, account, callback, state);
        }

        public static IAsyncResult BeginLogin(this Ftp instance, string userName, string password, AsyncCallback callback, Object state) {
            return instance.BeginLoginWithoutAccount(userName, password, callback, state);
        }

        public static string EndLogin(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndLogin(asyncResult);
        }

        /// <summary>
        /// Obsolete pair that stays callable with a compile warning and is hidden from editors,
        /// like the other obsolete pairs in this class. EndReinitialize below completes it.
        /// </summary>
        [Obsolete("Reinitialize method is deprecated. Please disconnect and reconnect instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginReinitialize(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginReinitialize(callback, state);
        }

        [Obsolete("Reinitialize method is deprecated. Please disconnect and reconnect instead.", false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void EndReinitialize(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndReinitialize(asyncResult);
        }

        /// <summary>
        /// newDateTime is passed exactly as given; this wrapper does no time-zone or DateTimeKind
        /// conversion.
        /// </summary>
        public static IAsyncResult BeginSetFileDateTime(this Ftp instance, String remotePath, DateTime newDateTime, AsyncCallback callback, Object state) {
            return instance.BeginSetFileDateTime(remotePath, newDateTime, callback, state);
        }

        public static void EndSetFileDateTime(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndSetFileDateTime(asyncResult);
        }

        public static IAsyncResult BeginGetFileLength(this Ftp instance, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginGetFileLength(remotePath, callback, state);
        }

        public static long EndGetFileLength(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetFileLength(asyncResult);
        }

        public static IAsyncResult BeginFileExists(this Ftp instance, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginFileExists(remotePath, callback, state);
        }

        public static bool EndFileExists(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndFileExists(asyncResult);
        }

        public static IAsyncResult BeginDirectoryExists(this Ftp instance, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginDirectoryExists(remotePath, callback, state);
        }

        public static bool EndDirectoryExists(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndDirectoryExists(asyncResult);
        }

        /// <summary>
        /// EndSendCommand returns nothing. The only FtpResponse produced in this class comes from
        /// the separate BeginReadResponse/EndReadResponse pair below.
        /// </summary>
        public static IAsyncResult BeginSendCommand(this Ftp instance, String command, AsyncCallback callback, Object state) {
            return instance.BeginSendCommand(command, callback, state);
        }

        public static void EndSendCommand(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndSendCommand(asyncResult);
        }

        public static IAsyncResult BeginReadResponse(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginReadResponse(callback, state);
        }

        public static FtpResponse EndReadResponse(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndReadResponse(asyncResult);
        }

        /// <summary>
        /// The two BeginPutUniqueFile overloads differ by source type and route to
        /// BeginPutUniqueFileFromStream or BeginPutUniqueFileFromPath. Both end in
        /// EndPutUniqueFile, which returns a string.
        /// </summary>
        public static IAsyncResult BeginPutUniqueFile(this Ftp instance, Stream sourceStream, AsyncCallback callback, Object state) {
            return instance.BeginPutUniqueFileFromStream(sourceStream, callback, state);
        }

        public static IAsyncResult BeginPutUniqueFile(this Ftp instance, String localPath, AsyncCallback callback, Object state) {
            return instance.BeginPutUniqueFileFromPath(localPath, callback, state);
        }

        public static string EndPutUniqueFile(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndPutUniqueFile(asyncResult);
        }

        public static IAsyncResult BeginKeepAlive(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginKeepAlive(callback, state);
        }

        public static void EndKeepAlive(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndKeepAlive(asyncResult);
        }

        /// <summary>
        /// The overload with arguments goes to BeginGetNameListForArguments and the one without
        /// goes to BeginGetNameList. Both end in EndGetNameList and a String array.
        /// </summary>
        public static IAsyncResult BeginGetNameList(this Ftp instance, String arguments, AsyncCallback callback, Object state) {
            return instance.BeginGetNameListForArguments(arguments, callback, state);
        }

        public static IAsyncResult BeginGetNameList(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginGetNameList(callback, state);
        }

        public static String[] EndGetNameList(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetNameList(asyncResult);
        }

        public static IAsyncResult BeginGetSystemName(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginGetSystemName(callback, state);
        }

        public static String EndGetSystemName(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetSystemName(asyncResult);
        }

        public static IAsyncResult BeginSite(this Ftp instance, String command, AsyncCallback callback, Object state) {
            return instance.BeginSite(command, callback, state);
        }

        public static string EndSite(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndSite(asyncResult);
        }

        public static IAsyncResult BeginDeleteFile(this Ftp instance, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginSite2(remotePath, callback, state);
        }

        public static void EndDeleteFile(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndDeleteFile(asyncResult);
        }

        /// <summary>
        /// BeginDelete mirrors BeginGetItems: it takes either a path plus SearchMode or a
        /// TransferFileList, and both complete through EndDelete.
        /// </summary>
        public static IAsyncResult BeginDelete(this Ftp instance, string remotePath, SearchMode traversalMode, AsyncCallback callback, Object state) {
            return instance.BeginDelete(remotePath, traversalMode, callback, state);
        }

        public static IAsyncResult BeginDelete(this Ftp instance, TransferFileList set, AsyncCallback callback, Object state) {
            return instance.BeginDelete(set, callback, state);
        }

        public static void EndDelete(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndDelete(asyncResult);
        }

        public static IAsyncResult BeginChangeDirectory(this Ftp instance, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginChangeDirectory(remotePath, callback, state);
        }

        public static void EndChangeDirectory(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndChangeDirectory(asyncResult);
        }

        public static IAsyncResult BeginRemoveDirectory(this Ftp instance, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginRemoveDirectory(remotePath, callback, state);
        }

        public static void EndRemoveDirectory(this Ftp instance, IAsyncResult asyncResult) {
            instance.EndRemoveDirectory(asyncResult);
        }

        public static IAsyncResult BeginGetCurrentDirectory(this Ftp instance, AsyncCallback callback, Object state) {
            return instance.BeginGetCurrentDirectory(callback, state);
        }

        public static String EndGetCurrentDirectory(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetCurrentDirectory(asyncResult);
        }

        public static IAsyncResult BeginGetFileDateTime(this Ftp instance, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginGetFileDateTime(remotePath, callback, state);
        }

        /// <summary>
        /// Returns the DateTime from the Ftp member unchanged; no Kind adjustment or time-zone
        /// conversion happens here.
        /// </summary>
        public static DateTime EndGetFileDateTime(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetFileDateTime(asyncResult);
        }

        /// <summary>
        /// There are four BeginPutFile overloads, taking either a Stream or a local path, each with
        /// or without range arguments. The Stream range form takes remoteOffset and length. The
        /// path range form puts localOffset first, so (localPath, remotePath, 100, 0, 50) goes
        /// through as localOffset 100, remoteOffset 0, length 50.
        /// </summary>
        public static IAsyncResult BeginPutFile(this Ftp instance, Stream sourceStream, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginPutFile(sourceStream, remotePath, callback, state);
        }

        public static IAsyncResult BeginPutFile(this Ftp instance, String localPath, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginPutFile(localPath, remotePath, callback, state);
        }

        public static IAsyncResult BeginPutFile(this Ftp instance, Stream sourceStream, String remotePath, long remoteOffset, long length, AsyncCallback callback, Object state) {
            return instance.BeginPutFile(sourceStream, remotePath, remoteOffset, length, callback, state);
        }

        public static IAsyncResult BeginPutFile(this Ftp instance, String localPath, String remotePath, long localOffset, long remoteOffset, long length, AsyncCallback callback, Object state) {
            return instance.BeginPutFile(localPath, remotePath, localOffset, remoteOffset, length, callback, state);
        }

        /// <summary>
        /// All four BeginPutFile overloads complete through this method, which returns a long from
        /// the Ftp member.
        /// </summary>
        public static long EndPutFile(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndPutFile(asyncResult);
        }

        /// <summary>
        /// BeginAppendFile mirrors BeginPutFile without any remoteOffset. The Stream form may add a
        /// length, and the path form a localOffset followed by a length.
        /// </summary>
        public static IAsyncResult BeginAppendFile(this Ftp instance, Stream sourceStream, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginAppendFile(sourceStream, remotePath, callback, state);
        }

        public static IAsyncResult BeginAppendFile(this Ftp instance, String localPath, String remotePath, AsyncCallback callback, Object state) {
            return instance.BeginAppendFile(localPath, remotePath, callback, state);
        }

        public static IAsyncResult BeginAppendFile(this Ftp instance, Stream sourceStream, String remotePath, long length, AsyncCallback callback, Object state) {
            return instance.BeginAppendFile(sourceStream, remotePath, length, callback, state);
        }

        public static IAsyncResult BeginAppendFile(this Ftp instance, String localPath, String remotePath, long localOffset, long length, AsyncCallback callback, Object state) {
            return instance.BeginAppendFile(localPath, remotePath, localOffset, length, callback, state);
        }

        public static long EndAppendFile(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndAppendFile(asyncResult);
        }

        /// <summary>
        /// Checksum overloads cover either the whole remote file or a range. In the range overload
        /// offset is an int while count is a long, so offsets above Int32.MaxValue cannot be passed
        /// through it.
        /// </summary>
        public static IAsyncResult BeginGetRemoteChecksum(this Ftp instance, FtpChecksumType type, string remotePath, AsyncCallback callback, Object state) {
            return instance.BeginGetRemoteChecksum(type, remotePath, callback, state);
        }

        public static IAsyncResult BeginGetRemoteChecksum(this Ftp instance, FtpChecksumType type, string remotePath, int offset, long count, AsyncCallback callback, Object state) {
            return instance.BeginGetRemoteChecksum(type, remotePath, offset, count, callback, state);
        }

        public static string EndGetRemoteChecksum(this Ftp instance, IAsyncResult asyncResult) {
            return instance.EndGetRemoteChecksum(asyncResult);
        }

        /// <summary>
        /// Not an extension method: it has no this parameter, so it is called as
        /// FtpExtensionMethods.BeginCalculateLocalChecksum and forwards to a static Ftp member. No
        /// Ftp instance is involved.
        /// </summary>
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, string localPath, AsyncCallback callback, Object state) {
            return Ftp.BeginCalculateLocalChecksum(type, localPath, callback, state);
        }

        /// <summary>
        /// Here too localOffset is an int and length is a long, so the same Int32 limit applies to
        /// the offset.
        /// </summary>
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, string localPath, int localOffset, long length, AsyncCallback callback, Object state) {
            return Ftp.BeginCalculateLocalChecksum(type, localPath, localOffset, length, callback, state);
        }

        /// <summary>
        /// The Stream forms pass the caller's Stream through as is; this wrapper neither seeks nor
        /// disposes it.
        /// </summary>
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, Stream sourceStream, AsyncCallback callback, Object state) {
            return Ftp.BeginCalculateLocalChecksum(type, sourceStream, callback, state);
        }

        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, Stream sourceStream, long length, AsyncCallback callback, Object state) {
            return Ftp.BeginCalculateLocalChecksum(type, sourceStream, length, callback, state);
        }

        /// <summary>
        /// Static completion method shared by all four BeginCalculateLocalChecksum overloads; it
        /// returns the checksum as a string.
        /// </summary>
        public static string EndCalculateLocalChecksum(IAsyncResult asyncResult) {
            return Ftp.EndCalculateLocalChecksum(asyncResult);
        }

        #endregion
    }
}
