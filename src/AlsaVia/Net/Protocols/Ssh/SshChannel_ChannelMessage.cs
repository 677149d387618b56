/*
 * A single reusable outgoing message tied to one remote channel id. It switches between three
 * modes: a wrapped packet, a bare message type, or a data segment. It always writes the channel id
 * first, then whatever the last setter chose. Every setter overwrites the previous content, so
 * callers in SshChannel hold a lock on this instance around each set-and-send pair.
 */
namespace AlsaVia.Net.Protocols.Ssh;

partial class SshChannel
{
	#region -- class ChannelMessage ---------------------------------------

	private class ChannelMessage : AlsaVia.Net.Protocols.Ssh.Packets.SshMessage
	{
		private readonly int channelId;
		private AlsaVia.Net.Protocols.Ssh.Packets.SshPacket packet;
		private int dataType;
		private byte[] data;
		private int offset;
		private int count;
		public ChannelMessage(int channelId)
			: base(default(AlsaVia.Net.Protocols.Ssh.Packets.MessageType))
		{
			this.channelId = channelId;
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteInt32(channelId);
			if (packet != null)
			{
				packet.WriteBody(buffer);
			}
			else if (data != null)
			{
				// The value -1 marks plain channel data; any other value is written as the
				// extended-data type code before the sized segment.
				if (dataType != (-1))
				{
					buffer.WriteInt32(dataType);
				}
				buffer.WriteSizedSegment(data, offset, count);
			}
		}

		public void SetPacket(AlsaVia.Net.Protocols.Ssh.Packets.SshPacket newPacket)
		{
			packet = newPacket;
			data = null;
			MessageType = newPacket.Code;
		}

		public void SetType(AlsaVia.Net.Protocols.Ssh.Packets.MessageType type)
		{
			packet = null;
			data = null;
			MessageType = type;
		}

		public void SetData(int newDataType, byte[] buffer, int newOffset, int newCount)
		{
			AlsaVia.AssemblyVersionHelper.ValidateBufferArguments(buffer, newOffset, newCount);
			packet = null;
			dataType = newDataType;
			// This keeps a reference to the caller's array, not a copy, so the bytes must stay
			// unchanged until the send under the same lock finishes.
			data = buffer;
			offset = newOffset;
			count = newCount;
			if (newDataType == (-1))
			{
				MessageType = AlsaVia.Net.Protocols.Ssh.Packets.MessageType.ChannelData;
			}
			else
			{
				MessageType = AlsaVia.Net.Protocols.Ssh.Packets.MessageType.ChannelExtendedData;
			}
		}

		public override bool IsReplyExpected
		{
			get
			{
				// Only a wrapped request packet can report false, through its WantReply flag; bare
				// types and data segments report true.
				if (packet == null)
				{
					return true;
				}
				var request = packet as AlsaVia.Net.Protocols.Ssh.Packets.ChannelRequestPacket;
				if (request == null)
				{
					return true;
				}
				return request.WantReply;
			}
		}
	}

	#endregion

}
