using System;
using System.IO;
using System.IO.Compression;

namespace Streams
{
	/// <summary>
	/// Raw deflate of the SSH "zlib" compression, packet by packet: Transform takes input (Flush
	/// ends the packet with a sync flush), Read hands out the output; State is Open once all output
	/// has been read. .NET's DeflateStream does the work.
	/// </summary>
	internal class DeflateTransform : IStreamTransform
	{
		private readonly MemoryStream output;
		private readonly DeflateStream deflater;
		private int readPosition;

		public DeflateTransform(int level)
		{
			output = new MemoryStream();
			deflater = new DeflateStream(output, level <= 0 ? CompressionLevel.NoCompression : level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal, true);
		}

		public StreamState State
		{
			get { return GetPending() == 0 ? StreamState.Open : StreamState.Closing; }
		}

		public void Transform(byte[] buffer, int offset, int count, TransformFlags flags)
		{
			deflater.Write(buffer, offset, count);
			if ((flags & TransformFlags.Flush) != 0)
				deflater.Flush();
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			int read = Math.Min(count, GetPending());
			Array.Copy(output.GetBuffer(), readPosition, buffer, offset, read);
			readPosition += read;
			if (readPosition == output.Length)
			{
				output.SetLength(0);
				readPosition = 0;
			}
			return read;
		}

		public int GetPending()
		{
			return (int)output.Length - readPosition;
		}
	}

	/// <summary>
	/// Raw inflate of the SSH "zlib" compression: Transform queues a packet's compressed bytes,
	/// Read gives the inflated bytes; State is Open once the queued input is used up and all output
	/// has been read.
	/// </summary>
	internal class InflateTransform : IStreamTransform
	{
		private readonly InputQueue input;
		private readonly DeflateStream inflater;
		private readonly byte[] pending;
		private int pendingOffset;
		private int pendingCount;

		public InflateTransform()
		{
			input = new InputQueue();
			inflater = new DeflateStream(input, CompressionMode.Decompress);
			pending = new byte[4096];
		}

		public StreamState State
		{
			get
			{
				Fill();
				return pendingCount == 0 ? StreamState.Open : StreamState.Closing;
			}
		}

		public void Transform(byte[] buffer, int offset, int count, TransformFlags flags)
		{
			input.Append(buffer, offset, count);
		}

		private void Fill()
		{
			if (pendingCount == 0)
			{
				pendingOffset = 0;
				pendingCount = inflater.Read(pending, 0, pending.Length);
			}
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (count > 0)
			{
				Fill();
				if (pendingCount == 0)
					break;
				int chunk = Math.Min(count, pendingCount);
				Array.Copy(pending, pendingOffset, buffer, offset, chunk);
				pendingOffset += chunk;
				pendingCount -= chunk;
				offset += chunk;
				count -= chunk;
				total += chunk;
			}
			return total;
		}

		public int GetPending()
		{
			return pendingCount;
		}

		/// <summary>The compressed bytes not yet inflated; reads 0 when empty.</summary>
		private class InputQueue : Stream
		{
			private byte[] data = new byte[0];
			private int position;

			public void Append(byte[] buffer, int offset, int count)
			{
				byte[] next = new byte[data.Length - position + count];
				Array.Copy(data, position, next, 0, data.Length - position);
				Array.Copy(buffer, offset, next, data.Length - position, count);
				data = next;
				position = 0;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				int read = Math.Min(count, data.Length - position);
				Array.Copy(data, position, buffer, offset, read);
				position += read;
				return read;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}
	}
}
