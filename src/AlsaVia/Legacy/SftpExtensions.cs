using AlsaVia.FileSystem;
using System;
using System.ComponentModel;
#pragma warning disable 1591
namespace AlsaVia.Legacy {
  /// <summary>Extensions providing BeginXXX/EndXXX asynchronous methods</summary>
  public static class SftpExtensions {
    /// <summary>
    /// The inner call has the same name and parameters as this extension. When Sftp declares an
    /// instance BeginConnect that accepts these arguments, C# binds the call to it, because
    /// applicable instance methods win over extension methods. Renaming or removing that member
    /// would make the call bind to this extension instead. The same precedence applies to every
    /// forwarder below whose target shares its name.
    /// </summary>
    public static IAsyncResult BeginConnect(this AlsaVia.Net.Sftp instance, string serverName, AsyncCallback callback, object state) {
      return instance.BeginConnect(serverName, callback, state);
    }
    /// <summary>
    /// The port overload forwards to the differently named BeginConnectWithPort, so it cannot bind
    /// back to an extension. Its IAsyncResult is finished by the same EndConnect as the form
    /// without a port.
    /// </summary>
    public static IAsyncResult BeginConnect(this AlsaVia.Net.Sftp instance, string serverName, Int32 serverPort, AsyncCallback callback, object state) {
      return instance.BeginConnectWithPort(serverName, serverPort, callback, state);
    }
    /// <summary>
    /// Hidden from IntelliSense and property browsers and marked obsolete, so existing callers
    /// still compile but get a warning. The explicit SshParameters argument is passed on to
    /// BeginConnectWithParameters.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    [Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings.SshParameters instead.")]
    public static IAsyncResult BeginConnect(this AlsaVia.Net.Sftp instance, string serverName, Int32 serverPort, AlsaVia.Net.SshParameters parameters, AsyncCallback callback, object state) {
      return instance.BeginConnectWithParameters(serverName, serverPort, parameters, callback, state);
    }
    /// <summary>
    /// Expects the IAsyncResult returned by one of the three BeginConnect forms above.
    /// </summary>
    public static void EndConnect(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndConnect(asyncResult);
    }

    public static IAsyncResult BeginDisconnect(this AlsaVia.Net.Sftp instance, AsyncCallback callback, object state) {
      return instance.BeginDisconnect(callback, state);
    }
    public static void EndDisconnect(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndDisconnect(asyncResult);
    }

    /// <summary>
    /// All six BeginLogin overloads are finished through the single EndLogin below. They cover no
    /// arguments, a user name alone, a password, a private key, a password and key together, and
    /// GSSAPI credentials.
    /// </summary>
    public static IAsyncResult BeginLogin(this AlsaVia.Net.Sftp instance, AsyncCallback callback, object state) {
      return instance.BeginLogin(callback, state);
    }
    /// <summary>
    /// Net.Sftp is looked up through the enclosing AlsaVia namespace and names the same type as
    /// AlsaVia.Net.Sftp. A namespace or type called Net placed under AlsaVia.Legacy would capture
    /// these references instead.
    /// </summary>
    public static IAsyncResult BeginLogin(this Net.Sftp instance, string userName, AsyncCallback callback, object state) {
      return instance.BeginLogin(userName, callback, state);
    }
    public static IAsyncResult BeginLogin(this Net.Sftp instance, string userName, string password, AsyncCallback callback, object state) {
      return instance.BeginLogin(userName, password, callback, state);
    }
    public static IAsyncResult BeginLogin(this Net.Sftp instance, string userName, Net.SshPrivateKey privateKey, AsyncCallback callback, object state) {
      return instance.BeginLogin(userName, privateKey, callback, state);
    }
    public static IAsyncResult BeginLogin(this Net.Sftp instance, string userName, string password, Net.SshPrivateKey privateKey, AsyncCallback callback, object state) {
      return instance.BeginLogin(userName, password, privateKey, callback, state);
    }
    public static IAsyncResult BeginLogin(this Net.Sftp instance, Net.SshGssApiCredentials credentials, AsyncCallback callback, object state) {
      return instance.BeginLogin(credentials, callback, state);
    }
    public static void EndLogin(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndLogin(asyncResult);
    }

