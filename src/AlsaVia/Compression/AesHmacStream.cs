/*
 * Decrypts and authenticates a record laid out as a salt, two password-check bytes, a body and a
 * 10-byte MAC, filling in the hooks of the chunked state machine in its base class. The
 * constructor sets the key and salt sizes from the algorithm and, in read mode, reads the header
 * at once, so a wrong password fails during construction. ProcessHeader derives the cipher key,
 * MAC key and check bytes from the password and salt. Transform then feeds each body chunk to the
 * MAC and to the CtrModeTransform cipher, and VerifyFooter compares the MAC with the stored footer
 * once the body is used up.
 */
namespace AlsaVia.Compression
{
    using System;
    using System.Security.Cryptography;
    using System.IO;

    using AlsaVia.Util;
    using AlsaVia.Security;

    internal class AesHmacStream : ChunkedCryptoStream
    {
        private readonly int saltLength;
        private readonly int keyLength;

        private ICryptoTransform cipher;
        private IHashTransform mac;
        private byte[] password;

        internal AesHmacStream(Stream inner, OpenMode mode, EncryptionAlgorithm algorithm,
            byte[] password, long length, bool leaveOpen)
            : base(inner, mode, length, leaveOpen)
        {
            // The key length in bytes follows the AES variant and the salt is half of it; for
            // example, Aes192 gives a 24-byte key, a 12-byte salt and a 14-byte header.
            switch (algorithm)
            {
                case EncryptionAlgorithm.Aes128:
                    this.keyLength = 16;
                    break;
                case EncryptionAlgorithm.Aes192:
                    this.keyLength = 24;
                    break;
                case EncryptionAlgorithm.Aes256:
                    this.keyLength = 32;
                    break;
                default:
                    throw ArgumentChecks.smethod_1("algorithm", algorithm, "Invalid encryption algorithm.");
            }
            this.saltLength = keyLength / 2;
            // length covers the whole encrypted record, so it must hold at least the header and
            // footer: 20 bytes for Aes128 (10 + 10).
            if (length < this.HeaderSize + this.FooterSize)
            {
                throw new CryptographicException("Encrypted data is too short.");
            }
            this.password = password;
            if (this.CanRead)
            {
                // Reading the header here checks the password before the caller reads anything;
                // the Start state never touches the buffer, so null is passed.
                this.ReadDecrypted(null, 0, 0);
            }
        }

        protected override int HeaderSize
        {
            get { return this.saltLength + 2; }
        }

        protected override int FooterSize
        {
            get { return 10; }
        }

        protected override void Transform(byte[] buffer, int offset, int count, byte[] output, int outputOffset)
        {
            // The MAC takes the input bytes before they are transformed; in both modes these are
            // the encrypted bytes.
            this.mac.Process(buffer, offset, count);
            if (this.cipher.TransformBlock(buffer, offset, count, output, outputOffset) != count)
            {
                throw new CryptographicException("Decryption failed.");
            }
        }

        protected override void ProcessHeader(byte[] buffer, int offset, int count)
        {
            // read header
            if (count != HeaderSize)
            {
                throw new InvalidOperationException("Header data has invalid length.");
            }
            byte[] salt = new byte[this.saltLength];
            Array.Copy(buffer, 0, salt, 0, saltLength);
            // A single generator yields the key, the MAC key and the check bytes in turn, so the
            // order of the three GetBytes calls decides which bytes each one gets.
            AlsaVia.Security.Rfc2898DeriveBytes generator = new AlsaVia.Security.Rfc2898DeriveBytes(password, salt, 1000);
            byte[] key = generator.GetBytes(this.keyLength);
            byte[] mackey = generator.GetBytes(this.keyLength);
            byte[] checkBytes = generator.GetBytes(2);

            // The two bytes after the salt must equal the derived check bytes; a mismatch means a
            // wrong password or a damaged header.
            if (buffer[this.saltLength] != checkBytes[0]
                || buffer[this.saltLength + 1] != checkBytes[1])
            {
                throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
            }

            HashingAlgorithm hashStream = new HashingAlgorithm(HashingAlgorithmId.HmacSHA1);
            hashStream.KeyMode = HashingAlgorithmKeyMode.RequireKey;
            hashStream.SetKey(mackey);
            this.mac = hashStream.CreateTransform();

            this.cipher = new CtrModeTransform(key, 16);
            // Once the keys exist the password is no longer needed, so the reference is dropped.
            password = null;
        }

        protected override void VerifyFooter(byte[] buffer, int offset, int count)
        {
            // read footer
            if (count != FooterSize)
            {
                throw new InvalidOperationException("Footer data has invalid length.");
            }

            // The footer holds only the first 10 bytes of the HMAC-SHA1 result, and only those are
            // compared.
            byte[] hash = mac.GetHash();
            if (hash.Length < 10)
            {
                throw new CryptographicException("Cannot retrieve MAC.");
            }

            for (int i = 0; i < 10; i++)
            {
                if (hash[i] != buffer[i])
                {
                    throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // cipher is set only after the header is processed, and mac just before it, so a
            // stream disposed before a full header was read or written has neither to release.
            if (disposing && this.cipher != null)
            {
                this.cipher.Dispose();
                this.mac.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
