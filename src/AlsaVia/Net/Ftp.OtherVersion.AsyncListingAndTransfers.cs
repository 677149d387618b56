/*
 * Exposes each remote operation of the Ftp client in two asynchronous forms that share one
 * dispatch path. Most Begin methods run their argument checks and then hand an operation kind from
 * ___ddX0C plus the operation's arguments to ___ddY0C, which returns an IAsyncResult. The matching
 * End method passes that result, the operation name and the expected kind or kinds to ___ddXBD,
 * then casts what comes back. Each Async method runs the same checks and hands the same kind and
 * arguments to ___ddEKD<T>, returning a Task<T>. Convenience overloads only fill in defaults (zero
 * offsets, null arguments, the List listing type, the current Settings move and link modes) and
 * forward to a fuller overload, so a change to argument order in one form must be mirrored in its
 * pair.
 */
using AlsaVia.FileSystem;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using AlsaVia.IO;

namespace AlsaVia.Net
{
    public partial class Ftp : ClientConnector, IFileTransferClient, global::___ddAXC, IDisposable
    {
        /// <summary>
        /// Despite its Begin prefix this returns a Task built by ___ddEKD&lt;FtpItem&gt;, the same
        /// way the Async methods do, so no End call is needed to get its result; itemIsFile travels
        /// as a second operation argument after the path.
        /// </summary>
        internal Task<FtpItem> BeginGetItem(string remotePath, bool itemIsFile, object asyncState = null)
        {
            // None of these methods is async, so anything a check such as ___ddW2C throws reaches
            // the caller directly instead of faulting the returned task or async result; this
            // holds for every check placed before a dispatch in this file.
            ___ddW2C(remotePath);
            return ___ddEKD<FtpItem>(this, ___ddX0C.GetItem, asyncState, remotePath, itemIsFile);
        }

        /// <summary>
        /// Unlike the other End methods, this takes the method name from its caller instead of a
        /// fixed literal, then casts the ___ddXBD result to FtpItem.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        private FtpItem EndGetItem(System.IAsyncResult asyncResult, string methodName)
        {
            return (FtpItem)___ddXBD(asyncResult, this, methodName, ___ddX0C.GetItem);
        }

        /// <summary>
        /// destinationServer is a second Ftp instance, forwarded as an operation argument ahead of
        /// the two paths; it is checked for null first, so a missing server is reported before
        /// either path is looked at.
        /// </summary>
        internal IAsyncResult BeginCopyToAnotherServer(global::AlsaVia.Net.Ftp destinationServer, string sourcePath, string destinationPath, AsyncCallback callback, object state)
        {
            if (destinationServer is null)
            {
                throw new ArgumentNullException("destinationServer");
            }

            // Both paths go to ___ddK4C with their parameter names and the same ___ddCAD character
            // array that Rename tests with IndexOfAny.
            ___ddK4C(sourcePath, "sourcePath", ___ddCAD);
            ___ddK4C(destinationPath, "destinationPath", ___ddCAD);

            // Every ___ddY0C call in this file passes false as its first argument; the
            // IAsyncResult returned here is finished with EndCopyToAnotherServer.
            return ___ddY0C(false, this, ___ddX0C.CopyToAnotherServer, callback, state, destinationServer, sourcePath, destinationPath);
        }

        /// <summary>
        /// Runs the same checks in the same order as BeginCopyToAnotherServer; the copy yields no
        /// value, so the task is created through ___ddEKD&lt;object&gt; and returned as a plain
        /// Task.
        /// </summary>
        public Task CopyToAnotherServerAsync(global::AlsaVia.Net.Ftp destinationServer, string sourcePath, string destinationPath, object state = null)
        {
            if (destinationServer is null)
            {
                throw new ArgumentNullException("destinationServer");
            }

            ___ddK4C(sourcePath, "sourcePath", ___ddCAD);
            ___ddK4C(destinationPath, "destinationPath", ___ddCAD);

            return ___ddEKD<object>(this, ___ddX0C.CopyToAnotherServer, state, destinationServer, sourcePath, destinationPath);
        }

