/*
 * Builds an outgoing RequestFailure message whose WriteTo writes no body bytes; there is no
 * parsing constructor.
 */
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Protocols.Ssh.Packets
{
	internal class RequestFailurePacket : SshMessage
	{
		public RequestFailurePacket() : base(MessageType.RequestFailure)
		{
		}

		protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
		{
		}
	}
}
