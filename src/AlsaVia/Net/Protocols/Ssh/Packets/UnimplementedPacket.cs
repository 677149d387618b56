/*
 * Reports a message the peer did not handle, by the sequence number of that message. The number is
 * read from and written to the buffer as one unsigned 32-bit value. The uint constructor builds an
 * outgoing report.
 */
using System;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class UnimplementedPacket : SshMessage
	{
		private readonly uint sequenceNumber;

		public uint SequenceNumber
		{
			get
			{
				return this.sequenceNumber;
			}
		}

		public UnimplementedPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.Unimplemented)
		{
			try
			{
				// The only field is the sequence number of the message being reported.
				this.sequenceNumber = buffer.ReadUInt32();
			}
			catch (Exception exception)
			{
				// A body too short to hold the number becomes a protocol-error SshException
				// wrapping the cause.
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public UnimplementedPacket(uint sequenceNumber) : base(MessageType.Unimplemented)
		{
			this.sequenceNumber = sequenceNumber;
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteUInt32(this.sequenceNumber);
		}
	}
}
