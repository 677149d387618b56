using System;
using System.Diagnostics.CodeAnalysis;
using AlsaVia.FileSystem;
using AlsaVia.SecureCom;
using AlsaVia.Util;
using System.Threading.Tasks;
namespace AlsaVia.Net {
  public partial class Sftp : NetConnection, IDisposable, IFtpClient {
    private sealed partial class AsyncOperationState<T, U> {
      /// <summary>
      /// Moves a begin/end outcome onto completionSource. A success becomes a result, an
      /// OperationCanceledException becomes a cancellation, and any other error becomes a fault.
      /// The Try calls leave an already completed task unchanged instead of throwing.
      /// </summary>
      public void HandleCompletion(IAsyncResult asyncResult) {
        try {
          Exception error;
          object result = Sftp.CompleteAsyncOperation(asyncResult, sftp, null, out error, new Enum[] { enum182_0 });
          if (error == null) {
            // With no delegate42_0, the raw result is cast straight to T. A mismatched type throws
            // InvalidCastException, which the catch below turns into a faulted task.
            T value = delegate42_0 != null ? delegate42_0((U)result) : (T)result;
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
        // Reading Exception marks a fault as observed, so the task raises no unobserved-exception
        // error when finalized. On .NET Framework 4.0 that error ends the process.
        if (completesSynchronously) {
          _ = completionSource.Task.Exception;
        }
      }
    }

    private delegate T CompletionCallback<out T, U>(U source);

    /// <summary>
    /// Explicit values keep each member's number fixed even if members are reordered.
    /// </summary>
    private enum SftpOperation {
      Value0 = 0,
      Value1 = 1,
      Value2 = 2,
      Value3 = 3,
      Value4 = 4,
      Value5 = 5,
      Value6 = 6,
      Value7 = 7,
      Value8 = 8,
      Value9 = 9,
      Value10 = 10,
      Value11 = 11,
      Value12 = 12,
      Value13 = 13,
      Value14 = 14,
      Value15 = 15,
      Value16 = 16,
      Value17 = 17,
      Value18 = 18,
      Value19 = 19,
      Value20 = 20,
      Value21 = 21,
      Value22 = 22,
      Value23 = 23,
      Value24 = 24,
      Value25 = 25,
      Value26 = 26,
      Value27 = 27,
      Value28 = 28,
      Value29 = 29,
      Value30 = 30,
      Value31 = 31,
      Value32 = 32
    }
  }
}
namespace AlsaVia.Net {
    internal class TransferRequest : FileTransferSpecification {
        private char[] separatorChars;
        /// <summary>
        /// Built from an existing file set, separatorChars stays null and SeparatorChars returns
        /// null.
        /// </summary>
        public TransferRequest(TransferFileList fileSet) : base(fileSet) {
        }
        public TransferRequest(char[] separatorChars, string path, SearchMode traversalMode, FileTransferType transferAction, bool matchesAllEntries) : base(matchesAllEntries) {
            // Must be assigned before ParsePattern, because the SeparatorChars override reads this
            // field and it is null until set.
            this.separatorChars = separatorChars;
            ParsePattern(path, traversalMode, transferAction);
            // Matching on the parsed set ignores case, as set here after parsing.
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
