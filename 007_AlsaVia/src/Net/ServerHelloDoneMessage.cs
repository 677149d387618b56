namespace AlsaVia.Net
{
	/// <summary>
	/// Carries no body: the message is just the four-byte header.
	/// </summary>
	internal class ServerHelloDoneMessage : TlsHandshakeMessage
	{
		public ServerHelloDoneMessage(byte[] data, int offset, int length) : base(HandshakeType.ServerHelloDone)
		{
		}

		public ServerHelloDoneMessage() : base(HandshakeType.ServerHelloDone)
		{
		}

		public override int Length
		{
			get
			{
				return 4;
			}
		}

		public override void WriteTo(byte[] buffer, int offset)
		{
			base.WriteTo(buffer, offset);
		}
	}
}
