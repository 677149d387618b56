/*
 * Represents a channel open confirmation in both directions. The buffer constructor parses the
 * four fields from a received body, and the other constructor builds an outgoing confirmation.
 * WriteTo emits the same four fields in the same order the parser reads them, so a written message
 * parses back to equal values. Values are fixed at construction and exposed only through getters.
 */
using System;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class ChannelOpenConfirmationPacket : SshMessage
	{
		private int recipientChannel;

		private int senderChannel;

		private uint windowSize;

		private uint maxPacketSize;

		public int RecipientChannel
		{
			get
			{
				return this.recipientChannel;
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

		/// <summary>
		/// Fields are read in wire order: recipient, sender, window, maximum packet size.
		/// </summary>
		public ChannelOpenConfirmationPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.ChannelOpenConfirm)
		{
			try
			{
				this.recipientChannel = buffer.ReadInt32();
				this.senderChannel = buffer.ReadInt32();
				this.windowSize = buffer.ReadUInt32();
				this.maxPacketSize = buffer.ReadUInt32();
			}
			catch (Exception exception)
			{
				// Any read failure, such as a truncated body, is rethrown as a protocol-error
				// SshException wrapping the cause, so no half-filled packet is returned.
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public ChannelOpenConfirmationPacket(int recipientChannel, int senderChannel, uint windowSize)
		: base(MessageType.ChannelOpenConfirm)
		{
			this.recipientChannel = recipientChannel;
			this.senderChannel = senderChannel;
			this.windowSize = windowSize;
			// Outgoing confirmations always advertise a fixed maximum packet size of 65536 bytes.
			this.maxPacketSize = 65536u;
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			// This order must match the parsing constructor; swapping two lines would swap the
			// channel numbers or window fields seen by the reader.
			buffer.WriteInt32(this.recipientChannel);
			buffer.WriteInt32(this.senderChannel);
			buffer.WriteUInt32(this.windowSize);
			buffer.WriteUInt32(this.maxPacketSize);
		}
	}
}
