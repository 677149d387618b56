/*
 * Decrypts data protected with ZipCryptoTransform on top of EncryptionStreamBase. A 12-byte header
 * is decrypted and its last byte checked against checkValue, and the body then runs through the
 * same cipher; there is no footer. In Read mode the header is handled during construction, so a
 * wrong password fails there.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using AlsaVia.Compression;

namespace CompressionStreams {
	internal class ZipCryptoStream : EncryptionStreamBase {
		private ICryptoTransform cipher;
		private uint checkValue;
		internal ZipCryptoStream(Stream inner, OpenMode mode, byte[] password, long length, uint checkValue, bool leaveOpen) : base(inner, mode, length, leaveOpen) {
			if(length < (long)(this.HeaderSize + this.FooterSize)) {
				throw new CryptographicException("Encrypted data is too short.");
			}
			this.cipher = new ZipCryptoTransform(password);
			this.checkValue = checkValue;
			if(this.CanRead) {
				this.ReadDecrypted(null, 0, 0);
			}
		}
		protected override int HeaderSize {
			get {
				return 12;
			}
		}
		protected override int FooterSize {
			get {
				return 0;
			}
		}
		protected override void TransformData(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			if(this.cipher.TransformBlock(input, inputOffset, count, output, outputOffset) != count) {
				throw new CryptographicException("Decryption failed.");
			}
		}
		protected override void ProcessHeader(byte[] data, int offset, int count) {
			if(count != this.HeaderSize) {
				throw new InvalidOperationException("Header data has invalid length.");
			}
			// The header is decrypted in place by the same cipher instance that then decrypts the
			// body, so it must be processed before any body data.
			this.TransformData(data, 0, count, data, 0);
			// Only the top byte of checkValue is compared; for 0x12345678 the last decrypted
			// header byte must be 0x12.
			if((byte)(this.checkValue >> 24) != data[11]) {
				throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
			}
		}
		protected override void ProcessFooter(byte[] data, int offset, int count) {
			if(count != this.FooterSize) {
				throw new InvalidOperationException("Footer data has invalid length.");
			}
		}
		protected override void Dispose(bool disposing) {
			if(disposing && this.cipher != null) {
				this.cipher.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