        /// <summary>
        /// The value returned by ___ddXBD is ignored because the copy has no result; the name and
        /// kind passed here pair it with BeginCopyToAnotherServer.
        /// </summary>
        internal void EndCopyToAnotherServer(IAsyncResult asyncResult)
        {
            ___ddXBD(asyncResult, this, "CopyToAnotherServer", ___ddX0C.CopyToAnotherServer);
        }

        /// <summary>
        /// Takes no operation arguments and runs no checks, so any failure comes from ___ddY0C or
        /// the dispatched operation, not from argument checks here.
        /// </summary>
        internal IAsyncResult BeginClearCommandChannel(AsyncCallback callback, object state)
        {
            return ___ddY0C(false, this, ___ddX0C.ClearCommandChannel, callback, state);
        }

        public Task ClearCommandChannelAsync(object state = null)
        {
            return ___ddEKD<object>(this, ___ddX0C.ClearCommandChannel, state);
        }

        internal void EndClearCommandChannel(IAsyncResult asyncResult)
        {
            ___ddXBD(asyncResult, this, "ClearCommandChannel", ___ddX0C.ClearCommandChannel);
        }

        /// <summary>
        /// Checks run per path in the order null, illegal characters, empty, with fromPath fully
        /// checked before toPath, so the first bad argument decides the exception. For example,
        /// fromPath "" passes the IndexOfAny test, which returns -1 on an empty string, and then
        /// fails the length check with "Path cannot be empty.".
        /// </summary>
        internal IAsyncResult BeginRename(string fromPath, string toPath, AsyncCallback callback, object state)
        {
            if (fromPath is null)
            {
                throw new ArgumentNullException("fromPath", "Path cannot be null.");
            }

            // IndexOfAny returns the position of the first character that also appears in
            // ___ddCAD, or -1, so a single such character anywhere in the path rejects it.
            if (fromPath.IndexOfAny(___ddCAD) >= 0)
            {
                throw new ArgumentException("Illegal characters in path.", "fromPath");
            }

            if (fromPath.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "fromPath");
            }

            if (toPath is null)
            {
                throw new ArgumentNullException("toPath", "Path cannot be null.");
            }

            if (toPath.IndexOfAny(___ddCAD) >= 0)
            {
                throw new ArgumentException("Illegal characters in path.", "toPath");
            }

            if (toPath.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "toPath");
            }

