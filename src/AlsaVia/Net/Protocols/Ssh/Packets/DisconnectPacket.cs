/*
 * Carries a disconnect reason code with a description and language tag. It is parsed from a buffer
 * or built from a DisconnectReason, and written back as an int32 followed by two strings.
 */
using System;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class DisconnectPacket : SshMessage
	{
		private readonly int reasonCode;

		private readonly string description;

		private readonly string language;

		public int ReasonCode
		{
			get
			{
				return this.reasonCode;
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
		}

		/// <summary>
		/// Overridden to false, so nothing is awaited after this message.
		/// </summary>
		public override bool IsReplyExpected
		{
			get
			{
				return false;
			}
		}

		public DisconnectPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.Disconnect)
		{
			try
			{
				this.reasonCode = buffer.ReadInt32();
				try
				{
					this.description = buffer.ReadString();
					this.language = buffer.ReadString();
				}
				catch (global::FileSystem.EndOfPacketException)
				{
					// A packet that ends after the reason code is still accepted, with a default
					// description and an empty language. A missing reason code itself fails
					// through the outer catch.
					this.description = "Disconnecting";
					this.language = "";
				}
			}
			catch (Exception exception)
			{
				SshException sshException = new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
				throw sshException;
			}
		}

		public DisconnectPacket(DisconnectReason reason, string description)
		: base(MessageType.Disconnect)
		{
			this.reasonCode = (int)reason;
			this.description = description;
			this.language = "";
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteInt32(this.reasonCode);
			buffer.WriteString(this.description);
			buffer.WriteString(this.language);
		}
	}
}
