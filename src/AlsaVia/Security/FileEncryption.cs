using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

using AlsaVia.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>
	/// Encrypts and decrypts files and streams with a password.
	/// </summary>
	/// <remarks>
	/// The encrypted data begins with a header: the encryption algorithm (1 byte), the key
	/// derivation algorithm (1 byte), the salt (16 bytes) and a password check (4 bytes). The key,
	/// the IV and the password check are derived from the password and the salt; the cipher text
	/// follows the header. Decryption takes the algorithms from the header.
	/// </remarks>
	public class FileEncryption
	{
		private const int SaltLength = 16;
		private const int PasswordCheckLength = 4;
		private const int HeaderLength = 2 + SaltLength + PasswordCheckLength;
		private const int Iterations = 10000;

		public FileEncryption()
		{
			if (!LicenseChecker.ActivateLicense())
				throw new LibraryException("FileEncryption is not licensed.");
		}

		public string Password { get; set; }

		public FileEncryptionAlgorithm EncryptionAlgorithm { get; set; }

		public KeyDerivationAlgorithm KeyDerivationAlgorithm { get; set; }

		public void Encrypt(string sourceFile, string targetFile)
		{
			using (Stream source = LocalStorageHelpers.OpenReadOnly(sourceFile))
			using (Stream target = LocalStorageHelpers.OpenFile(targetFile))
			{
				Encrypt(source, target);
			}
		}

		public void Encrypt(Stream sourceStream, Stream targetStream)
		{
			byte[] header = new byte[HeaderLength];
			header[0] = (byte)EncryptionAlgorithm;
			header[1] = (byte)KeyDerivationAlgorithm;
			RandomNumberGenerator.Fill(header.AsSpan(2, SaltLength));
			byte[] keys = DeriveKeys(header);
			Array.Copy(keys, keys.Length - PasswordCheckLength, header, 2 + SaltLength, PasswordCheckLength);
			targetStream.Write(header, 0, header.Length);

			using (ICryptoTransform transform = CreateTransform(EncryptionAlgorithm, keys, true))
			using (Stream output = new FlushOnDisposeStream(targetStream))
			using (TransformStream cipherStream = new TransformStream(output, transform, TransformMode.Write))
			{
				sourceStream.CopyTo(cipherStream);
			}
		}

		public void Decrypt(string sourceFile, string targetFile)
		{
			using (Stream source = LocalStorageHelpers.OpenReadOnly(sourceFile))
			{
				Decrypt(source, () => LocalStorageHelpers.OpenFile(targetFile));
			}
		}

		public void Decrypt(Stream sourceStream, Stream targetStream)
		{
			Decrypt(sourceStream, () => new FlushOnDisposeStream(targetStream));
		}

		// The target is opened (a target file created) only once the password is checked.
		private void Decrypt(Stream sourceStream, Func<Stream> openTarget)
		{
			byte[] header = new byte[HeaderLength];
			if (sourceStream.ReadAtLeast(header, HeaderLength, false) < HeaderLength)
				throw new LibraryException("The data is not encrypted.");
			byte[] keys = DeriveKeys(header);
			if (!CryptographicOperations.FixedTimeEquals(
				keys.AsSpan(keys.Length - PasswordCheckLength), header.AsSpan(2 + SaltLength)))
				throw new LibraryException("The password is not valid.");

			using (Stream targetStream = openTarget())
			using (ICryptoTransform transform = CreateTransform((FileEncryptionAlgorithm)header[0], keys, false))
			using (TransformStream plainStream = new TransformStream(sourceStream, transform, TransformMode.Read))
			{
				plainStream.CopyTo(targetStream);
				targetStream.Flush();
			}
		}

		internal IAsyncResult BeginDecryptFile(string sourceFile, string targetFile, AsyncCallback callback, object state)
		{
			return BeginOperation(() => Decrypt(sourceFile, targetFile), callback, state);
		}

		internal IAsyncResult BeginDecryptStream(Stream sourceStream, Stream targetStream, AsyncCallback callback, object state)
		{
			return BeginOperation(() => Decrypt(sourceStream, targetStream), callback, state);
		}

		internal void EndDecryptOperation(IAsyncResult asyncResult)
		{
			EndOperation(asyncResult);
		}

		internal IAsyncResult BeginEncryptFile(string sourceFile, string targetFile, AsyncCallback callback, object state)
		{
			return BeginOperation(() => Encrypt(sourceFile, targetFile), callback, state);
		}

		internal IAsyncResult BeginEncryptStream(Stream sourceStream, Stream targetStream, AsyncCallback callback, object state)
		{
			return BeginOperation(() => Encrypt(sourceStream, targetStream), callback, state);
		}

		internal void EndEncryptOperation(IAsyncResult asyncResult)
		{
			EndOperation(asyncResult);
		}

		// Runs the operation on the thread pool; the task is the IAsyncResult, its AsyncState the
		// caller's state, and the callback gets it when the operation ends.
		private static IAsyncResult BeginOperation(Action operation, AsyncCallback callback, object state)
		{
			Task task = Task.Factory.StartNew(_ => operation(), state);
			if (callback != null)
				task.ContinueWith(t => callback(t));
			return task;
		}

		// Waits for the operation and throws its exception, if any, as it was thrown.
		private static void EndOperation(IAsyncResult asyncResult)
		{
			((Task)asyncResult).GetAwaiter().GetResult();
		}

		// Derives the key, the IV and the password check (in this order) from the password and the
		// header's algorithms and salt.
		private byte[] DeriveKeys(byte[] header)
		{
			int keyLength;
			int ivLength;
			switch ((FileEncryptionAlgorithm)header[0])
			{
				case FileEncryptionAlgorithm.AesXts:
					keyLength = 64;
					ivLength = 0;
					break;
				case FileEncryptionAlgorithm.AesCbc:
				case FileEncryptionAlgorithm.TwofishCbc:
					keyLength = 32;
					ivLength = 16;
					break;
				case FileEncryptionAlgorithm.TripleDesCbc:
					keyLength = 24;
					ivLength = 8;
					break;
				default:
					throw new LibraryException("Unsupported encryption algorithm.");
			}
			if ((KeyDerivationAlgorithm)header[1] != KeyDerivationAlgorithm.Rfc2898)
				throw new LibraryException("Unsupported key derivation algorithm.");
			return Rfc2898DeriveBytes.Pbkdf2(Password, header.AsSpan(2, SaltLength).ToArray(), Iterations,
				HashAlgorithmName.SHA256, keyLength + ivLength + PasswordCheckLength);
		}

		private static ICryptoTransform CreateTransform(FileEncryptionAlgorithm algorithm, byte[] keys, bool encrypt)
		{
			SymmetricAlgorithm cipher;
			switch (algorithm)
			{
				case FileEncryptionAlgorithm.AesXts:
					return new XtsTransform(keys.AsSpan(0, 32).ToArray(), keys.AsSpan(32, 32).ToArray(), encrypt);
				case FileEncryptionAlgorithm.TwofishCbc:
					return new TwofishCbcTransform(keys.AsSpan(0, 32).ToArray(), keys.AsSpan(32, 16).ToArray(), encrypt);
				case FileEncryptionAlgorithm.AesCbc:
					cipher = Aes.Create();
					break;
				default:
					cipher = TripleDES.Create();
					break;
			}
			using (cipher)
			{
				int keyLength = cipher.KeySize / 8;
				byte[] key = keys.AsSpan(0, keyLength).ToArray();
				byte[] iv = keys.AsSpan(keyLength, cipher.BlockSize / 8).ToArray();
				return encrypt ? cipher.CreateEncryptor(key, iv) : cipher.CreateDecryptor(key, iv);
			}
		}
	}
}
