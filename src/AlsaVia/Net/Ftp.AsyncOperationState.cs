/*
 * Adapts Ftp's Begin/End asynchronous operations to tasks. An AsyncOperationState holds a
 * TaskCompletionSource, the Ftp instance, an FtpOperation tag and an optional converter. Its
 * OnCompleted, which has the AsyncCallback shape, ends the operation through Ftp.EndOperation and
 * maps success, cancellation or failure onto the task.
 */
namespace AlsaVia.Net {
    using System;
    using System.Threading.Tasks;
    using AlsaVia.FileSystem;

    /// <summary>
    /// Provides a TLS-aware implementation of File Transfer Protocol.
    /// </summary>
    public partial class Ftp : NetConnection, IDisposable, IFtpSession, IFtpClient {
        private sealed class AsyncOperationState<T, U> {
            public TaskCompletionSource<T> completionSource;
            public bool observeException;
            public Ftp server;
            public FtpOperation operation;
            public AsyncOperationDelegate<T, U> converter;

            public void OnCompleted(IAsyncResult asyncResult) {
                try {
                    Exception error;
                    // EndOperation reports failure through error, and the operation is passed
                    // wrapped in an Enum array. Anything it throws is caught below and routed to
                    // the task instead.
                    object result = Ftp.EndOperation(asyncResult, server, null, out error, new Enum[] { operation });
                    if (error == null) {
                        T value;
                        if (converter != null) {
                            // With a converter, the raw result is cast to U and then converted to
                            // T; without one it must already be a T. A failed cast is caught and
                            // faults the task.
                            value = converter((U)result);
                        } else {
                            value = (T)result;
                        }
                        // The Try methods do not throw when the task is already completed, so a
                        // second completion attempt is simply ignored.
                        completionSource.TrySetResult(value);
                    } else if (error is OperationCanceledException) {
                        completionSource.TrySetCanceled();
                    } else {
                        completionSource.TrySetException(error);
                    }
                } catch (OperationCanceledException) {
                    completionSource.TrySetCanceled();
                } catch (Exception ex) {
                    completionSource.TrySetException(ex);
                }
                // Reading Task.Exception marks a faulted task's exception as observed, so
                // TaskScheduler.UnobservedTaskException is not raised for it. When the task did
                // not fault, the value is null.
                if (observeException) {
                    Exception observed = completionSource.Task.Exception;
                }
            }
        }

        private delegate T AsyncOperationDelegate<out T, U>(U source);

        private enum FtpOperation {
            GetDownloadStream2,
            GetUploadStream2,
            Connect,
            Reconnect,
            SecureUpgrade,
            Login2,
            Rename2,
            AppendFile2,
            UploadStream,
            DeleteFile2,
            RemoveDirectory2,
            CreateDirectory2,
            Disconnect2,
            MoveFile,
            GetListing,
            GetNameListing,
            GetObjectInfo,
            AppendStream,
            DownloadFileRange,
            DownloadMultipleFiles,
            CopyFileTo,
            UploadMultipleFiles,
            CopyFileFrom,
            GetFileSize,
            RenameFile,
            Noop,
            SetModifiedTime,
            FileExists2,
            DirectoryExists2,
            ChangeWorkingDirectory,
            GetChecksum,
            ChangeDirectory2,
            GetCurrentDirectory2,
            Abort,
            GetSystemType,
            GetRemoteFileHash,
            SetFileAttributes,
            SetItemPermissions,
            SetCompression,
            SetOwnership,
            GetStatus,
            ExecuteSite,
            CalculateFileChecksum,
            CalculateStreamChecksum,
        }
    }
}
