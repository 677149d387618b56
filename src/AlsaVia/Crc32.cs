using System;
using System.IO;

namespace AlsaVia
{
    /// <summary>
    /// Generates and checks CRC32 for files.
    /// </summary>
    internal class Crc32
    {
        #region Constructors

        /// <summary>
        /// Table of all bit masks for faster crc computation.
        /// </summary>
        private static uint[] CrcTable;

        /// <summary>
        /// Polynomial pattern.
        /// </summary>
        private const uint Polynomial = 0xedb88320;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static Crc32()
        {
            // generate CRC Table on load of class

            CrcTable = new uint[256];
            // Each entry is the CRC of one byte value, built by eight shift-and-xor steps with the
            // reflected polynomial.
            for (int i = 0; i < 256; i++)
            {
                uint j = (uint)i;
                for (int k = 0; k < 8; k++)
                {
                    uint l = j & 1;
                    j >>= 1;
                    if (l != 0)
                    {
                        j ^= Polynomial;
                    }
                }

                CrcTable[i] = j;
            }
        }

        /// <summary>
        /// Creates and initializes a new instance of the <see cref="Crc32"/> class.
        /// </summary>
        public Crc32()
        {
            Reset();
        }

        #endregion // Constructors

        #region CRC computation

        /// <summary>
        /// CRC computation register.
        /// </summary>
        private uint crc;

        /// <summary>
        /// Resets the CRC data.
        /// </summary>
        public void Reset()
        {
            // The register starts at all ones, and Value returns its complement, as standard CRC32
            // requires.
            crc = uint.MaxValue;
        }

        /// <summary>
        /// Gets the current CRC checksum.
        /// </summary>
        public long Value
        {
            get
            {
                return ~crc;
            }

            set
            {
                // The setter stores the complement so a value read from Value can be set back to
                // continue a computation.
                crc = (uint)~value;
            }
        }

        /// <summary>
        /// Updates the checksum with supplied byte.
        /// </summary>
        /// <param name="value">Input byte.</param>
        public void Update(byte value)
        {
            // Precedence makes this value ^ (crc & 0xff): the low byte of the register picks the
            // table entry.
            crc = (crc >> 8) ^ CrcTable[value ^ crc & 0xff];
        }

        /// <summary>
        /// Updates the checksum with an array of bytes.
        /// </summary>
        /// <param name="buffer">Input byte array.</param>
        /// <param name="offset">Array offset.</param>
        /// <param name="count">Length of data.</param>
        public void Update(byte[] buffer, int offset, int count)
        {
            // No range checks: offset and count must describe data inside the buffer.
            for (int i = 0; i < count; i++)
            {
                crc = (crc >> 8) ^ CrcTable[buffer[offset++] ^ crc & 0xff];
            }
        }

        #endregion // CRC computation

        #region Bulk updates

        /// <summary>
        /// Updates the checksum with an array of bytes.
        /// </summary>
        /// <param name="buffer">Input byte array.</param>
        public void Update(byte[] buffer)
        {
            Update(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Updates the checksum with complete input stream.
        /// </summary>
        /// <param name="stream">Input stream to compute checksum for.</param>
        public void UpdateFromStream(Stream stream)
        {
            byte[] buffer = new byte[1024];
            int read;
            // Reads until the stream returns 0, so the whole remaining stream is hashed.
            while ((read = stream.Read(buffer, 0, buffer.Length)) != 0)
            {
                Update(buffer, 0, read);
            }
        }

        /// <summary>
        /// Updates the checksum with specified amount of bytes read from a stream.
        /// </summary>
        /// <param name="stream">Input stream to compute checksum for.</param>
        /// <param name="length">Amount of bytes to compute checksum for.</param>
        public void UpdateFromStream(Stream stream, long length)
        {
            byte[] buffer = new byte[1024];

            while (length > 0)
            {
                int read = (int)Math.Min(length, buffer.Length);

                read = stream.Read(buffer, 0, read);
                // A stream that ends early stops the loop, and fewer than length bytes are hashed
                // without any error.
                if (read == 0)
                {
                    break;
                }

                Update(buffer, 0, read);
                length -= read;
            }

        }

        #endregion // Bulk updates
    }
}
