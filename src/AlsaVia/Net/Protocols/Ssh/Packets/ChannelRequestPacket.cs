/*
 * Models a channel request. The parsing constructor reads the request type and want-reply flag,
 * then extra fields chosen by the type. One building constructor sets a string argument and asks
 * for a reply; the other sets a numeric argument with no reply. WriteBody emits type, flag and
 * whichever argument is set.
 */
using System;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class ChannelRequestPacket : SshPacket
	{
		private string requestType;

		private bool wantReply;

		private int? numericArgument;

		private string argument;

		private int width;

		private int height;

		public string RequestType
		{
			get
			{
				return this.requestType;
			}
		}

		public string Argument
		{
			get
			{
				return this.argument;
			}
		}

		public bool WantReply
		{
			get
			{
				return this.wantReply;
			}
		}

		public int Width
		{
			get
			{
				return this.width;
			}
		}

		public int Height
		{
			get
			{
				return this.height;
			}
		}

		public ChannelRequestPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.ChannelRequest)
		{
			string text;
			try
			{
				this.requestType = buffer.ReadString();
				this.wantReply = buffer.ReadBoolean();
				// shell has no payload; exec and subsystem carry one string; pty-req carries a
				// string, then width and height. window-change carries width and height, then two
				// more ints that are read only to advance the buffer. Any other type reads nothing
				// more.
				text = this.requestType;
				if (text == null)
				{
					return;
				}
				if (text == "shell")
				{
					return;
				}
				if (text != "exec" && text != "subsystem")
				{
					if (text == "pty-req")
					{
						this.argument = buffer.ReadString();
						this.width = buffer.ReadInt32();
						this.height = buffer.ReadInt32();
						return;
					}
					else
					{
						if (text != "window-change")
						{
							return;
						}
						this.width = buffer.ReadInt32();
						this.height = buffer.ReadInt32();
						buffer.ReadInt32();
						buffer.ReadInt32();
						return;
					}
				}
				else
				{
					this.argument = buffer.ReadString();
					return;
				}
			}
			catch (Exception exception)
			{
				throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
			}
		}

		public ChannelRequestPacket(string requestType, string argument)
		: base(MessageType.ChannelRequest)
		{
			this.requestType = requestType;
			this.argument = argument;
			this.wantReply = true;
		}

		public ChannelRequestPacket(string requestType, int numericArgument)
		: base(MessageType.ChannelRequest)
		{
			this.requestType = requestType;
			this.wantReply = false;
			this.numericArgument = new int?(numericArgument);
		}

		/// <summary>
		/// Width and height are never written, so a parsed pty-req goes back out as type, flag and
		/// string argument only.
		/// </summary>
		public override void WriteBody(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteString(this.requestType);
			buffer.WriteBool(this.wantReply);
			if (this.argument != null)
			{
				buffer.WriteString(this.argument);
			}
			if (this.numericArgument.HasValue)
			{
				buffer.WriteInt32(this.numericArgument.Value);
			}
		}
	}
}
