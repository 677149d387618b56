/*
 * Relays bytes both ways between a TCP socket and an SSH secure channel. From the socket side, an
 * asynchronous receive loop fills sshBuffer, writes it into the channel with repeated Send calls,
 * then re-arms the receive. From the channel side, StdErr-coded extended-data notifications and
 * socket send completions call processSshData under transferLock; it reads channel bytes into
 * socketBuffer and keeps at most one BeginSend outstanding, tracked by sshNotificationPending. A
 * zero-length notification marks end of stream, so the socket is shut down once buffered bytes are
 * flushed. A zero-byte socket read shuts the channel down instead.
 */
namespace AlsaVia.Net
{
    using System;
    using System.Net.Sockets;
    using System.Threading;


    class SshChannelProxy
    {
        /// <summary>
        /// Shared by all instances; the interlocked increment gives each proxy a distinct id, the
        /// first being 1.
        /// </summary>
        private static int counter;
        private readonly int id;
        private readonly Ssh ssh;
        private readonly Socket socket;
        private readonly SshSecureChannel sshChannel;
        /// <summary>
        /// Holds bytes received from the socket on their way into the channel.
        /// </summary>
        private readonly byte[] sshBuffer;
        /// <summary>
        /// Holds channel bytes waiting for the socket; the unsent part runs from socketSendStart up
        /// to socketSendEnd.
        /// </summary>
        private readonly byte[] socketBuffer;
        /// <summary>
        /// Guards the send offsets, sshNotificationPending and receivedEof across notification and
        /// callback threads.
        /// </summary>
        private readonly object transferLock;
        private int socketSendStart;
        private int socketSendEnd;
        /// <summary>
        /// True while a processSshData chain owns socketBuffer with a BeginSend in flight, so
        /// further notifications return without starting a second send.
        /// </summary>
        private bool sshNotificationPending;
        /// <summary>
        /// Set by a zero-length notification; it makes processSshData reach the socket shutdown and
        /// stops socket data from being forwarded.
        /// </summary>
        private bool receivedEof;


        public SshChannelProxy(Ssh ssh, Socket socket, SshSecureChannel sshChannel)
        {
            this.id = Interlocked.Increment(ref counter);
            this.ssh = ssh;
            this.socket = socket;
            this.sshChannel = sshChannel;

            this.transferLock = new object();
            this.socketBuffer = new byte[16384];
            this.sshBuffer = new byte[16384];

            // Only StdErr-coded notifications are handled below, so this mode decides which
            // channel data reaches the proxy.
            this.sshChannel.ExtendedDataMode = SshSecureChannelExtendedDataMode.NoData | SshSecureChannelExtendedDataMode.StdErrRedirect;
            this.sshChannel.ExtendedDataReceived += this.sshChannel_ExtendedDataReceived;

            // Starts the socket-to-channel loop; each socketReceiveCallback call issues the next
            // BeginReceive.
            this.socket.BeginReceive(this.sshBuffer, 0, this.sshBuffer.Length,
                SocketFlags.None, this.socketReceiveCallback, null);
            // Drains whatever the channel already holds; notifications may already be running, so
            // this takes the lock and the pending flag as they do.
            lock (this.transferLock)
            {
                if (!this.sshNotificationPending)
                {
                    this.sshNotificationPending = true;
                    this.processSshData();
                }
            }
        }


        public int ConnectionId
        {
            get
            {
                return this.id;
            }
        }


        private void log(string description, Exception e)
        {
            this.ssh.LogMessage(LogLevel.Error, "SSH", "{0}: {1}", description, e);
        }


        private void sshChannel_ExtendedDataReceived(object sender, SshExtendedDataReceivedEventArgs e)
        {
            try
            {
                if (e.TypeCode != SshSecureChannelExtendedDataTypeCode.StdErr)
                {
                    return;
                }

                lock (this.transferLock)
                {
                    // A zero-length notification is end of stream; if the channel is already
                    // shutting down, the proxy is also unregistered from ssh.
                    if (e.Length == 0)
                    {
                        if (this.sshChannel.State == SshSecureChannelState.ShutdownRequested)
                        {
                            this.ssh.UnregisterForwardedPort(this);
                        }
                        this.receivedEof = true;
                    }

                    // The active chain picks up the new data itself, because socketSendCallback
                    // calls processSshData again after every completed send.
                    if (this.sshNotificationPending)
                    {
                        return;
                    }

                    this.sshNotificationPending = true;
                    this.processSshData();
                }
            }
            catch (Exception exception)
            {
                // Closing runs in its own try so a failure there is logged instead of escaping the
                // event handler.
                try
                {
                    if (!this.isExceptionDisconnectReason(exception))
                    {
                        this.log("Error while proxying data", exception);
                    }
                    this.CloseSocket();
                }
                catch (Exception exception2)
                {
                    this.log("Error while closing socket", exception2);
                }
            }
        }


