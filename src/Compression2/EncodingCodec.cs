/*
 * Compresses data into the zlib format: an optional two-byte header, the deflate output of
 * DeflateEngine, and an optional big-endian Adler-32 checksum of all input. Callers pass input
 * with TransformBlock while State is Start, call GetOutputSize repeatedly while State is Middle to
 * drain output, and call GetBlockSize once State is End to reset for the next stream. Header or
 * checksum bytes that do not fit the output buffer are kept as pending and written first on the
 * next call.
 */
using System;
using System.Runtime.ExceptionServices;
using AlsaVia;

namespace Compression2
{
	internal class EncodingCodec : ICodec
	{
		private enum WriteState
		{
			WriteHeader,
			Compressing,
			WriteChecksum
		}

		private readonly DeflateEngine deflater;

		private readonly int level;

		private readonly bool writeHeader;

		private readonly bool computeChecksum;

		private int outputCount;

		/// <summary>
		/// Running Adler-32 of all input since the last reset. 1 is its starting value.
		/// </summary>
		private uint adler = 1u;

		/// <summary>
		/// Header or checksum bytes that did not fit: the low pendingBytes bytes of pendingValue,
		/// still to be written high byte first.
		/// </summary>
		private uint pendingValue;

		private int pendingBytes;

		private CodecState state = CodecState.Start;

		private EncodingCodec.WriteState writeState;

		private bool useLargeWindow;

		private bool checksumWritten;

		public EncodingCodec() : this(false, 6, 49152, true, true)
		{
		}

		public EncodingCodec(int level) : this(false, level, 49152, true, true)
		{
		}

		public EncodingCodec(bool useLargeWindow, int level, int bufferSize, bool writeHeader, bool computeChecksum)
		{
			this.level = level;
			this.deflater = new DeflateEngine(useLargeWindow, level, bufferSize, 9);
			this.writeHeader = writeHeader;
			this.computeChecksum = computeChecksum;
			this.writeState = (writeHeader ? EncodingCodec.WriteState.WriteHeader : EncodingCodec.WriteState.Compressing);
			this.useLargeWindow = useLargeWindow;
		}

		public CodecState State
		{
			get
			{
				return this.state;
			}
		}

		/// <summary>
		/// The checksum is updated over the input before the deflater sees it, and afterwards State
		/// follows the deflater's state.
		/// </summary>
		public void TransformBlock(byte[] input, int offset, int count, CodecMode mode)
		{
			if (this.state != CodecState.Start)
			{
				throw new InvalidOperationException("SetInput method can be called only when State is CompressorState.NewInput.");
			}
			if (input == null)
			{
				throw new ArgumentNullException("input", "Input buffer cannot be null.");
			}
			if (offset < 0)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("offset", offset, "Offset is negative.");
			}
			if (count < 0)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("count", count, "Count is negative.");
			}
			if (offset + count > input.Length)
			{
				throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			if (this.computeChecksum)
			{
				this.adler = Adler32Checksum.Update(this.adler, input, offset, count);
			}
			this.deflater.SetInput(input, offset, count, mode);
			this.state = this.deflater.State;
		}

