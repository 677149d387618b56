using System;
using System.Collections.Generic;
using System.Threading;
using AlsaVia.Net.Protocols.Ssh;
using AlsaVia.Net.Protocols.Ssh.Packets;
using ByteBuffer = global::FileSystem.ByteBuffer;
using TransportException = AlsaVia.Net.Protocols.Ssh.SshException;

namespace AlsaVia.Net
{
	/// <summary>
	/// The client side of the SSH connection protocol (RFC 4254) over 008's transport: channel
	/// open/confirm/failure, data, window, EOF/close, channel and global requests, and the
	/// "forwarded-tcpip" channels the server opens for remote forwarding. Message numbers are
	/// the RFC's (008's MessageType names do not match them).
	/// </summary>
	internal sealed class ClientConnection : SshService
	{
		private const int Global = 80, RequestSuccess = 81, RequestFailure = 82, ChannelOpen = 90,
			OpenConfirmation = 91, OpenFailure = 92, WindowAdjust = 93, Data = 94, ExtendedData = 95,
			Eof = 96, Close = 97, Request = 98, Success = 99, Failure = 100;

		private readonly SshSession owner;
		private readonly Dictionary<uint, SshSecureChannel> channels = new Dictionary<uint, SshSecureChannel>();
		private readonly Queue<Reply> globalReplies = new Queue<Reply>();
		private readonly List<SshForwardingHandle> forwardings = new List<SshForwardingHandle>();
		private Protocols.Ssh.SshSession transport;
		private uint nextId;

		public ClientConnection(SshSession owner)
		{
			this.owner = owner;
		}

		public override string ServiceName { get { return "ssh-connection"; } }

		public override IChannel[] GetChannels() { return new IChannel[0]; }

		protected internal override void Bind(Protocols.Ssh.SshSession session)
		{
			transport = session;
		}

		protected internal override void Shutdown()
		{
			CloseAll();
		}

		internal void CloseAll()
		{
			SshSecureChannel[] all;
			lock (channels)
			{
				all = new SshSecureChannel[channels.Count];
				channels.Values.CopyTo(all, 0);
			}
			foreach (SshSecureChannel channel in all)
				channel.OnClosed();
			lock (globalReplies)
			{
				foreach (Reply reply in globalReplies)
					reply.Done.Set();
			}
		}

		/// <summary>A reply awaited for a request sent with want-reply set.</summary>
		internal sealed class Reply
		{
			public readonly ManualResetEvent Done = new ManualResetEvent(false);
			public bool Success;
			public ByteBuffer Data;
		}

		internal void Send(int type, Action<ByteBuffer> body)
		{
			transport.SendPacket(new Message(type, body));
		}

		internal SshSecureChannel Open(SshSecureChannel channel, string type, string host, int port, string originHost, int originPort)
		{
			lock (channels)
			{
				channel.LocalId = nextId++;
				channels.Add(channel.LocalId, channel);
			}
			try
			{
				Send(ChannelOpen, b =>
				{
					b.WriteString(type);
					b.WriteUInt32(channel.LocalId);
					b.WriteUInt32((uint)channel.WindowSize);
					b.WriteUInt32((uint)channel.MaxPacketSize);
					if (host != null)
					{
						b.WriteString(host);
						b.WriteUInt32((uint)port);
						b.WriteString(originHost);
						b.WriteUInt32((uint)originPort);
					}
				});
				owner.Wait(channel.OpenReply.Done);
			}
			catch
			{
				Remove(channel);
				throw;
			}
			if (!channel.OpenReply.Success)
			{
				Remove(channel);
				ByteBuffer failure = channel.OpenReply.Data;
				string reason = failure == null ? "Channel closed." : "(" + failure.ReadUInt32() + ") " + failure.ReadString();
				throw new SshException("Unable to open channel: " + reason, null, SshExceptionStatus.OperationFailure);
			}
			return channel;
		}

		internal void Remove(SshSecureChannel channel)
		{
			lock (channels)
				channels.Remove(channel.LocalId);
		}

		/// <summary>Sends a global request with want-reply set; null when the server refuses.</summary>
		internal ByteBuffer GlobalRequestFor(string name, Action<ByteBuffer> body)
		{
			Reply reply = new Reply();
			lock (globalReplies)
			{
				globalReplies.Enqueue(reply);
				Send(Global, b =>
				{
					b.WriteString(name);
					b.WriteBool(true);
					body(b);
				});
			}
			owner.Wait(reply.Done);
			return reply.Success ? reply.Data : null;
		}

		internal ByteBuffer GlobalRequest(string name, string address, int port)
		{
			return GlobalRequestFor(name, b =>
			{
				b.WriteString(address);
				b.WriteUInt32((uint)port);
			});
		}

		internal void AddForwarding(SshForwardingHandle handle)
		{
			lock (forwardings)
				forwardings.Add(handle);
		}

		internal void RemoveForwarding(SshForwardingHandle handle)
		{
			lock (forwardings)
				forwardings.Remove(handle);
		}

