/*
 * Exposes asynchronous operations of AlsaVia.Net.Ftp as Begin/End extension-method pairs, plus
 * four static local-checksum Begin overloads and their End, with every body being a single call
 * into Ftp. A Begin call hands its inputs and the AsyncCallback/state pair to an Ftp member and
 * returns that member's IAsyncResult. The matching End call gives that result to a second Ftp
 * member and returns its value, or returns nothing when the End is void. Overloads of one
 * operation reach one Ftp member name and are told apart only by their parameter lists. The class
 * holds no fields, so all state lives in the Ftp objects. Members marked Browsable(false) and
 * EditorBrowsable(Never) are hidden from designers and IntelliSense but can still be called.
 */
using AlsaVia.FileSystem;
using System;
using System.ComponentModel;
using AlsaVia.Net;
using System.IO;
using AlsaVia.IO;

namespace AlsaVia.Legacy {
    /// <summary>
    /// These are Begin/End wrappers in the .NET asynchronous programming model over members of
    /// AlsaVia.Net.Ftp. Pass each End method the IAsyncResult that its matching Begin call
    /// returned. Every method here forwards its arguments unchanged and checks nothing itself. Null
    /// arguments, ranges and defaults are therefore handled only by the Ftp members.
    /// </summary>
    public static class FtpExtensionMethods {
        #region Asynchronous I/O Methods
        /// <summary>
        /// SeekOrigin and long offset form the same pair that Stream.Seek takes; how they are
        /// applied to the remote file is decided inside ___ddPKD. Finish with EndGetDownloadStream.
        /// </summary>
        public static IAsyncResult BeginGetDownloadStream(this AlsaVia.Net.Ftp instance, string remotePath, SeekOrigin origin, long offset, AsyncCallback callback, object state) {
            return instance.___ddPKD(remotePath, origin, offset, callback, state);
        }

        /// <summary>
        /// The Stream from ___ddQKD is returned without wrapping or disposing it here, so any
        /// disposal is left to the caller.
        /// </summary>
        public static Stream EndGetDownloadStream(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddQKD(asyncResult);
        }

        /// <summary>
        /// This has the same parameter shape as BeginGetDownloadStream but goes to ___ddRKD. Finish
        /// it with EndGetUploadStream (___ddSKD), not EndGetDownloadStream (___ddQKD), since the
        /// wrappers do not detect crossed pairs.
        /// </summary>
        public static IAsyncResult BeginGetUploadStream(this AlsaVia.Net.Ftp instance, string remotePath, SeekOrigin origin, long offset, AsyncCallback callback, object state) {
            return instance.___ddRKD(remotePath, origin, offset, callback, state);
        }

        /// <summary>
        /// The upload Stream is passed back untouched; as with downloads, closing it is left to the
        /// caller.
        /// </summary>
        public static Stream EndGetUploadStream(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddSKD(asyncResult);
        }

        /// <summary>
        /// All five BeginConnect overloads call ___ddTKD, and C# overload resolution on the
        /// argument types picks which ___ddTKD runs, so a new parameter list here needs a matching
        /// ___ddTKD overload. This form passes only the server name, leaving port and security to
        /// that member.
        /// </summary>
        public static IAsyncResult BeginConnect(this AlsaVia.Net.Ftp instance, string serverName, AsyncCallback callback, object state) {
            return instance.___ddTKD(serverName, callback, state);
        }

        /// <summary>
        /// The port is passed as given; no range check such as 1 to 65535 is made here.
        /// </summary>
        public static IAsyncResult BeginConnect(this AlsaVia.Net.Ftp instance, string serverName, int serverPort, AsyncCallback callback, object state) {
            return instance.___ddTKD(serverName, serverPort, callback, state);
        }

        /// <summary>
        /// This overload passes an SslMode after the port, while the hidden overload below passes
        /// TlsParameters and FtpSecurity in its place.
        /// </summary>
        public static IAsyncResult BeginConnect(this AlsaVia.Net.Ftp instance, string serverName, int serverPort, SslMode security, AsyncCallback callback, object state) {
            return instance.___ddTKD(serverName, serverPort, security, callback, state);
        }