    /// <summary>
    /// Takes an existing SshSession instead of a server name. The operation is completed by
    /// EndBind, not EndConnect.
    /// </summary>
    public static IAsyncResult BeginBind(this Net.Sftp instance, Net.SshSession session, AsyncCallback callback, object state) {
      return instance.BeginBind(session, callback, state);
    }
    public static void EndBind(this Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndBind(asyncResult);
    }

    public static IAsyncResult BeginRename(this AlsaVia.Net.Sftp instance, string fromPath, string toPath, AsyncCallback callback, object state) {
      return instance.BeginRename(fromPath, toPath, callback, state);
    }
    public static void EndRename(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndRename(asyncResult);
    }

    /// <summary>
    /// Removes a single path through BeginDeleteFile and pairs with EndDeleteFile. The BeginDelete
    /// overloads below pair with EndDelete instead.
    /// </summary>
    public static IAsyncResult BeginDeleteFile(this AlsaVia.Net.Sftp instance, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginDeleteFile(remotePath, callback, state);
    }
    public static void EndDeleteFile(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndDeleteFile(asyncResult);
    }

    /// <summary>
    /// Both BeginDelete overloads finish through EndDelete. One is driven by a path plus a
    /// SearchMode, the other by a prepared TransferFileList. FileSystem here resolves to
    /// AlsaVia.FileSystem through the enclosing AlsaVia namespace.
    /// </summary>
    public static IAsyncResult BeginDelete(this AlsaVia.Net.Sftp instance, string remotePath, FileSystem.SearchMode traversalMode, AsyncCallback callback, object state) {
      return instance.BeginDelete(remotePath, traversalMode, callback, state);
    }
    public static IAsyncResult BeginDelete(this AlsaVia.Net.Sftp instance, FileSystem.TransferFileList set, AsyncCallback callback, object state) {
      return instance.BeginDelete(set, callback, state);
    }
    public static void EndDelete(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndDelete(asyncResult);
    }

    /// <summary>
    /// The extension is named BeginCreateSymlink but forwards to the instance member
    /// BeginCreateLink, while its partner EndCreateSymlink keeps the Symlink name. The new link
    /// path comes first and the existing target second.
    /// </summary>
    public static IAsyncResult BeginCreateSymlink(this AlsaVia.Net.Sftp instance, string newLinkPath, string existingPath, AsyncCallback callback, object state) {
      return instance.BeginCreateLink(newLinkPath, existingPath, callback, state);
    }
    public static void EndCreateSymlink(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndCreateSymlink(asyncResult);
    }

    public static IAsyncResult BeginChangeDirectory(this AlsaVia.Net.Sftp instance, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginChangeDirectory(remotePath, callback, state);
    }
    public static void EndChangeDirectory(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndChangeDirectory(asyncResult);
    }

    public static IAsyncResult BeginCreateDirectory(this AlsaVia.Net.Sftp instance, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginCreateDirectory(remotePath, callback, state);
    }
    /// <summary>
    /// Hands back the string produced by the instance EndCreateDirectory without altering or
    /// checking it.
    /// </summary>
    public static string EndCreateDirectory(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndCreateDirectory(asyncResult);
    }

    public static IAsyncResult BeginRemoveDirectory(this AlsaVia.Net.Sftp instance, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginRemoveDirectory(remotePath, callback, state);
    }
    public static void EndRemoveDirectory(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndRemoveDirectory(asyncResult);
    }

    public static IAsyncResult BeginResolveSymlink(this AlsaVia.Net.Sftp instance, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginResolveSymlink(remotePath, callback, state);
    }
    public static string EndResolveSymlink(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndResolveSymlink(asyncResult);
    }

    /// <summary>
    /// failIfNotFound is passed through untouched. Sftp decides what happens for a missing path,
    /// and EndGetInfo returns its SftpItem as given.
    /// </summary>
    public static IAsyncResult BeginGetInfo(this AlsaVia.Net.Sftp instance, string remotePath, bool failIfNotFound, AsyncCallback callback, object state) {
      return instance.BeginGetInfo(remotePath, failIfNotFound, callback, state);
    }
    public static Net.SftpItem EndGetInfo(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndGetInfo(asyncResult);
    }

