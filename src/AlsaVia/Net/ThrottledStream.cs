/*
 * Wraps a stream and limits how fast it is read and written, each direction with its own rate,
 * block size and schedule. Setting a rate picks a block size and the time each block should take.
 * Read and Write call WaitForSlot before each block, sleeping until the scheduled time, then
 * AdvanceSchedule to push that time forward by the share of a block actually moved. A rate of zero
 * leaves that direction as a direct pass-through, and disposing closes the inner stream.
 */
using System;
using System.IO;
using System.Threading;

namespace AlsaVia.Net
{
	internal class ThrottledStream : CleanupStream, IDisposable
	{
		private enum ThrottleDirection
		{
			Read2,
			Write2
		}

		private const int MaxBlockSize = 65536;

		private const int DefaultBlockSize = 65536;

		private const int MinBlockSize = 512;

		private readonly Stream innerStream;

		/// <summary>
		/// Zero means unlimited. Otherwise this is the rate in the property's units, which is
		/// multiplied by 1024 to give the byte rate used for scheduling.
		/// </summary>
		private int readLimit;

		private int writeLimit;

		private long readTicksPerBlock;

		private long writeTicksPerBlock;

		/// <summary>
		/// Next allowed transfer time, in TickCount milliseconds times the same scale factor used
		/// throughout. Zero means no waiting.
		/// </summary>
		private long nextReadTime;

		private long nextWriteTime;

		private int readBlockSize;

		private int writeBlockSize;

		private bool endOfStream;

		public int ReadBytesPerSecond
		{
			get
			{
				return this.readLimit;
			}
			set
			{
				this.SetLimit(value, ThrottledStream.ThrottleDirection.Read2);
			}
		}

		public int WriteBytesPerSecond
		{
			get
			{
				return this.writeLimit;
			}
			set
			{
				this.SetLimit(value, ThrottledStream.ThrottleDirection.Write2);
			}
		}

		/// <summary>
		/// Aims at about a quarter second of data per block: the smallest power-of-two multiple of
		/// minSize that is at least bytesPerSecond/4, capped at maxSize. Example: a value of 100
		/// gives 102400 bytes per second, a quarter of that is 25600, and doubling from 512 stops
		/// at 32768.
		/// </summary>
		private int ComputeBlockSize(long bytesPerSecond, int minSize, int maxSize)
		{
			if (bytesPerSecond > 2147483647L)
			{
				return maxSize;
			}
			bytesPerSecond /= 4L;
			for (int i = minSize; i < maxSize; i *= 2)
			{
				if (i >= bytesPerSecond)
				{
					return i;
				}
			}
			return maxSize;
		}

		private void SetLimit(int value, ThrottledStream.ThrottleDirection direction)
		{
			if (value < 0)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
			}
			// Zero and int.MaxValue both turn throttling off for the direction, resetting its
			// block size to 65536 and its schedule to zero.
			if (value != 0 && value != 2147483647)
			{
				long num;
				switch (direction)
				{
				case ThrottledStream.ThrottleDirection.Read2:
					this.readLimit = value;
					num = (long)value * 1024L;
					this.readBlockSize = this.ComputeBlockSize(num, ThrottledStream.MinBlockSize, ThrottledStream.MaxBlockSize);
					// Time per block in scaled milliseconds. Continuing the example, 1000 * 32768
					// / 102400 gives 320 ms per block. The schedule starts from now, so the first
					// block goes at once.
					this.readTicksPerBlock = 1000L * (long)this.readBlockSize * 4294967295L / num;
					this.nextReadTime = (long)Environment.TickCount * 4294967295L;
					break;
				case ThrottledStream.ThrottleDirection.Write2:
					this.writeLimit = value;
					num = (long)value * 1024L;
					this.writeBlockSize = this.ComputeBlockSize(num, ThrottledStream.MinBlockSize, ThrottledStream.MaxBlockSize);
					this.writeTicksPerBlock = 1000L * (long)this.writeBlockSize * 4294967295L / num;
					this.nextWriteTime = (long)Environment.TickCount * 4294967295L;
					break;
				}
				return;
			}
			switch (direction)
			{
			case ThrottledStream.ThrottleDirection.Read2:
				this.readLimit = 0;
				this.nextReadTime = 0L;
				this.readTicksPerBlock = 0L;
				this.readBlockSize = 65536;
				break;
			case ThrottledStream.ThrottleDirection.Write2:
				this.writeLimit = 0;
				this.nextWriteTime = 0L;
				this.writeTicksPerBlock = 0L;
				this.writeBlockSize = 65536;
				break;
			}
		}