		public int GetOutputSize(byte[] output, int offset, int count)
		{
			if (this.state != CodecState.Middle)
			{
				throw new InvalidOperationException("Process method can be called only when State is CompressorState.MoreOutput.");
			}
			if (output == null)
			{
				throw new ArgumentNullException("output", "Output buffer cannot be null.");
			}
			if (offset < 0)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("offset", offset, "Offset is negative.");
			}
			if (count < 0)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("count", count, "Count is negative.");
			}
			if (offset + count > output.Length)
			{
				throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			this.outputCount = 0;
			// Bytes left over from a header or checksum must be written before anything else to
			// keep the stream in order.
			if (this.pendingBytes > 0)
			{
				int pending = this.pendingBytes;
				this.pendingBytes = 0;
				this.WriteBigEndian(this.pendingValue, pending, output, ref offset, ref count);
			}
			while (count > 0)
			{
				switch (this.writeState)
				{
				case EncodingCodec.WriteState.WriteHeader:
				{
					// First header byte: compression method 8 in the low four bits and window size
					// minus 8 in the high four. With the normal window this gives 7 << 4 | 8 =
					// 120.
					int num = ((!this.useLargeWindow) ? 15 : 16) - 8;
					int num2 = num << 4 | 8;
					int num3;
					// Level hint: below 2 gives 0, exactly 6 gives 2, other levels under 9 give 1,
					// and 9 or above gives 3.
					if (this.level < 2)
					{
						num3 = 0;
					}
					else if (this.level == 6)
					{
						num3 = 2;
					}
					else if (this.level < 9)
					{
						num3 = 1;
					}
					else
					{
						num3 = 3;
					}
					int num4 = num3 << 6 | 0;
					int num5 = num2 << 8 | num4;
					// The second byte is adjusted so that the 16-bit header is a multiple of 31.
					// Its low five bits are still zero, so OR adds the needed amount. For level 6:
					// 120 << 8 | 128 = 30848, remainder 3, add 28, giving 30876.
					int num6 = num5 % 31;
					if (num6 > 0)
					{
						num5 |= 31 - num6;
					}
					// The state moves on before writing, so if only part of the header fits, the
					// pending path finishes it and compression follows.
					this.writeState = EncodingCodec.WriteState.Compressing;
					this.WriteBigEndian((uint)num5, 2, output, ref offset, ref count);
					break;
				}
				case EncodingCodec.WriteState.Compressing:
				{
					int num7 = this.deflater.Process(output, offset, count);
					this.outputCount += num7;
					// Returns after each deflater step unless deflate has ended and a checksum is
					// due. In that case the remaining space goes to the checksum.
					if (this.deflater.State != CodecState.End || !this.computeChecksum)
					{
						this.state = this.deflater.State;
						return this.outputCount;
					}
					offset += num7;
					count -= num7;
					this.writeState = EncodingCodec.WriteState.WriteChecksum;
					break;
				}
				case EncodingCodec.WriteState.WriteChecksum:
					// Set when the checksum was only partly written. By now the pending path has
					// finished it, so the stream can end.
					if (this.checksumWritten)
					{
						this.checksumWritten = false;
						this.state = CodecState.End;
						return this.outputCount;
					}
					if (this.WriteBigEndian(this.adler, 4, output, ref offset, ref count))
					{
						this.state = CodecState.End;
						return this.outputCount;
					}
					this.checksumWritten = true;
					break;
				}
			}
			this.state = CodecState.Middle;
			return this.outputCount;
		}

		private bool WriteBigEndian(uint value, int byteCount, byte[] output, ref int offset, ref int count)
		{
			// Shift of the highest byte to write: for 4 bytes it starts at 24 and goes down by 8.
			int num = byteCount - 1 << 3;
			while (byteCount > 0)
			{
				if (count <= 0)
				{
					break;
				}
				output[offset++] = (byte)(value >> num);
				byteCount--;
				count--;
				this.outputCount++;
				num -= 8;
			}
			// Out of space: the rest is saved for the next GetOutputSize call, and the state is
			// set to Middle so that the caller asks for more.
			if (byteCount > 0)
			{
				this.pendingValue = value;
				this.pendingBytes = byteCount;
				this.state = CodecState.Middle;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Resets the checksum, header step and codec state for a new stream, then returns what the
		/// deflater's Finish returns.
		/// </summary>
		public int GetBlockSize()
		{
			if (this.state != CodecState.End)
			{
				throw new InvalidOperationException("Finish method can be called only when State is CompressorState.Finish.");
			}
			this.adler = 1u;
			this.writeState = (this.writeHeader ? EncodingCodec.WriteState.WriteHeader : EncodingCodec.WriteState.Compressing);
			this.state = CodecState.Start;
			return this.deflater.Finish();
		}
	}
}
