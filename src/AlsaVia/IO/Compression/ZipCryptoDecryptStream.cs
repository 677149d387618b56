/*
 * Decrypts data protected with the cipher from PkwareDecryptor. The layout is a 12-byte encrypted
 * header whose last byte must match the top byte of checkValue, then the payload, with no footer.
 * Decrypting the header advances the cipher state, so it must happen before any payload is
 * decrypted.
 */
using AlsaVia;
using AlsaVia.Compression;
using AlsaVia.Security;
using System;
using System.IO;
using System.Security.Cryptography;
using AlsaVia.IO.Compression.Streams;

namespace AlsaVia.IO.Compression
{
	internal class ZipCryptoDecryptStream : DecryptionStreamBase
	{
		private ICryptoTransform cipher;

		private uint checkValue = 0u;

		internal ZipCryptoDecryptStream(Stream inner, OpenMode mode, byte[] password, long length, uint checkValue, bool leaveOpen) : base(inner, mode, length, leaveOpen)
		{
			if (length < HeaderLength + FooterLength)
			{
				throw new CryptographicException("Encrypted data is too short.");
			}
			this.cipher = new PkwareDecryptor(password);
			this.checkValue = checkValue;
			if (base.CanRead)
			{
				// In read mode the header is read and checked in the constructor, so a wrong
				// password is reported before any data is returned.
				ReadBlock(null, 0, 0);
			}
		}

		protected override int HeaderLength
		{
			get
			{
				return 12;
			}
		}

		protected override int FooterLength
		{
			get
			{
				return 0;
			}
		}

		protected override void DecryptBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (this.cipher.TransformBlock(input, inputOffset, count, output, outputOffset) != count)
			{
				throw new CryptographicException("Decryption failed.");
			}
		}

		protected override void ReadHeader(byte[] data, int offset, int count)
		{
			if (count != this.HeaderLength)
			{
				throw new InvalidOperationException("Header data has invalid length.");
			}
			// Decrypts the header in place. Only the last plain byte is compared, against bits 24
			// to 31 of checkValue.
			this.DecryptBlock(data, 0, count, data, 0);
			if ((byte)(this.checkValue >> 24) != data[11])
			{
				throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
			}
		}

		protected override void ReadFooter(byte[] data, int offset, int count)
		{
			if (count != this.FooterLength)
			{
				throw new InvalidOperationException("Footer data has invalid length.");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.cipher != null)
			{
				this.cipher.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