            // The two paths are forwarded in from, to order, the same order RenameAsync uses.
            return ___ddY0C(false, this, ___ddX0C.Rename, callback, state, fromPath, toPath);
        }

        /// <summary>
        /// Repeats BeginRename's checks line for line, so any change to the path rules has to be
        /// made in both methods.
        /// </summary>
        public Task RenameAsync(string fromPath, string toPath, object state = null)
        {
            if (fromPath is null)
            {
                throw new ArgumentNullException("fromPath", "Path cannot be null.");
            }

            if (fromPath.IndexOfAny(___ddCAD) >= 0)
            {
                throw new ArgumentException("Illegal characters in path.", "fromPath");
            }

            if (fromPath.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "fromPath");
            }

            if (toPath is null)
            {
                throw new ArgumentNullException("toPath", "Path cannot be null.");
            }

            if (toPath.IndexOfAny(___ddCAD) >= 0)
            {
                throw new ArgumentException("Illegal characters in path.", "toPath");
            }

            if (toPath.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "toPath");
            }

            return ___ddEKD<object>(this, ___ddX0C.Rename, state, fromPath, toPath);
        }

        internal void EndRename(IAsyncResult asyncResult)
        {
            ___ddXBD(asyncResult, this, "Rename", ___ddX0C.Rename);
        }

        /// <summary>
        /// arguments is forwarded unchecked, so null is accepted; the shorter overloads below pass
        /// null or fill in the listing type themselves.
        /// </summary>
        internal IAsyncResult BeginGetRawList(string arguments, FtpListingType listingType, AsyncCallback callback, object state)
        {
            return ___ddY0C(false, this, ___ddX0C.GetRawList, callback, state, arguments, listingType);
        }

        public Task<string[]> GetRawListAsync(string arguments, FtpListingType listingType, object state = null)
        {
            return ___ddEKD<string[]>(this, ___ddX0C.GetRawList, state, arguments, listingType);
        }

        /// <summary>
        /// Sends null arguments and FtpListingType.List, which makes it the same call as
        /// BeginGetRawList(null, FtpListingType.List, callback, state).
        /// </summary>
        internal IAsyncResult BeginGetRawList(AsyncCallback callback, object state)
        {
            return ___ddY0C(false, this, ___ddX0C.GetRawList, callback, state, null, FtpListingType.List);
        }

        public Task<string[]> GetRawListAsync(object state = null)
        {
            return ___ddEKD<string[]>(this, ___ddX0C.GetRawList, state, null, FtpListingType.List);
        }

        /// <summary>
        /// Fills in only the listing type, always List.
        /// </summary>
        internal IAsyncResult BeginGetRawList(string arguments, AsyncCallback callback, object state)
        {
            return ___ddY0C(false, this, ___ddX0C.GetRawList, callback, state, arguments, FtpListingType.List);
        }

        public Task<string[]> GetRawListAsync(string arguments, object state = null)
        {
            return ___ddEKD<string[]>(this, ___ddX0C.GetRawList, state, arguments, FtpListingType.List);
        }

        /// <summary>
        /// One End method serves all three BeginGetRawList overloads because each dispatches the
        /// same GetRawList kind; the result is cast to string[].
        /// </summary>
        internal string[] EndGetRawList(IAsyncResult asyncResult)
        {
            return (string[])___ddXBD(asyncResult, this, "GetRawList", ___ddX0C.GetRawList);
        }

        /// <summary>
        /// Unlike GetRawList, the second operation argument is not a listing type but the value of
        /// ___ddO5C(null), evaluated at call time.
        /// </summary>
        internal IAsyncResult BeginGetList(string arguments, AsyncCallback callback, object state)
        {
            return ___ddY0C(false, this, ___ddX0C.GetList, callback, state, arguments, ___ddO5C(null));
        }

        public Task<FtpItemCollection> GetListAsync(string arguments, object state = null)
        {
            return ___ddEKD<FtpItemCollection>(this, ___ddX0C.GetList, state, arguments, ___ddO5C(null));
        }

        /// <summary>
        /// Forwards with null arguments to the overload above, so its ___ddO5C(null) value is used
        /// here too.
        /// </summary>
        internal IAsyncResult BeginGetList(AsyncCallback callback, object state)
        {
            return BeginGetList(null, callback, state);
        }

        public Task<FtpItemCollection> GetListAsync(object state = null)
        {
            return this.GetListAsync(null, state);
        }

        /// <summary>
        /// Serves both BeginGetList overloads, casting the ___ddXBD result to FtpItemCollection.
        /// </summary>
        internal FtpItemCollection EndGetList(IAsyncResult asyncResult)
        {
            return (FtpItemCollection)___ddXBD(asyncResult, this, "GetList", ___ddX0C.GetList);
        }

        /// <summary>
        /// Runs ___ddW2C on the path, ___ddMQC.___ddZ0 on traversalMode, then ___ddV.___ddGF with
        /// both plus ___ddC3C(), and logs at Debug only after all of these, so a call that one of
        /// them throws on is never logged.
        /// </summary>
        internal IAsyncResult BeginGetItems(string remotePath, SearchMode traversalMode, AsyncCallback callback, object state)
        {
            ___ddW2C(remotePath);
            global::___ddMQC.___ddZ0(traversalMode, "traversalMode");

            global::___ddV.___ddGF(remotePath, traversalMode, ___ddC3C(), "remotePath");

            ___ddQAC(LogLevel.Debug, "Batch", "Calling GetItems(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);

            // The path and mode are wrapped in a RemotePathFileSet tagged TransferAction.List,
            // with false in the position where the Upload and Download overloads pass fromOldApi.
            return ___ddY0C(false, this, ___ddX0C.GetItems, callback, state, new RemotePathFileSet(remotePath, traversalMode, TransferAction.List, false));
        }

        /// <summary>
        /// Same checks, logging and file set as BeginGetItems(string, ...), returned as a task.
        /// </summary>
        public Task<FtpItemCollection> GetItemsAsync(string remotePath, SearchMode traversalMode, object state = null)
        {
            ___ddW2C(remotePath);
            global::___ddMQC.___ddZ0(traversalMode, "traversalMode");

            global::___ddV.___ddGF(remotePath, traversalMode, ___ddC3C(), "remotePath");

            ___ddQAC(LogLevel.Debug, "Batch", "Calling GetItems(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);

            return ___ddEKD<FtpItemCollection>(this, ___ddX0C.GetItems, state, new RemotePathFileSet(remotePath, traversalMode, TransferAction.List, false));
        }

        /// <summary>
        /// Only null is checked here; set.BasePath is read for the log line before the set is
        /// copied into a new RemotePathFileSet, so the null check must stay first or the logging
        /// call would throw NullReferenceException.
        /// </summary>
        internal IAsyncResult BeginGetItems(TransferFileList set, AsyncCallback callback, object state)
        {
            if (set is null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            ___ddQAC(LogLevel.Debug, "Batch", "Calling GetItems(FileSet = '{0}').", set.BasePath);

            return ___ddY0C(false, this, ___ddX0C.GetItems, callback, state, new RemotePathFileSet(set));
        }

        public Task<FtpItemCollection> GetItemsAsync(TransferFileList set, object state = null)
        {
            if (set is null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            ___ddQAC(LogLevel.Debug, "Batch", "Calling GetItems(FileSet = '{0}').", set.BasePath);

            return ___ddEKD<FtpItemCollection>(this, ___ddX0C.GetItems, state, new RemotePathFileSet(set));
        }

        /// <summary>
        /// Finishes either BeginGetItems overload, since both dispatch the GetItems kind.
        /// </summary>
        internal FtpItemCollection EndGetItems(IAsyncResult asyncResult)
        {
            return (FtpItemCollection)___ddXBD(asyncResult, this, "GetItems", ___ddX0C.GetItems);
        }

        /// <summary>
        /// ___ddW2C receives both remotePath and remoteOffset, and runs before the stream null
        /// check, so a bad path or offset is reported ahead of a null stream.
        /// </summary>
        internal IAsyncResult BeginGetFile(string remotePath, Stream outputStream, long remoteOffset, AsyncCallback callback, object state)
        {
            ___ddW2C(remotePath, remoteOffset);
            
            if (outputStream is null)
            {
                throw new ArgumentNullException("outputStream", "Stream cannot be null.");
            }

            // The caller's stream is handed to the GetFileToStream operation as is; this method
            // neither opens nor disposes it.
            return ___ddY0C(false, this, ___ddX0C.GetFileToStream, callback, state, remotePath, outputStream, remoteOffset);
        }

        public Task<long> GetFileAsync(string remotePath, Stream outputStream, long remoteOffset, object state = null)
        {
            ___ddW2C(remotePath, remoteOffset);
            
            if (outputStream is null)
            {
                throw new ArgumentNullException("outputStream", "Stream cannot be null.");
            }

            return ___ddEKD<long>(this, ___ddX0C.GetFileToStream, state, remotePath, outputStream, remoteOffset);
        }

        /// <summary>
        /// The remote side is checked first, then ___ddM4C gets localPath, localOffset and 0L; the
        /// path-based upload below calls ___ddM4C with the path alone.
        /// </summary>
        internal IAsyncResult BeginGetFile(string remotePath, string localPath, long remoteOffset, long localOffset, AsyncCallback callback, object state)
        {
            ___ddW2C(remotePath, remoteOffset);
            ___ddM4C(localPath, localOffset, 0L);
            // The fifth operation argument is the value of ___ddX5C(TransferAction.Download,
            // remotePath, localPath), computed now, before the operation is dispatched.
            return ___ddY0C(false, this, ___ddX0C.GetFile, callback, state, remotePath, localPath, remoteOffset, localOffset,
                ___ddX5C(TransferAction.Download, remotePath, localPath));
        }

        public Task<long> GetFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, object state = null)
        {
            ___ddW2C(remotePath, remoteOffset);
            ___ddM4C(localPath, localOffset, 0L);
            return ___ddEKD<long>(this, ___ddX0C.GetFile, state, remotePath, localPath, remoteOffset, localOffset,
                ___ddX5C(TransferAction.Download, remotePath, localPath));
        }

        /// <summary>
        /// Supplies a zero offset and forwards, so BeginGetFile("a.txt", s, cb, st) runs exactly as
        /// BeginGetFile("a.txt", s, 0L, cb, st), with the same checks.
        /// </summary>
        internal IAsyncResult BeginGetFile(string remotePath, Stream outputStream, AsyncCallback callback, object state)
        {
            return BeginGetFile(remotePath, outputStream, 0L, callback, state);
        }

        public Task<long> GetFileAsync(string remotePath, Stream outputStream, object state = null)
        {
            return this.GetFileAsync(remotePath, outputStream, 0L, state);
        }

        /// <summary>
        /// Forwards with both the remote and local offsets set to 0L.
        /// </summary>
        internal IAsyncResult BeginGetFile(string remotePath, string localPath, AsyncCallback callback, object state)
        {
            return BeginGetFile(remotePath, localPath, 0L, 0L, callback, state);
        }

        public Task<long> GetFileAsync(string remotePath, string localPath, object state = null)
        {
            return this.GetFileAsync(remotePath, localPath, 0L, 0L, state);
        }

        /// <summary>
        /// Accepts both GetFileToStream and GetFile kinds, so one End method finishes either
        /// BeginGetFile family; the result is unboxed to long, which throws if ___ddXBD returns
        /// null or a non-long value.
        /// </summary>
        internal long EndGetFile(IAsyncResult asyncResult)
        {
            return (long)___ddXBD(asyncResult, this, "GetFile", ___ddX0C.GetFileToStream, ___ddX0C.GetFile);
        }

        /// <summary>
        /// Logs the call and dispatches with no checks in this method, passing the paths, options
        /// and existingFileMode straight to ___ddY0C.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal IAsyncResult BeginPutFiles(string localPath, string remoteDirectoryPath, FtpBatchTransferOptions options, FtpActionOnExistingFiles existingFileMode, AsyncCallback callback, object state)
        {
            ___ddQAC(LogLevel.Debug, "Batch", "Calling PutFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}', FtpActionOnExistingFiles = '{3}').",
                localPath, remoteDirectoryPath, options, existingFileMode);

            return ___ddY0C(false, this, ___ddX0C.PutFiles, callback, state, localPath, remoteDirectoryPath, options,
                existingFileMode);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal void EndPutFiles(IAsyncResult asyncResult)
        {
            ___ddXBD(asyncResult, this, "PutFiles", ___ddX0C.PutFiles);
        }

        /// <summary>
        /// Logs before forwarding, so arguments the private overload later rejects still appear in
        /// the log; Settings.MultiFileMoveMode and MultiFileLinkMode are read at this moment and
        /// fromOldApi is fixed to false.
        /// </summary>
        internal IAsyncResult BeginUpload(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state)
        {
            ___ddQAC(LogLevel.Debug, "Batch", "Calling Upload(string = '{0}', string = '{1}', TraversalMode = '{2}', FileCopyType = '{3}', OverwriteMode = '{4}').",
                localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode);

            return BeginUpload(localPath, remoteDirectoryPath, traversalMode, transferMethod,
                Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false, callback, state);
        }

        /// <summary>
        /// Task form of the overload above, with the same logging and the same Settings values read
        /// at call time.
        /// </summary>
        public Task UploadAsync(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
        {
            ___ddQAC(LogLevel.Debug, "Batch", "Calling Upload(string = '{0}', string = '{1}', TraversalMode = '{2}', FileCopyType = '{3}', OverwriteMode = '{4}').",
                localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode);

            return this.UploadAsync(localPath, remoteDirectoryPath, traversalMode, transferMethod,
                Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false, state);
        }

        /// <summary>
        /// After the null check, remoteDirectoryPath goes to ___ddB6C and the two enums to
        /// ___ddMQC.___ddZ0, existingFileMode with an extra true; here logging follows the checks,
        /// unlike the path-based public overload.
        /// </summary>
        internal IAsyncResult BeginUpload(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state)
        {
            if (set is null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            ___ddB6C(remoteDirectoryPath);
            global::___ddMQC.___ddZ0(transferMethod, "transferMethod");
            global::___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

            ___ddQAC(LogLevel.Debug, "Batch", "Calling Upload(FileSet = '{0}', string = '{1}', FileCopyType = '{2}', OverwriteMode = '{3}').",
                set.BasePath, remoteDirectoryPath, transferMethod, existingFileMode);

            // Move and link modes come from Settings at call time, as in the path-based overload,
            // so both entry points use the same modes for the same Settings.
            return ___ddY0C(false, this, ___ddX0C.Upload, callback, state, new RemotePathFileSet(set),
                remoteDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode,
                existingFileMode);
        }

        /// <summary>
        /// Same checks, logging and arguments as BeginUpload(TransferFileList, ...), returned as a
        /// task.
        /// </summary>
        public Task UploadAsync(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
        {
            if (set is null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            ___ddB6C(remoteDirectoryPath);
            global::___ddMQC.___ddZ0(transferMethod, "transferMethod");
            global::___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

            ___ddQAC(LogLevel.Debug, "Batch", "Calling Upload(FileSet = '{0}', string = '{1}', FileCopyType = '{2}', OverwriteMode = '{3}').",
                set.BasePath, remoteDirectoryPath, transferMethod, existingFileMode);

            return ___ddEKD<object>(this, ___ddX0C.Upload, state, new RemotePathFileSet(set), remoteDirectoryPath,
                transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
        }

        /// <summary>
        /// Shared target of the path-based public upload: ___ddM4C on localPath, ___ddB6C on
        /// remoteDirectoryPath, the three enum checks, then ___ddV.___ddBF on localPath with
        /// traversalMode, before building a RemotePathFileSet tagged Upload that carries
        /// fromOldApi.
        /// </summary>
        private IAsyncResult BeginUpload(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode, LinkFollowMode linkMode, OverwriteMode existingFileMode, bool fromOldApi, AsyncCallback callback, object state)
        {
            ___ddM4C(localPath);
            ___ddB6C(remoteDirectoryPath);
            global::___ddMQC.___ddZ0(traversalMode, "traversalMode");
            global::___ddMQC.___ddZ0(transferMethod, "transferMethod");
            global::___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

            global::___ddV.___ddBF(localPath, traversalMode, "localPath");

            // After the file set the arguments run remote directory, copy type, move mode, link
            // mode, overwrite mode, the same layout the set overload sends, so the Upload
            // operation sees one layout from every entry point.
            return ___ddY0C(false, this, ___ddX0C.Upload, callback, state, new RemotePathFileSet(localPath, traversalMode, TransferAction.Upload, fromOldApi),
                remoteDirectoryPath, transferMethod, moveMode, linkMode, existingFileMode);
        }

        /// <summary>
        /// Mirrors the private BeginUpload check for check, dispatching through
        /// ___ddEKD&lt;object&gt; instead.
        /// </summary>
        private Task UploadAsync(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode, LinkFollowMode linkMode, OverwriteMode existingFileMode, bool fromOldApi, object state = null)
        {
            ___ddM4C(localPath);
            ___ddB6C(remoteDirectoryPath);
            global::___ddMQC.___ddZ0(traversalMode, "traversalMode");
            global::___ddMQC.___ddZ0(transferMethod, "transferMethod");
            global::___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

            global::___ddV.___ddBF(localPath, traversalMode, "localPath");

            return ___ddEKD<object>(this, ___ddX0C.Upload, state, new RemotePathFileSet(localPath, traversalMode, TransferAction.Upload, fromOldApi),
                remoteDirectoryPath, transferMethod, moveMode, linkMode, existingFileMode);
        }

        /// <summary>
        /// Ends uploads started by either BeginUpload overload, since both dispatch the Upload
        /// kind.
        /// </summary>
        internal void EndUpload(IAsyncResult asyncResult)
        {
            ___ddXBD(asyncResult, this, "Upload", ___ddX0C.Upload);
        }
        /// <summary>
        /// Like BeginPutFiles, this logs and dispatches without checking any argument in this
        /// method.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal IAsyncResult BeginGetFiles(string localPath, string remoteDirectoryPath, FtpBatchTransferOptions options, FtpActionOnExistingFiles existingFileMode, AsyncCallback callback, object state)
        {
            ___ddQAC(LogLevel.Debug, "Batch", "Calling GetFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}', FtpActionOnExistingFiles = '{3}').",
                localPath, remoteDirectoryPath, options, existingFileMode);

            return ___ddY0C(false, this, ___ddX0C.GetFiles, callback, state, localPath, remoteDirectoryPath, options,
                existingFileMode);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal void EndGetFiles(IAsyncResult asyncResult)
        {
            ___ddXBD(asyncResult, this, "GetFiles", ___ddX0C.GetFiles);
        }

        /// <summary>
        /// Logs first, then forwards with the current Settings move and link modes and fromOldApi
        /// false, so rejected arguments are still logged.
        /// </summary>
        internal IAsyncResult BeginDownload(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state)
        {
            ___ddQAC(LogLevel.Debug, "Batch", "Calling Download(string = '{0}', string = '{1}', TraversalMode = '{2}', FileCopyType = '{3}', OverwriteMode = '{4}').",
                remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode);

            return BeginDownload(remotePath, localDirectoryPath, traversalMode, transferMethod,
                Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false, callback, state);
        }

        public Task DownloadAsync(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
        {
            ___ddQAC(LogLevel.Debug, "Batch", "Calling Download(string = '{0}', string = '{1}', TraversalMode = '{2}', FileCopyType = '{3}', OverwriteMode = '{4}').",
                remotePath, localDirectoryPath, traversalMode, transferMethod,existingFileMode);

            return this.DownloadAsync(remotePath, localDirectoryPath, traversalMode, transferMethod,
                Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode, false, state);
        }

        /// <summary>
        /// After the null check, the local directory goes to ___ddD6C (uploads check their remote
        /// directory with ___ddB6C instead) and the enums to ___ddMQC.___ddZ0.
        /// </summary>
        internal IAsyncResult BeginDownload(TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state)
        {
            if (set is null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            ___ddD6C(localDirectoryPath);
            global::___ddMQC.___ddZ0(transferMethod, "transferMethod");
            global::___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

            ___ddQAC(LogLevel.Debug, "Batch", "Calling Download(FileSet = '{0}', string = '{1}', FileCopyType = '{2}', OverwriteMode = '{3}').",
                set.BasePath, localDirectoryPath, transferMethod, existingFileMode);

            // Argument layout after the set matches the path-based download: local directory, copy
            // type, move mode, link mode, overwrite mode.
            return ___ddY0C(false, this, ___ddX0C.Download, callback, state, new RemotePathFileSet(set),
                localDirectoryPath, transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode,
                existingFileMode);
        }

        public Task DownloadAsync(TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
        {
            if (set is null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            ___ddD6C(localDirectoryPath);
            global::___ddMQC.___ddZ0(transferMethod, "transferMethod");
            global::___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

            ___ddQAC(LogLevel.Debug, "Batch", "Calling Download(FileSet = '{0}', string = '{1}', FileCopyType = '{2}', OverwriteMode = '{3}').",
                set.BasePath, localDirectoryPath, transferMethod, existingFileMode);

            return ___ddEKD<object>(this, ___ddX0C.Download, state, new RemotePathFileSet(set), localDirectoryPath,
                transferMethod, Settings.MultiFileMoveMode, Settings.MultiFileLinkMode, existingFileMode);
        }

        /// <summary>
        /// Checks the remote path with ___ddW2C, the local directory with ___ddD6C, the three
        /// enums, then runs ___ddV.___ddGF with ___ddC3C() as GetItems does, and wraps the path in
        /// a RemotePathFileSet tagged Download carrying fromOldApi.
        /// </summary>
        private IAsyncResult BeginDownload(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode, LinkFollowMode linkMode, OverwriteMode existingFileMode, bool fromOldApi, AsyncCallback callback, object state)
        {
            ___ddW2C(remotePath);
            ___ddD6C(localDirectoryPath);
            global::___ddMQC.___ddZ0(traversalMode, "traversalMode");
            global::___ddMQC.___ddZ0(transferMethod, "transferMethod");
            global::___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

            global::___ddV.___ddGF(remotePath, traversalMode, ___ddC3C(), "remotePath");

            return ___ddY0C(false, this, ___ddX0C.Download, callback, state, new RemotePathFileSet(remotePath, traversalMode, TransferAction.Download, fromOldApi),
                localDirectoryPath, transferMethod, moveMode, linkMode, existingFileMode);
        }

        /// <summary>
        /// Mirrors the private BeginDownload check for check, dispatching through
        /// ___ddEKD&lt;object&gt;.
        /// </summary>
        private Task DownloadAsync(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode, LinkFollowMode linkMode, OverwriteMode existingFileMode, bool fromOldApi, object state = null)
        {
            ___ddW2C(remotePath);
            ___ddD6C(localDirectoryPath);
            global::___ddMQC.___ddZ0(traversalMode, "traversalMode");
            global::___ddMQC.___ddZ0(transferMethod, "transferMethod");
            global::___ddMQC.___ddZ0(existingFileMode, "existingFileMode", true);

            global::___ddV.___ddGF(remotePath, traversalMode, ___ddC3C(), "remotePath");

            return ___ddEKD<object>(this, ___ddX0C.Download, state, new RemotePathFileSet(remotePath, traversalMode, TransferAction.Download, fromOldApi),
                localDirectoryPath, transferMethod, moveMode, linkMode, existingFileMode);
        }

        /// <summary>
        /// Ends downloads started by either BeginDownload overload, since both dispatch the
        /// Download kind.
        /// </summary>
        internal void EndDownload(IAsyncResult asyncResult)
        {
            ___ddXBD(asyncResult, this, "Download", ___ddX0C.Download);
        }

        /// <summary>
        /// Only the path is checked; the operation's string result is read back with
        /// EndCreateDirectory.
        /// </summary>
        internal IAsyncResult BeginCreateDirectory(string remotePath, AsyncCallback callback, object state)
        {
            ___ddW2C(remotePath);
            return ___ddY0C(false, this, ___ddX0C.CreateDirectory, callback, state, remotePath);
        }

        public Task<string> CreateDirectoryAsync(string remotePath, object state = null)
        {
            ___ddW2C(remotePath);
            return ___ddEKD<string>(this, ___ddX0C.CreateDirectory, state, remotePath);
        }

        /// <summary>
        /// Casts the ___ddXBD result to string; a null result passes the cast and is returned as
        /// null.
        /// </summary>
        internal string EndCreateDirectory(IAsyncResult asyncResult)
        {
            return (string)___ddXBD(asyncResult, this, "CreateDirectory", ___ddX0C.CreateDirectory);
        }
    }
}
