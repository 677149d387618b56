/*
 * Outgoing channel window-adjust message whose body is only the unsigned count of bytes to add,
 * written as a uint32.
 */
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class WindowAdjustPacket : SshPacket
	{
		private readonly uint bytesToAdd;

		public WindowAdjustPacket(uint bytesToAdd) : base(MessageType.ChannelWindowAdjust)
		{
			this.bytesToAdd = bytesToAdd;
		}

		public override void WriteBody(global::FileSystem.ByteBuffer buffer)
		{
			buffer.WriteUInt32(this.bytesToAdd);
		}
	}
}
