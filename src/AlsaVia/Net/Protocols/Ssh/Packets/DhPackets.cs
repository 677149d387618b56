using System;
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	/// <summary>A Diffie-Hellman public value sent alone (KEXDH_INIT, KEX_DH_GEX_INIT): mpint e.</summary>
	internal abstract class DhExchangeMessage : SshMessage
	{
		private readonly byte[] value;

		protected DhExchangeMessage(ByteBuffer buffer, MessageType type) : base(type)
		{
			try
			{
				value = buffer.ReadMpInt();
			}
			catch (Exception exception)
			{
				throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
			}
		}

		protected DhExchangeMessage(byte[] value, MessageType type) : base(type)
		{
			this.value = value;
		}

		/// <summary>The client's public value e.</summary>
		public byte[] Q_c
		{
			get { return value; }
		}

		protected override void WriteTo(ByteBuffer buffer)
		{
			buffer.WriteMpInt(value);
		}
	}

	/// <summary>The server's key exchange reply (KEXDH_REPLY, KEX_DH_GEX_REPLY): host key, f, signature.</summary>
	internal abstract class DhExchangeBase : SshMessage
	{
		private readonly byte[] hostKey;
		private readonly byte[] value;
		private readonly byte[] signature;

		protected DhExchangeBase(ByteBuffer buffer, MessageType type) : base(type)
		{
			try
			{
				hostKey = buffer.ReadSizedBytes();
				value = buffer.ReadMpInt();
				signature = buffer.ReadSizedBytes();
			}
			catch (Exception exception)
			{
				throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
			}
		}

		protected DhExchangeBase(byte[] hostKey, byte[] value, byte[] signature, MessageType type) : base(type)
		{
			this.hostKey = hostKey;
			this.value = value;
			this.signature = signature;
		}

		public byte[] K_S
		{
			get { return hostKey; }
		}

		/// <summary>The server's public value f.</summary>
		public byte[] Q_s
		{
			get { return value; }
		}

		public byte[] Signature
		{
			get { return signature; }
		}

		protected override void WriteTo(ByteBuffer buffer)
		{
			buffer.WriteSizedBytes(hostKey);
			buffer.WriteMpInt(value);
			buffer.WriteSizedBytes(signature);
		}
	}

	/// <summary>
	/// A group exchange request: the old form (message 30) carries only the preferred size, the
	/// new form (message 34) minimum, preferred and maximum.
	/// </summary>
	internal class DhGroupRequest : SshMessage
	{
		private readonly bool isRequestOld;
		private readonly int minimumSize;
		private readonly int preferredSize;
		private readonly int maximumSize;

		public DhGroupRequest(ByteBuffer buffer, MessageType type) : base(type)
		{
			try
			{
				isRequestOld = type == MessageType.KexDhInit;
				if (isRequestOld)
				{
					preferredSize = buffer.ReadInt32();
					minimumSize = 0;
					maximumSize = int.MaxValue;
				}
				else
				{
					minimumSize = buffer.ReadInt32();
					preferredSize = buffer.ReadInt32();
					maximumSize = buffer.ReadInt32();
				}
			}
			catch (Exception exception)
			{
				throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
			}
		}

		/// <summary>A new-form request for a group of the given size (any size from 1024 to 8192 accepted).</summary>
		public DhGroupRequest(int preferredSize) : base(MessageType.KexGexRequest)
		{
			minimumSize = 1024;
			this.preferredSize = preferredSize;
			maximumSize = 8192;
		}

		public bool IsRequestOld
		{
			get { return isRequestOld; }
		}

		public int MinimumSize
		{
			get { return minimumSize; }
		}

		public int PreferredSize
		{
			get { return preferredSize; }
		}

		public int MaximumSize
		{
			get { return maximumSize; }
		}

		protected override void WriteTo(ByteBuffer buffer)
		{
			if (!isRequestOld)
				buffer.WriteInt32(minimumSize);
			buffer.WriteInt32(preferredSize);
			if (!isRequestOld)
				buffer.WriteInt32(maximumSize);
		}
	}

	/// <summary>The group the server chose (KEX_DH_GEX_GROUP): mpint p, mpint g.</summary>
	internal class DhGroupReply : SshMessage
	{
		private readonly byte[] p;
		private readonly byte[] g;

		public DhGroupReply(byte[] p, byte[] g, MessageType type) : base(type)
		{
			this.p = p;
			this.g = g;
		}

		public DhGroupReply(ByteBuffer buffer, MessageType type) : base(type)
		{
			try
			{
				p = buffer.ReadMpInt();
				g = buffer.ReadMpInt();
			}
			catch (Exception exception)
			{
				throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
			}
		}

		public byte[] P
		{
			get { return p; }
		}

		public byte[] G
		{
			get { return g; }
		}

		protected override void WriteTo(ByteBuffer buffer)
		{
			buffer.WriteMpInt(p);
			buffer.WriteMpInt(g);
		}
	}

	/// <summary>A global request (name, want-reply, request data); WantReply is the want-reply flag.</summary>
	internal class GlobalRequestPacket : SshMessage
	{
		private readonly string requestName;
		private readonly bool wantReply;

		public GlobalRequestPacket(ByteBuffer buffer) : base(MessageType.GlobalRequest)
		{
			try
			{
				requestName = buffer.ReadString();
				wantReply = buffer.ReadBoolean();
			}
			catch (Exception exception)
			{
				throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
			}
		}

		public string RequestName
		{
			get { return requestName; }
		}

		public bool WantReply
		{
			get { return wantReply; }
		}

		protected override void WriteTo(ByteBuffer buffer)
		{
			buffer.WriteString(requestName);
			buffer.WriteBool(wantReply);
		}
	}

	/// <summary>CHANNEL_OPEN_FAILURE: recipient channel, reason code, description, language tag.</summary>
	internal class ChannelOpenFailure : SshMessage
	{
		private readonly int recipientChannel;
		private readonly SshChannelError reason;
		private readonly string description;

		public ChannelOpenFailure(int recipientChannel, SshChannelError reason, string description) : base(MessageType.ChannelOpenFailure)
		{
			this.recipientChannel = recipientChannel;
			this.reason = reason;
			this.description = description;
		}

		public ChannelOpenFailure(ByteBuffer buffer) : base(MessageType.ChannelOpenFailure)
		{
			try
			{
				recipientChannel = buffer.ReadInt32();
				reason = (SshChannelError)buffer.ReadInt32();
				description = buffer.ReadString();
			}
			catch (Exception exception)
			{
				throw new SshException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
			}
		}

		public int ChannelNumber
		{
			get { return recipientChannel; }
		}

		public SshChannelError Reason
		{
			get { return reason; }
		}

		public string Description
		{
			get { return description; }
		}

		protected override void WriteTo(ByteBuffer buffer)
		{
			buffer.WriteInt32(recipientChannel);
			buffer.WriteInt32((int)reason);
			buffer.WriteString(description);
			buffer.WriteString("");
		}
	}
}
