/*
 * Handles records with a 12-byte encrypted header and no footer, using a ZipCryptoTransform built
 * from the password. The header goes through the same transform as the body, so the cipher state
 * carries on from the header into the body. The last decrypted header byte must match the top byte
 * of the supplied crc. In read mode the constructor reads the header at once, so a bad password
 * fails there.
 */
namespace AlsaVia.Compression
{
    using System;
    using System.Security.Cryptography;
    using System.IO;

    using AlsaVia.Util;
    using AlsaVia.Security;

    internal class LegacyCryptoStream : ChunkedCryptoStream
    {
        private ICryptoTransform cipher;
        private uint crc;

        internal LegacyCryptoStream(Stream inner, OpenMode mode, byte[] password, long length, uint crc, bool leaveOpen)
            : base(inner, mode, length, leaveOpen)
        {
            // With no footer, the record must hold at least the 12 header bytes.
            if (length < this.HeaderSize + this.FooterSize)
            {
                throw new CryptographicException("Encrypted data is too short.");
            }
            this.cipher = new ZipCryptoTransform(password);
            this.crc = crc;
            if (this.CanRead)
            {
                this.ReadDecrypted(null, 0, 0);
            }
        }

        protected override int HeaderSize
        {
            get { return 12; }
        }

        protected override int FooterSize
        {
            get { return 0; }
        }

        protected override void Transform(byte[] buffer, int offset, int count, byte[] output, int outputOffset)
        {
            // A transform that returns a different byte count than requested is treated as a
            // decryption failure.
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

            // Decrypts the header in place, which also advances the cipher, so body transforms
            // continue from where the header ended.
            this.Transform(buffer, 0, count, buffer, 0);
            // Example: crc 0x1A2B3C4D requires the twelfth decrypted header byte to be 0x1A.
            if ((byte)(this.crc >> 24) != buffer[11])
            {
                throw new CryptographicException("Specified password is incorrect or encrypted data is corrupted.");
            }
        }

        protected override void VerifyFooter(byte[] buffer, int offset, int count)
        {
            // read footer
            if (count != FooterSize)
            {
                throw new InvalidOperationException("Footer data has invalid length.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.cipher != null)
            {
                this.cipher.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
