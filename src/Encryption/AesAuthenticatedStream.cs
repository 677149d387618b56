/*
 * Encrypts data passing through a BufferedCipherStream with a password-derived AES key and adds a
 * truncated authentication code. The constructor draws a random salt and derives a key, an
 * authentication key and a two-byte verifier from it. Salt and verifier form the header, which is
 * emitted at once in write mode. TransformBlock encrypts each body chunk and feeds the ciphertext
 * to the authenticator. GetFooter returns the first 10 bytes of the authenticator's hash once the
 * body is done.
 */
using System;
using AlsaVia;
using AlsaVia.Compression;
using AlsaVia.Security;

namespace Encryption
{
	// 定义 AES 加密流。
	internal class AesAuthenticatedStream : BufferedCipherStream
	{
		// 初始化 AES 加密流的新实例。
		internal AesAuthenticatedStream(System.IO.Stream inner, OpenMode mode, EncryptionAlgorithm algorithm, byte[] password, bool leaveOpen) : base(inner, mode, leaveOpen)
		{
			int keyLength;
			switch (algorithm)
			{
			case EncryptionAlgorithm.Aes128:
				keyLength = 0x10;
				break;
			case EncryptionAlgorithm.Aes192:
				keyLength = 0x18;
				break;
			case EncryptionAlgorithm.Aes256:
				keyLength = 0x20;
				break;
			default:
				throw Class696.smethod_1("algorithm", algorithm, "Invalid encryption algorithm.");
			}
			// Salt is half the key length, so Aes256 gives a 32-byte key, a 16-byte salt and an
			// 18-byte header with the verifier.
			int saltLength = keyLength / 2;
			byte[] salt = CryptoHelper.GetRandomBytes(saltLength);
			// Key, authentication key and verifier must be taken in this order and with these
			// lengths, as in AesDecryptStream.ProcessHeader, or the reader derives different
			// values from the same password and salt.
			Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, salt, 1000);
			byte[] key = rfc2898DeriveBytes.GetBytes(keyLength);
			byte[] authKey = rfc2898DeriveBytes.GetBytes(keyLength);
			byte[] verifier = rfc2898DeriveBytes.GetBytes(2);
			HashingAlgorithm hashingAlgorithm = new HashingAlgorithm(HashingAlgorithmId.Sha256);
			hashingAlgorithm.KeyMode = HashingAlgorithmKeyMode.UADK;
			hashingAlgorithm.SetKey(authKey);
			authenticator = hashingAlgorithm.CreateTransform();
			encryptor = new Class721(key, 0x10);
			headerData = new byte[saltLength + 2];
			Array.Copy(salt, 0, headerData, 0, saltLength);
			Array.Copy(verifier, 0, headerData, saltLength, 2);
			// In write mode the header goes to the inner stream here, so the first Write already
			// finds the stream in its body state.
			if (CanWrite)
				WriteChunk(null, 0, 0);
		}

		#region 加密

		// 获取或设置加密提供程序。
		private readonly ICryptoTransform encryptor;

		// 加密数据并计算认证码。
		protected override void TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			if (encryptor.TransformBlock(input, inputOffset, count, output, outputOffset) != count)
				throw new CryptographicException("Encryption failed.");
			// The ciphertext, not the plaintext, is hashed; AesDecryptStream hashes the same
			// encrypted bytes before decrypting, so both codes match.
			authenticator.Process(output, outputOffset, count);
		}

		#endregion

		#region 数据头

		// 获取或设置包含盐值和密码校验值的数据头。
		private readonly byte[] headerData;

		// 返回此实例的数据头。
		protected override byte[] GetHeader()
		{
			return headerData;
		}

		#endregion

		#region 数据尾

		// 获取或设置加密验证器。
		private readonly IHashTransform authenticator;

		// 返回包含认证码的数据尾。
		protected override byte[] GetFooter()
		{
			byte[] hash = authenticator.GetHash();
			if (hash.Length < 10)
				throw new CryptographicException("Cannot retrieve MAC.");
			byte[] footer = new byte[10];
			Array.Copy(hash, 0, footer, 0, 10);
			return footer;
		}

		// 结束写入并释放加密资源。
		protected override void Finish()
		{
			// base.Finish may write the footer, which reads the authenticator's hash, so encryptor
			// and authenticator may only be released after it.
			base.Finish();
			if (encryptor != null)
			{
				encryptor.Dispose();
				authenticator.Reset();
			}
		}

		#endregion
	}
}
