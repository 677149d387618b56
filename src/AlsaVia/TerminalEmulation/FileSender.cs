namespace AlsaVia.TerminalEmulation {
	using System;
	using System.IO;
	using System.Threading;

	/// <summary>
	/// Sends any number of files with Send(), then Finish() ends the batch; no call is allowed
	/// after Finish().
	/// </summary>
	public class FileSender : IDisposable, IFileSendHandler, ITransferStatus {

		private readonly FileTransfers fileTransfers;
		private readonly IKeyboardInput sender;

		private volatile IDisposable disposable;

		/// <summary>
		/// Idle is the only state that accepts a new call; Finished never returns to Idle.
		/// </summary>
		private enum SenderState {
			Idle = 0x0,
			Sending = 0x1,
			Finishing = 0x2,
			Finished = 0x3
		}

		private SenderState state;
		private CharsetSlot transferState;
		private bool finishTransfer;
		private Stream stream;
		private String fileName;
		private Nullable<long> length;
		private Nullable<DateTime> lastWriteTime;

		internal FileSender(FileTransfers fileTransfers, IOutgoingStream stream, IIncomingChannel interrupter, IDisposable disposable) {
			this.fileTransfers = fileTransfers;
			this.disposable = disposable;
			this.sender = new YmodemSenderProtocol(stream, interrupter, this, new Action<LogLevel, String>(WriteLogEntry), fileTransfers.BlockSize == FileTransferBlockSize.OneKilobyte, false);
			// Cleared again only in ReleaseResources, so the sender must be closed even after a
			// normal Finish().
			fileTransfers.LocalEcho.IsLocalEchoEnabled = true;
		}

		public bool IsFinished { get { return this.sender.IsEnabled; } }

		private void WriteLogEntry(LogLevel level, string message) {
			this.fileTransfers.LogTransferMessage(level, message);
		}

		/// <summary>
		/// Any call from Idle is accepted and the requested state is stored; Sending, Finishing and
		/// Finished all reject.
		/// </summary>
		private IDisposable EnterSynchronizedState(SenderState state) {
			var lockTaken = false;
			try {
				Monitor.Enter(this.fileTransfers, ref lockTaken);
				switch (this.state) {
					case SenderState.Sending: throw new InvalidOperationException("The sender is currently sending a file.");
					case SenderState.Finishing: throw new InvalidOperationException("The sender is currently finishing the transfer.");
					case SenderState.Finished: throw new InvalidOperationException("The sender finished the transfer already.");
					default: this.state = state; break;
				}
				return new FileTransfers.DisposableAction(new Action(OnSynchronizedStateFinished));
			} finally {
				if (lockTaken) { Monitor.Exit(this.fileTransfers); }
			}
		}

		private void OnSynchronizedStateFinished() {
			var lockTaken = false;
			try {
				Monitor.Enter(this.fileTransfers, ref lockTaken);
				switch (this.state) {
					case SenderState.Sending: this.state = SenderState.Idle; break;
					case SenderState.Finishing: this.state = SenderState.Finished; break;
					default: throw new InvalidOperationException("Invalid sender state.");
				}
			} finally {
				if (lockTaken) { Monitor.Exit(this.fileTransfers); }
			}
		}

		/// <summary>
		/// When the protocol asks for the next file (G0), it answers with the end of the batch
		/// after Finish(), else with the file prepared by SendStream.
		/// </summary>
		void IFileSendHandler.OnFileSending2(FileSendingEventArgs e) {
			this.transferState = e.State;
			if (e.State == CharsetSlot.G0) {
				if (this.finishTransfer) {
					e.Finish();
				} else {
					e.Next(this.stream, this.fileName, this.length, this.lastWriteTime);
				}
			}
			this.fileTransfers.LogTransferMessage(LogLevel.Debug, "OnFileSending('{0}', '{1}', {2}B, {3}B)", e.State.ToString(), e.FileName, e.FileBytes, e.Length);
			if (this.fileTransfers.HasProgressSubscribers) { switch (e.State) {
				case CharsetSlot.G0:
				case CharsetSlot.G1:
				case CharsetSlot.G2:
				case CharsetSlot.G4:
					// The final G0 that ends the batch is not reported as progress because no file
					// follows it.
					if (!this.finishTransfer || e.State != CharsetSlot.G0) {
						this.fileTransfers.OnTransferProgressChanged(this, new FileTransferProgressChangedEventArgs(e.State, e.FileName, e.Length, e.LastWriteTime, e.FileBytes));
					}
					break;
			} }
		}

		/// <summary>Sends a file. CommunicationProxy must be opened.</summary>
		/// <param name="path">Local file path.</param>
		/// <exception cref="ArgumentNullException">path is null.</exception>
		/// <exception cref="ArgumentException">path is empty.</exception>
		/// <exception cref="InvalidOperationException">Job is already finished -or- invalid state for method.</exception>
		/// <exception cref="IOException">IO error.</exception>
		/// <exception cref="TerminalException">Remote receiver failed to continue transfer -or- connection to remote receiver failed -or- transfer was cancelled.</exception>
		public void Send(String path) {
			if (path == null) { throw new ArgumentNullException("path", "Path cannot be null."); }
			if (path.Length == 0) { throw new ArgumentException("Path cannot be empty.", "path"); }
			if (this.IsFinished) { throw new InvalidOperationException("File transfer is already finished."); }

			using (this.EnterSynchronizedState(SenderState.Sending)) {
				// The name sent to the receiver is the file name only, with no directory part; the
				// length comes from the opened stream and the time is in UTC.
				using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read)) {
					this.SendStream(stream, Path.GetFileName(path), stream.Length, File.GetLastWriteTimeUtc(path));
				}
			}
		}

		/// <summary>Sends a file. CommunicationProxy must be opened.</summary>
		/// <param name="source">Stream to read file content from.</param>
		/// <param name="fileName">Remote file name.</param>
		/// <exception cref="ArgumentNullException">source or fileName is null.</exception>
		/// <exception cref="ArgumentException">source is not readable -or- fileName is an empty string or too long.</exception>
		/// <exception cref="InvalidOperationException">Job is already finished -or- invalid state for method.</exception>
		/// <exception cref="IOException">IO error.</exception>
		/// <exception cref="TerminalException">Remote receiver failed to continue transfer -or- connection to remote receiver failed -or- transfer was cancelled.</exception>
		public void Send(Stream source, String fileName) {
			this.Send(source, fileName, null, null);
		}

		/// <summary>Sends a file. CommunicationProxy must be opened.</summary>
		/// <param name="source">Stream to read file content from.</param>
		/// <param name="fileName">Remote file name.</param>
		/// <param name="length">The length of the file if it is known; otherwise, <b>null</b>.</param>
		/// <param name="lastWriteTime">The last write time of the file if it is known; otherwise, <b>null</b>.</param>
		/// <exception cref="ArgumentNullException">source or fileName is null.</exception>
		/// <exception cref="ArgumentException">source is not readable -or- fileName is an empty string or too long.</exception>
		/// <exception cref="InvalidOperationException">Job is already finished -or- invalid state for method.</exception>
		/// <exception cref="IOException">IO error.</exception>
		/// <exception cref="TerminalException">Remote receiver failed to continue transfer -or- connection to remote receiver failed -or- transfer was cancelled.</exception>
		public void Send(Stream source, String fileName, Nullable<long> length, Nullable<DateTime> lastWriteTime) {
			if (source == null) { throw new ArgumentNullException("source", "Stream cannot be null."); }
			if (!source.CanRead) { throw new ArgumentException("Stream is not readable.", "source"); }
			if (fileName == null) { throw new ArgumentNullException("fileName", "String cannot be null."); }
			if (fileName.Length == 0) { throw new ArgumentException("String cannot have zero length.", "fileName"); }
			// Names of 128 characters or more are rejected here.
			if (fileName.Length >= 128) { throw new ArgumentException("File name is too long.", "fileName"); }
			if (this.IsFinished) { throw new InvalidOperationException("File transfer is already finished."); }

			using (this.EnterSynchronizedState(SenderState.Sending)) {
				this.SendStream(source, fileName, length, lastWriteTime);
			}
		}

		private void SendStream(Stream stream, String fileName, Nullable<long> length, Nullable<DateTime> lastWriteTime) {
			try {
				this.stream = stream;
				this.fileName = fileName;
				this.length = length;
				this.lastWriteTime = lastWriteTime;
				// Reset to G0 so the loop below runs until this file completes (G2) instead of
				// ending on the previous file's G2.
				this.transferState = CharsetSlot.G0;
				this.fileTransfers.RecordActivity();
				while (!this.IsFinished && this.transferState != CharsetSlot.G2) {
					this.SenderLoopIteration();
					if (this.transferState == CharsetSlot.G3) { throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The file transfer was cancelled."); }
					if (this.disposable == null) { throw new ObjectDisposedException(typeof(FileSender).Name); }
				}
			} finally {
				this.stream = null;
			}
		}

		/// <summary>Sends end-of-transmission packet, signaling that all files were sent. CommunicationProxy must be opened.</summary>
		/// <exception cref="InvalidOperationException">Job is already finished -or- invalid state for method.</exception>
		/// <exception cref="TerminalException">Remote receiver failed to continue transfer -or- connection to remote receiver failed -or- transfer was cancelled.</exception>
		public void Finish() {
			using (this.EnterSynchronizedState(SenderState.Finishing)) {
				this.finishTransfer = true;
				this.fileTransfers.RecordActivity();
				// Loops until the protocol reports Finished, not until G2, since the end of the
				// batch has no file of its own.
				while (!this.IsFinished) {
					this.SenderLoopIteration();
					if (this.transferState == CharsetSlot.G3) { throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The file transfer was cancelled."); }
					if (this.disposable == null) { throw new ObjectDisposedException(typeof(FileSender).Name); }
				}
			}
		}

		private void SenderLoopIteration() {
			int result = this.sender.ConvertCode(100);
			if (result < 0) {
				if (!this.IsFinished) { throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Remote receiver closed the connection."); }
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

		internal void ReleaseResources(bool synchronously) {
			if (!synchronously) { return; }
			lock (this.fileTransfers) {
				if (this.disposable == null) { return; }
				var disposable = this.disposable;
				this.disposable = null;
				try {
					this.sender.ClearBuffer();
				} catch (Exception ex) { this.fileTransfers.LogTransferMessage(LogLevel.Error, "Error while closing sender: {0}", ex); }
				this.fileTransfers.LocalEcho.IsLocalEchoEnabled = false;
				this.fileTransfers.LogTransferMessage(LogLevel.Debug, "Sender closed.");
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
