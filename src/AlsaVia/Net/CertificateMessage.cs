/*
 * Reads and writes a TLS Certificate handshake message: a 3-byte big-endian total length, then one
 * entry per certificate, each a 3-byte length followed by that many raw certificate bytes. The
 * parsing constructor walks these entries from a received buffer into a SysCertificateChain. The
 * chain constructor precomputes the body length so that Length can size the output buffer before
 * Encode fills it.
 */
namespace AlsaVia.Net
{
	using AlsaVia.Security;

	internal class CertificateMessage : TlsHandshakeMessage
	{
		/// <summary>
		/// Byte count of the certificate list after its own 3-byte length field; each entry counts
		/// as 3 plus its raw data length.
		/// </summary>
		private int length;
		private SysCertificateChain certificateChain;

		public CertificateMessage(byte[] dataBuffer, int offset, int dataLen) : base(HandshakeType.Reserved11)
		{
			// Skips the 4-byte handshake header that base.Encode writes, so the list-length field
			// starts here.
			int num = offset + 4;
			if (offset + dataLen < num + 3)
			{
				throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "Certificate"));
			}
			int num2 = (int)dataBuffer[num] * 65536 + (int)dataBuffer[num + 1] * 256 + (int)dataBuffer[num + 2];
			this.length = num2;
			num += 3;
			int num3 = num + num2;
			this.certificateChain = new SysCertificateChain();
			// Every entry is checked against the end of the supplied buffer, offset + dataLen,
			// before it is read; a short buffer raises an Aead50 alert.
			while (num < num3)
			{
				if (offset + dataLen < num + 3)
				{
					throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "Certificate"));
				}
				num2 = (int)dataBuffer[num] * 65536 + (int)dataBuffer[num + 1] * 256 + (int)dataBuffer[num + 2];
				if (offset + dataLen < num + 3 + num2)
				{
					throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "Certificate"));
				}
				byte[] array = new byte[num2];
				System.Array.Copy(dataBuffer, num + 3, array, 0, num2);
				SysCertificate certificate = new SysCertificate(array);
				this.certificateChain.Add(certificate);
				num += 3 + num2;
			}
		}

		public CertificateMessage(SysCertificateChain certificateChain) : base(HandshakeType.Reserved11)
		{
			this.certificateChain = certificateChain;
			this.length = 0;
			for (int i = 0; i < certificateChain.Count; i++)
			{
				// Example: raw certificates of 1000 and 800 bytes give 1003 + 803 = 1806.
				this.length += 3 + certificateChain[i].GetRawCertData().Length;
			}
		}

		public override int Length
		{
			get
			{
				// Adds the 4-byte handshake header and the 3-byte list length, so 1806 becomes
				// 1813.
				return this.length + 7;
			}
		}

		public override void Encode(byte[] dataBuffer, int offset)
		{
			base.Encode(dataBuffer, offset);
			offset += 4;
			dataBuffer[offset] = (byte)((this.length >> 16) & 0xff);
			dataBuffer[1 + offset] = (byte)((this.length >> 8) & 0xff);
			dataBuffer[2 + offset] = (byte)(this.length & 0xff);
			offset += 3;
			for (int i = 0; i < this.certificateChain.Count; i++)
			{
				byte[] rawCertData;
				rawCertData = this.certificateChain[i].GetRawCertData();
				dataBuffer[offset] = (byte)((rawCertData.Length >> 16) & 0xff);
				dataBuffer[1 + offset] = (byte)((rawCertData.Length >> 8) & 0xff);
				dataBuffer[2 + offset] = (byte)(rawCertData.Length & 0xff);
				offset += 3;
				rawCertData.CopyTo(dataBuffer, offset);
				offset += rawCertData.Length;
			}
		}

		public SysCertificateChain CertificateChain
		{
			get
			{
				return this.certificateChain;
			}
		}
	}
}
