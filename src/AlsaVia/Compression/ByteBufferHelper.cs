using System;
using ZipUtilities;

namespace AlsaVia.Compression {

    /// <summary>
    /// Reads and writes go through LittleEndianCodec, so every value moves in little-endian order
    /// and the ref offset ends just past the bytes handled.
    /// </summary>
    internal static class ByteBufferHelper {
        private static byte[] zeroBuffer;

        /// <summary>Extracts a UInt16 and advances the offset.</summary>
        public static ushort ReadUInt16(byte[] buffer, ref int offset) {
            return LittleEndianCodec.smethod_8(buffer, ref offset);
        }
        /// <summary>Extracts a UInt32 and advances the offset.</summary>
        public static uint ReadUInt32(byte[] buffer, ref int offset) {
            return LittleEndianCodec.smethod_9(buffer, ref offset);
        }

        /// <summary>Extracts an Int64 and advances the offset.</summary>
        public static long ReadInt64(byte[] buffer, ref int offset) {
            return LittleEndianCodec.smethod_10(buffer, ref offset);
        }

        public static void WriteUInt16(ushort value, byte[] buffer, ref int offset) {
            LittleEndianCodec.smethod_11(value, buffer, ref offset);
        }

        public static void WriteUInt32(uint value, byte[] buffer, ref int offset) {
            LittleEndianCodec.smethod_12(value, buffer, ref offset);
        }

        public static void WriteInt64(long value, byte[] buffer, ref int offset) {
            LittleEndianCodec.smethod_13(value, buffer, ref offset);
        }

        /// <summary>Writes specified number of zero bytes into the specified buffer at the specified offset.</summary>
        /// <param name="count">Number of bytes to write. Zero are accepted.</param>
        /// <param name="buffer">Buffer to which to write.</param>
        /// <param name="offset">Offset (in bytes) to which to write.</param>
        public static void WriteZeros(int count, byte[] buffer, ref int offset) {
            // The zero buffer is shared by all calls and only ever replaced by a larger one, so
            // reading it into a local keeps one array in use for the whole loop.
            byte[] zeros = zeroBuffer;
            if (zeros == null) {
                // First use sizes the buffer to the request, clamped to 64..1024 bytes; a count of
                // 10 still gets 64 bytes, a count of 5000 gets 1024.
                int size = Math.Max(64, Math.Min(count, 1024));
                zeros = new byte[size];
                zeroBuffer = zeros;
            } else if (count > zeros.Length << 1 && zeros.Length < 1024) {
                int size = Math.Min(count, 1024);
                zeros = new byte[size];
                zeroBuffer = zeros;
            }
            // Counts larger than the buffer are written in chunks; with a 1024-byte buffer, 2500
            // zeros take three copies of 1024, 1024 and 452. Zero or negative counts write nothing
            // and leave offset unchanged.
            while (count > 0) {
                int chunk = Math.Min(count, zeros.Length);
                Array.Copy(zeros, 0, buffer, offset, chunk);
                offset += chunk;
                count -= chunk;
            }
        }

        public static void FillBytes(byte[] buffer, int offset, int count, byte value) {
            LittleEndianCodec.smethod_15(buffer, offset, count, value);
        }
    }
}
