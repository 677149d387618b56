/*
 * Opens SSH session channels asynchronously and routes incoming connection-layer messages to them.
 * Once Bind has supplied a session, BeginOpenChannel sends a channel-open request and stores a
 * PendingChannelOpen under the allocated channel id. HandleMessage later matches the server's
 * confirmation or failure against that id and completes the pending result; for a confirmation it
 * also builds and registers an SshChannel. EndOpenChannel blocks on the pending result and returns
 * the channel or rethrows the failure. Later per-channel messages go to the registered channel by
 * the id read from their payload, and pendingOpens is shared across threads under pendingLock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AlsaVia.Net.Protocols.Ssh;
using AlsaVia.Net.Protocols.Ssh.Packets;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh
{
    internal class ChannelManager : SshConnectionService
    {
        /// <summary>
        /// Tracks one outstanding channel-open request as an IAsyncResult. HandleMessage removes it
        /// from the map before completing it, so the message paths complete each request at most
        /// once.
        /// </summary>
        private class PendingChannelOpen : IAsyncResult
        {
            private readonly ChannelOpenPacket openPacket;

            /// <summary>
            /// Set by SetError when the server refuses the open; GetChannel then throws it instead
            /// of returning channel.
            /// </summary>
            private SshException error;

            private IChannel channel;

            private readonly AsyncCallback callback;

            private readonly object asyncState;

            /// <summary>
            /// Manual-reset, so once set it stays signalled and a late EndOpenChannel call returns
            /// at once.
            /// </summary>
            private readonly ManualResetEvent waitHandle;

            /// <summary>
            /// Volatile so that a thread polling IsCompleted sees the write made by the
            /// message-handling thread.
            /// </summary>
            private volatile bool completed;

            public ChannelOpenPacket OpenPacket
            {
                get
                {
                    return openPacket;
                }
            }

            public AsyncCallback Callback
            {
                get
                {
                    return callback;
                }
            }

            public object AsyncState
            {
                get
                {
                    return asyncState;
                }
            }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    return waitHandle;
                }
            }

            /// <summary>
            /// False because completion only comes from HandleMessage after the server replies,
            /// never inside BeginOpenChannel.
            /// </summary>
            public bool CompletedSynchronously
            {
                get
                {
                    return false;
                }
            }

            public bool IsCompleted
            {
                get
                {
                    return completed;
                }
            }

            public PendingChannelOpen(ChannelOpenPacket openPacket, AsyncCallback callback, object asyncState)
            {
                this.openPacket = openPacket;
                this.callback = callback;
                this.asyncState = asyncState;
                this.waitHandle = new ManualResetEvent(false);
            }

            /// <summary>
            /// Meant to be called after the wait handle is signalled, so a refused open surfaces as
            /// an exception in the EndOpenChannel caller.
            /// </summary>
            public IChannel GetChannel()
            {
                if (error != null)
                {
                    throw error;
                }
                return channel;
            }

            /// <summary>
            /// Signals waiters before queuing the callback, and the callback runs on a thread-pool
            /// thread rather than on the thread that called SetChannel or SetError.
            /// </summary>
            private void Complete()
            {
                completed = true;
                waitHandle.Set();
                if (callback != null)
                {
                    ThreadPool.QueueUserWorkItem(InvokeCallback);
                }
            }

            private void InvokeCallback(object state)
            {
                callback(this);
            }

            public void SetError(SshException exception)
            {
                // The error is stored before Complete, so a thread released by the wait handle
                // already sees it.
                error = exception;
                Complete();
            }

            public void SetChannel(IChannel openedChannel)
            {
                // The channel is stored before Complete for the same reason as in SetError.
                channel = openedChannel;
                Complete();
            }
        }

        /// <summary>
        /// Null until Bind runs; BeginOpenChannel throws while it is null.
        /// </summary>
        private SshSession session;

        private readonly object pendingLock;

        /// <summary>
        /// Keyed by the local channel id sent in the open request, which the server returns as the
        /// recipient channel in its reply.
        /// </summary>
        private readonly Dictionary<int, PendingChannelOpen> pendingOpens;

        /// <summary>
        /// The base gets a null handle; the session is supplied later through Bind.
        /// </summary>
        public ChannelManager()
            : base((ISshSessionHandle)null)
        {
            pendingLock = new object();
            pendingOpens = new Dictionary<int, PendingChannelOpen>();
        }

        /// <summary>
        /// Example: if AllocateChannelId returns 3, a "session" open request for channel 3 is sent
        /// and the pending result is stored under key 3 until the server replies.
        /// </summary>
        public IAsyncResult BeginOpenChannel(AsyncCallback callback, object state)
        {
            lock (pendingLock)
            {
                if (session == null)
                {
                    throw new InvalidOperationException("Session not active.");
                }
                int channelId = AllocateChannelId();
                bool added = false;
                try
                {
                    // Requests channel type "session" with the allocated id and 0 as the third
                    // argument.
                    ChannelOpenPacket packet = new ChannelOpenPacket("session", channelId, 0u);
                    session.SendPacket(packet);
                    PendingChannelOpen pending = new PendingChannelOpen(packet, callback, state);
                    pendingOpens.Add(channelId, pending);
                    added = true;
                    return pending;
                }
                finally
                {
                    // If sending or creating the pending entry throws, the allocated id is passed
                    // to RemoveChannel rather than left allocated; on success it stays pending
                    // until the reply arrives.
                    if (!added)
                    {
                        RemoveChannel(channelId);
                    }
                }
            }
        }

        public IChannel EndOpenChannel(IAsyncResult asyncResult)
        {
            PendingChannelOpen pending = asyncResult as PendingChannelOpen;
            if (pending == null)
            {
                throw new ArgumentException("Invalid async result.", "asyncResult");
            }
            // Waits with no timeout until HandleMessage completes the request.
            pending.AsyncWaitHandle.WaitOne();
            return pending.GetChannel();
        }

        protected internal override void Bind(SshSession session)
        {
            base.Bind(session);
            this.session = session;
        }

        /// <summary>
        /// Messages reach this method by type; unknown types and server-initiated opens or global
        /// requests abort with a protocol error.
        /// </summary>
        protected internal override void HandleMessage(MessageType type, ByteBuffer buffer)
        {
            switch (type)
            {
                default:
                    throw new SshException(true, DisconnectReason.ProtocolError, "Unknown packet received.");
                case MessageType.GlobalRequest:
                case MessageType.ChannelOpen:
                    throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
                case MessageType.ChannelOpenConfirm:
                    {
                        ChannelOpenConfirmationPacket confirmation = new ChannelOpenConfirmationPacket(buffer);
                        int channelId = confirmation.RecipientChannel;
                        // A confirmation for an id that already has a registered channel is
                        // treated as a protocol error.
                        SshChannel channel = GetChannel(channelId);
                        if (channel != null)
                        {
                            throw new SshException(true, DisconnectReason.ProtocolError, "Channel is already active.");
                        }
                        PendingChannelOpen pending;
                        lock (pendingLock)
                        {
                            if (!pendingOpens.TryGetValue(channelId, out pending))
                            {
                                throw new SshException(true, DisconnectReason.ProtocolError, "Unknown channel.");
                            }
                            // Removed while still locked, so a repeated confirmation for the same
                            // id finds no entry and is rejected as unknown.
                            pendingOpens.Remove(channelId);
                        }
                        // The channel receives both the original open packet and the server's
                        // confirmation.
                        channel = new SshChannel(session, this, pending.OpenPacket, confirmation, true);
                        // Registered before SetChannel, so when the waiter is released, messages
                        // for this id already resolve through GetChannel.
                        RegisterChannel(channelId, channel);
                        pending.SetChannel(channel);
                        break;
                    }
                case MessageType.ChannelOpenFailure:
                    {
                        ChannelOpenFailure failure = new ChannelOpenFailure(buffer);
                        int failedChannelId = failure.ChannelNumber;
                        SshChannel existing = GetChannel(failedChannelId);
                        if (existing != null)
                        {
                            throw new SshException(true, DisconnectReason.ProtocolError, "Channel is already active.");
                        }
                        PendingChannelOpen pending;
                        lock (pendingLock)
                        {
                            // The id is passed to RemoveChannel before the pending entry is looked
                            // up, under the same lock.
                            RemoveChannel(failedChannelId);
                            if (!pendingOpens.TryGetValue(failedChannelId, out pending))
                            {
                                throw new SshException(true, DisconnectReason.ProtocolError, "Unknown channel.");
                            }
                            pendingOpens.Remove(failedChannelId);
                        }
                        // The failure's text becomes the message of the exception that
                        // EndOpenChannel rethrows.
                        pending.SetError(new SshException(false, DisconnectReason.ProtocolError, failure.ToString()));
                        break;
                    }
                // Replies to global requests are accepted and ignored.
                case MessageType.RequestSuccess:
                case MessageType.RequestFailure:
                    break;
                case MessageType.ChannelWindowAdjust:
                case MessageType.ChannelData:
                case MessageType.ChannelExtendedData:
                case MessageType.ChannelEof:
                case MessageType.ChannelClose:
                case MessageType.ChannelRequest:
                case MessageType.ChannelSuccess:
                case MessageType.ChannelFailure:
                    {
                        int targetChannelId;
                        try
                        {
                            // Each of these messages starts with the recipient channel number; a
                            // payload too short to read it becomes a parsing error.
                            targetChannelId = buffer.ReadInt32();
                        }
                        catch (Exception innerException)
                        {
                            throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", innerException);
                        }
                        SshChannel target = GetChannel(targetChannelId);
                        if (target == null)
                        {
                            throw new SshException(true, DisconnectReason.ProtocolError, "Unknown channel.");
                        }
                        target.HandlePacket(type, buffer);
                        // Removal comes after the channel has handled the close, so later messages
                        // for that id are rejected as unknown.
                        if (type == MessageType.ChannelClose)
                        {
                            RemoveChannel(targetChannelId);
                        }
                        break;
                    }
            }
        }
    }
}
