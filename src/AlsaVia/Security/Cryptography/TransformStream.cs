/*
 * Runs an ICryptoTransform over a wrapped stream in the one direction chosen at construction. In
 * Read mode it pulls raw bytes from the stream and returns transformed bytes; in Write mode it
 * transforms the caller's bytes and pushes them to the stream. Both directions feed whole input
 * blocks to TransformBlock and hand the held-back remainder to TransformFinalBlock once.
 * Transformed bytes that do not fit the caller's buffer wait in outputBuffer for the next Read. In
 * Write mode the output is complete only after FlushFinalBlock or Dispose.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlsaVia.Security.Cryptography
{
	internal class TransformStream : Stream
	{
		#region Fields, constructors, interface implementation and events

		private Stream stream;
		private ICryptoTransform transform;
		private TransformMode mode;
		private bool hasFlushedFinalBlock;
		private byte[] inputBuffer;
		private byte[] outputBuffer;
		private byte[] writeBuffer;
		private int writeBufferCount;
		private int outputBufferCount;
		private int inputBufferCount;
		private int inputBlockSize;
		private bool endOfStream;
		private bool disposed;

		public TransformStream(Stream
			stream, ICryptoTransform transform, TransformMode
			mode)
		{
			this.stream = stream;
			this.transform =
				transform;
			this.mode = mode;
			if (mode == TransformMode.Read)
			{
				this.inputBlockSize =
					transform.InputBlockSize;
				// Read mode stages up to 32 input blocks per pull from the stream, with room for
				// 32 output blocks.
				this.inputBuffer =
					new byte[this.inputBlockSize * 32];
				this.outputBuffer = new
					byte[transform.OutputBlockSize *
						32];
				return;
			}

			{
				// Write mode holds at most one input block.
				this.writeBuffer =
					new byte[transform.InputBlockSize];
			}
		}

		#endregion Fields, constructors, interface implementation and events

		#region Properties

		public override
			bool
			CanRead
		{
			get
			{return
					mode ==
					TransformMode.Read
					&& !disposed;
			}
		}

		public override
			bool
			CanSeek
		{
			get
			{
				return
					false;
			}
		}

		public override
			bool
			CanWrite
		{
			get
			{return
					mode ==
					TransformMode.
						Write &&
					!disposed;
			}
		}

		public bool
			HasFlushedFinalBlock
		{
			get
			{
				return
					hasFlushedFinalBlock;
			}
		}

		public override
			long
			Length
		{
			get
			{
				throw new
					NotSupportedException(
					"Stream does not support seeking.");
			}
		}

		public override
			long
			Position
		{
			get
			{
				throw new
					NotSupportedException(
					"Stream does not support seeking.");
			}
			set
			{
				throw new
					NotSupportedException(
					"Stream does not support seeking.");
			}
		}

		#endregion Properties

		#region Methods

		#region Methods - Public

		public override
			long Seek(long offset,

			SeekOrigin origin)
		{
			throw new
				NotSupportedException(
				"Stream does not support seeking.");
}

		public override void SetLength(long value)
		{
			throw new
				NotSupportedException(
				"Stream does not support seeking.");
		}

		/// <summary>
		/// Does nothing: bytes short of a whole block stay in writeBuffer until more arrive or
		/// FlushFinalBlock runs.
		/// </summary>
		public override void Flush()
		{
		}

		public override
			int
			Read(byte[]
			buffer, int offset, int count)
		{
			int total;
			int copied;
			int bytesRead;
			int inputOffset;
			int outputCount;
			int transformed;
			int outputCopied;
			int finalCopied;

			if (disposed)
			{throw new
					ObjectDisposedException(
					"CryptoStream");
			}
			if (buffer == null)
			{throw new
					ArgumentNullException();
			}
			if (buffer.Length ==
				0)
			{throw new
					ArgumentException(
					"Buffer length must be positive number.",
					"buffer");
			}
			if (offset + count >
				buffer.Length)
			{throw new
					ArgumentException(
					"The sum of offset and count is larger than the buffer length.");
			}
			if (offset < 0)
			{throw new
					ArgumentOutOfRangeException(
					"offset",
					"Offset must be greater than zero.");
			}
			if (count < 0)
			{throw new
					ArgumentOutOfRangeException(
					"count",
					"Count must be greater than zero");
			}


			total = 0;
			// Output left over from an earlier call is served first, and any remainder is shifted
			// to the front so it stays in order.
			if (outputBufferCount > 0)
			{
				copied =
					Math.Min(outputBufferCount, count);
				Array.
					Copy(outputBuffer, 0,
					(Array)buffer,
					offset, copied);
				outputBufferCount = outputBufferCount - copied;
				offset += copied;
				count -= copied;
				total += copied;
				if (outputBufferCount > 0)
				{
					Array.Copy(outputBuffer,
						copied,

						outputBuffer, 0,
						outputBufferCount);
				}
			}
			// Once the end of the wrapped stream has been seen, later calls only drain
			// outputBuffer and return 0 when it is empty.
			if (count != 0 && !endOfStream)
			{
				while (true)
				{
					bytesRead =
						stream.Read(inputBuffer,
						inputBufferCount,
						(inputBuffer.Length)
						- inputBufferCount);
					if (bytesRead <= 0)
					{
						endOfStream = true;
					}
					else
					{
						inputBufferCount +=
							bytesRead;
						// More than one block must be buffered before any block is transformed, so
						// reading repeats until that is true or the stream ends.
						if (inputBufferCount <=
							inputBlockSize)
						{
							continue;
						}
					}
					inputOffset = 0;
					outputCount = 0;
					// The last full block is always held back for TransformFinalBlock. For
					// example, with 16-byte blocks, 40 buffered bytes give two TransformBlock
					// calls (40 to 24 to 8) with 8 bytes kept, while 32 bytes give one call with
					// 16 kept.
					while (inputBufferCount >
						inputBlockSize)
					{
						transformed =
							transform.TransformBlock(inputBuffer,
							inputOffset,
							inputBlockSize,
							outputBuffer,
							outputCount);
						inputOffset += inputBlockSize;
						outputCount += transformed;
						inputBufferCount -= inputBlockSize;
					}
					if (outputCount > 0)
					{
						outputCopied =
							Math.Min(outputCount,
							count);
						Array.
							Copy(outputBuffer,
							0, (Array)
							buffer,
							offset,
							outputCopied);
						offset +=
							outputCopied;
						count -= outputCopied;
						total += outputCopied;
						// Output that did not fit moves to the front of outputBuffer; count is now
						// 0, so unless the stream has ended the loop returns below.
						if (outputCopied < outputCount)
						{
							outputBufferCount = outputCount -
								outputCopied;
							Array.Copy(
								outputBuffer,
								outputCopied, outputBuffer, 0,
								outputBufferCount);
						}
					}
					// At end of stream the 0 to one block of held-back bytes go to
					// TransformFinalBlock.
					if (endOfStream)
					{
						byte[] finalBlock =
							transform.TransformFinalBlock(inputBuffer,
							inputOffset,
							inputBufferCount);
						finalCopied =
							Math.Min(finalBlock.
							Length,
							count);
						Array.
							Copy(finalBlock,
							0, (Array)
							buffer,
							offset,
							finalCopied);
						// Final bytes the caller cannot take are appended after any output already
						// waiting in outputBuffer.
						Array.
							Copy(finalBlock,
							finalCopied,
							outputBuffer,
							outputBufferCount,
							(finalBlock.
							Length)
							- finalCopied);
						outputBufferCount +=
							(finalBlock.Length) -
							finalCopied;
						total += finalCopied;
						hasFlushedFinalBlock = true;
						return
							total;
					}
					else
					{
						// Unconsumed input moves to the buffer start so the next stream read
						// appends after it.
						Array.Copy(
							inputBuffer, inputOffset,
							inputBuffer, 0,
							inputBufferCount);
					}
					if (count <= 0)
					{
						return total;
					}
				}
			}
			return total;
		}

		public override
			void
			Write(byte[]
			buffer,
			int offset, int count)
		{
			if (disposed)
			{throw new
					ObjectDisposedException(
					"CryptoStream");
			}
			if (buffer == null)
			{throw new
					ArgumentNullException();
			}
			if (buffer.Length ==
				0)
			{throw new
					ArgumentException(
					"Buffer length must be positive number.",
					"buffer");
			}
			if (offset + count >
				buffer.Length)
			{throw new
					ArgumentException(
					"The sum of offset and count is larger than the buffer length.");
			}
			if (offset < 0)
			{throw new
					ArgumentOutOfRangeException(
					"offset",
					"Offset must be greater than zero.");
			}
			if (count < 0)
			{throw new
					ArgumentOutOfRangeException(
					"count",
					"Count must be greater than zero");
			}
			byte[] output = new byte[transform.OutputBlockSize];
			// The test uses <=, so a write that exactly fills the block is transformed at once,
			// and TransformFinalBlock later gets fewer than a block's worth of bytes. For example,
			// with 16-byte blocks, 10 pending bytes and 30 written: 6 bytes complete one block, 16
			// more form a second, and 8 remain pending.
			while ((writeBuffer.Length -
				writeBufferCount) <= count)
			{
				int needed = writeBuffer.Length -
					writeBufferCount;
				Array.Copy((Array)buffer,
					offset, writeBuffer,
					writeBufferCount, needed);
					int transformed =
					transform.TransformBlock(writeBuffer,
					0,
					(writeBuffer.Length),
					output, 0);
				stream.Write(output,
					0, transformed);
				{
					offset += needed;
					count -= needed;
					writeBufferCount = 0;
				}
			}
			// The tail, shorter than a block, waits for the next Write or FlushFinalBlock.
			Array.Copy((Array)buffer,
				offset, writeBuffer,
				writeBufferCount, count);
			writeBufferCount += count;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposing in Write mode emits the final block unless FlushFinalBlock already
				// did; in Read mode it only marks the stream disposed.
				if (!hasFlushedFinalBlock &&
					mode ==
					TransformMode.Write)
				{
					FlushFinalBlock();
				}
				base.Dispose(disposing);
				disposed = true;
			}
		}

		public void FlushFinalBlock()
		{byte[] finalBlock;

			// The final block may be produced only once per stream.
			if (hasFlushedFinalBlock)
			{throw new
					NotSupportedException(
					"FlushFinalBlock() method was called twice on a CryptoStream. It can only be called once.");
			}
			finalBlock =
				transform.TransformFinalBlock(writeBuffer, 0, writeBufferCount);
			stream.Write(finalBlock, 0,
				finalBlock.Length);
			hasFlushedFinalBlock = true;
		}
		#endregion Methods - Public
		#endregion Methods
	}
}