    public static IAsyncResult BeginSetAttributes(this AlsaVia.Net.Sftp instance, string remotePath, Net.SftpAttributes attributes, AsyncCallback callback, object state) {
      return instance.BeginSetAttributes(remotePath, attributes, callback, state);
    }
    public static void EndSetAttributes(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndSetAttributes(asyncResult);
    }

    public static IAsyncResult BeginSetFileDateTime(this AlsaVia.Net.Sftp instance, string remotePath, DateTime newDateTime, AsyncCallback callback, object state) {
      return instance.BeginSetFileDateTime(remotePath, newDateTime, callback, state);
    }
    public static void EndSetFileDateTime(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndSetFileDateTime(asyncResult);
    }

    /// <summary>
    /// Both BeginGetStream overloads, with and without an explicit FileAccess, complete through
    /// EndGetStream. The extension keeps no reference to the returned Stream.
    /// </summary>
    public static IAsyncResult BeginGetStream(this AlsaVia.Net.Sftp instance, string remotePath, System.IO.FileMode mode, AsyncCallback callback, object state) {
      return instance.BeginGetStream(remotePath, mode, callback, state);
    }
    public static IAsyncResult BeginGetStream(this AlsaVia.Net.Sftp instance, string remotePath, System.IO.FileMode mode, System.IO.FileAccess access, AsyncCallback callback, object state) {
      return instance.BeginGetStream(remotePath, mode, access, callback, state);
    }
    public static System.IO.Stream EndGetStream(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndGetStream(asyncResult);
    }

    public static IAsyncResult BeginGetFileLength(this AlsaVia.Net.Sftp instance, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginGetFileLength(remotePath, callback, state);
    }
    public static Int64 EndGetFileLength(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndGetFileLength(asyncResult);
    }

    public static IAsyncResult BeginGetFileDateTime(this AlsaVia.Net.Sftp instance, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginGetFileDateTime(remotePath, callback, state);
    }
    public static DateTime EndGetFileDateTime(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndGetFileDateTime(asyncResult);
    }

    public static IAsyncResult BeginPutFile(this AlsaVia.Net.Sftp instance, System.IO.Stream sourceStream, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginPutFile(sourceStream, remotePath, callback, state);
    }
    public static IAsyncResult BeginPutFile(this AlsaVia.Net.Sftp instance, string localPath, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginPutFile(localPath, remotePath, callback, state);
    }
    /// <summary>
    /// The stream-source form takes only a remote offset, followed by the length.
    /// </summary>
    public static IAsyncResult BeginPutFile(this AlsaVia.Net.Sftp instance, System.IO.Stream sourceStream, string remotePath, Int64 remoteOffset, Int64 length, AsyncCallback callback, object state) {
      return instance.BeginPutFile(sourceStream, remotePath, remoteOffset, length, callback, state);
    }
    /// <summary>
    /// The local offset, remote offset and length are all Int64 and follow the path order, source
    /// before destination. Swapping two of them still compiles, so match arguments by name rather
    /// than by position.
    /// </summary>
    public static IAsyncResult BeginPutFile(this AlsaVia.Net.Sftp instance, string localPath, string remotePath, Int64 localOffset, Int64 remoteOffset, Int64 length, AsyncCallback callback, object state) {
      return instance.BeginPutFile(localPath, remotePath, localOffset, remoteOffset, length, callback, state);
    }
    /// <summary>
    /// Returns the Int64 from the instance EndPutFile, whichever of the four BeginPutFile forms
    /// started the operation.
    /// </summary>
    public static Int64 EndPutFile(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndPutFile(asyncResult);
    }

    /// <summary>
    /// OverwriteMode in this signature is unqualified and resolves only through the using directive
    /// for AlsaVia.FileSystem at the top. That directive must stay as long as these obsolete
    /// overloads exist.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    [Obsolete("PutFiles method is obsolete. Please use Upload method instead.")]
    public static IAsyncResult BeginPutFiles(this AlsaVia.Net.Sftp instance, string localPath, string remoteDirectoryPath, Net.SftpBatchTransferOptions transferOptions, OverwriteMode existingFileMode, AsyncCallback callback, object state) {
      return instance.BeginPutFiles(localPath, remoteDirectoryPath, transferOptions, existingFileMode, callback, state);
    }
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    [Obsolete("PutFiles method is obsolete. Please use Upload method instead.")]
    public static void EndPutFiles(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndPutFiles(asyncResult);
    }

