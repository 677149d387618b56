/*
 * Decrypts an AES-encrypted body framed as a salt plus a two-byte password verifier, then the
 * ciphertext, then a 10-byte MAC trailer, using the header, body and footer state machine of
 * EncryptedStreamBase. ProcessHeader derives the keys from the password and salt and checks the
 * verifier. TransformData feeds each ciphertext slice to the keyed SHA-1 MAC and then decrypts it
 * in counter mode. ProcessFooter compares the first 10 MAC bytes with the trailer. In read mode
 * the constructor consumes the header at once, so a wrong password fails at construction rather
 * than on the first Read.
 */
using AlsaVia.Security;
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlsaVia.Compression
{
    internal class AesDecryptionStream : EncryptedStreamBase
    {
        protected override int HeaderSize
        {
            get
            {
                // The salt is half the key length, and the two verifier bytes follow it; for
                // Aes256 that is 16 + 2 = 18 bytes.
                return saltLength + 2;
            }
        }

        protected override int FooterSize
        {
            get
            {
                return 10;
            }
        }

        protected override void TransformData(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            // The MAC covers the ciphertext, so it must see each slice before decryption and in
            // stream order.
            mac.Process(input, inputOffset, count);
            if (decryptor.TransformBlock(input, inputOffset, count, output, outputOffset) != count)
            {
                throw new CryptographicException("Decryption failed.");
            }
        }

        protected override void ProcessHeader(byte[] data, int offset, int count)
        {
            if (count != HeaderSize)
            {
                throw new InvalidOperationException("Header data has invalid length.");
            }
            byte[] salt = new byte[saltLength];
            Array.Copy(data, 0, salt, 0, saltLength);
            // The three GetBytes calls take consecutive output from one derivation, so their order
            // (encryption key, MAC key, verifier) decides which bytes become which; reordering
            // them changes all three values.
            Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, salt, 1000);
            byte[] encryptionKey = rfc2898DeriveBytes.GetBytes(keyLength);
            byte[] macKey = rfc2898DeriveBytes.GetBytes(keyLength);
            byte[] verifier = rfc2898DeriveBytes.GetBytes(2);
            // The two derived verifier bytes must match the two bytes stored right after the salt.
            if (data[saltLength] != verifier[0] || data[saltLength + 1] != verifier[1])
            {
                throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
            }
            HashingAlgorithm hashingAlgorithm = new HashingAlgorithm(HashingAlgorithmId.SHA1);
            hashingAlgorithm.KeyMode = HashingAlgorithmKeyMode.Always;
            hashingAlgorithm.SetKey(macKey);
            mac = hashingAlgorithm.CreateTransform();
            decryptor = new AesCtrTransform(encryptionKey, 16);
            // The password is no longer needed once the keys are derived.
            password = null;
        }

        protected override void ProcessFooter(byte[] data, int offset, int count)
        {
            if (count != FooterSize)
            {
                throw new InvalidOperationException("Footer data has invalid length.");
            }
            byte[] hash = mac.GetHash();
            // The trailer holds only the first 10 MAC bytes, so a shorter hash can't be compared.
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
            // ProcessHeader sets decryptor and mac together, so a non-null decryptor means both
            // exist; both stay null if the header was never processed.
            if (disposing && this.decryptor != null)
            {
                this.decryptor.Dispose();
                ((IDisposable)this.mac).Dispose();
            }
            base.Dispose(disposing);
        }

        internal AesDecryptionStream(Stream inner, OpenMode mode, EncryptionAlgorithm algorithm, byte[] password, long length, bool leaveOpen) : base(inner, mode, length, leaveOpen)
        {
            // Maps the algorithm to a key length in bytes, and the salt is half of it; for
            // example, Aes128 gives a 16-byte key, an 8-byte salt, a 10-byte header and a 10-byte
            // footer, so length must be at least 20.
            switch (algorithm)
            {
                default:
                    throw ArgumentHelper.ArgumentOutOfRange("algorithm", algorithm, "Invalid encryption algorithm.");
                case EncryptionAlgorithm.Aes128:
                    this.keyLength = 16;
                    break;
                case EncryptionAlgorithm.Aes192:
                    this.keyLength = 24;
                    break;
                case EncryptionAlgorithm.Aes256:
                    this.keyLength = 32;
                    break;
            }
            this.saltLength = this.keyLength / 2;
            // length covers the header, body and footer, so anything shorter than the fixed
            // framing can't hold even an empty body.
            if (length < (long)(this.HeaderSize + this.FooterSize))
            {
                throw new CryptographicException("Encrypted data is too short.");
            }
            this.password = password;
            // DecryptBlock processes the header here, which is why password has to be stored
            // first.
            if (base.CanRead)
            {
                this.DecryptBlock(null, 0, 0);
            }
        }

        private readonly int saltLength;
        private readonly int keyLength;
        private ICryptoTransform decryptor;
        private IHashTransform mac;
        private byte[] password;
    }
}
