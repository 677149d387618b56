using System;
using System.Collections.Generic;
using System.IO;
using Errors;

namespace Buffering
{
	/// <summary>
	/// First-in-first-out byte buffer in 64 KiB chunks; reading consumes the bytes, so it cannot
	/// seek.
	/// </summary>
	class ChunkedQueueStream : Stream
	{
		private const int ChunkSize = 65536;

		private byte[] readChunk;

		private int readOffset;

		private byte[] writeChunk;

		private int writeOffset;

		private Queue<byte[]> chunks;

		/// <summary>
		/// Bytes written but not yet read; every Read is bounded by it.
		/// </summary>
		private long length;

		public ChunkedQueueStream()
		{
			this.readChunk = null;
			// Both offsets start at the chunk end, so the first write allocates a chunk and the
			// first read dequeues one.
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
		/// Close does nothing, so buffered bytes stay readable afterwards.
		/// </summary>
		public override void Close()
		{
		}

		public override void WriteByte(byte value)
		{
			if (this.writeOffset == 65536)
			{
				this.writeChunk = new byte[65536];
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
				int num = Math.Min(count, 65536 - this.writeOffset);
				// Zero only when the current chunk is full; 70000 bytes written to an empty stream
				// fill one chunk and put 4464 bytes in a second.
				if (num == 0)
				{
					this.writeChunk = new byte[65536];
					this.writeOffset = 0;
					this.chunks.Enqueue(this.writeChunk);
					num = Math.Min(count, 65536);
				}
				Array.Copy(buffer, offset, this.writeChunk, this.writeOffset, num);
				offset += num;
				count -= num;
				this.writeOffset += num;
				this.length += (long)num;
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			int num = 0;
			// Requests beyond the unread length return fewer bytes; an empty stream returns 0.
			while ((count = (int)Math.Min((long)count, this.length)) != 0)
			{
				if (this.readOffset == 65536)
				{
					this.readChunk = this.chunks.Dequeue();
					this.readOffset = 0;
				}
				// The reader may share the chunk the writer is filling; the length bound keeps it
				// behind the written bytes.
				int num2 = Math.Min(count, 65536 - this.readOffset);
				Array.Copy(this.readChunk, this.readOffset, buffer, offset, num2);
				this.readOffset += num2;
				offset += num2;
				count -= num2;
				this.length -= (long)num2;
				num += num2;
			}
			return num;
		}

		/// <summary>
		/// Returns every unread byte and leaves the stream empty.
		/// </summary>
		public byte[] ReadAllBytes()
		{
			int num = 0;
			int num2 = (int)this.length;
			byte[] array = new byte[num2];
			while (num2 > 0)
			{
				int num3 = this.Read(array, num, num2);
				if (num3 == 0)
				{
					throw new InvalidOperationException("Corrupted queue stream.");
				}
				num += num3;
				num2 -= num3;
			}
			return array;
		}
	}
}
