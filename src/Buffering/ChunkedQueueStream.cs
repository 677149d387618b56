/*
 * Buffers bytes first in, first out: writes fill fixed 64 KiB chunks appended to a queue, and
 * reads copy from them in the same order, dequeuing the next chunk once the current one is used
 * up. The length field counts bytes written but not yet read, so it rises on write and falls on
 * read. Seeking and positioning throw, and Flush and Close do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Errors;

namespace Buffering
{
	class ChunkedQueueStream : Stream
	{
		private const int ChunkSize = 65536;

		private byte[] readChunk;

		private int readOffset;

		private byte[] writeChunk;

		private int writeOffset;

		private Queue<byte[]> chunks;

		private long length;

		public ChunkedQueueStream()
		{
			this.readChunk = null;
			// An offset equal to ChunkSize means no room, so the first write allocates a chunk and
			// the first read dequeues one.
			this.writeOffset = ChunkSize;
			this.readOffset = ChunkSize;
			this.chunks = new Queue<byte[]>();
		}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return true;
			}
		}

		public override long Length
		{
			get
			{
				return this.length;
			}
		}

		public override long Position
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long v)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
		}

		/// <summary>
		/// Close keeps the queued data, so the stream stays readable afterwards.
		/// </summary>
		public override void Close()
		{
		}

		public override void WriteByte(byte value)
		{
			if (this.writeOffset == ChunkSize)
			{
				this.writeChunk = new byte[ChunkSize];
				this.writeOffset = 0;
				this.chunks.Enqueue(this.writeChunk);
			}
			this.writeChunk[this.writeOffset] = value;
			this.writeOffset++;
			this.length += 1L;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int copied = Math.Min(count, ChunkSize - this.writeOffset);
				// The current chunk is full, so a fresh one is started and enqueued.
				if (copied == 0)
				{
					this.writeChunk = new byte[ChunkSize];
					this.writeOffset = 0;
					this.chunks.Enqueue(this.writeChunk);
					copied = Math.Min(count, ChunkSize);
				}
				Array.Copy(buffer, offset, this.writeChunk, this.writeOffset, copied);
				offset += copied;
				count -= copied;
				this.writeOffset += copied;
				this.length += copied;
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int totalRead = 0;
			// Each pass clamps the request to the unread bytes, so asking for 10 with 4 unread
			// returns 4, and an empty stream returns 0.
			while ((count = (int)Math.Min((long)count, this.length)) != 0)
			{
				if (this.readOffset == ChunkSize)
				{
					// Reading can reach the chunk still being written; the length clamp stops it
					// at the bytes written so far.
					this.readChunk = this.chunks.Dequeue();
					this.readOffset = 0;
				}
				int chunkBytes = Math.Min(count, ChunkSize - this.readOffset);
				Array.Copy(this.readChunk, this.readOffset, buffer, offset, chunkBytes);
				this.readOffset += chunkBytes;
				offset += chunkBytes;
				count -= chunkBytes;
				this.length -= chunkBytes;
				totalRead += chunkBytes;
			}
			return totalRead;
		}

		public byte[] ReadAllBytes()
		{
			int offset = 0;
			int remaining = (int)this.length;
			byte[] result = new byte[remaining];
			while (remaining > 0)
			{
				int read = this.Read(result, offset, remaining);
				// A zero read while bytes are still counted means the length and the chunks
				// disagree.
				if (read == 0)
				{
					throw new InvalidOperationException("Corrupted queue stream.");
				}
				offset += read;
				remaining -= read;
			}
			return result;
		}
	}
}
