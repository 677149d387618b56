/*
 * Reads from streams with loops that tolerate short reads, and encodes and decodes little-endian
 * integers and strings in byte arrays. The Counted variants subtract the bytes they consume from a
 * counter the caller holds, and the Encode/Decode methods advance a ref offset past the bytes they
 * touch.
 */
#region Using
using System.IO;
using System.Text;
using System;
#endregion

/// <summary>Methods for manipulating I/O objects.</summary>
namespace BinaryStreams {
	static class StreamHelpers {
		public static int ReadFully(Stream stream, byte[] buffer, int offset, int length) {
			int totalCount = 0;
			while (totalCount < length) {
				int numRead = stream.Read(buffer, offset + totalCount, length - totalCount);
				// A return of 0 marks the end of the stream; the loop then returns fewer than
				// length bytes instead of failing.
				if (numRead <= 0) {
					break;
				}
				totalCount += numRead;
			}

			return totalCount;
		}

		public static void ReadExactly(Stream stream, byte[] buffer, int offset, int length) {
			long bytesRemaining = 0L;
			ReadExactlyCounted(stream, buffer, offset, length, ref bytesRemaining);
		}

		public static void ReadExactlyCounted(Stream stream, byte[] buffer, int offset, int length, ref long bytesRemaining) {
			var bytesRead = ReadFully(stream, buffer, offset, length);
			// The counter is reduced by the bytes actually read, even when the read comes up short
			// and the exception follows.
			bytesRemaining -= bytesRead;
			if (bytesRead < length) {
				throw new InvalidOperationException("Not enough data within the stream.");
			}
		}

		public static void CopyTo(Stream source, Stream dest) {
			byte[] block = new byte[256];
			for (; ; ) {
				int count = source.Read(block, 0, block.Length);
				if (count == 0) {
					break;
				}
				dest.Write(block, 0, count);
				// The block doubles after each read that fills it, going 256, 512, 1024, 2048 up
				// to 4096, and then stays at 4096.
				if (count == block.Length && count < 4096) {
					block = new byte[2 * block.Length];
				}
			}
		}

		public static ushort ReadUInt16(System.IO.Stream stream, byte[] buffer, int offset) {
			ReadExactly(stream, buffer, offset, 2);
			// offset is passed by value here, so the caller's offset is not advanced.
			return DecodeUInt16(buffer, ref offset);
		}

		public static ushort ReadUInt16Counted(System.IO.Stream stream, byte[] buffer, int offset, ref long bytesRemaining) {
			ReadExactly(stream, buffer, offset, 2);
			// This line is reached only if ReadExactly did not throw, so a short read leaves the
			// counter unchanged.
			bytesRemaining -= 2;
			return DecodeUInt16(buffer, ref offset);
		}

		public static uint ReadUInt32(System.IO.Stream stream, byte[] buffer, int offset) {
			ReadExactly(stream, buffer, offset, 4);
			return DecodeUInt32(buffer, ref offset);
		}

		public static uint ReadUInt32Counted(System.IO.Stream stream, byte[] buffer, int offset, ref long bytesRemaining) {
			ReadExactly(stream, buffer, offset, 4);
			bytesRemaining -= 4;
			return DecodeUInt32(buffer, ref offset);
		}

		public static ushort DecodeUInt16(byte[] buffer, ref int offset) {
			// The low byte comes first: bytes 0x34, 0x12 decode to 0x1234.
			return (ushort)(buffer[offset++] | buffer[offset++] << 8);
		}

		public static uint DecodeUInt32(byte[] buffer, ref int offset) {
			return (uint)(buffer[offset++] | buffer[offset++] << 8 | buffer[offset++] << 16 | buffer[offset++] << 24);
		}

		public static long DecodeInt64(byte[] buffer, ref int offset) {
			// C# evaluates operands left to right, so the first four bytes form the low half, and
			// that uint is widened without sign extension.
			return DecodeUInt32(buffer, ref offset) | (long)DecodeUInt32(buffer, ref offset) << 32;
		}

		public static void EncodeUInt16(ushort variable, byte[] buffer, ref int offset) {
			buffer[offset++] = (byte)variable;
			buffer[offset++] = (byte)(variable >> 8);
		}

		public static void EncodeUInt32(uint variable, byte[] buffer, ref int offset) {
			buffer[offset++] = (byte)variable;
			buffer[offset++] = (byte)(variable >> 8);
			buffer[offset++] = (byte)(variable >> 16);
			buffer[offset++] = (byte)(variable >> 24);
		}

		public static void EncodeInt64(long variable, byte[] buffer, ref int offset) {
			buffer[offset++] = (byte)variable;
			buffer[offset++] = (byte)(variable >> 8);
			buffer[offset++] = (byte)(variable >> 16);
			buffer[offset++] = (byte)(variable >> 24);
			buffer[offset++] = (byte)(variable >> 32);
			buffer[offset++] = (byte)(variable >> 40);
			buffer[offset++] = (byte)(variable >> 48);
			buffer[offset++] = (byte)(variable >> 56);
		}

		public static string DecodeString(byte[] buffer, ref int offset, int length, Encoding encoding) {
			string value = encoding.GetString(buffer, offset, length);
			offset += length;
			return value;
		}


		/// <summary>Fills a range of an array with the given value</summary>
		public static void Fill(byte[] buffer, int offset, int count, byte value) {
			// After four single writes, each Array.Copy doubles the filled prefix. For count 10 it
			// copies 4 bytes to reach 8, then 2 to reach 10, and the source and destination ranges
			// never overlap.
			if (count >= 4) {
				buffer[offset] = value;
				buffer[offset + 1] = value;
				buffer[offset + 2] = value;
				buffer[offset + 3] = value;
				for (int i = 4; i < count; i = i << 1) {
					Array.Copy(buffer, offset, buffer, offset + i, Math.Min(i, count - i));
				}
			} else {
				while (count-- > 0) {
					buffer[offset++] = value;
				}
			}
		}
	}
}