		private long WaitForSlot(ThrottledStream.ThrottleDirection direction)
		{
			long num;
			switch (direction)
			{
			case ThrottledStream.ThrottleDirection.Read2:
				num = this.nextReadTime;
				break;
			case ThrottledStream.ThrottleDirection.Write2:
				num = this.nextWriteTime;
				break;
			default:
				return 0L;
			}
			// A zero next time means this direction is unlimited.
			if (num == 0L)
			{
				return 0L;
			}
			long num2;
			long num3;
			do
			{
				num2 = (long)Environment.TickCount * 4294967295L;
				num3 = num - num2;
				if (num3 <= 0L)
				{
					return num2;
				}
				// Sleeps one millisecond less than the remaining time and then checks again, so it
				// wakes a little early rather than late. With under 2 ms left it sleeps 0 and
				// loops.
				int millisecondsTimeout = (int)Math.Max(num3 / 4294967295L - 1L, 0L);
				Thread.Sleep(millisecondsTimeout);
			}
			while (num3 > 0L);
			return num2;
		}

		private void AdvanceSchedule(ThrottledStream.ThrottleDirection direction, long startTime, int transferred, int blockSize)
		{
			long num;
			long num2;
			switch (direction)
			{
			case ThrottledStream.ThrottleDirection.Read2:
				num = this.nextReadTime;
				num2 = this.readTicksPerBlock;
				break;
			case ThrottledStream.ThrottleDirection.Write2:
				num = this.nextWriteTime;
				num2 = this.writeTicksPerBlock;
				break;
			default:
				return;
			}
			if (num2 == 0L)
			{
				return;
			}
			// Scales the step to the bytes moved: 16384 bytes of a 32768-byte block advance the
			// schedule by half of one block's time.
			num2 = (long)transferred * num2 / (long)blockSize;
			num += num2;
			long num3 = (startTime - num) / 4294967295L;
			// If the schedule lags the start of this transfer by more than 500 ms, as after an
			// idle pause, it restarts from the start time, so the stream cannot burst to catch up.
			if (num3 > 500L)
			{
				num = startTime + num2;
			}
			switch (direction)
			{
			case ThrottledStream.ThrottleDirection.Read2:
				this.nextReadTime = num;
				break;
			case ThrottledStream.ThrottleDirection.Write2:
				this.nextWriteTime = num;
				break;
			}
		}

		public ThrottledStream(Stream innerStream)
		{
			this.innerStream = innerStream;
		}

		public override bool CanRead
		{
			get
			{
				return this.innerStream.CanRead;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return this.innerStream.CanSeek;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return this.innerStream.CanWrite;
			}
		}

		public override long Length
		{
			get
			{
				return this.innerStream.Length;
			}
		}

		public override long Position
		{
			get
			{
				return this.innerStream.Position;
			}
			set
			{
				this.innerStream.Position = value;
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			long result = this.innerStream.Seek(offset, origin);
			return result;
		}

		public override void SetLength(long value)
		{
			this.innerStream.SetLength(value);
		}

		public override void Flush()
		{
			this.innerStream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Once the inner stream has returned 0, later reads return 0 without touching it
			// again.
			if (this.endOfStream || count == 0)
			{
				return 0;
			}
			if (this.readLimit == 0)
			{
				int num = this.innerStream.Read(buffer, offset, count);
				if (num == 0)
				{
					this.endOfStream = true;
				}
				return num;
			}
			int num2 = 0;
			// Like the unlimited path, this returns the bytes from a single inner read,
			// reading at most one block per slot.
			while (count > 0)
			{
				long num3 = this.WaitForSlot(ThrottledStream.ThrottleDirection.Read2);
				// Reads at most one block, so each slot waited for covers no more than
				// readBlockSize bytes.
				int toRead = Math.Min(count, this.readBlockSize);
				int num4 = this.innerStream.Read(buffer, offset, toRead);
				offset += num4;
				count -= num4;
				num2 += num4;
				if (num4 == 0)
				{
					this.endOfStream = true;
					break;
				}
				this.AdvanceSchedule(ThrottledStream.ThrottleDirection.Read2, num3, num4, this.readBlockSize);
				break;
			}
			return num2;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (count == 0)
			{
				return;
			}
			if (this.writeLimit == 0)
			{
				this.innerStream.Write(buffer, offset, count);
				return;
			}
			// Each block of the buffer waits for its own slot, so a large write is spread over
			// time rather than sent at once.
			while (count > 0)
			{
				long num = this.WaitForSlot(ThrottledStream.ThrottleDirection.Write2);
				int num2 = Math.Min(count, this.writeBlockSize);
				this.innerStream.Write(buffer, offset, num2);
				offset += num2;
				count -= num2;
				this.AdvanceSchedule(ThrottledStream.ThrottleDirection.Write2, num, num2, this.writeBlockSize);
			}
		}

		protected override void OnDispose()
		{
			base.OnDispose();
			// The inner stream belongs to this wrapper and is closed with it.
			this.innerStream.Close();
		}
	}
}
