using System.IO;

namespace AlsaVia.Net
{
	/// <summary>
	/// Takes a multi-line POP3 reply as it arrives and writes the message to the output without
	/// its dot-stuffing and without the terminating "." line (the unstuffing is NntpDataReader's).
	/// </summary>
	internal class Pop3DataStream
	{
		private readonly NntpDataReader reader;
		private int tail = 0x0d0a;
		private bool finished;

		public Pop3DataStream(Stream output)
		{
			reader = new NntpDataReader(output);
		}

		/// <summary>Bytes written to the output so far.</summary>
		public long BytesWritten
		{
			get { return reader.TotalBytesWrittenToDataStream; }
		}

		/// <summary>The terminating line has been received (or Finish was called).</summary>
		public bool IsComplete
		{
			get { return finished || reader.IsStopped; }
		}

		/// <summary>
		/// The data ends in a terminating line that has begun but not ended ("." or ".CR" at a
		/// line start, held back by the reader).
		/// </summary>
		public bool HasPartialEnding
		{
			get { return !IsComplete && ((tail & 0xffffff) == 0x0d0a2e || tail == 0x0d0a2e0d); }
		}

		/// <summary>
		/// Fed to the reader line by line, so nothing after the terminating line is taken.
		/// </summary>
		public void Write(byte[] buffer, int offset, int count)
		{
			int end = offset + count;
			while (offset < end && !IsComplete)
			{
				int lineEnd = System.Array.IndexOf(buffer, (byte)'\n', offset, end - offset);
				int length = (lineEnd < 0 ? end : lineEnd + 1) - offset;
				reader.Write(buffer, offset, length);
				for (int i = offset; i < offset + length; i++)
				{
					tail = (tail << 8) | buffer[i];
				}
				offset += length;
			}
		}

		/// <summary>
		/// Ends the data where it stands: a partial terminating line held back is dropped.
		/// </summary>
		public void Finish()
		{
			finished = true;
		}
	}
}
