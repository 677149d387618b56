/*
 * Decrypts AES-encrypted data on top of EncryptionStreamBase. The header is a salt followed by a
 * 2-byte password verifier, the body is run through an AES counter-mode transform, and the 10-byte
 * footer is checked against an HMAC-SHA1 code. ProcessHeader derives keys from the password and
 * salt, checks the verifier and creates the cipher and MAC; TransformData uses both on every body
 * chunk, and ProcessFooter compares the MAC at the end. In Read mode the header is processed
 * during construction, so a wrong password fails there.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using AlsaVia;
using AlsaVia.Compression;
using AlsaVia.Security;

namespace CompressionStreams {
	internal class WinZipAesStream : EncryptionStreamBase {
		private readonly int saltLength;
		private readonly int keyLength;
		private ICryptoTransform cipher;
		private IHashTransform mac;
		private byte[] password;
		internal WinZipAesStream(Stream inner, OpenMode mode, EncryptionAlgorithm algorithm, byte[] password, long length, bool leaveOpen) : base(inner, mode, length, leaveOpen) {
			EncryptionAlgorithm encryptionAlgorithm = algorithm;
			if(encryptionAlgorithm != EncryptionAlgorithm.Aes128) {
				if(encryptionAlgorithm != EncryptionAlgorithm.Aes192) {
					if(encryptionAlgorithm != EncryptionAlgorithm.Aes256) {
						throw ExceptionFactory.CreateArgumentOutOfRange("algorithm", algorithm, "Invalid encryption algorithm.");
					}
					this.keyLength = 32;
				}
				else {
					this.keyLength = 24;
				}
			}
			else {
				this.keyLength = 16;
			}
			// The salt is half the key length: 8, 12 or 16 bytes, giving headers of 10, 14 or 18
			// bytes.
			this.saltLength = this.keyLength / 2;
			// HeaderSize depends on saltLength, so this check must come after the key and salt
			// lengths are set.
			if(length < (long)(this.HeaderSize + this.FooterSize)) {
				throw new CryptographicException("Encrypted data is too short.");
			}
			this.password = password;
			if(this.CanRead) {
				this.ReadDecrypted(null, 0, 0);
			}
		}
		protected override int HeaderSize {
			get {
				return this.saltLength + 2;
			}
		}
		protected override int FooterSize {
			get {
				return 10;
			}
		}
		protected override void TransformData(byte[] input, int inputOffset, int count, byte[] output, int outputOffset) {
			// The MAC is computed over the encrypted bytes, before the cipher transforms them.
			this.mac.Process(input, inputOffset, count);
			if(this.cipher.TransformBlock(input, inputOffset, count, output, outputOffset) != count) {
				throw new CryptographicException("Decryption failed.");
			}
		}
		protected override void ProcessHeader(byte[] data, int offset, int count) {
			if(count != this.HeaderSize) {
				throw new InvalidOperationException("Header data has invalid length.");
			}
			byte[] array = new byte[this.saltLength];
			Array.Copy(data, 0, array, 0, this.saltLength);
			// Successive GetBytes calls continue one derived sequence, so the AES key, the MAC key
			// and the two verifier bytes are consecutive, non-overlapping slices. For AES-256
			// these are 32, 32 and 2 bytes.
			Rfc2898DeriveBytes rfC2898DeriveBytes = new Rfc2898DeriveBytes(this.password, array, 1000);
			byte[] bytes = rfC2898DeriveBytes.GetBytes(this.keyLength);
			byte[] bytes2 = rfC2898DeriveBytes.GetBytes(this.keyLength);
			byte[] bytes3 = rfC2898DeriveBytes.GetBytes(2);
			if(data[this.saltLength] != bytes3[0] || data[this.saltLength + 1] != bytes3[1]) {
				throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
			}
			HashingAlgorithm hashingAlgorithm = new HashingAlgorithm(HashingAlgorithmId.Sha1);
			hashingAlgorithm.KeyMode = HashingAlgorithmKeyMode.Hmac;
			hashingAlgorithm.SetKey(bytes2);
			this.mac = hashingAlgorithm.CreateTransform();
			this.cipher = new AesCtrTransform(bytes, 16);
			// The password is dropped once the keys exist, since the header is processed only once
			// per stream.
			this.password = null;
		}
		protected override void ProcessFooter(byte[] data, int offset, int count) {
			if(count != this.FooterSize) {
				throw new InvalidOperationException("Footer data has invalid length.");
			}
			byte[] hash = this.mac.GetHash();
			if(hash.Length < 10) {
				throw new CryptographicException("Cannot retrieve MAC.");
			}
			// Only the first 10 bytes of the MAC are compared with the footer.
			for(int i = 0; i < 10; i++) {
				if(hash[i] != data[i]) {
					throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
				}
			}
		}
		protected override void Dispose(bool disposing) {
			// The cipher and MAC are created together in ProcessHeader, so a non-null cipher means
			// both exist.
			if(disposing && this.cipher != null) {
				this.cipher.Dispose();
				this.mac.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
