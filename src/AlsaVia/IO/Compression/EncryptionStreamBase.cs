/*
 * Produces an encrypted record of header, transformed data and trailer. In write mode it writes
 * encrypted bytes to the inner stream as plain data is written; in read mode it returns them from
 * Read as plain data is pulled from the inner stream. Subclasses supply the header and trailer
 * bytes and transform each chunk in ProcessBlock. A Header, Data, Trailer, Closed state machine
 * decides which part comes next. In write mode the trailer is emitted only when the stream is
 * disposed, since that is the only point where the end of the data is known.
 */
using AlsaVia;
using System;
using System.IO;
using System.Security.Cryptography;
using AlsaVia.IO.Compression.Streams;

namespace AlsaVia.IO.Compression
{
	internal abstract class EncryptionStreamBase : DisposeOnceStream
	{
		private enum StreamState
		{
			Header,
			Data,
			Trailer,
			Closed
		}

		private Stream inner;

		private readonly OpenMode mode;

		private readonly byte[] workBuffer;

		private readonly bool leaveOpen;

		private byte[] header;

		private byte[] trailer;

		private int headerPosition;

		private int trailerPosition;

		private StreamState state;

		/// <summary>
		/// Cleared for the duration of each Write call, so if a Write throws partway, the dispose
		/// path does not append a trailer to incomplete data.
		/// </summary>
		private bool finishOnDispose;

		private bool disposed;

		protected abstract void ProcessBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		protected abstract byte[] GetHeader();

		protected abstract byte[] GetTrailer();

		public EncryptionStreamBase(Stream inner, OpenMode mode, bool leaveOpen)
		{
			if (inner == null)
			{
				throw new ArgumentNullException("inner", "Stream cannot be null.");
			}
			switch (mode)
			{
			default:
				throw Check.Argument.ArgumentOutOfRange("mode", mode, "Specified mode is invalid.");
			case OpenMode.Read:
			case OpenMode.Write:
				this.inner = inner;
				this.mode = mode;
				this.leaveOpen = leaveOpen;
				workBuffer = new byte[512];
				finishOnDispose = true;
				break;
			}
		}

		private int CopyHeader(byte[] buffer, int offset, int count)
		{
			if (header == null)
			{
				header = GetHeader();
			}
			// Copies at most what is left of the header, so a small Read buffer receives it over
			// several calls.
			int num = Math.Min(header.Length - headerPosition, count);
			Array.Copy(header, headerPosition, buffer, offset, num);
			headerPosition += num;
			return num;
		}

		/// <summary>
		/// GetTrailer runs on first use, after all data has passed through ProcessBlock, so a
		/// trailer computed from the data sees every byte.
		/// </summary>
		private int CopyTrailer(byte[] buffer, int offset, int count)
		{
			if (trailer == null)
			{
				trailer = GetTrailer();
			}
			int num = Math.Min(trailer.Length - trailerPosition, count);
			Array.Copy(trailer, trailerPosition, buffer, offset, num);
			trailerPosition += num;
			return num;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (mode != OpenMode.Read)
			{
				throw new NotSupportedException("The stream is not opened for reading.");
			}
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer", "Output buffer cannot be null.");
			}
			if (offset < 0 || offset > buffer.Length)
			{
				throw Check.Argument.ArgumentOutOfRange("offset", offset, "Offset is outside the bounds of an array.");
			}
			if (count < 0 || offset + count > buffer.Length)
			{
				throw new ArgumentException("Count is outside the bounds of an array.", "count");
			}
			if (count == 0)
			{
				return 0;
			}
			int result = 0;
			while (count > 0)
			{
				int num;
				switch (state)
				{
				case StreamState.Header:
					num = CopyHeader(buffer, offset, count);
					offset += num;
					count -= num;
					result += num;
					if (headerPosition == header.Length)
					{
						state = StreamState.Data;
					}
					break;
				case StreamState.Data:
					num = Math.Min(workBuffer.Length, count);
					num = inner.Read(workBuffer, 0, num);
					// A zero-byte read from the inner stream ends the data, and the trailer
					// follows in the same call if space remains.
					if (num > 0)
					{
						ProcessBlock(workBuffer, 0, num, buffer, offset);
						offset += num;
						count -= num;
						result += num;
						break;
					}
					state = StreamState.Trailer;
					break;
				case StreamState.Trailer:
					num = CopyTrailer(buffer, offset, count);
					offset += num;
					count -= num;
					result += num;
					// An empty trailer, as from ZipCryptoEncryptStream, is complete at once and
					// closes the stream without output.
					if (trailerPosition == trailer.Length)
					{
						state = StreamState.Closed;
					}
					break;
				default:
					return result;
				}
			}
			return result;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (mode != OpenMode.Write)
			{
				throw new NotSupportedException("The stream is not opened for writing.");
			}
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer", "Input buffer cannot be null.");
			}
			if (offset < 0 || offset > buffer.Length)
			{
				throw Check.Argument.ArgumentOutOfRange("offset", offset, "Offset is outside the bounds of an array.");
			}
			if (count < 0 || offset + count > buffer.Length)
			{
				throw new ArgumentException("Count is outside the bounds of an array.", "count");
			}
			finishOnDispose = false;
			while (count > 0)
			{
				int num = WriteBlock(buffer, offset, count);
				offset += num;
				count -= num;
			}
			finishOnDispose = true;
		}

		protected int WriteBlock(byte[] buffer, int offset, int count)
		{
			int num = 0;
			switch (state)
			{
			case StreamState.Header:
				// The header is copied into the 512-byte work buffer in one step and the state
				// moves on, so the header must fit in that buffer. It returns 0 because no caller
				// bytes were consumed.
				num = CopyHeader(workBuffer, 0, workBuffer.Length);
				inner.Write(workBuffer, 0, num);
				state = StreamState.Data;
				num = 0;
				break;
			case StreamState.Data:
				// Data is processed in chunks of at most 512 bytes, and Write loops until all
				// caller bytes are consumed.
				num = Math.Min(count, workBuffer.Length);
				ProcessBlock(buffer, offset, num, workBuffer, 0);
				inner.Write(workBuffer, 0, num);
				break;
			case StreamState.Trailer:
				num = CopyTrailer(workBuffer, 0, workBuffer.Length);
				inner.Write(workBuffer, 0, num);
				state = StreamState.Closed;
				break;
			case StreamState.Closed:
				throw new InvalidOperationException("Unable to accept more data because the stream has already been closed.");
			}
			return num;
		}

		public override void Flush()
		{
			if (mode == OpenMode.Write)
			{
				inner.Flush();
			}
		}

		public override bool CanRead
		{
			get
			{
				return mode == OpenMode.Read && inner.CanRead;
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
				return mode == OpenMode.Write && inner.CanWrite;
			}
		}

		public override long Length
		{
			get
			{
				throw new NotSupportedException();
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

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		protected override void DisposeOnce()
		{
			// The disposed flag keeps the trailer from being written twice.
			if (!disposed)
			{
				disposed = true;
				// If the header was never written it is emitted first. The state is then forced to
				// Trailer, so an empty stream still gets both header and trailer.
				if (CanWrite && finishOnDispose)
				{
					if (state == StreamState.Header)
					{
						WriteBlock(workBuffer, 0, 0);
					}
					state = StreamState.Trailer;
					WriteBlock(workBuffer, 0, 0);
				}
				if (leaveOpen)
				{
					inner = Stream.Null;
				}
				else
				{
					inner.Close();
				}
			}
			base.DisposeOnce();
		}
	}
}
