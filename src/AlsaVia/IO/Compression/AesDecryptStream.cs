/*
 * Decrypts a password-protected AES payload laid out as salt, a two-byte password verifier, the
 * ciphertext and a ten-byte authentication code. It plugs into the header, data and footer stages
 * of DecryptionStreamBase. ReadHeader derives the cipher and MAC keys from the password and salt
 * and checks the verifier. DecryptBlock feeds each ciphertext chunk to the HMAC before decrypting
 * it, and ReadFooter compares the truncated HMAC with the stored code. The cipher and mac fields
 * stay null until the header has been read.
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
	internal class AesDecryptStream : DecryptionStreamBase
	{
		private readonly int saltLength;

		private readonly int keyLength;

		private ICryptoTransform cipher;

		private IHashTransform mac;

		private byte[] password;

		internal AesDecryptStream(Stream inner, OpenMode mode, EncryptionAlgorithm algorithm, byte[] password, long length, bool leaveOpen) : base(inner, mode, length, leaveOpen)
		{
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
			// The salt is half the key size and the header adds the two verifier bytes, so AES-128
			// gives an 8-byte salt and a 10-byte header. This must be set before the length check
			// below, because HeaderLength reads saltLength.
			saltLength = keyLength / 2;
			if (length < HeaderLength + FooterLength)
			{
				throw new CryptographicException("Encrypted data is too short.");
			}
			this.password = password;
			if (CanRead)
			{
				// In read mode this reads and verifies the header at once, so a wrong password
				// fails in the constructor rather than on the first Read.
				ReadBlock(null, 0, 0);
			}
		}

		protected override int HeaderLength
		{
			get
			{
				return saltLength + 2;
			}
		}

		protected override int FooterLength
		{
			get
			{
				return 10;
			}
		}

		protected override void DecryptBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
		{
			mac.Process(input, inputOffset, count);
			if (cipher.TransformBlock(input, inputOffset, count, output, outputOffset) != count)
			{
				throw new CryptographicException("Decryption failed.");
			}
		}

		protected override void ReadHeader(byte[] data, int offset, int count)
		{
			if (count != HeaderLength)
			{
				throw new InvalidOperationException("Header data has invalid length.");
			}
			byte[] salt = new byte[saltLength];
			Array.Copy(data, 0, salt, 0, saltLength);
			Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt, 1000);
			// Successive GetBytes calls continue one derived byte sequence, so the order of
			// encryption key, MAC key and verifier must match AesEncryptStream exactly.
			byte[] encryptionKey = deriveBytes.GetBytes(keyLength);
			byte[] macKey = deriveBytes.GetBytes(keyLength);
			byte[] verifier = deriveBytes.GetBytes(2);
			if (data[saltLength] != verifier[0] || data[saltLength + 1] != verifier[1])
			{
				throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
			}
			HashingAlgorithm hashingAlgorithm = new HashingAlgorithm(HashingAlgorithmId.Sha1);
			hashingAlgorithm.KeyMode = HashingAlgorithmKeyMode.Hmac;
			hashingAlgorithm.SetKey(macKey);
			mac = hashingAlgorithm.CreateTransform();
			cipher = new AesCtrTransform(encryptionKey, 16);
			password = null;
		}

		protected override void ReadFooter(byte[] data, int offset, int count)
		{
			if (count != FooterLength)
			{
				throw new InvalidOperationException("Footer data has invalid length.");
			}
			byte[] hash = mac.GetHash();
			if (hash.Length < 10)
			{
				throw new CryptographicException("Cannot retrieve MAC.");
			}
			for (int i = 0; i < 10; i++)
			{
				if (hash[i] != data[i])
				{
					throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && cipher != null)
			{
				cipher.Dispose();
				mac.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
