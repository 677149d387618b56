/*
 * Represents the empty handshake message that ends the server's hello sequence; it has no body, so
 * parsing reads nothing and Length is the four-byte header alone.
 */
namespace AlsaVia.Net
{
	internal class ServerHelloDoneMessage : TlsHandshakeMessage
	{
		public ServerHelloDoneMessage(byte[] data, int offset, int length) : base(HandshakeType.Reserved14)
		{
		}

		public ServerHelloDoneMessage() : base(HandshakeType.Reserved14)
		{
		}

		public override int Length
		{
			get
			{
				return 4;
			}
		}

		public override void Encode(byte[] buffer, int offset)
		{
			base.Encode(buffer, offset);
		}
	}
}
