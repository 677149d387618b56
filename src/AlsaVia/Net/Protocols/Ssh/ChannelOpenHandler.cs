/*
 * Dispatches the connection-layer messages a server-side session receives. Global requests are
 * always declined, and replies the server never asked for end the connection. Per-channel messages
 * go to the registered channel whose id is the packet's first field. Channel-open requests are
 * either accepted or rejected: a "session" open is confirmed at once, while a "direct-tcpip" open
 * is confirmed only from the callback given to TryCreateChannel once a remote endpoint exists.
 * Bind must run before any message arrives, because every reply is sent through the stored
 * session.
 */
using System;
using System.Linq;
using AlsaVia.Net.Protocols.Ssh.Packets;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh
{
    /// <summary>
    /// Connection service handler on the server side.
    /// </summary>
    internal class ChannelOpenHandler : SshConnectionService
    {
        /// <summary>
        /// Set only by Bind and null until then, so the send paths below depend on Bind having been
        /// called first.
        /// </summary>
        private SshSession session;

        /// <summary>
        /// Initializes a new instance using the given session handle.
        /// </summary>
        /// <param name="handle">Session handle.</param>
        public ChannelOpenHandler(ISshSessionHandle handle)
            : base(handle)
        {
        }

        /// <summary>
        /// Binds this instance to the given session.
        /// </summary>
        /// <param name="session">Session.</param>
        protected internal override void Bind(SshSession session)
        {
            base.Bind(session);
            // Kept alongside base.Bind so that this class can send packets on the session
            // directly.
            this.session = session;
        }

        /// <summary>
        /// Handles packets received from the client.
        /// </summary>
        /// <param name="type">Type of the received packet.</param>
        /// <param name="reader">Buffer containing the packet.</param>
        protected internal override void HandleMessage(MessageType type, ByteBuffer reader)
        {
            switch (type)
            {
                case MessageType.GlobalRequest:
                    GlobalRequestPacket request = new GlobalRequestPacket(reader);
                    // Every global request is refused whatever its name; with WantReply false it
                    // is dropped without any reply.
                    if (request.WantReply)
                    {
                        RequestFailurePacket failure = new RequestFailurePacket();
                        session.SendPacket(failure);
                    }
                    break;
                case MessageType.RequestSuccess:
                case MessageType.RequestFailure:
                case MessageType.ChannelOpenConfirm:
                case MessageType.ChannelOpenFailure:
                    {
                        // These answer requests or channel opens, and this handler sends neither,
                        // so receiving one is treated as a protocol error.
                        throw new SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
                    }
                case MessageType.ChannelWindowAdjust:
                case MessageType.ChannelData:
                case MessageType.ChannelExtendedData:
                case MessageType.ChannelEof:
                case MessageType.ChannelClose:
                case MessageType.ChannelRequest:
                case MessageType.ChannelSuccess:
                case MessageType.ChannelFailure:
                    {
                        int localChannel;
                        try
                        {
                            // A truncated packet that lacks the channel field surfaces as a
                            // ProtocolError SshException rather than the raw read exception.
                            localChannel = reader.ReadInt32();
                        }
                        catch (Exception ex)
                        {
                            throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", ex);
                        }
                        SshChannel channel = GetChannel(localChannel);

                        // The reader is already past the channel number, so the channel parses
                        // only the rest of the message.
                        channel.HandlePacket(type, reader);

                        if (type == MessageType.ChannelClose)
                        {
                            // Runs only after HandlePacket returns; if the channel throws while
                            // closing, it stays registered.
                            RemoveChannel(localChannel);
                        }
                        break;
                    }
                case MessageType.ChannelOpen:
                    ChannelOpenPacket open = new ChannelOpenPacket(reader);
                    // Exact string matching: any other type, such as "x11", gets
                    // UnknownChannelType and the connection stays open.
                    switch (open.ChannelType)
                    {
                        case "session":
                            OpenChannel(open);
                            break;
                        case "direct-tcpip":
                            OpenTunnelChannel(open);
                            break;
                        default:
                            RejectChannelOpen(open, SshChannelError.UnknownChannelType, "Unsupported channel type.");
                            break;
                    }
                    break;
                default:
                    throw new SshException(true, DisconnectReason.ProtocolError, "Unknown packet received.");
            }
        }

        private void OpenTunnelChannel(ChannelOpenPacket open)
        {
            // A false return means no connection attempt started, so the open is rejected at once
            // with OpenFailed; otherwise the answer comes later through the callback.
            if (!TryCreateChannel(open.DestinationHost, open.DestinationPort,
                remote => OnTunnelStarted(open, remote)))
            {
                RejectChannelOpen(open, SshChannelError.OpenFailed, "Unable to start tunnel.");
            }
        }

        private void OnTunnelStarted(ChannelOpenPacket open, ISshChannel remote)
        {
            // A null remote means an attempt ran but could not connect, which is reported as
            // ConnectFailed rather than OpenFailed.
            if (remote == null)
            {
                RejectChannelOpen(open, SshChannelError.ConnectFailed, "Unable to start tunnel.");
                return;
            }

            // The confirmation goes out first, then the remote is attached and the subsystem is
            // started on the new channel.
            SshChannel channel = OpenChannel(open);
            remote.Attach(channel, null);
            channel.StartSubsystem(remote);
        }

        private SshChannel OpenChannel(ChannelOpenPacket open)
        {
            int localChannel = AllocateChannelId();
            bool success = false;

            try
            {
                // Pairs the client's sender channel with the newly allocated local id, so both
                // sides can address the channel.
                ChannelOpenConfirmationPacket confirm = new ChannelOpenConfirmationPacket(open.SenderChannel, localChannel, 0u);
                SshChannel channel = new SshChannel(session, this, open, confirm, false);
                // Registered before the confirmation is sent, so packets the client sends right
                // after the confirmation can be found by GetChannel.
                RegisterChannel(localChannel, channel);
                session.SendPacket(confirm);

                success = true;

                return channel;
            }
            finally
            {
                // If construction, registration or sending throws, the allocated id is released;
                // the exception still propagates to the caller.
                if (!success)
                {
                    RemoveChannel(localChannel);
                }
            }
        }

        private void RejectChannelOpen(ChannelOpenPacket open, SshChannelError error, string reason)
        {
            // Echoes the client's sender channel so the client can match the failure to its open
            // request.
            ChannelOpenFailure failure = new ChannelOpenFailure(open.SenderChannel, error, reason);
            session.SendPacket(failure);
        }
    }
}
