/*
 * Bridges the Sftp client's IAsyncResult operations to tasks and defines helpers they use.
 * HandleCompletion gets an operation's outcome from Sftp.CompleteAsyncOperation, tagged with its
 * SftpOperation value, and settles a task completion source as a result, a cancellation or a
 * fault. TransferRequest builds a transfer specification either from a file list or from a path
 * pattern with caller-supplied separators.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using AlsaVia.FileSystem;
using System.Threading.Tasks;
namespace AlsaVia.Net {
  public partial class Sftp : NetConnection, IDisposable, IFtpClient {
    private sealed partial class AsyncOperationState<T, U> {
      public void HandleCompletion(IAsyncResult asyncResult) {
        try {
          Exception error;
          // Failures arrive through error rather than as thrown exceptions. Anything still thrown,
          // including from the callback or the cast, is caught below.
          object result = Sftp.CompleteAsyncOperation(asyncResult, sftp, null, out error, new Enum[] { operation });
          if (error == null) {
            // With no callback, the raw result is cast straight to T. A mismatched type throws
            // InvalidCastException, which the catch below turns into a faulted task.
            T value = callback != null ? callback((U)result) : (T)result;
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
        // Reading Task.Exception marks a fault as observed. When completesSynchronously is set,
        // this keeps the task from raising TaskScheduler.UnobservedTaskException.
        if (completesSynchronously) {
          _ = completionSource.Task.Exception;
        }
      }
    }

    private delegate T AsyncCompletedCallback<out T, U>(U source);

    /// <summary>
    /// The operations the asynchronous methods run through InvokeAsyncOperation. Explicit values keep each member's number fixed even if members are reordered.
    /// </summary>
    private enum SftpOperation {
      Connect = 0,
      Disconnect = 1,
      Login = 2,
      LoginGssApi = 3,
      BindSession = 4,
      BindSocket = 5,
      DownloadFile = 6,
      UploadStream = 7,
      DownloadFileWithMode = 8,
      DownloadToStream = 9,
      Rename = 10,
      GetList = 11,
      GetRawList = 12,
      GetNameList = 13,
      DeleteFile = 14,
      CreateSymlink = 15,
      ChangeDirectory = 16,
      CreateDirectory = 17,
      RemoveDirectory = 18,
      ResolveSymlink = 19,
      GetItem = 20,
      SetAttributes = 21,
      SetFileDateTime = 22,
      OpenStream = 23,
      TransferFiles = 24,
      GetItems = 25,
      OpenStreamTruncating = 26,
      GetCurrentDirectory = 27,
      FileExists = 28,
      DirectoryExists = 29,
      OpenDownloadStream = 30,
      OpenUploadStream = 31,
      KeepAlive = 32
    }
  }
}
namespace AlsaVia.Net {
    internal class TransferRequest : FileTransferSpecification {
        private char[] separatorChars;
        public TransferRequest(TransferFileList fileSet) : base(fileSet) {
        }
        /// <summary>
        /// separatorChars is set before ParsePattern runs. The file-set constructor never sets it,
        /// so SeparatorChars returns null for those instances.
        /// </summary>
        public TransferRequest(char[] separatorChars, string path, SearchMode traversalMode, FileTransferType transferAction, bool matchesAllEntries) : base(matchesAllEntries) {
            this.separatorChars = separatorChars;
            ParsePattern(path, traversalMode, transferAction);
            // Matching is made case-insensitive after parsing, and only for path patterns.
            FileSet.IsCaseSensitive = false;
        }
        protected override char[] SeparatorChars {
            get {
                return separatorChars;
            }
        }
        protected override string DefaultBasePath {
            get {
                return "/";
            }
        }
    }
}
