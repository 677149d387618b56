/*
 * Ignore-type message carrying one sized byte payload. The payload comes from a buffer, a raw
 * array or the UTF-8 bytes of a string, and is written back in the same sized form.
 */
using System;
using System.Text;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class OptionalDataPacket : SshMessage
	{
		private readonly byte[] data;

		public OptionalDataPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.Ignore)
		{
			try
			{
				this.data = buffer.ReadSizedBytes();
			}
			catch (Exception exception)
			{
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public OptionalDataPacket(byte[] data) : base(MessageType.Ignore)
		{
			this.data = data;
		}

		public OptionalDataPacket(string text) : base(MessageType.Ignore)
		{
			this.data = System.Text.Encoding.UTF8.GetBytes(text);
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			// A null payload is still written as a zero length, so the body always holds a length
			// field.
			if (this.data != null)
			{
				buffer.WriteSizedBytes(this.data);
				return;
			}
			buffer.WriteInt32(0);
		}
	}
}
