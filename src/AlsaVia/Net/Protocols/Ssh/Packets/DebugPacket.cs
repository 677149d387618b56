/*
 * Carries a debug message: the buffer constructor reads the display flag, the text and the
 * language tag, and the other constructor builds an outgoing message. WriteTo emits those three
 * fields in the same order, so both paths share one layout.
 */
using System;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class DebugPacket : SshMessage
	{
		private readonly bool alwaysDisplay;

		private readonly string message;

		private readonly string language;

		public DebugPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.Debug)
		{
			try
			{
				// All three fields are required; a missing language string fails the whole parse.
				this.alwaysDisplay = buffer.ReadBoolean();
				this.message = buffer.ReadString();
				this.language = buffer.ReadString();
			}
			catch (Exception exception)
			{
				// A failed read is rethrown as a protocol-error SshException with the original
				// exception as its cause.
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public DebugPacket(bool alwaysDisplay, string message)
		: base(MessageType.Debug)
		{
			this.alwaysDisplay = alwaysDisplay;
			this.message = message;
			// Outgoing messages always send an empty language tag.
			this.language = "";
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteBool(this.alwaysDisplay);
			buffer.WriteString(this.message);
			buffer.WriteString(this.language);
		}
	}
}
