/*
 * Holds the Finished message's verify data, meaning every byte after the four-byte handshake
 * header; parsing copies those bytes out, and Encode writes them back after the header.
 */
using System;
namespace AlsaVia.Net
{
	internal class FinishedMessage : TlsHandshakeMessage
	{
		private byte[] verifyData;

		public FinishedMessage(byte[] data, int offset, int length) : base(HandshakeType.Reserved20)
		{
			// At least one byte of verify data must follow the four-byte header.
			if (length < 5)
			{
				throw new TlsException(AlertDescription.Aead50, "Invalid Finished verify data.");
			}
			this.verifyData = new byte[length - 4];
			Array.Copy(data, offset + 4, this.verifyData, 0, length - 4);
		}

		public FinishedMessage(byte[] verifyData) : base(HandshakeType.Reserved20)
		{
			this.verifyData = verifyData;
		}

		public override int Length
		{
			get
			{
				return 4 + this.verifyData.Length;
			}
		}

		public override void Encode(byte[] buffer, int offset)
		{
			base.Encode(buffer, offset);
			this.verifyData.CopyTo(buffer, offset + 4);
		}

		public byte[] VerifyData
		{
			get
			{
				return this.verifyData;
			}
		}
	}
}
