/*
 * Runs at most one file transfer at a time over a terminal connection. A receiver or sender can
 * only start when no unfinished transfer exists and no unread incoming data remains. Each start
 * opens a scripting session and hands its disposable to the new transfer, which is then kept as
 * the current transfer. Transfers call back into this class to record activity, check the
 * inactivity timeout, raise progress events and write log messages. Progress handlers are added
 * and removed with a lock-free compare-and-swap loop, so several threads can subscribe at once.
 */
#region Using Derectives

using System;

#endregion

#pragma warning disable 1591

namespace AlsaVia.TerminalEmulation
{
    public class FileTransfers
    {
        /// <summary>
        /// Wraps a delegate so that it runs when the object is disposed; the delegate runs again on
        /// each Dispose call.
        /// </summary>
        internal class DisposableAction : System.IDisposable
        {
            private Action action;

            public DisposableAction(Action action)
            {
                this.action = action;
            }

            #region IDisposable Members

            void IDisposable.Dispose() => this.action.Invoke();

            #endregion
        }

        internal const int DefaultBufferSize = 100;

        private readonly ILoggingTerminal terminal;

        private readonly IOutgoingStream outgoingStream;

        private readonly IIncomingChannel incomingChannel;

        private readonly ILocalEcho localEcho;

        private ITransferStatus currentTransfer;

        private int timeout;

        /// <summary>
        /// Holds the Environment.TickCount value from the last RecordActivity call, which
        /// CheckTimeout measures elapsed milliseconds against.
        /// </summary>
        private int lastActivityTick;

        private EventHandler<FileTransferProgressChangedEventArgs> transferProgressChanged;

        private bool enableStreaming;

        private FileTransferBlockSize blockSize;

        internal FileTransfers(ILoggingTerminal terminal, IOutgoingStream outgoingStream, IIncomingChannel incomingChannel, ILocalEcho localEcho)
        {
            this.terminal = terminal;
            this.outgoingStream = outgoingStream;
            this.incomingChannel = incomingChannel;
            this.localEcho = localEcho;
            // Sets the 60000 ms default directly on the field, so the rounding in the Timeout
            // setter does not apply.
            this.timeout = 60000;
        }

        internal ILocalEcho LocalEcho => localEcho;

        public event EventHandler<FileTransferProgressChangedEventArgs> TransferProgressChanged
        {
            add
            {
                EventHandler<FileTransferProgressChangedEventArgs> expected;
                EventHandler<FileTransferProgressChangedEventArgs> current = this.transferProgressChanged;
                do
                {
                    expected = current;
                    EventHandler<FileTransferProgressChangedEventArgs> combined = (EventHandler<FileTransferProgressChangedEventArgs>)Delegate.Combine(expected, value);
                    // Swaps in the combined list only if the field still holds the list it was
                    // built from. If another thread changed it meanwhile, CompareExchange returns
                    // the newer list and the loop retries with it, so no handler is lost.
                    current = System.Threading.Interlocked.CompareExchange(ref this.transferProgressChanged, combined, expected);
                }
                while (current != expected);
            }
            remove
            {
                EventHandler<FileTransferProgressChangedEventArgs> expected;
                EventHandler<FileTransferProgressChangedEventArgs> current = this.transferProgressChanged;
                do
                {
                    expected = current;
                    EventHandler<FileTransferProgressChangedEventArgs> reduced = (EventHandler<FileTransferProgressChangedEventArgs>)Delegate.Remove(expected, value);
                    // Uses the same retry loop as add. Delegate.Remove yields null once the last
                    // handler is gone, which makes HasProgressSubscribers false.
                    current = System.Threading.Interlocked.CompareExchange(ref this.transferProgressChanged, reduced, expected);
                }
                while (current != expected);
            }
        }

        internal bool HasProgressSubscribers => transferProgressChanged != null;
        