    /// <summary>
    /// The path-based upload takes a SearchMode to select local entries. The TransferFileList form
    /// below carries its own selection and has no SearchMode. Both end with EndUpload.
    /// </summary>
    public static IAsyncResult BeginUpload(this AlsaVia.Net.Sftp instance, string localPath, string remoteDirectoryPath, FileSystem.SearchMode traversalMode, FileSystem.FileCopyType transferMethod, FileSystem.OverwriteMode existingFileMode, AsyncCallback callback, object state) {
      return instance.BeginUpload(localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode, callback, state);
    }
    public static IAsyncResult BeginUpload(this AlsaVia.Net.Sftp instance, FileSystem.TransferFileList set, string remoteDirectoryPath, FileSystem.FileCopyType transferMethod, FileSystem.OverwriteMode existingFileMode, AsyncCallback callback, object state) {
      return instance.BeginUpload(set, remoteDirectoryPath, transferMethod, existingFileMode, callback, state);
    }
    public static void EndUpload(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndUpload(asyncResult);
    }

    public static IAsyncResult BeginGetFile(this AlsaVia.Net.Sftp instance, string remotePath, System.IO.Stream outputStream, AsyncCallback callback, object state) {
      return instance.BeginGetFile(remotePath, outputStream, callback, state);
    }
    public static IAsyncResult BeginGetFile(this AlsaVia.Net.Sftp instance, string remotePath, string localPath, AsyncCallback callback, object state) {
      return instance.BeginGetFile(remotePath, localPath, callback, state);
    }
    /// <summary>
    /// The ranged forms forward to BeginGetFileToStream and BeginGetFileToLocal rather than to
    /// BeginGetFile. All four download overloads still end with EndGetFile.
    /// </summary>
    public static IAsyncResult BeginGetFile(this AlsaVia.Net.Sftp instance, string remotePath, System.IO.Stream outputStream, Int64 remoteOffset, Int64 length, AsyncCallback callback, object state) {
      return instance.BeginGetFileToStream(remotePath, outputStream, remoteOffset, length, callback, state);
    }
    /// <summary>
    /// Here the order is remote offset, then local offset, then length. That reverses
    /// BeginPutFile's local-then-remote order, because both keep source before destination.
    /// </summary>
    public static IAsyncResult BeginGetFile(this AlsaVia.Net.Sftp instance, string remotePath, string localPath, Int64 remoteOffset, Int64 localOffset, Int64 length, AsyncCallback callback, object state) {
      return instance.BeginGetFileToLocal(remotePath, localPath, remoteOffset, localOffset, length, callback, state);
    }
    public static Int64 EndGetFile(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndGetFile(asyncResult);
    }
    /// <summary>
    /// Mirrors BeginPutFiles for the download direction: the remote path comes first and the local
    /// directory second. It forwards to BeginGetFiles and is ended by EndGetFiles.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("GetFiles method is obsolete. Please use the Upload method instead.")]
    public static IAsyncResult BeginGetFiles(this AlsaVia.Net.Sftp instance, string remotePath, string localDirectoryPath, Net.SftpBatchTransferOptions transferOptions, OverwriteMode existingFileMode, AsyncCallback callback, object state) {
      return instance.BeginGetFiles(remotePath, localDirectoryPath, transferOptions, existingFileMode, callback, state);
    }
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("GetFiles method is obsolete. Please use the Upload method instead.")]
    public static void EndGetFiles(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndGetFiles(asyncResult);
    }

    /// <summary>
    /// Both BeginDownload overloads forward to distinctly named members: BeginDownloadBatch for a
    /// path plus SearchMode, and BeginDownloadFileSet for a TransferFileList. Both share
    /// EndDownload.
    /// </summary>
    public static IAsyncResult BeginDownload(this AlsaVia.Net.Sftp instance, string remotePath, string localDirectoryPath, FileSystem.SearchMode traversalMode, FileSystem.FileCopyType transferMethod, FileSystem.OverwriteMode existingFileMode, AsyncCallback callback, object state) {
      return instance.BeginDownloadBatch(remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode, callback, state);
    }
    public static IAsyncResult BeginDownload(this AlsaVia.Net.Sftp instance, FileSystem.TransferFileList set, string localDirectoryPath, FileSystem.FileCopyType transferMethod, FileSystem.OverwriteMode existingFileMode, AsyncCallback callback, object state) {
      return instance.BeginDownloadFileSet(set, localDirectoryPath, transferMethod, existingFileMode, callback, state);
    }
    public static void EndDownload(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndDownload(asyncResult);
    }