        /// <summary>
        /// Must be called under transferLock. It either starts one
        /// BeginSend and leaves the pending flag set, or clears the flag.
        /// </summary>
        private void processSshData()
        {
            // End of stream counts as data so the branch is entered and, with nothing left to
            // send, reaches the shutdown below.
            bool channelHasData = this.sshChannel.Available > 0 || this.receivedEof;
            if (channelHasData || this.socketSendStart < this.socketSendEnd)
            {
                // Rewinds a drained buffer so the next read gets full capacity; for example, after
                // all 16384 bytes are sent, both offsets go from 16384 back to 0.
                if (this.socketSendStart == this.socketSendEnd)
                {
                    this.socketSendStart = 0;
                    this.socketSendEnd = 0;
                }

                // Appends after the unsent bytes; a full buffer means a zero-length read here. The
                // remainder of a partial send alone goes out without waiting for channel data.
                if (channelHasData)
                {
                    this.socketSendEnd += this.sshChannel.Receive(this.socketBuffer, this.socketSendEnd, this.socketBuffer.Length - this.socketSendEnd);
                }

                // When the socket is gone, control falls through to clear the pending flag.
                if (socket.Connected)
                {
                    if (this.socketSendEnd > this.socketSendStart)
                    {
                        this.socket.BeginSend(this.socketBuffer, this.socketSendStart, this.socketSendEnd - this.socketSendStart, SocketFlags.None, this.socketSendCallback, null);
                        return;
                    }

                    // Reached only when nothing is buffered after the read, such as after end of
                    // stream: the send side is half-closed, then the socket is closed.
                    this.socket.Shutdown(SocketShutdown.Send);
                    this.socket.Close();
                }
            }

            // Clearing the flag lets the next notification start a new chain.
            this.sshNotificationPending = false;
        }


        private void socketSendCallback(IAsyncResult ar)
        {
            try
            {
                // Once disconnected, no further send is chained from here.
                if (!this.socket.Connected)
                {
                    return;
                }

                lock (this.transferLock)
                {
                    // EndSend can report a partial send; with 16384 buffered and 10000 sent, start
                    // becomes 10000 and processSshData sends the remaining 6384 next.
                    socketSendStart += socket.EndSend(ar);
                    this.processSshData();
                }
            }
            catch (Exception ex)
            {
                if (!this.isExceptionDisconnectReason(ex))
                {
                    this.log("Error while proxying data", ex);
                }
                this.CloseSocket();
            }
        }


        private void socketReceiveCallback(IAsyncResult ar)
        {
            try
            {
                int bytes = 0;

                try
                {
                    if (!this.socket.Connected)
                    {
                        bytes = 0;
                    }
                    else
                    {
                        bytes = this.socket.EndReceive(ar);
                    }
                }
                catch (ObjectDisposedException)
                {
                    bytes = 0;
                }

                if (bytes == 0) // Shutdown the channel for sending on socket closed/shutdown on sending.
                {
                    // The channel is shut down only while it is still connected, has no end of
                    // stream, and the session is ready.
                    if (this.socketReceiveSshChannelForwardingClosed())
                    {
                        this.sshChannel.Shutdown();
                    }
                    return;
                }

                int offset = 0;

                // Forward all received data to Proxy using channel write
                while (bytes > 0) // loop until all data is transfered
                {
                    // Stops forwarding once the channel is no longer usable; the receive loop is
                    // not re-armed.
                    if (!this.socketReceiveSshChannelForwardingClosed())
                    {
                        return;
                    }

                    // Send may accept fewer bytes than offered; with 5000 bytes and 3000 accepted,
                    // offset becomes 3000 and bytes 2000, so the next pass sends the rest.
                    int transfered = sshChannel.Send(sshBuffer, offset, bytes);
                    offset += transfered;
                    bytes -= transfered;
                }

                try
                {
                    // All received bytes have been forwarded, so sshBuffer can be reused from
                    // offset 0.
                    if (this.socket.Connected)
                    {
                        this.socket.BeginReceive(this.sshBuffer, 0, this.sshBuffer.Length,
                            SocketFlags.None, this.socketReceiveCallback, null);
                        return;
                    }
                }
                catch { }

                // Reached when the socket is disconnected or BeginReceive threw; the channel gets
                // an EOF and is shut down.
                this.CloseChannel();
            }
            catch (Exception e)
            {
                if (!this.isExceptionDisconnectReason(e))
                {
                    this.log("Error while proxying data", e);
                }
                this.CloseChannel();
            }
        }
        
        
        /// <summary>
        /// Returns true while forwarding is still possible: no end of stream, channel Connected,
        /// and the session reports ready.
        /// </summary>
        private bool socketReceiveSshChannelForwardingClosed()
        {
            return !this.receivedEof && this.sshChannel.State == SshSecureChannelState.Connected && this.ssh.IsReady;
        }


        /// <summary>
        /// Decides which exceptions go unlogged: an SshException once forwarding is no longer
        /// possible, an ObjectDisposedException, or a SocketException with error code 10053.
        /// </summary>
        private bool isExceptionDisconnectReason(Exception e)
        {
            var disconnected = (e is SshException && !this.socketReceiveSshChannelForwardingClosed()) || e is ObjectDisposedException;

            if (!disconnected)
            {
                var socketException = e as SocketException;
                if (socketException != null && socketException.ErrorCode == 10053)
                {
                    return true;
                }
            }

            return disconnected;
        }


        /// <summary>
        /// Swallows every exception, so it can be called from the catch blocks above without
        /// throwing.
        /// </summary>
        internal void CloseSocket()
        {
            try
            {
                if (this.socket.Connected)
                {
                    this.socket.Close();
                }
            }
            catch { }
        }


        /// <summary>
        /// Sends EOF before Shutdown, and only while forwarding is still possible; any exception is
        /// ignored.
        /// </summary>
        internal void CloseChannel()
        {
            try
            {
                if (this.socketReceiveSshChannelForwardingClosed())
                {
                    this.sshChannel.SendEof();
                    this.sshChannel.Shutdown();
                }
            }
            catch { }
        }
    }
}
