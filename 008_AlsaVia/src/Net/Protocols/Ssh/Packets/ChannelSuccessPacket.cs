using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class ChannelSuccessPacket : SshMessage
	{
		/// <summary>
		/// Carries no body; WriteTo writes nothing after the message type.
		/// </summary>
		public ChannelSuccessPacket() : base(MessageType.RequestFailure)
		{
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
		}
	}
}