		protected internal override void HandleMessage(MessageType messageType, ByteBuffer buffer)
		{
			int type = (int)messageType;
			switch (type)
			{
				case Global:
				{
					buffer.ReadString();
					// Requests such as keepalive@openssh.com are refused, as RFC 4254 asks of
					// requests a client does not know.
					if (buffer.ReadBoolean())
						Send(RequestFailure, b => { });
					return;
				}
				case RequestSuccess:
				case RequestFailure:
				{
					Reply reply;
					lock (globalReplies)
					{
						if (globalReplies.Count == 0)
							throw new TransportException(true, DisconnectReason.ProtocolError, "Unexpected request reply.");
						reply = globalReplies.Dequeue();
					}
					reply.Success = type == RequestSuccess;
					reply.Data = new ByteBuffer(buffer.ReadRemaining());
					reply.Done.Set();
					return;
				}
				case ChannelOpen:
					HandleOpen(buffer);
					return;
			}
			if (type < OpenConfirmation || type > Failure)
				throw new TransportException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
			uint id = buffer.ReadUInt32();
			SshSecureChannel channel;
			lock (channels)
				channels.TryGetValue(id, out channel);
			if (channel == null)
				throw new TransportException(true, DisconnectReason.ProtocolError, "Unknown channel.");
			switch (type)
			{
				case OpenConfirmation:
					channel.OnOpened(buffer.ReadUInt32(), buffer.ReadUInt32(), buffer.ReadUInt32());
					break;
				case OpenFailure:
					channel.OpenReply.Data = new ByteBuffer(buffer.ReadRemaining());
					channel.OpenReply.Done.Set();
					break;
				case WindowAdjust:
					channel.OnWindowAdjust(buffer.ReadUInt32());
					break;
				case Data:
					channel.OnData(buffer.ReadSizedBytes(), false);
					break;
				case ExtendedData:
					buffer.ReadUInt32();
					channel.OnData(buffer.ReadSizedBytes(), true);
					break;
				case Eof:
					channel.OnEof();
					break;
				case Close:
					channel.OnClosed();
					Remove(channel);
					break;
				case Request:
					channel.OnRequest(buffer.ReadString(), buffer.ReadBoolean(), buffer);
					break;
				case Success:
				case Failure:
					channel.OnRequestReply(type == Success);
					break;
			}
		}

		/// <summary>
		/// A "forwarded-tcpip" open from the server: for a port we asked to forward, the
		/// ForwardingRequest event accepts or rejects it; anything else is refused.
		/// </summary>
		private void HandleOpen(ByteBuffer buffer)
		{
			string type = buffer.ReadString();
			uint remoteId = buffer.ReadUInt32(), window = buffer.ReadUInt32(), packet = buffer.ReadUInt32();
			SshForwardingHandle handle = null;
			if (type == "forwarded-tcpip")
			{
				string address = buffer.ReadString();
				int port = (int)buffer.ReadUInt32();
				lock (forwardings)
					handle = forwardings.Find(h => h.Port == port && (h.Address == address || h.Address.Length == 0 || h.Address == "0.0.0.0"));
				if (handle != null)
				{
					SshSecureChannel channel = new SshSecureChannel(owner, this, SshSecureChannelType.ForwardedTcpIp, SshSecureChannel.DefaultWindowSize, SshSecureChannel.DefaultPacketSize);
					PortForwardingRequestEventArgs e = new PortForwardingRequestEventArgs(handle, buffer.ReadString(), (int)buffer.ReadUInt32(), () => Accept(channel, remoteId, window, packet), () => Refuse(remoteId, "Rejected by the client."));
					// The handler may connect and answer later; the worker thread goes on meanwhile.
					ThreadPool.QueueUserWorkItem(state => owner.OnForwardingRequest(e));
					return;
				}
			}
			Refuse(remoteId, "Channel type or port not expected.");
		}

		private SshSecureChannel Accept(SshSecureChannel channel, uint remoteId, uint window, uint packet)
		{
			lock (channels)
			{
				channel.LocalId = nextId++;
				channels.Add(channel.LocalId, channel);
			}
			channel.OnOpened(remoteId, window, packet);
			Send(OpenConfirmation, b =>
			{
				b.WriteUInt32(remoteId);
				b.WriteUInt32(channel.LocalId);
				b.WriteUInt32((uint)channel.WindowSize);
				b.WriteUInt32((uint)channel.MaxPacketSize);
			});
			return channel;
		}

		private void Refuse(uint remoteId, string reason)
		{
			Send(OpenFailure, b =>
			{
				b.WriteUInt32(remoteId);
				b.WriteUInt32(1); // SSH_OPEN_ADMINISTRATIVELY_PROHIBITED
				b.WriteString(reason);
				b.WriteString("");
			});
		}

		/// <summary>A message written by a delegate.</summary>
		internal sealed class Message : SshMessage
		{
			private readonly Action<ByteBuffer> body;

			public Message(int type, Action<ByteBuffer> body) : base((MessageType)type)
			{
				this.body = body;
			}

			protected override void WriteTo(ByteBuffer buffer)
			{
				body(buffer);
			}
		}
	}
}
