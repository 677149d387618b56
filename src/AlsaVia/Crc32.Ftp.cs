/*
 * Computes a running table-driven CRC over bytes taken from single values, arrays or streams,
 * processing each byte least-significant bit first. A static table of 256 entries is built once
 * and shared by all instances. Each instance keeps its own register, which Reset sets to all ones,
 * and Value exposes the register's complement.
 */
using System;
using System.IO;

namespace AlsaVia
{
    internal class Crc32
    {
        private const uint Polynomial = 3988292384u;
        private static uint[] Table;
        private uint crc;
        static Crc32()
        {
            // Each entry is the register after shifting byte i through eight rounds, XORing the
            // polynomial whenever a one bit falls out.
            Crc32.Table = new uint[256];
            for (int i = 0; i < 256; i++)
            {
                uint num = (uint)i;
                for (int j = 0; j < 8; j++)
                {
                    uint num2 = num & 1u;
                    num >>= 1;
                    if (num2 != 0u)
                    {
                        num ^= Polynomial;
                    }
                }
                Crc32.Table[i] = num;
            }
        }

        public Crc32()
        {
            this.Reset();
        }

        public void Reset()
        {
            this.crc = uint.MaxValue;
        }

        public long Value
        {
            get
            {
                return ~this.crc;
            }
            set
            {
                // Stores the complement, so a later read of Value returns what was set and a
                // computation can resume from it; only the low 32 bits survive the cast.
                this.crc = ~(uint)value;
            }
        }

        public void Update(byte value)
        {
            this.crc = this.crc >> 8 ^ Crc32.Table[value ^ this.crc & 255u];
        }

        public void UpdateRange(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.crc = this.crc >> 8 ^ Crc32.Table[buffer[offset++] ^ this.crc & 255u];
            }
        }

        public void Update(byte[] buffer)
        {
            this.UpdateRange(buffer, 0, buffer.Length);
        }

        public void UpdateFromStream(Stream stream)
        {
            byte[] array = new byte[1024];
            for (int i = stream.Read(array, 0, array.Length); i != 0; i = stream.Read(array, 0, array.Length))
            {
                this.UpdateRange(array, 0, i);
            }
        }

        public void UpdateFromStream(Stream stream, long length)
        {
            byte[] array = new byte[1024];
            while (length > 0L)
            {
                // Reads at most the remaining length per pass; a zero-byte read ends the loop
                // early, so fewer than length bytes may be hashed.
                int num = (int)Math.Min(length, (long)array.Length);
                num = stream.Read(array, 0, num);
                if (num == 0)
                {
                    break;
                }
                this.UpdateRange(array, 0, num);
                length -= (long)num;
            }
        }
    }
}
