/*
 * Decrypts a stream protected by the traditional cipher, using EncryptedStreamBase framing with a
 * 12-byte header and no footer. ProcessHeader decrypts the header in place, which also advances
 * the key state so the body decrypts correctly right after it. It then checks the header's last
 * byte against the top byte of checkValue to detect a wrong password; there is no trailer check.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlsaVia.Compression
{
    internal class PkwareDecryptionStream : EncryptedStreamBase
    {
        protected override int HeaderSize
        {
            get
            {
                return 12;
            }
        }

        protected override int FooterSize
        {
            get
            {
                return 0;
            }
        }

        protected override void TransformData(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
        {
            if (this.decryptor.TransformBlock(input, inputOffset, count, output, outputOffset) != count)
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
            this.TransformData(data, 0, count, data, 0);
            // For example, a checkValue of 0xAB12CD34 expects the decrypted data[11] to be 0xAB.
            if ((byte)(this.checkValue >> 24) != data[11])
            {
                throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
            }
        }

        protected override void ProcessFooter(byte[] data, int offset, int count)
        {
            if (count != FooterSize)
            {
                throw new InvalidOperationException("Footer data has invalid length.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.decryptor != null)
            {
                this.decryptor.Dispose();
            }
            base.Dispose(disposing);
        }

        internal PkwareDecryptionStream(Stream inner, OpenMode mode, byte[] password, long length, uint checkValue, bool leaveOpen) : base(inner, mode, length, leaveOpen)
        {
            // The stream must hold at least the 12 header bytes.
            if (length < (long)(this.HeaderSize + this.FooterSize))
            {
                throw new CryptographicException("Encrypted data is too short.");
            }
            // The decryptor must exist before DecryptBlock processes the header in read mode.
            this.decryptor = new PkwareDecryptor(password);
            this.checkValue = checkValue;
            if (base.CanRead)
            {
                this.DecryptBlock(null, 0, 0);
            }
        }

        private ICryptoTransform decryptor;
        private uint checkValue;
    }
}
