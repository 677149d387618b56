/*
 * Turns a fixed-length encrypted record of header, payload and footer back into plain data. The
 * data is either pulled from the inner stream by Read, or pushed in by Write and forwarded
 * decrypted to the inner stream. A state machine moves through Header, Data, Trailer and Closed.
 * Subclasses supply the header and footer sizes, check them in ReadHeader and ReadFooter, and
 * decrypt payload chunks in DecryptBlock. The remaining field starts as the total encrypted
 * length; once the header is processed it counts only payload bytes still to come, which is how
 * the end of the data and the footer are located.
 */
using AlsaVia;
using AlsaVia.Security;
using System;
using System.IO;
using System.Security.Cryptography;
using AlsaVia.IO.Compression.Streams;

namespace AlsaVia.IO.Compression
{
	internal abstract class DecryptionStreamBase : Stream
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

		/// <summary>
		/// Holds the total encrypted length at first; after the header it holds payload bytes left.
		/// For example, AES-256 with length 128 leaves 128 - 18 - 10 = 100.
		/// </summary>
		private long remaining;

		private byte[] header;

		private byte[] footer;

		/// <summary>
		/// Counts bytes of header or footer collected so far. The Load methods set it to the full
		/// length at once, and the Append methods advance it piece by piece during Write.
		/// </summary>
		private int headerPosition;

		private int footerPosition;

		private StreamState state;

		protected abstract void DecryptBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		protected abstract int HeaderLength { get; }

		protected abstract int FooterLength { get; }

		protected abstract void ReadHeader(byte[] data, int offset, int count);

		protected abstract void ReadFooter(byte[] data, int offset, int count);

		protected DecryptionStreamBase(Stream inner, OpenMode mode, long length, bool leaveOpen)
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
				remaining = length;
				workBuffer = new byte[512];
				break;
			}
		}

		protected void ReadFully(byte[] buffer, int offset, int count)
		{
			// ReadAtLeast with throwOnEndOfStream set to false returns fewer bytes at end of
			// stream instead of throwing, so a truncated record surfaces as a
			// CryptographicException here.
			int num = inner.ReadAtLeast(new Span<byte>(buffer, offset, count), count, false);
			if (num < count)
			{
				throw new CryptographicException("Not enough data within the encrypted stream.");
			}
		}

		private void ProcessHeader()
		{
			ReadHeader(header, 0, header.Length);
			state = StreamState.Data;
		}

		private void ProcessFooter()
		{
			ReadFooter(footer, 0, footer.Length);
			state = StreamState.Closed;
		}

		private void LoadHeader()
		{
			header = new byte[HeaderLength];
			ReadFully(header, 0, header.Length);
			headerPosition = header.Length;
		}

		private void LoadFooter()
		{
			footer = new byte[FooterLength];
			ReadFully(footer, 0, footer.Length);
			footerPosition = footer.Length;
		}

		/// <summary>
		/// Used by Write, where the header may arrive split across calls. It copies at most what is
		/// still missing and returns how many input bytes it took.
		/// </summary>
		private int AppendHeader(byte[] buffer, int offset, int count)
		{
			if (header == null)
			{
				header = new byte[HeaderLength];
			}
			int num = Math.Min(header.Length - headerPosition, count);
			Array.Copy(buffer, offset, header, headerPosition, num);
			headerPosition += num;
			return num;
		}

		private int AppendFooter(byte[] buffer, int offset, int count)
		{
			if (footer == null)
			{
				footer = new byte[FooterLength];
			}
			int num = Math.Min(footer.Length - footerPosition, count);
			Array.Copy(buffer, offset, footer, footerPosition, num);
			footerPosition += num;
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
			int result = 0;
			// ReadBlock returns 0 while it handles the header or footer, so the loop relies on the
			// state reaching Closed, not on a zero count, to stop.
			while (count > 0 && state != StreamState.Closed)
			{
				int num = ReadBlock(buffer, offset, count);
				offset += num;
				count -= num;
				result += num;
			}
			return result;
		}

		protected int ReadBlock(byte[] buffer, int offset, int count)
		{
			int num = 0;
			switch (state)
			{
			case StreamState.Header:
				LoadHeader();
				ProcessHeader();
				// Subtracting both lengths turns remaining into the payload size. When that is
				// zero, the footer is read and checked at once.
				remaining -= HeaderLength + FooterLength;
				if (remaining == 0)
				{
					state = StreamState.Trailer;
					LoadFooter();
					ProcessFooter();
				}
				break;
			case StreamState.Data:
				// Chunks are capped by the 512-byte work buffer and by remaining, so a read never
				// runs into the footer bytes.
				num = (int)Math.Min(Math.Min(count, workBuffer.Length), remaining);
				num = inner.Read(workBuffer, 0, num);
				if (num <= 0)
				{
					throw new CryptographicException("Not enough data within the encrypted stream.");
				}
				DecryptBlock(workBuffer, 0, num, buffer, offset);
				remaining -= num;
				if (remaining == 0)
				{
					state = StreamState.Trailer;
					LoadFooter();
					// The footer is verified as soon as the last payload byte arrives, so the
					// final Read that returns data is also the one that throws on a bad footer.
					ProcessFooter();
				}
				break;
			case StreamState.Trailer:
				LoadFooter();
				ProcessFooter();
				break;
			}
			return num;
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
			if (count == 0)
			{
				return;
			}

			int num = 0;
			while (count > 0)
			{
				switch (state)
				{
				case StreamState.Header:
					num = AppendHeader(buffer, offset, count);
					offset += num;
					count -= num;
					if (headerPosition == header.Length)
					{
						ProcessHeader();
						remaining -= HeaderLength + FooterLength;
					}
					// This is true only after the header has been processed. Before that,
					// remaining still holds the full length, which includes the header.
					if (remaining == 0)
					{
						state = StreamState.Trailer;
					}
					break;
				case StreamState.Data:
					num = (int)Math.Min(Math.Min(count, workBuffer.Length), remaining);
					// Decrypts directly from the caller's buffer into the work buffer, then writes
					// the plain bytes to the inner stream.
					DecryptBlock(buffer, offset, num, workBuffer, 0);
					offset += num;
					count -= num;
					remaining -= num;
					inner.Write(workBuffer, 0, num);
					if (remaining == 0)
					{
						state = StreamState.Trailer;
					}
					break;
				case StreamState.Trailer:
					num = AppendFooter(buffer, offset, count);
					count -= num;
					if (footerPosition == footer.Length)
					{
						ProcessFooter();
					}
					break;
				case StreamState.Closed:
					// The record length is fixed, so bytes beyond the footer are rejected.
					throw new InvalidOperationException("Unable to accept more data because the encrypted data has already ended.");
				}
			}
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

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (leaveOpen)
				{
					// With leaveOpen, the caller's stream is kept open and swapped for Stream.Null
					// so later calls cannot reach it.
					inner = Stream.Null;
				}
				else
				{
					inner.Close();
				}
			}
		}
	}
}
