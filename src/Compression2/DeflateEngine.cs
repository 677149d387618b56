using System;
using Org.BouncyCastle.Utilities.Zlib;

namespace Compression2
{
	/// <summary>
	/// The raw deflate engine under EncodingCodec (which adds the zlib header and Adler-32
	/// trailer), over the zlib port that the BouncyCastle package carries: SetInput takes a block,
	/// Process drains the compressed output; State is Start (wants input), Middle (has output) or
	/// End (finished).
	/// </summary>
	internal class DeflateEngine
	{
		private readonly ZStream stream = new ZStream();
		private readonly int level;
		private readonly int windowBits;
		private CodecState state = CodecState.Start;
		private bool finishing;
		private int flush;

		public DeflateEngine(bool useLargeWindow, int level, int bufferSize, int memoryLevel)
		{
			this.level = level;
			this.windowBits = 15;
			stream.deflateInit(level, windowBits, true);
		}

		public CodecState State
		{
			get { return state; }
		}

		/// <summary>Takes the next input block; any mode other than None ends the stream after it.</summary>
		public void SetInput(byte[] input, int offset, int count, CodecMode mode)
		{
			stream.next_in = input;
			stream.next_in_index = offset;
			stream.avail_in = count;
			finishing = mode != CodecMode.None;
			flush = finishing ? JZlib.Z_FINISH : JZlib.Z_NO_FLUSH;
			state = CodecState.Middle;
		}

		/// <summary>Writes compressed bytes into output; returns how many.</summary>
		public int Process(byte[] output, int offset, int count)
		{
			stream.next_out = output;
			stream.next_out_index = offset;
			stream.avail_out = count;
			int result = stream.deflate(flush);
			int written = count - stream.avail_out;
			if (result == JZlib.Z_STREAM_END)
				state = CodecState.End;
			else if (result != JZlib.Z_OK && result != JZlib.Z_BUF_ERROR)
				throw new InvalidOperationException("Deflate failed: " + stream.msg);
			else if (stream.avail_out > 0 && stream.avail_in == 0 && !finishing)
				state = CodecState.Start;
			return written;
		}

		/// <summary>Ends a finished stream and readies the engine for the next; returns the bytes it produced.</summary>
		public int Finish()
		{
			int total = (int)stream.total_out;
			stream.deflateEnd();
			stream.deflateInit(level, windowBits, true);
			state = CodecState.Start;
			return total;
		}
	}

	/// <summary>
	/// Decompresses a zlib stream (MODE Z downloads): TransformBlock takes compressed input,
	/// GetOutputSize writes decompressed bytes while State is Middle.
	/// </summary>
	internal class DecodingCodec : ICodec
	{
		private readonly ZStream stream = new ZStream();
		private CodecState state = CodecState.Start;

		public DecodingCodec()
		{
			stream.inflateInit();
		}

		public CodecState State
		{
			get { return state; }
		}

		public void TransformBlock(byte[] buffer, int offset, int count, CodecMode mode)
		{
			if (state != CodecState.Start)
				throw new InvalidOperationException("Input can be given only when the codec wants it.");
			stream.next_in = buffer;
			stream.next_in_index = offset;
			stream.avail_in = count;
			state = CodecState.Middle;
		}

		public int GetOutputSize(byte[] buffer, int offset, int count)
		{
			stream.next_out = buffer;
			stream.next_out_index = offset;
			stream.avail_out = count;
			int result = stream.inflate(JZlib.Z_NO_FLUSH);
			int written = count - stream.avail_out;
			if (result == JZlib.Z_STREAM_END)
				state = CodecState.End;
			else if (result != JZlib.Z_OK && result != JZlib.Z_BUF_ERROR)
				throw new InvalidOperationException("Inflate failed: " + stream.msg);
			else if (stream.avail_in == 0 && stream.avail_out > 0)
				state = CodecState.Start;
			return written;
		}

		public int GetBlockSize()
		{
			return (int)stream.total_out;
		}
	}

	/// <summary>The Adler-32 checksum (RFC 1950) of the zlib trailer.</summary>
	internal static class Adler32Checksum
	{
		public static uint Update(uint adler, byte[] buffer, int offset, int count)
		{
			uint a = adler & 0xFFFF, b = adler >> 16;
			for (int i = 0; i < count; i++)
			{
				a = (a + buffer[offset + i]) % 65521;
				b = (b + a) % 65521;
			}
			return (b << 16) | a;
		}
	}
}
