/*
 * Message with an empty body: the parsing constructor reads nothing from the buffer and WriteTo
 * writes nothing.
 */
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class NewKeysPacket : SshMessage
	{
		public NewKeysPacket(global::FileSystem.ByteBuffer buffer) : base(MessageType.NewKeys)
		{
		}

		public NewKeysPacket() : base(MessageType.NewKeys)
		{
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
		}
	}
}
