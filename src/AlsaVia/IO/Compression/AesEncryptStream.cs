/*
 * Encrypts data with AES in the layout AesDecryptStream reads: a random salt of half the key size,
 * two verifier bytes, the ciphertext, and the first ten bytes of an HMAC-SHA1 over that
 * ciphertext. The constructor derives all keys and builds the header up front.
 * EncryptionStreamBase then emits the header, passes each chunk through ProcessBlock, and asks
 * GetTrailer for the code once the data ends.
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
	internal class AesEncryptStream : EncryptionStreamBase
	{
		private readonly ICryptoTransform cipher;

		private readonly IHashTransform mac;

		private readonly byte[] header;

		internal AesEncryptStream(Stream inner, OpenMode mode, EncryptionAlgorithm algorithm, byte[] password, bool leaveOpen) : base(inner, mode, leaveOpen)
		{
			int keyLength;
			switch (algorithm)
			{
			default:
				throw Check.Argument.ArgumentOutOfRange("algorithm", algorithm, "Invalid encryption algorithm.");
			case EncryptionAlgorithm.Aes128:
				keyLength = 16;
				break;
			case EncryptionAlgorithm.Aes192:
				keyLength = 24;
				break;
			case EncryptionAlgorithm.Aes256:
				keyLength = 32;
				break;
			}
			int saltLength = keyLength / 2;
			byte[] salt = CryptoHelper.GetRandomBytes(saltLength);
			Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt, 1000);
			byte[] encryptionKey = deriveBytes.GetBytes(keyLength);
			byte[] macKey = deriveBytes.GetBytes(keyLength);
			// The derivation order matches AesDecryptStream.ReadHeader. The two verifier bytes let
			// the reader reject a wrong password before touching the data.
			byte[] verifier = deriveBytes.GetBytes(2);
			HashingAlgorithm hashingAlgorithm = new HashingAlgorithm(HashingAlgorithmId.Sha1);
			hashingAlgorithm.KeyMode = HashingAlgorithmKeyMode.Hmac;
			hashingAlgorithm.SetKey(macKey);
			mac = hashingAlgorithm.CreateTransform();
			cipher = new AesCtrTransform(encryptionKey, 16);
			header = new byte[saltLength + 2];
			Array.Copy(salt, 0, header, 0, saltLength);
			Array.Copy(verifier, 0, header, saltLength, 2);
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
			// The MAC is taken over the encrypted output, so the reader can check it against the
			// ciphertext it reads.
			mac.Process(output, outputOffset, count);
		}

		protected override byte[] GetHeader()
		{
			return header;
		}

		protected override byte[] GetTrailer()
		{
			// This is reached only after the last data block, so the hash covers all ciphertext.
			byte[] hash = mac.GetHash();
			if (hash.Length < 10)
			{
				throw new CryptographicException("Cannot retrieve MAC.");
			}
			byte[] array = new byte[10];
			Array.Copy(hash, 0, array, 0, 10);
			return array;
		}

		protected override void DisposeOnce()
		{
			base.DisposeOnce();
			if (cipher != null)
			{
				cipher.Dispose();
				mac.Reset();
			}
		}
	}
}
