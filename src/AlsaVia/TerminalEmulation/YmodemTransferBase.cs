/*
 * Base for YMODEM transfers that runs each step of the transfer under a private lock and turns
 * failures and cancel requests into the Finished phase. ConvertCode runs one ProcessStep of the
 * subclass. If that step throws, ConvertCode logs the error, calls OnFailed, sends a cancel and
 * rethrows it as a TerminalException. ClearBuffer sets the cancel flag and calls ConvertCode once
 * more, which sends the cancel and marks the transfer finished. Once the phase is Finished, the
 * stream reference is dropped, and the stream is closed only if closeStreamOnFinish is set.
 */
namespace AlsaVia.TerminalEmulation {
	using System;
	using System.IO;
	using System.Threading;

	internal abstract class YmodemTransferBase : IKeyboardInput {

		private readonly object syncObject;
		protected readonly XmodemPacket packetWriter;
		protected readonly ControlSender packetReader;
		protected readonly IIncomingChannel interrupter;
		protected readonly bool isReceiving;
		protected readonly Action<LogLevel, String> logAction;

		protected bool cancelRequested;
		protected bool hasStarted;

		protected int startTick;
		protected int timeoutMs;

		protected TransferPhase status;

		protected Stream fileStream;
		protected bool closeStreamOnFinish;

		protected abstract int ProcessStep(int timeoutInMilliseconds);

		protected abstract void SendCancel();

		protected abstract void OnCompleted();

		protected abstract void OnFailed(Exception exception);

		public YmodemTransferBase(IOutgoingStream stream, IIncomingChannel interrupter, Action<LogLevel, String> logAction, bool isReceiving) {
			this.syncObject = new object();
			this.packetWriter = new XmodemPacket();
			this.packetReader = new ControlSender(stream);
			this.interrupter = interrupter;
			this.isReceiving = isReceiving;
			this.logAction = logAction;
		}

		/// <summary>
		/// True only in the Finished phase; Failed and Cancelled return false here.
		/// </summary>
		public bool IsEnabled { get { return this.status == TransferPhase.Finished; } }

		private void AcquireLock() {
			// Retries in one-second waits until the lock is free and never gives up.
			while (!Monitor.TryEnter(this.syncObject, 1000)) { }
		}

		private void ReleaseLockIfNecessary() {
			Monitor.Exit(this.syncObject);
			if (this.cancelRequested) { Thread.Sleep(1); }
		}

		public int ConvertCode(int timeoutInMilliseconds) {
			this.AcquireLock();
			try {
				try {
					try {
						// With a cancel pending, no step runs and 1 is returned; the finally block
						// below then performs the cancel.
						if (this.cancelRequested) { return 1; }
						this.startTick = Environment.TickCount;
						this.timeoutMs = timeoutInMilliseconds;
						return this.ProcessStep(timeoutInMilliseconds);
					} catch (Exception ex) {
						var tex = ex as TerminalException;
						if (tex != null) { this.logAction.Invoke(LogLevel.Error, String.Format("YMODEM process failed ({1}): {0}", ex, tex.Status)); }
						else { this.logAction.Invoke(LogLevel.Error, String.Format("YMODEM process failed: {0}", ex)); }
						try {
							this.OnFailed(ex);
						} finally {
							this.StartCancel();
						}
						if (tex != null) { throw new TerminalException(tex.Status, "YMODEM - file transfer failed.", ex); }
						else { throw new TerminalException("YMODEM - file transfer failed.", ex); }
					}
				} finally {
					// A cancel requested during the step is carried out here, before the lock is
					// released.
					if (this.cancelRequested) { this.StartCancel(); }
					if (this.status == TransferPhase.Finished) { this.CloseStream(); }
				}
			} finally {
				this.ReleaseLockIfNecessary();
			}
		}

		public void ClearBuffer() {
			this.cancelRequested = true;
			this.ConvertCode(100);
		}

		private void StartCancel() {
			// Once Finished, later cancel requests do nothing, so SendCancel is not repeated.
			if (this.status == TransferPhase.Finished) { return; }
			try {
				try {
					this.SendCancel();
				} catch (Exception ex) {
					var tex = ex as TerminalException;
					if (tex != null) { this.logAction.Invoke(LogLevel.Error, String.Format("YMODEM - cancelation failed ({1}): {0}", ex, tex.Status)); }
					else { this.logAction.Invoke(LogLevel.Error, String.Format("YMODEM - cancelation failed: {0}", ex)); }
					this.OnFailed(ex);
				}
			} finally {
				// Finished is set even when SendCancel or OnFailed throws, but OnCompleted runs
				// only when neither throws.
				this.status = TransferPhase.Finished;
			}
			this.OnCompleted();
		}

		protected void RunLocked(Action callback) {
			// Runs the callback with the lock released and takes the lock back afterwards, so it
			// must be called while the lock is held, as from inside ProcessStep.
			this.ReleaseLockIfNecessary();
			try {
				callback();
			} finally {
				this.AcquireLock();
			}
		}
		
		protected void CloseStream() {
			if (this.fileStream == null) { return; }
			// Without closeStreamOnFinish the stream stays open and only the reference is cleared.
			if (this.closeStreamOnFinish) { this.fileStream.Close(); }
			this.fileStream = null;
		}

		protected enum TransferPhase {
			Initial, Handshake, Transferring, Finished, Failed, Cancelled
		}
	}
}
