/*
 * In-memory first-in first-out byte buffer exposed as a forward-only Stream: writes append into
 * fixed 64 KiB blocks held in a queue, and reads consume bytes from the oldest block. The length
 * field counts bytes written but not yet read, so Read never asks for more than is buffered.
 * Seeking, positioning and SetLength are unsupported; ReadAll drains everything into one array.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QueueStreams
{
	internal class QueueStream : Stream
	{
		const int BlockSize = 0x10000;
		byte[] readBlock = null;
		int readOffset;
		byte[] writeBlock;
		int writeOffset;
		Queue<byte[]> blocks;
		long length;
		public QueueStream()
		{
			// Both offsets start at BlockSize so the first write allocates a block and the first
			// read dequeues one.
			this.writeOffset = (this.readOffset = BlockSize);
			this.blocks = new Queue<byte[]>();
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
		protected override void Dispose(bool disposing)
		{
			if (disposing == true)
			{
				this.OnDisposing();
			}
		}
		public virtual void OnDisposing()
		{
		}
		public override void WriteByte(byte value)
		{
			if (this.writeOffset == BlockSize)
			{
				this.writeBlock = new byte[BlockSize];
				this.writeOffset = 0;
				this.blocks.Enqueue(this.writeBlock);
			}

			this.writeBlock[this.writeOffset] = value;
			this.writeOffset++;
			this.length++;
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int num = Math.Min(count, BlockSize - this.writeOffset);
				// The current block is full, or none exists yet, so a fresh block is queued before
				// copying.
				if (num == 0)
				{
					this.writeBlock = new byte[BlockSize];
					this.writeOffset = 0;
					this.blocks.Enqueue(this.writeBlock);

					num = Math.Min(count, BlockSize);
				}
				Array.Copy(buffer, offset, this.writeBlock, this.writeOffset, num);

				offset += num;
				count -= num;

				this.writeOffset += num;
				this.length += (long)num;
			}
		}
		public override int Read(byte[] buffer, int offset, int count)
		{
			int num = 0;
			// Capping by length keeps reads from dequeuing an empty queue; asking for 100 bytes
			// with 40 buffered copies 40 and returns 40.
			count = (int)Math.Min((long)count, this.length);
			while (count != 0)
			{
				if (this.readOffset == BlockSize)
				{
					this.readBlock = this.blocks.Dequeue();
					this.readOffset = 0;
				}
				int num2 = Math.Min(count, BlockSize - this.readOffset);
				Array.Copy(this.readBlock, this.readOffset, buffer, offset, num2);

				this.readOffset += num2;
				offset += num2;
				count -= num2;
				this.length -= (long)num2;

				num += num2;
			}
			return num;
		}
		public byte[] ReadAll()
		{
			int offset = 0;
			// Allocates exactly the buffered length and reads until it is drained; Read returning
			// 0 before then means length and the queued blocks disagree.
			int count = (int)this.length;
			byte[] array = new byte[count];

			while (count > 0)
			{
				int num = this.Read(array, offset, count);
				if (num == 0)
				{
					throw new InvalidOperationException("Corrupted queue stream.");
				}
				offset += num;
				count -= num;
			}
			return array;
		}
	}
}
