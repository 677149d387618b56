using System.IO;
using AlsaVia.Mime.Util;


namespace AlsaVia.Net
{
	/// <summary>
	/// Writes received data lines to a stream, removing dot-stuffing and detecting the terminating line.
	/// </summary>
	internal class NntpDataReader : LineSplittingStream
	{
		private readonly Stream stream;
		private long size;

		private bool stop;
		private bool dataAfterStop;
		private bool splitOnCarriageReturn;

		/// <summary>
		/// Gets or sets the value indicating whether lines should also be split at carriage return characters.
		/// </summary>
		public bool SplitOnCarriageReturn
		{
			get { return this.splitOnCarriageReturn; }
			set { this.splitOnCarriageReturn = value; }
		}

		private bool wasCompleteLineWrite = true;

		/// <summary>
		/// Initializes a new instance writing to the specified stream.
		/// </summary>
		public NntpDataReader(Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// Gets the number of bytes written to underlying stream.
		/// </summary>
		/// <value>The number of bytes written to underlying stream.</value>
		public long TotalBytesWrittenToDataStream
		{
			get { return this.size; }
		}

		/// <summary>
		/// Gets the value indicating whether the terminating line has been received.
		/// </summary>
		public bool IsStopped
		{
			get { return this.stop; }
		}

		/// <summary>
		/// Gets the value indicating whether data was received after the terminating line.
		/// </summary>
		public bool HasDataAfterStop
		{
			get { return this.dataAfterStop; }
		}

		/// <summary>
		/// Closes the current stream and releases any resources associated with the current stream.
		/// </summary>
		public override void Close()
		{
			base.Close();
			this.stream.Close();
		}

		/// <summary>
		/// Clears the flag indicating that the terminating line has been received.
		/// </summary>
		public void ResetStop()
		{
			this.stop = false;
		}

		/// <summary>
		/// Writes a received line to the underlying stream.
		/// </summary>
		protected override void ProcessLine(byte[] buffer, int offset, int count, bool endsWithEol)
		{
			if (this.stop)
			{
				this.dataAfterStop = true;
			}

			// Each carriage-return-terminated segment is passed recursively as a complete line,
			// and the CR itself is dropped. For example, "ab\rcd" writes "ab" plus CRLF, then "cd"
			// is handled with the caller's endsWithEol.
			if (this.splitOnCarriageReturn)
			{
				for (int i = 0; i < count; i++)
				{
					if (buffer[offset + i] == '\r')
					{
						ProcessLine(buffer, offset, i, true);
						i++;

						offset += i;
						count -= i;

						if (count == 0)
						{
							return;
						}

						i = -1;
						continue;
					}
				}
			}

			// A leading dot matters only at the start of a line, meaning the previous write ended
			// with an end of line. A line holding just "." marks the end of the data. A line such
			// as "..x" is written as ".x".
			if (this.wasCompleteLineWrite && count > 0 && buffer[offset] == '.')
			{
				if (count == 1)
				{
					this.stop = true;
					// Each new terminating line clears the after-stop flag, so it reports only
					// data that follows the latest terminator.
					this.dataAfterStop = false;
					this.wasCompleteLineWrite = endsWithEol;
					return;
				}

				offset++;
				count--;
			}

			// Recorded so that the next call knows whether its data begins a new line.
			this.wasCompleteLineWrite = endsWithEol;

			this.stream.Write(buffer, offset, count);
			this.size += count;

			// Line endings are written as CRLF whatever the input used, and the two bytes are
			// counted in the total size.
			if (endsWithEol)
			{
				this.stream.WriteByte((byte)'\r');
				this.stream.WriteByte((byte)'\n');
				this.size += 2;
			}
		}
	}
}
