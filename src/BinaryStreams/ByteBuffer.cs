/*
 * Acts as an in-memory FIFO stream: writes append to a queue of 64 KiB blocks and reads consume
 * from the front, with queueLength counting bytes written but not yet read. Seeking is
 * unsupported, Close does nothing, and ToArray drains whatever remains.
 */
#region Using
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
#endregion

namespace BinaryStreams {
	class ByteBuffer : Stream {
		const int blockSize = 65536;

		public ByteBuffer() {
			readBlock = null;
			// Both indexes start at blockSize, so the first write allocates a block and the first
			// read dequeues one.
			readBlockIndex = blockSize;
			writeBlockIndex = blockSize;
			queue = new Queue<byte[]>();
		}

		#region Stream members

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { return queueLength; } }

		public override long Position {
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long v) { throw new NotSupportedException(); }
		public override void Flush() { }
		public override void Close() { }


		public override void WriteByte(byte value) {
			if (writeBlockIndex == blockSize) {
				writeBlock = new byte[blockSize];
				writeBlockIndex = 0;
				queue.Enqueue(writeBlock);
			}
			writeBlock[writeBlockIndex++] = value;
			queueLength++;
		}

		public override void Write(byte[] buffer, int offset, int count) {
			while (count > 0) {
				// num is 0 when the current block is full. For example, writing 70000 bytes into
				// an empty buffer fills one 65536-byte block and puts the other 4464 bytes into a
				// second block.
				int num = Math.Min(count, blockSize - writeBlockIndex);
				if (num == 0) {
					writeBlock = new byte[blockSize];
					writeBlockIndex = 0;
					queue.Enqueue(writeBlock);
					num = Math.Min(count, blockSize);
				}
				Array.Copy(buffer, offset, writeBlock, writeBlockIndex, num);
				offset += num;
				count -= num;
				writeBlockIndex += num;
				queueLength += num;
			}
		}

		public override int Read(byte[] buffer, int offset, int count) {
			int num1 = 0;
			// count is clamped to the unread bytes on each pass, so reading from an empty buffer
			// returns 0. Reads also never pass the written data, even when the read block is the
			// same array that writes are still filling.
			while ((count = (int)Math.Min(count, queueLength)) != 0) {
				if (readBlockIndex == blockSize) {
					readBlock = queue.Dequeue();
					readBlockIndex = 0;
				}
				int num2 = Math.Min(count, blockSize - readBlockIndex);
				Array.Copy(readBlock, readBlockIndex, buffer, offset, num2);
				readBlockIndex += num2;
				offset += num2;
				count -= num2;
				queueLength -= num2;
				num1 += num2;
			}
			return num1;
		}
		#endregion

		readonly Queue<byte[]> queue;
		byte[] readBlock;
		byte[] writeBlock;
		int readBlockIndex;
		int writeBlockIndex;
		long queueLength;


		public byte[] ToArray() {
			int offset = 0;
			// Read consumes the bytes, so Length is 0 afterwards.
			int bytesLeft = (int)queueLength;
			byte[] buffer = new byte[bytesLeft];
			while (bytesLeft > 0) {
				var n = Read(buffer, offset, bytesLeft);
				if (n == 0) {
					throw new InvalidOperationException("Corrupted queue stream.");
				} else {
					offset += n;
					bytesLeft -= n;
				}
			}
			return buffer;
		}
	}
}
