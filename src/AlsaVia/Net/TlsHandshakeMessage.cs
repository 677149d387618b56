namespace AlsaVia.Net
{
	/// <summary>
	/// Base of a TLS handshake message: a type byte and a 3-byte body length, then the body that
	/// the derived class encodes. Length counts header and body.
	/// </summary>
	internal abstract class TlsHandshakeMessage
	{
		private readonly HandshakeType type;

		protected TlsHandshakeMessage(HandshakeType type)
		{
			this.type = type;
		}

		public HandshakeType Type
		{
			get { return type; }
		}

		public abstract int Length { get; }

		public virtual void Encode(byte[] dataBuffer, int offset)
		{
			int bodyLength = Length - 4;
			dataBuffer[offset] = (byte)type;
			dataBuffer[offset + 1] = (byte)(bodyLength >> 16);
			dataBuffer[offset + 2] = (byte)(bodyLength >> 8);
			dataBuffer[offset + 3] = (byte)bodyLength;
		}
	}
}
