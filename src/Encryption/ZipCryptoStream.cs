/*
 * Encrypts data with ZipCrypto through BufferedCipherStream, writing a 12-byte encrypted header
 * and no footer. The header holds 10 random bytes and two CRC bytes, all passed through the same
 * Class731 transform as the body; in write mode it is emitted from the constructor.
 */
using AlsaVia;
using AlsaVia.Compression;
using AlsaVia.Security;

namespace Encryption
{
	// 表示 ZipCrypto 加密流。
	internal class ZipCryptoStream : BufferedCipherStream
	{
		// 初始化 ZipCrypto 加密流的新实例。
		internal ZipCryptoStream(System.IO.Stream inner, OpenMode mode, byte[] password, uint crc, bool leaveOpen) : base(inner, mode, leaveOpen)
		{
			byte[] randomBytes = CryptoHelper.GetRandomBytes(10);
			encryptor = new Class731(password);
			headerData = new byte[12];
			encryptor.TransformBlock(randomBytes, 0, 10, headerData, 0);
			// Bytes 10 and 11 hold the upper CRC bytes, so for crc 0x12345678 they are 0x34 and
			// 0x12; ZipCryptoDecryptStream checks byte 11.
			headerData[10] = (byte)(crc >> 16);
			headerData[11] = (byte)(crc >> 24);
			encryptor.TransformBlock(headerData, 10, 2, headerData, 10);
			if (CanWrite)
				WriteChunk(null, 0, 0);
		}

		#region 加密

		// 获取或设置加密提供程序。
		private readonly ICryptoTransform encryptor;

		// 加密数据。
		protected override void TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (encryptor.TransformBlock(input, inputOffset, count, output, outputOffset) != count)
				throw new CryptographicException("Encryption failed.");
		}

		#endregion

		#region 数据头

		// 获取用于存储 ZipCrypto 加密数据头的字节序列。
		private readonly byte[] headerData;

		// 返回此实例的数据头。
		protected override byte[] GetHeader()
		{
			return headerData;
		}

		#endregion

		#region 数据尾

		// ZipCrypto 没有数据尾，返回空数组。
		protected override byte[] GetFooter()
		{
			return new byte[0];
		}

		#endregion

		#region 加密

		// 结束写入并释放加密资源。
		protected override void Finish()
		{
			// The empty footer is written inside base.Finish, so the encryptor is released only
			// afterwards.
			base.Finish();
			if (encryptor != null)
				encryptor.Dispose();
		}

		#endregion
	}
}
