/*
 * Holds the three-key state of the traditional byte-wise cipher shared by its encryptor and
 * decryptor, and presents it as an ICryptoTransform with one-byte blocks. The constructor refuses
 * to run in FIPS-only mode, sets the start keys and mixes in each password byte. Subclasses then
 * call NextKeyByte for each data byte and UpdateKeys with the plaintext byte.
 */
using AlsaVia.Security;
using System;
using System.Security.Cryptography;

namespace AlsaVia.Compression
{
    internal abstract class PkwareCipherBase : IDisposable, ICryptoTransform
    {
        public abstract int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

        public PkwareCipherBase(byte[] password)
        {
            if (CryptoHelper.UseFipsAlgorithmsOnly)
            {
                throw new CryptographicException("Traditional PKWARE encryption is not available in FIPS mode.");
            }
            this.InitializeKeys();
            // key0 and key2 are carried through Crc32 objects whose Value holds their complement,
            // so each UpdateKeys call feeds one byte in and reads the complemented value back.
            this.key0Crc = new Crc32();
            this.key0Crc.Value = ~this.key0;
            this.key2Crc = new Crc32();
            this.key2Crc.Value = ~this.key2;
            for (int i = 0; i < password.Length; i++)
            {
                this.UpdateKeys(password[i]);
            }
        }

        private void InitializeKeys()
        {
            this.key0 = 305419896u;
            this.key1 = 591751049u;
            this.key2 = 878082192u;
        }

        protected void UpdateKeys(byte value)
        {
            this.key0Crc.Update(value);
            this.key0 = ~(uint)this.key0Crc.Value;
            // uint arithmetic wraps modulo 2^32, and only the low byte of key0 feeds in.
            this.key1 = ((this.key1 + (this.key0 & 255u)) * 134775813u + 1u);
            // key2 advances with the top byte of the already updated key1, so the order of these
            // steps matters.
            this.key2Crc.Update((byte)(this.key1 >> 24));
            this.key2 = ~(uint)this.key2Crc.Value;
        }

        protected byte NextKeyByte()
        {
            // Only the low 16 bits of key2 are used. The multiply happens in int and may overflow,
            // but in the default unchecked context bits 8 to 15 of the product are unaffected, and
            // those bits form the key byte.
            ushort value = (ushort)(this.key2 | 2u);
            return (byte)((uint)(value * (value ^ 1)) >> 8);
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] array = new byte[inputCount];
            this.TransformBlock(inputBuffer, inputOffset, inputCount, array, 0);
            return array;
        }

        public bool CanReuseTransform
        {
            get
            {
                return true;
            }
        }

        public bool CanTransformMultipleBlocks
        {
            get
            {
                return true;
            }
        }

        public int InputBlockSize
        {
            get
            {
                return 1;
            }
        }

        public int OutputBlockSize
        {
            get
            {
                return 1;
            }
        }

        protected virtual void ReleaseResources(bool disposing)
        {
            if (disposing)
            {
                // Disposal resets the keys to their start values and drops both Crc32 objects.
                this.InitializeKeys();
                this.key0Crc = (this.key2Crc = null);
            }
        }

        public void Dispose()
        {
            this.ReleaseResources(true);
            GC.SuppressFinalize(this);
        }

        private Crc32 key0Crc;

        private Crc32 key2Crc;

        private uint key0;

        private uint key1;

        private uint key2;
    }
}