    /// <summary>
    /// Without a path, the same-named instance BeginGetList is called. With a path, the call goes
    /// to BeginGetListForPath. Either IAsyncResult is finished by EndGetList.
    /// </summary>
    public static IAsyncResult BeginGetList(this AlsaVia.Net.Sftp instance, AsyncCallback callback, object state) {
      return instance.BeginGetList(callback, state);
    }
    public static IAsyncResult BeginGetList(this AlsaVia.Net.Sftp instance, string path, AsyncCallback callback, object state) {
      return instance.BeginGetListForPath(path, callback, state);
    }
    public static Net.SftpItemCollection EndGetList(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndGetList(asyncResult);
    }

    public static IAsyncResult BeginGetItems(this AlsaVia.Net.Sftp instance, string remotePath, FileSystem.SearchMode traversalMode, AsyncCallback callback, object state) {
      return instance.BeginGetItems(remotePath, traversalMode, callback, state);
    }
    /// <summary>
    /// The file-set form goes to BeginGetItemsFileSet. Both forms end with EndGetItems, which
    /// returns the same SftpItemCollection type as EndGetList.
    /// </summary>
    public static IAsyncResult BeginGetItems(this AlsaVia.Net.Sftp instance, FileSystem.TransferFileList set, AsyncCallback callback, object state) {
      return instance.BeginGetItemsFileSet(set, callback, state);
    }
    public static Net.SftpItemCollection EndGetItems(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndGetItems(asyncResult);
    }

    /// <summary>
    /// Follows the GetList pattern: the path overload goes to BeginGetRawListForPath, and
    /// EndGetRawList returns a string array.
    /// </summary>
    public static IAsyncResult BeginGetRawList(this AlsaVia.Net.Sftp instance, AsyncCallback callback, object state) {
      return instance.BeginGetRawList(callback, state);
    }
    public static IAsyncResult BeginGetRawList(this AlsaVia.Net.Sftp instance, string path, AsyncCallback callback, object state) {
      return instance.BeginGetRawListForPath(path, callback, state);
    }
    public static string[] EndGetRawList(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndGetRawList(asyncResult);
    }

    /// <summary>
    /// The path overload goes to BeginGetNameListForPath. Both overloads end with EndGetNameList.
    /// </summary>
    public static IAsyncResult BeginGetNameList(this AlsaVia.Net.Sftp instance, AsyncCallback callback, object state) {
      return instance.BeginGetNameList(callback, state);
    }
    public static IAsyncResult BeginGetNameList(this AlsaVia.Net.Sftp instance, string path, AsyncCallback callback, object state) {
      return instance.BeginGetNameListForPath(path, callback, state);
    }
    public static string[] EndGetNameList(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndGetNameList(asyncResult);
    }

    /// <summary>
    /// The file and directory checks are separate operations. Each returns the instance member's
    /// bool through its own End method.
    /// </summary>
    public static IAsyncResult BeginFileExists(this AlsaVia.Net.Sftp instance, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginFileExists(remotePath, callback, state);
    }
    public static bool EndFileExists(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndFileExists(asyncResult);
    }

    public static IAsyncResult BeginDirectoryExists(this AlsaVia.Net.Sftp instance, string remotePath, AsyncCallback callback, object state) {
      return instance.BeginDirectoryExists(remotePath, callback, state);
    }
    public static bool EndDirectoryExists(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      return instance.EndDirectoryExists(asyncResult);
    }

    public static IAsyncResult BeginKeepAlive(this AlsaVia.Net.Sftp instance, AsyncCallback callback, object state) {
      return instance.BeginKeepAlive(callback, state);
    }
    /// <summary>
    /// Returns nothing, so it is called only to complete the keep-alive operation started by
    /// BeginKeepAlive.
    /// </summary>
    public static void EndKeepAlive(this AlsaVia.Net.Sftp instance, IAsyncResult asyncResult) {
      instance.EndKeepAlive(asyncResult);
    }
  }
}
#pragma warning restore 1591
