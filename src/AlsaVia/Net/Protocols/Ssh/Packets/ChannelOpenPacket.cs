/*
 * Represents a channel-open request. The parsing constructor reads channel type, sender channel,
 * window size and maximum packet size, plus destination host and port for direct-tcpip channels.
 * The building constructor sets only the first three and fixes the packet size. WriteTo emits the
 * four common fields in read order, so destination fields are never written.
 */
using System;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class ChannelOpenPacket : SshMessage
	{
		private string channelType;

		private int senderChannel;

		private uint windowSize;

		private uint maxPacketSize;

		private string destinationHost;

		private int destinationPort;

		public string DestinationHost
		{
			get
			{
				return this.destinationHost;
			}
		}

		public int DestinationPort
		{
			get
			{
				return this.destinationPort;
			}
		}

		public string ChannelType
		{
			get
			{
				return this.channelType;
			}
		}

		public int SenderChannel
		{
			get
			{
				return this.senderChannel;
			}
		}

		public uint WindowSize
		{
			get
			{
				return this.windowSize;
			}
		}

		public uint MaxPacketSize
		{
			get
			{
				return this.maxPacketSize;
			}
		}

		public ChannelOpenPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.ChannelOpen)
		{
			try
			{
				this.channelType = buffer.ReadString();
				this.senderChannel = buffer.ReadInt32();
				this.windowSize = buffer.ReadUInt32();
				this.maxPacketSize = buffer.ReadUInt32();
				// Only direct-tcpip channels carry a destination; for other types host stays null
				// and port stays 0.
				if (this.channelType == "direct-tcpip")
				{
					this.destinationHost = buffer.ReadString();
					this.destinationPort = buffer.ReadInt32();
				}
			}
			catch (Exception exception)
			{
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public ChannelOpenPacket(string channelType, int senderChannel, uint windowSize)
		: base(MessageType.ChannelOpen)
		{
			this.channelType = channelType;
			this.senderChannel = senderChannel;
			this.windowSize = windowSize;
			// Locally opened channels always advertise a 65536-byte maximum packet size.
			this.maxPacketSize = 65536u;
		}

		/// <summary>
		/// Field order must match the parsing constructor.
		/// </summary>
		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteString(this.channelType);
			buffer.WriteInt32(this.senderChannel);
			buffer.WriteUInt32(this.windowSize);
			buffer.WriteUInt32(this.maxPacketSize);
		}
	}
}