        internal void OnTransferProgressChanged(object sender, FileTransferProgressChangedEventArgs e)
        {
            // Copies the field to a local first, so a concurrent remove that nulls it after the
            // check cannot lead to invoking null.
            EventHandler<FileTransferProgressChangedEventArgs> handler = transferProgressChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public ITerminal Terminal => terminal;

        public int Timeout
        {
            get { return timeout; }
            set
            {
                // Values below -1 are rejected. Both 0 and -1 are stored as -1, meaning no
                // timeout. Values from 1 to 999 are raised to 1000, so 250 becomes 1000 while 5000
                // stays 5000.
                if (value < -1) throw ArgumentHelper.CreateArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");

                if (value < 1)
                {
                    value = -1;
                }
                else if (value < 1000)
                {
                    value = 1000;
                }

                timeout = value;
            }
        }

        public bool EnableStreaming
        {
            get { return enableStreaming; }
            set { enableStreaming = value; }
        }

        public FileTransferBlockSize BlockSize
        {
            get { return blockSize; }
            set { blockSize = value; }
        }

        /// <summary>
        /// A transfer that has reported IsFinished no longer blocks a new start.
        /// </summary>
        private bool IsTransferInProgress => currentTransfer != null && !currentTransfer.IsFinished;

        internal bool IsCancelRequest(ConsoleKeyInfo keyInfo)
        {
            // With no active transfer, any key counts as a cancel. Otherwise only Ctrl+X with
            // exactly the Control modifier matches, so Ctrl+Shift+X does not.
            if (!IsTransferInProgress) return true;
            return keyInfo.Modifiers == ConsoleModifiers.Control && keyInfo.Key == ConsoleKey.X;
        }

        public FileReceiver StartReceiver() => StartReceiver(ReservedState.Unused);

        private FileReceiver StartReceiver(ReservedState protocol)
        {
            // Only ReservedState.Unused is handled; any other value throws
            // ArgumentOutOfRangeException.
            switch (protocol)
            {
                case ReservedState.Unused:
                    if (IsTransferInProgress)
                    {
                        throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer while another file transfer is still in progress.");
                    }

                    terminal.Scripting.ResetReceivedData();

                    // On success the session disposable is owned by the new FileReceiver. If
                    // anything in the try block throws, it is disposed here and the exception is
                    // rethrown, so a failed start leaves no session open.
                    IDisposable dispOnCancExec = terminal.Scripting.BeginSession(true);

                    try
                    {
                        // Leftover incoming bytes would be mixed into the transfer's data stream,
                        // so they must be read before starting.
                        if (incomingChannel.AvailableBytes > 0)
                        {
                            throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer, make sure you processed all incoming data first.");
                        }

                        LogTransferMessage(LogLevel.Information, "StartReceiver({0}) [StreamMode={1}]", protocol.ToString(), EnableStreaming);
                        // currentTransfer changes only after every check passes, so a failed start
                        // leaves the previous transfer in place.
                        currentTransfer = new FileReceiver(this, outgoingStream, incomingChannel, dispOnCancExec);
                        return (FileReceiver)currentTransfer;
                    }
                    catch
                    {
                        dispOnCancExec.Dispose();
                        throw;
                    }

                default:
                    throw ArgumentHelper.CreateArgumentOutOfRangeException("protocol", protocol, "Argument is out of range of valid values.");
            }
        }

        public FileSender StartSender() => StartSenderCore(ReservedState.Unused);

        /// <summary>
        /// Follows the same order as StartReceiver: in-progress check, data reset, session,
        /// leftover-byte check. It does not switch on protocol; the value only appears in the log
        /// message.
        /// </summary>
        internal FileSender StartSenderCore(ReservedState protocol)
        {
            if (IsTransferInProgress)
            {
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer while another file transfer is still in progress.");
            }

            terminal.Scripting.ResetReceivedData();

            IDisposable dispOnCancExec = terminal.Scripting.BeginSession(true);

            try
            {
                if (incomingChannel.AvailableBytes > 0)
                {
                    throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer, make sure you processed all incoming data first.");
                }

                LogTransferMessage(LogLevel.Information, "StartSender({0}) [BlockSize={1}]", protocol.ToString(), BlockSize);
                currentTransfer = new FileSender(this, outgoingStream, incomingChannel, dispOnCancExec);
                return (FileSender)currentTransfer;
            }
            catch
            {
                dispOnCancExec.Dispose();
                throw;
            }
        }

        internal void RecordActivity() => lastActivityTick = Environment.TickCount;

        internal void CheckTimeout()
        {
            // A Timeout of -1 means no limit, so the check is skipped.
            if (Timeout <= 0) return;
            // Subtraction wraps in unchecked int arithmetic, so the elapsed value stays right
            // across a TickCount rollover. For example, last = int.MaxValue - 100 and now =
            // int.MinValue + 100 gives 201.
            if (Environment.TickCount - lastActivityTick > Timeout)
            {
                throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
            }
        }

        internal void LogTransferMessage(LogLevel level, string format, params object[] args)
        {
            // LoggerOwner may be null. A message is written only when a log writer exists and its
            // Level is less than or equal to the message's level.
            IVerboseLogger logWriter = terminal.LoggerOwner?.LogWriter;

            if (logWriter != null && logWriter.Level <= level)
            {
                terminal.WriteLogFormat(level, "FileTransferring", format, args);
            }
        }
    }
}
