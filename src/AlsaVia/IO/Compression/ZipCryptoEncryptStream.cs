/*
 * Encrypts data with the cipher from PkwareEncryptor. It writes a 12-byte header of ten random
 * bytes and two check bytes taken from checkValue, all passed through the same cipher as the data.
 */
using AlsaVia;
using AlsaVia.Compression;
using AlsaVia.Security;
using System.IO;
using System.Security.Cryptography;
using AlsaVia.IO.Compression.Streams;

namespace AlsaVia.IO.Compression
{
	internal class ZipCryptoEncryptStream : EncryptionStreamBase
	{
		private readonly ICryptoTransform cipher;

		private readonly byte[] header;

		internal ZipCryptoEncryptStream(Stream inner, OpenMode mode, byte[] password, uint checkValue, bool leaveOpen) : base(inner, mode, leaveOpen)
		{
			byte[] randomBytes = CryptoHelper.GetRandomBytes(10);
			cipher = new PkwareEncryptor(password);
			header = new byte[12];
			cipher.TransformBlock(randomBytes, 0, 10, header, 0);
			header[10] = (byte)(checkValue >> 16);
			header[11] = (byte)(checkValue >> 24);
			// The check bytes are encrypted after the random bytes, so the cipher state at the
			// first data byte matches the reader's state after its 12-byte header.
			cipher.TransformBlock(header, 10, 2, header, 10);
			if (CanWrite)
			{
				WriteBlock(null, 0, 0);
			}
		}

		protected override void ProcessBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (cipher.TransformBlock(input, inputOffset, count, output, outputOffset) != count)
			{
				throw new CryptographicException("Encryption failed.");
			}
		}

		protected override byte[] GetHeader()
		{
			return header;
		}

		protected override byte[] GetTrailer()
		{
			return new byte[0];
		}

		protected override void DisposeOnce()
		{
			base.DisposeOnce();
			if (cipher != null)
			{
				cipher.Dispose();
			}
		}
	}
}
