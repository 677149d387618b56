/*
 * Wraps a single length-prefixed byte blob as an SSH message, either read from a ByteBuffer or
 * built from an array, and writes it back with the same sized-bytes encoding.
 */
using System;
using global::FileSystem;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class BinaryDataPacket : SshMessage
	{
		private byte[] data;

		public byte[] Data
		{
			get
			{
				return this.data;
			}
		}

		public BinaryDataPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.KexGexReply)
		{
			try
			{
				this.data = buffer.ReadSizedBytes();
			}
			catch (Exception exception)
			{
				// Any read failure, such as a truncated length prefix, becomes a protocol-error
				// SshException.
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public BinaryDataPacket(byte[] data) : base(MessageType.KexGexReply)
		{
			this.data = data;
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteSizedBytes(this.data);
		}
	}
}
