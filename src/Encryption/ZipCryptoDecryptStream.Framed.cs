/*
 * Decrypts ZipCrypto data through FramedCryptoStream, laid out as a 12-byte encrypted header, a
 * body and no footer. The header is decrypted with the same Class732 transform as the body, and
 * its last byte must equal the top byte of the expected CRC. In read mode this check runs in the
 * constructor, before any Read.
 */
using System;
using AlsaVia;
using AlsaVia.Compression;
using AlsaVia.Security;

namespace Encryption
{
	// 表示 ZipCrypto 解密流。
	internal class ZipCryptoDecryptStream : FramedCryptoStream
	{
		// 初始化 ZipCrypto 解密流的新实例。
		internal ZipCryptoDecryptStream(System.IO.Stream inner, OpenMode mode, byte[] password, long length, uint crc, bool leaveOpen) : base(inner, mode, length, leaveOpen)
		{
			// The data must at least hold the 12-byte header.
			if (length < HeaderSize + FooterSize)
				throw new CryptographicException("Encrypted data is too short.");
			decryptor = new Class732(password);
			expectedCrc = crc;
			if (CanRead)
				ReadChunk(null, 0, 0);
		}

		#region 文件头

		// 接收当前实例的加密数据头长度。
		protected override int HeaderSize
		{
			get
			{
				return 12;
			}
		}

		// 获取或设置解密提供程序。
		private ICryptoTransform decryptor;

		// 解密加密数据的数据正文。
		protected override void TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (decryptor.TransformBlock(input, inputOffset, count, output, outputOffset) != count)
				throw new CryptographicException("Decryption failed.");
		}

		// 解析数据头。
		protected override void ProcessHeader(byte[] data, int offset, int count)
		{
			if (count != HeaderSize)
				throw new System.InvalidOperationException("Header data has invalid length.");
			// Decrypts the header in place through the same transform, before any body chunk; for
			// crc 0x12345678, byte 11 must decrypt to 0x12.
			TransformBlock(data, 0, count, data, 0);
			if ((byte)(expectedCrc >> 24) != data[11])
				throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
		}

		// 获取或设置用于校验密码的 CRC 值。
		private uint expectedCrc;

		#endregion

		#region 数据尾

		// 接收当前实例的加密数据尾长度。
		protected override int FooterSize
		{
			get
			{
				return 0;
			}
		}

		// 验证数据尾的长度。
		protected override void ProcessFooter(byte[] data, int offset, int count)
		{
			// Only the length is checked; with FooterSize 0 there is no code to verify.
			if (count != FooterSize)
				throw new System.InvalidOperationException("Footer data has invalid length.");
		}

		#endregion

		#region 加密

		// 释放托管和非托管资源。
		protected override void Dispose(bool disposing)
		{
			if (disposing && decryptor != null)
				decryptor.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}
}