        /// <summary>
        /// The type of the second argument, int or SslMode, decides whether a call lands on this
        /// overload or on the port-only one.
        /// </summary>
        public static IAsyncResult BeginConnect(this AlsaVia.Net.Ftp instance, string serverName, SslMode security, AsyncCallback callback, object state) {
            return instance.___ddTKD(serverName, security, callback, state);
        }

        /// <summary>
        /// The only BeginConnect that passes TlsParameters together with FtpSecurity; it is hidden
        /// by the two attributes yet finishes with the same EndConnect.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginConnect(this AlsaVia.Net.Ftp instance, string serverName, int serverPort, TlsParameters parameters, FtpSecurity security, AsyncCallback callback, object state) {
            return instance.___ddTKD(serverName, serverPort, parameters, security, callback, state);
        }

        /// <summary>
        /// Every BeginConnect overload finishes here, and the string from ___ddUKD is returned as
        /// is.
        /// </summary>
        public static string EndConnect(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddUKD(asyncResult);
        }

        /// <summary>
        /// Only the callback and state are forwarded, so nothing about how the session ends is
        /// chosen at this level.
        /// </summary>
        public static IAsyncResult BeginDisconnect(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            return instance.___ddVKD(callback, state);
        }

        public static string EndDisconnect(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddWKD(asyncResult);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public static IAsyncResult BeginSecure(this AlsaVia.Net.Ftp instance, TlsParameters parameters, FtpSecureUpgradeType type, AsyncCallback callback, object state) {
            // This hidden overload passes TlsParameters and an FtpSecureUpgradeType. The visible
            // overload below passes neither, leaving those choices to the ___ddXKD overload it
            // resolves to.
            return instance.___ddXKD(parameters, type, callback, state);
        }

        /// <summary>
        /// Both BeginSecure overloads finish with EndSecure. That End is hidden from IntelliSense,
        /// so callers of this visible overload must still call it by name.
        /// </summary>
        public static IAsyncResult BeginSecure(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            return instance.___ddXKD(callback, state);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void EndSecure(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            // This is the End for both BeginSecure overloads; it returns nothing and forwards to
            // ___ddYKD.
            instance.___ddYKD(asyncResult);
        }

        public static IAsyncResult BeginCopyToAnotherServer(this AlsaVia.Net.Ftp instance, AlsaVia.Net.Ftp destinationServer, string sourcePath, string destinationPath, AsyncCallback callback, object state) {
            // Two Ftp objects take part: the one this is called on, and destinationServer, which
            // is passed as a plain argument. EndCopyToAnotherServer forwards to whichever Ftp it
            // is invoked on, so invoking it on destinationServer would reach that object's
            // ___ddAMD instead.
            return instance.___ddZKD(destinationServer, sourcePath, destinationPath, callback, state);
        }

        public static void EndCopyToAnotherServer(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddAMD(asyncResult);
        }

        public static IAsyncResult BeginClearCommandChannel(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            // The End of this pair is void, so completion is seen only as EndClearCommandChannel
            // returning.
            return instance.___ddBMD(callback, state);
        }

        public static void EndClearCommandChannel(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddCMD(asyncResult);
        }

        public static IAsyncResult BeginRename(this AlsaVia.Net.Ftp instance, string fromPath, string toPath, AsyncCallback callback, object state) {
            // fromPath and toPath are both strings, so swapping them still compiles; they reach
            // ___ddDMD in source-then-target order.
            return instance.___ddDMD(fromPath, toPath, callback, state);
        }

        public static void EndRename(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddEMD(asyncResult);
        }

        public static IAsyncResult BeginGetRawList(this AlsaVia.Net.Ftp instance, string arguments, FtpListingType listingType, AsyncCallback callback, object state) {
            // All three BeginGetRawList overloads reach ___ddFMD: this one with arguments and an
            // FtpListingType, the others with arguments only or with neither. Omitted values are
            // left to the matching ___ddFMD overload.
            return instance.___ddFMD(arguments, listingType, callback, state);
        }

        public static IAsyncResult BeginGetRawList(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            return instance.___ddFMD(callback, state);
        }

        public static IAsyncResult BeginGetRawList(this AlsaVia.Net.Ftp instance, string arguments, AsyncCallback callback, object state) {
            return instance.___ddFMD(arguments, callback, state);
        }

        /// <summary>
        /// The string array from ___ddGMD is returned as is. The structured listing comes instead
        /// from the BeginGetList/EndGetList pair as an FtpItemCollection.
        /// </summary>
        public static string[] EndGetRawList(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddGMD(asyncResult);
        }

        public static IAsyncResult BeginGetList(this AlsaVia.Net.Ftp instance, string arguments, AsyncCallback callback, object state) {
            // Both BeginGetList overloads start in ___ddJKD and finish through ___ddHMD in
            // EndGetList. The two member names share no pattern, so keep them matched by hand when
            // editing.
            return instance.___ddJKD(arguments, callback, state);
        }

        public static IAsyncResult BeginGetList(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            return instance.___ddJKD(callback, state);
        }

        public static FtpItemCollection EndGetList(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddHMD(asyncResult);
        }

        /// <summary>
        /// Items are chosen either by a path with a SearchMode or by a prepared TransferFileList.
        /// Both overloads finish with EndGetItems.
        /// </summary>
        public static IAsyncResult BeginGetItems(this AlsaVia.Net.Ftp instance, string remotePath, SearchMode traversalMode, AsyncCallback callback, object state) {
            return instance.___ddJMD(remotePath, traversalMode, callback, state);
        }

        public static IAsyncResult BeginGetItems(this AlsaVia.Net.Ftp instance, TransferFileList set, AsyncCallback callback, object state) {
            return instance.___ddJMD(set, callback, state);
        }

        /// <summary>
        /// Both BeginGetItems overloads finish here through ___ddKMD. EndGetList forwards to
        /// ___ddHMD instead, so use the End that matches the Begin even though both return
        /// FtpItemCollection.
        /// </summary>
        public static FtpItemCollection EndGetItems(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddKMD(asyncResult);
        }

        /// <summary>
        /// The stream overload takes only remoteOffset, because the local side is the given stream.
        /// </summary>
        public static IAsyncResult BeginGetFile(this AlsaVia.Net.Ftp instance, string remotePath, Stream outputStream, long remoteOffset, AsyncCallback callback, object state) {
            return instance.___ddKKD(remotePath, outputStream, remoteOffset, callback, state);
        }

        /// <summary>
        /// Both offsets are long and come in remoteOffset-then-localOffset order. The path overload
        /// of BeginPutFile uses the reverse order, localOffset then remoteOffset, and a swapped
        /// pair still compiles.
        /// </summary>
        public static IAsyncResult BeginGetFile(this AlsaVia.Net.Ftp instance, string remotePath, string localPath, long remoteOffset, long localOffset, AsyncCallback callback, object state) {
            return instance.___ddKKD(remotePath, localPath, remoteOffset, localOffset, callback, state);
        }

        /// <summary>
        /// No offset is passed; any default is chosen by the ___ddKKD overload this resolves to.
        /// </summary>
        public static IAsyncResult BeginGetFile(this AlsaVia.Net.Ftp instance, string remotePath, Stream outputStream, AsyncCallback callback, object state) {
            return instance.___ddKKD(remotePath, outputStream, callback, state);
        }

        public static IAsyncResult BeginGetFile(this AlsaVia.Net.Ftp instance, string remotePath, string localPath, AsyncCallback callback, object state) {
            return instance.___ddKKD(remotePath, localPath, callback, state);
        }

        /// <summary>
        /// All four BeginGetFile overloads end here. The long comes from ___ddMMD and is not
        /// adjusted by any offset given to Begin.
        /// </summary>
        public static long EndGetFile(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddMMD(asyncResult);
        }

        /// <summary>
        /// This hidden pair takes FtpBatchTransferOptions and FtpActionOnExistingFiles. BeginUpload
        /// takes SearchMode, FileCopyType and OverwriteMode instead. Finish this call
        /// with EndPutFiles, because EndUpload forwards to a different Ftp member.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginPutFiles(this AlsaVia.Net.Ftp instance, string localPath, string remoteDirectoryPath, FtpBatchTransferOptions transferOptions, FtpActionOnExistingFiles existingFileMode, AsyncCallback callback, object state) {
            return instance.___ddLMD(localPath, remoteDirectoryPath, transferOptions, existingFileMode, callback, state);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void EndPutFiles(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddNMD(asyncResult);
        }

        /// <summary>
        /// Either a local path with a SearchMode or a TransferFileList selects what is sent. Both
        /// overloads finish with EndUpload.
        /// </summary>
        public static IAsyncResult BeginUpload(this AlsaVia.Net.Ftp instance, string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state) {
            // The order is local path, remote directory, SearchMode, FileCopyType, OverwriteMode.
            // BeginDownload has the same shape with remote and local swapped, so a copied call
            // must swap the two strings as well.
            return instance.___ddMKD(localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode, callback, state);
        }

        public static IAsyncResult BeginUpload(this AlsaVia.Net.Ftp instance, TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state) {
            // The TransferFileList overload drops SearchMode; both overloads reach ___ddMKD and
            // finish in EndUpload.
            return instance.___ddMKD(set, remoteDirectoryPath, transferMethod, existingFileMode, callback, state);
        }

        public static void EndUpload(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddOMD(asyncResult);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginGetFiles(this AlsaVia.Net.Ftp instance, string remotePath, string localDirectoryPath, FtpBatchTransferOptions transferOptions, FtpActionOnExistingFiles existingFileMode, AsyncCallback callback, object state) {
            // This hidden counterpart of BeginDownload takes FtpBatchTransferOptions and
            // FtpActionOnExistingFiles. Finish it with EndGetFiles (___ddQMD), not EndDownload
            // (___ddRMD).
            return instance.___ddPMD(remotePath, localDirectoryPath, transferOptions, existingFileMode, callback, state);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public static void EndGetFiles(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddQMD(asyncResult);
        }

        /// <summary>
        /// Either a remote path with a SearchMode or a TransferFileList selects what is fetched.
        /// Both overloads finish with EndDownload.
        /// </summary>
        public static IAsyncResult BeginDownload(this AlsaVia.Net.Ftp instance, string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state) {
            // The first string is the remote source and the second the local target directory.
            // Both are strings, so a swap compiles without warning.
            return instance.___ddLKD(remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode, callback, state);
        }

        public static IAsyncResult BeginDownload(this AlsaVia.Net.Ftp instance, TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state) {
            return instance.___ddLKD(set, localDirectoryPath, transferMethod, existingFileMode, callback, state);
        }

        public static void EndDownload(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddRMD(asyncResult);
        }

        public static IAsyncResult BeginCreateDirectory(this AlsaVia.Net.Ftp instance, string remotePath, AsyncCallback callback, object state) {
            // EndCreateDirectory returns a string from ___ddTMD, whereas EndRemoveDirectory and
            // EndDeleteFile are void; the wrapper does not interpret that string.
            return instance.___ddSMD(remotePath, callback, state);
        }

        public static string EndCreateDirectory(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddTMD(asyncResult);
        }

        public static IAsyncResult BeginLogin(this AlsaVia.Net.Ftp instance, string userName, string password, string account, AsyncCallback callback, object state) {
            // The password is forwarded as a plain string, and this class keeps no copy of it,
            // since it has no fields.
            return instance.___ddNKD(userName, password, account, callback, state);
        }

        public static IAsyncResult BeginLogin(this AlsaVia.Net.Ftp instance, string userName, string password, AsyncCallback callback, object state) {
            // Without the account argument, any account value is left to the ___ddNKD overload
            // this resolves to.
            return instance.___ddNKD(userName, password, callback, state);
        }

        /// <summary>
        /// Both BeginLogin overloads end here, returning the string ___ddUMD produces.
        /// </summary>
        public static string EndLogin(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddUMD(asyncResult);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public static IAsyncResult BeginReinitialize(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            // Both halves of this pair are hidden, and they pass nothing beyond the callback and
            // state.
            return instance.___ddVMD(callback, state);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void EndReinitialize(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddWMD(asyncResult);
        }

        public static IAsyncResult BeginSetFileDateTime(this AlsaVia.Net.Ftp instance, string remotePath, DateTime newDateTime, AsyncCallback callback, object state) {
            // The DateTime is forwarded with its Kind as given; whether local or UTC time is
            // expected is decided by ___ddXMD.
            return instance.___ddXMD(remotePath, newDateTime, callback, state);
        }

        public static void EndSetFileDateTime(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddYMD(asyncResult);
        }

        public static IAsyncResult BeginGetFileLength(this AlsaVia.Net.Ftp instance, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddZMD(remotePath, callback, state);
        }

        public static long EndGetFileLength(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddALD(asyncResult);
        }

        public static IAsyncResult BeginFileExists(this AlsaVia.Net.Ftp instance, string remotePath, AsyncCallback callback, object state) {
            // File and directory checks use separate Ftp members (___ddBLD/___ddCLD versus
            // ___ddDLD/___ddELD), so pick the pair that matches the kind of path.
            return instance.___ddBLD(remotePath, callback, state);
        }

        public static bool EndFileExists(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddCLD(asyncResult);
        }

        public static IAsyncResult BeginDirectoryExists(this AlsaVia.Net.Ftp instance, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddDLD(remotePath, callback, state);
        }

        public static bool EndDirectoryExists(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddELD(asyncResult);
        }

        public static IAsyncResult BeginSendCommand(this AlsaVia.Net.Ftp instance, string command, AsyncCallback callback, object state) {
            // The command string reaches ___ddFLD whole, with no prefix or quoting added. This
            // pair returns no reply object. FtpResponse comes only from the separate
            // BeginReadResponse/EndReadResponse pair, so ordering a send and a read is left to the
            // caller.
            return instance.___ddFLD(command, callback, state);
        }

        public static void EndSendCommand(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddGLD(asyncResult);
        }

        public static IAsyncResult BeginReadResponse(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            return instance.___ddHLD(callback, state);
        }

        public static FtpResponse EndReadResponse(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            // EndReadResponse is the only End in this class that returns FtpResponse.
            return instance.___ddJLD(asyncResult);
        }

        public static IAsyncResult BeginPutUniqueFile(this AlsaVia.Net.Ftp instance, Stream sourceStream, AsyncCallback callback, object state) {
            // Unlike BeginPutFile, neither BeginPutUniqueFile overload takes a remote path.
            // EndPutUniqueFile returns the string produced by ___ddMLD.
            return instance.___ddKLD(sourceStream, callback, state);
        }

        public static IAsyncResult BeginPutUniqueFile(this AlsaVia.Net.Ftp instance, string localPath, AsyncCallback callback, object state) {
            return instance.___ddKLD(localPath, callback, state);
        }

        public static string EndPutUniqueFile(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddMLD(asyncResult);
        }

        public static IAsyncResult BeginKeepAlive(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            // Only the callback and state are forwarded, and EndKeepAlive returns nothing.
            return instance.___ddLLD(callback, state);
        }

        public static void EndKeepAlive(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddNLD(asyncResult);
        }

        public static IAsyncResult BeginGetNameList(this AlsaVia.Net.Ftp instance, string arguments, AsyncCallback callback, object state) {
            // EndGetNameList returns a string array like EndGetRawList but through ___ddPLD, so
            // the two listing pairs share no Ftp member.
            return instance.___ddOLD(arguments, callback, state);
        }

        public static IAsyncResult BeginGetNameList(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            return instance.___ddOLD(callback, state);
        }

        public static string[] EndGetNameList(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddPLD(asyncResult);
        }

        public static IAsyncResult BeginGetSystemName(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            return instance.___ddQLD(callback, state);
        }

        public static string EndGetSystemName(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddRLD(asyncResult);
        }

        public static IAsyncResult BeginSite(this AlsaVia.Net.Ftp instance, string command, AsyncCallback callback, object state) {
            // The command is passed whole to ___ddSLD, and EndSite returns ___ddTLD's string
            // unchanged.
            return instance.___ddSLD(command, callback, state);
        }

        public static string EndSite(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddTLD(asyncResult);
        }

        public static IAsyncResult BeginDeleteFile(this AlsaVia.Net.Ftp instance, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddULD(remotePath, callback, state);
        }

        public static void EndDeleteFile(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddVLD(asyncResult);
        }

        /// <summary>
        /// BeginDelete selects items by SearchMode or by TransferFileList and finishes with
        /// EndDelete. BeginDeleteFile takes one path and finishes with EndDeleteFile.
        /// </summary>
        public static IAsyncResult BeginDelete(this AlsaVia.Net.Ftp instance, string remotePath, SearchMode traversalMode, AsyncCallback callback, object state) {
            return instance.___ddWLD(remotePath, traversalMode, callback, state);
        }

        public static IAsyncResult BeginDelete(this AlsaVia.Net.Ftp instance, TransferFileList set, AsyncCallback callback, object state) {
            return instance.___ddWLD(set, callback, state);
        }

        public static void EndDelete(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddXLD(asyncResult);
        }

        public static IAsyncResult BeginChangeDirectory(this AlsaVia.Net.Ftp instance, string remotePath, AsyncCallback callback, object state) {
            // EndChangeDirectory is void; to read the resulting directory, use
            // BeginGetCurrentDirectory/EndGetCurrentDirectory afterwards.
            return instance.___ddYLD(remotePath, callback, state);
        }

        public static void EndChangeDirectory(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddZLD(asyncResult);
        }

        public static IAsyncResult BeginRemoveDirectory(this AlsaVia.Net.Ftp instance, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddAND(remotePath, callback, state);
        }

        public static void EndRemoveDirectory(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            instance.___ddBND(asyncResult);
        }

        public static IAsyncResult BeginGetCurrentDirectory(this AlsaVia.Net.Ftp instance, AsyncCallback callback, object state) {
            return instance.___ddCND(callback, state);
        }

        public static string EndGetCurrentDirectory(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddDND(asyncResult);
        }

        public static IAsyncResult BeginGetFileDateTime(this AlsaVia.Net.Ftp instance, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddEND(remotePath, callback, state);
        }

        public static DateTime EndGetFileDateTime(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            // The DateTime from ___ddFND is returned untouched, Kind included; its counterpart for
            // writing is BeginSetFileDateTime.
            return instance.___ddFND(asyncResult);
        }

        public static IAsyncResult BeginPutFile(this AlsaVia.Net.Ftp instance, Stream sourceStream, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddGND(sourceStream, remotePath, callback, state);
        }

        public static IAsyncResult BeginPutFile(this AlsaVia.Net.Ftp instance, string localPath, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddGND(localPath, remotePath, callback, state);
        }

        public static IAsyncResult BeginPutFile(this AlsaVia.Net.Ftp instance, Stream sourceStream, string remotePath, long remoteOffset, long length, AsyncCallback callback, object state) {
            // The stream overload takes remoteOffset and then length, both long, and has no local
            // offset.
            return instance.___ddGND(sourceStream, remotePath, remoteOffset, length, callback, state);
        }

        public static IAsyncResult BeginPutFile(this AlsaVia.Net.Ftp instance, string localPath, string remotePath, long localOffset, long remoteOffset, long length, AsyncCallback callback, object state) {
            // Three long values come in the order localOffset, remoteOffset, length.
            // BeginGetFile's path overload puts remoteOffset before localOffset, and a swapped
            // pair still compiles.
            return instance.___ddGND(localPath, remotePath, localOffset, remoteOffset, length, callback, state);
        }

        /// <summary>
        /// All four BeginPutFile overloads end here, returning the long from ___ddHND unadjusted.
        /// </summary>
        public static long EndPutFile(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddHND(asyncResult);
        }

        /// <summary>
        /// None of the four BeginAppendFile overloads takes a remote offset. The local-path form
        /// adds localOffset and then length, and the stream form adds length only.
        /// </summary>
        public static IAsyncResult BeginAppendFile(this AlsaVia.Net.Ftp instance, Stream sourceStream, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddJND(sourceStream, remotePath, callback, state);
        }

        public static IAsyncResult BeginAppendFile(this AlsaVia.Net.Ftp instance, string localPath, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddJND(localPath, remotePath, callback, state);
        }

        public static IAsyncResult BeginAppendFile(this AlsaVia.Net.Ftp instance, Stream sourceStream, string remotePath, long length, AsyncCallback callback, object state) {
            return instance.___ddJND(sourceStream, remotePath, length, callback, state);
        }

        public static IAsyncResult BeginAppendFile(this AlsaVia.Net.Ftp instance, string localPath, string remotePath, long localOffset, long length, AsyncCallback callback, object state) {
            return instance.___ddJND(localPath, remotePath, localOffset, length, callback, state);
        }

        public static long EndAppendFile(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddKND(asyncResult);
        }

        public static IAsyncResult BeginGetRemoteChecksum(this AlsaVia.Net.Ftp instance, FtpChecksumType type, string remotePath, AsyncCallback callback, object state) {
            return instance.___ddOKD(type, remotePath, callback, state);
        }

        /// <summary>
        /// offset is an int while count is a long, so this overload can express offsets only up to
        /// int.MaxValue, 2,147,483,647, even though count may be larger.
        /// </summary>
        public static IAsyncResult BeginGetRemoteChecksum(this AlsaVia.Net.Ftp instance, FtpChecksumType type, string remotePath, int offset, long count, AsyncCallback callback, object state) {
            return instance.___ddOKD(type, remotePath, offset, count, callback, state);
        }

        public static string EndGetRemoteChecksum(this AlsaVia.Net.Ftp instance, IAsyncResult asyncResult) {
            return instance.___ddMND(asyncResult);
        }

        /// <summary>
        /// This is not an extension method: it has no this parameter and needs no Ftp instance. It
        /// is called as FtpExtensionMethods.BeginCalculateLocalChecksum and forwards to the static
        /// Ftp method of the same name.
        /// </summary>
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, string localPath, AsyncCallback callback, object state) {
            return AlsaVia.Net.Ftp.BeginCalculateLocalChecksum(type, localPath, callback, state);
        }

        /// <summary>
        /// localOffset is an int and length a long, the same mix as the remote checksum overload,
        /// so offsets above 2,147,483,647 cannot be passed.
        /// </summary>
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, string localPath, int localOffset, long length, AsyncCallback callback, object state) {
            return AlsaVia.Net.Ftp.BeginCalculateLocalChecksum(type, localPath, localOffset, length, callback, state);
        }

        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, Stream sourceStream, AsyncCallback callback, object state) {
            return AlsaVia.Net.Ftp.BeginCalculateLocalChecksum(type, sourceStream, callback, state);
        }

        /// <summary>
        /// The stream forms mirror the path forms; this one adds a length but no offset.
        /// </summary>
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, Stream sourceStream, long length, AsyncCallback callback, object state) {
            return AlsaVia.Net.Ftp.BeginCalculateLocalChecksum(type, sourceStream, length, callback, state);
        }

        /// <summary>
        /// This is the static End for all four static Begin overloads and needs no Ftp instance.
        /// The remote checksum pair finishes instead through EndGetRemoteChecksum on an instance.
        /// </summary>
        public static string EndCalculateLocalChecksum(IAsyncResult asyncResult) {
            return AlsaVia.Net.Ftp.EndCalculateLocalChecksum(asyncResult);
        }
        #endregion
    }
}
