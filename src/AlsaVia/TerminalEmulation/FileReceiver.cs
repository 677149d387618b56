namespace AlsaVia.TerminalEmulation {
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Threading;

	/// <summary>
	/// Drives one receive session: ReadNext() reads a header and stops, then Receive() takes the
	/// data; the two calls must alternate, starting with ReadNext().
	/// </summary>
	public class FileReceiver : IDisposable, IFileReceiveHandler, ITransferStatus {

		private readonly FileTransfers fileTransfers;
		private readonly IKeyboardInput receiver;

		/// <summary>
		/// Volatile because ReleaseResources clears it under the lock while the transfer loops poll
		/// it unlocked to detect Close().
		/// </summary>
		private volatile IDisposable disposable;

		private enum ReceiverState {
			/// <summary>Reading next file header.</summary>
			ReadingHeader = 0x1,
			/// <summary>Header was read, waiting for Receive() call.</summary>
			AwaitingReceive = 0x2,
			/// <summary>Receiving file.</summary>
			Receiving = 0x3,
			/// <summary>Waiting for ReadNext() call.</summary>
			AwaitingReadNext = 0x4
		}

		/// <summary>
		/// Guards call order; the lock is held only while a state changes, so the transfer loops
		/// run unlocked.
		/// </summary>
		private ReceiverState state;
		/// <summary>
		/// Last protocol state reported through OnFileReceiving2; the loops below test it to know
		/// when a header is ready (G0), the file is done (G2) or the transfer was cancelled (G3).
		/// </summary>
		private CharsetSlot transferState;
		/// <summary>
		/// True while ReadNext() runs, so a new header is held for the caller instead of being
		/// accepted into a stream.
		/// </summary>
		private bool askUser;
		private Stream stream;

		private string _fileName;

		public string FileName {
			get { return this._fileName; }
			private set { this._fileName = value; }
		}

		private Nullable<long> _length;

		public Nullable<long> Length {
			get { return this._length; }
			private set { this._length = value; }
		}

		private Nullable<DateTime> _lastWriteTime;

		public Nullable<DateTime> LastWriteTime {
			get { return this._lastWriteTime; }
			private set { this._lastWriteTime = value; }
		}

		/// <summary>
		/// Reports the protocol layer's IsEnabled, which the shown base class sets once its phase
		/// reaches Finished.
		/// </summary>
		public bool IsFinished { get { return this.receiver.IsEnabled; } }

		internal FileReceiver(FileTransfers fileTransfers, IOutgoingStream stream, IIncomingChannel interrupter, IDisposable disposable) {

			this.fileTransfers = fileTransfers;
			this.disposable = disposable;
			this.receiver = new XmodemReceiver(stream, interrupter, this, new Action<LogLevel, String>(WriteLogEntry), fileTransfers.EnableStreaming, true);
			// G2 here means "previous file done", which is the only value ReadNext() accepts, so
			// the first call may proceed.
			this.transferState = CharsetSlot.G2;
			this.state = ReceiverState.AwaitingReadNext;
		}

		private void WriteLogEntry(LogLevel level, string message) {
			this.fileTransfers.LogTransferMessage(level, message);
		}

		/// <summary>
		/// Receive() is valid only after ReadNext() left a header waiting (G0).
		/// </summary>
		private void EnsureNotFinishedAndStateValid() {
			if (this.IsFinished) { throw new InvalidOperationException("File transfer is already finished."); }
			if (this.transferState != CharsetSlot.G0) { throw new InvalidOperationException("Method called in an invalid state. Call ReadNext() method first."); }
		}

		/// <summary>
		/// Moves to the requested state only along the allowed path, AwaitingReadNext to
		/// ReadingHeader or AwaitingReceive to Receiving; any other request throws and leaves the
		/// state unchanged. Disposing the result moves the state on again.
		/// </summary>
		private IDisposable EnterSynchronizedState(ReceiverState state) {
			var lockTaken = false;
			try {
				Monitor.Enter(this.fileTransfers, ref lockTaken);
				switch (this.state) {
					case ReceiverState.ReadingHeader: throw new InvalidOperationException("The receiver is currently reading next file header.");
					case ReceiverState.AwaitingReceive:
						if (state == ReceiverState.Receiving) { this.state = ReceiverState.Receiving; } else { throw new InvalidOperationException("Method called in an invalid state. Call Receive() method first."); }
						break;
					case ReceiverState.Receiving: throw new InvalidOperationException("The receiver is currently receiving a file.");
					case ReceiverState.AwaitingReadNext:
						if (state == ReceiverState.ReadingHeader) { this.state = ReceiverState.ReadingHeader; } else { throw new InvalidOperationException("Method called in an invalid state. Call ReadNext() method first."); }
						break;
				}
				// The lock is released before returning; the state itself keeps other callers out
				// until the returned object is disposed.
				return new FileTransfers.DisposableAction(new Action(OnSynchronizedStateFinished));
			} finally {
				if (lockTaken) { Monitor.Exit(this.fileTransfers); }
			}
		}

		/// <summary>
		/// Runs when the using block ends, even on an exception, so after a failed ReadNext() the
		/// caller must still call Receive(), and after a failed Receive() must call ReadNext().
		/// </summary>
		private void OnSynchronizedStateFinished() {
			var lockTaken = false;
			try {
				Monitor.Enter(this.fileTransfers, ref lockTaken);
				switch (this.state) {
					case ReceiverState.ReadingHeader: this.state = ReceiverState.AwaitingReceive; break;
					case ReceiverState.AwaitingReceive:
					default: throw new InvalidOperationException("Invalid receiver state.");
					case ReceiverState.Receiving: this.state = ReceiverState.AwaitingReadNext; break;
				}
			} finally {
				if (lockTaken) { Monitor.Exit(this.fileTransfers); }
			}
		}

		/// <summary>
		/// Callback from the protocol while a loop iteration runs. On a new header it stores the
		/// metadata and either defers the accept (during ReadNext) or accepts into the stream set
		/// by ReceiveStream.
		/// </summary>
		void IFileReceiveHandler.OnFileReceiving2(FileReceivingEventArgs e) {
			this.transferState = e.State;
			if (e.State == CharsetSlot.G0) {
				this.FileName = e.FileName;
				this.Length = e.Length;
				this.LastWriteTime = e.LastWriteTime;
				if (this.askUser) {
					e.WaitForExecution = true;
				} else {
					e.Accept(this.stream);
				}
			}
			this.fileTransfers.LogTransferMessage(LogLevel.Debug, "OnFileReceiving('{0}', '{1}', {2}B, {3}B)", e.State.ToString(), e.FileName, e.FileBytes, e.Length);
			if (this.fileTransfers.HasProgressSubscribers) { switch (e.State) {
				case CharsetSlot.G0:
				case CharsetSlot.G1:
				case CharsetSlot.G2:
				case CharsetSlot.G4:
					// A deferred header is not reported as progress yet; it is reported when
					// Receive() accepts it.
					if (!e.WaitForExecution) {
						this.fileTransfers.OnTransferProgressChanged(this, new FileTransferProgressChangedEventArgs(e.State, e.FileName, e.Length, e.LastWriteTime, e.FileBytes));
					}
					break;
			} }
		}

		/// <summary>Reads the next file and stops before data transfer. CommunicationProxy must be opened.</summary>
		/// <returns><b>true</b> if a file is waiting to be received; otherwise, <b>false</b>.</returns>
		/// <exception cref="InvalidOperationException">Job is already finished -or- invalid state for method.</exception>
		/// <exception cref="TerminalException">Remote sender failed to continue transfer -or- connection to remote sender failed -or- transfer was cancelled.</exception>
		public bool ReadNext() {
			if (this.IsFinished) { return false; }

			using (this.EnterSynchronizedState(ReceiverState.ReadingHeader)) {
				// Checked again inside the state guard because the transfer can finish between the
				// first check and taking the state.
				if (this.IsFinished) { return false; }
				// Rejects a second ReadNext() while the previous file's data was never received.
				if (this.transferState != CharsetSlot.G2) { throw new InvalidOperationException("Method called in an invalid state. Call Receive() method first."); }

				this.askUser = true;
				this.fileTransfers.RecordActivity();
				while (!this.IsFinished && this.transferState != CharsetSlot.G0) {
					this.ReceiverLoopIteration();
					if (this.transferState == CharsetSlot.G3) { throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The file transfer was cancelled."); }
					// A null disposable means Close() ran on another thread; stop looping over a
					// released receiver.
					if (this.disposable == null) { throw new ObjectDisposedException(typeof(FileReceiver).Name); }
				}
				// Ends on a waiting header (true) or on the end of the batch (false).
				return !this.IsFinished;
			}
		}

		/// <summary>Receives a file. CommunicationProxy must be opened.</summary>
		/// <param name="path">Local file path.</param>
		/// <exception cref="ArgumentNullException">path is null.</exception>
		/// <exception cref="ArgumentException">path is empty.</exception>
		/// <exception cref="InvalidOperationException">Job is already finished -or- invalid state for method.</exception>
		/// <exception cref="IOException">IO error.</exception>
		/// <exception cref="TerminalException">Remote sender failed to continue transfer -or- connection to remote sender failed -or- transfer was cancelled.</exception>
		public void Receive(String path) {
			if (path == null) { throw new ArgumentNullException("path", "Path cannot be null."); }
			if (path.Length == 0) { throw new ArgumentException("Path cannot be empty.", "path"); }
			if (this.IsFinished) { throw new InvalidOperationException("File transfer is already finished."); }

			using (this.EnterSynchronizedState(ReceiverState.Receiving)) {
				this.EnsureNotFinishedAndStateValid();

				// FileMode.Create truncates an existing file at path before any data arrives.
				using (var stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.Read)) { this.ReceiveStream(stream); }
			}
		}

		/// <summary>Receives a file. CommunicationProxy must be opened.</summary>
		/// <param name="target">Stream to save file content to.</param>
		/// <exception cref="ArgumentNullException">target is null.</exception>
		/// <exception cref="ArgumentException">target is not writable.</exception>
		/// <exception cref="InvalidOperationException">Job is already finished -or- invalid state for method.</exception>
		/// <exception cref="IOException">IO error.</exception>
		/// <exception cref="TerminalException">Remote sender failed to continue transfer -or- connection to remote sender failed -or- transfer was cancelled.</exception>
		public void Receive(Stream target) {
			if (target == null) { throw new ArgumentNullException("target", "Stream cannot be null."); }
			if (!target.CanWrite) { throw new ArgumentException("Stream is not writable.", "target"); }
			if (this.IsFinished) { throw new InvalidOperationException("File transfer is already finished."); }

			using (this.EnterSynchronizedState(ReceiverState.Receiving)) {
				this.EnsureNotFinishedAndStateValid();

				this.ReceiveStream(target);
			}
		}

		/// <summary>
		/// Loops until the file completes (G2); the caller keeps ownership of inTarget, and the
		/// field is cleared so a later header cannot write into it.
		/// </summary>
		private void ReceiveStream(Stream inTarget) {
			try {
				this.stream = inTarget;
				this.askUser = false;
				this.fileTransfers.RecordActivity();
				while (!this.IsFinished && this.transferState != CharsetSlot.G2) {
					this.ReceiverLoopIteration();
					if (this.transferState == CharsetSlot.G3) { throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The file transfer was canceled."); }
					if (this.disposable == null) { throw new ObjectDisposedException(typeof(FileReceiver).Name); }
				}
			} finally {
				this.stream = null;
			}
		}

		private void ReceiverLoopIteration() {
			// Waits at most 100 ms per step so timeout, cancellation and Close() are checked
			// between steps. Negative means the connection ended, zero means nothing arrived.
			int result = this.receiver.ConvertCode(100);
			if (result < 0) {
				if (!this.IsFinished) { throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Remote sender closed the connection."); }
				return;
			}
			if (result == 0) {
				// Timeout
				this.fileTransfers.CheckTimeout();
				return;
			}
			// Something was received and transfer is in progress.
			// Timer needs to be restarted.
			this.fileTransfers.RecordActivity();
		}

		/// <summary>
		/// Disposing only in the synchronous case; the check on disposable under the lock makes
		/// repeated Close() calls do nothing.
		/// </summary>
		internal void ReleaseResources(bool synchronously) {
			if (!synchronously) { return; }
			lock (this.fileTransfers) {
				if (this.disposable == null) { return; }
				var disposable = this.disposable;
				this.disposable = null;
				try {
					// ClearBuffer asks the protocol to cancel and runs one more step; a failure is
					// logged so the disposable is still released.
					this.receiver.ClearBuffer();
				} catch (Exception ex) { this.fileTransfers.LogTransferMessage(LogLevel.Error, "Error while closing receiver: {0}", ex); }
				this.fileTransfers.LogTransferMessage(LogLevel.Debug, "Receiver closed.");
				disposable.Dispose();
			}
		}

		/// <summary>Stops transfer without waiting to complete.</summary>
		public void Close() {
			this.ReleaseResources(true);
			GC.SuppressFinalize(this);
		}

		void IDisposable.Dispose() {
			this.Close();
		}
	}
}
