/*
 * Decrypts a length-bounded encrypted block laid out as a fixed-size header, a body and a
 * fixed-size footer. Subclasses supply the sizes, the header and footer checks, and the body
 * transform. A private phase moves from Header to Body to Footer to Ended. In Read mode the
 * encrypted data comes from the inner stream and transformed body bytes go to the caller. In Write
 * mode the caller supplies the encrypted data; header and footer bytes are buffered for the
 * subclass, and only transformed body bytes are written to the inner stream. Body data moves in
 * steps of at most 512 bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using AlsaVia;
using AlsaVia.Compression;
using StreamUtilities;

namespace CompressionStreams {
	internal abstract class EncryptionStreamBase : Stream {
		private enum StreamPhase {
			Header,
			Body,
			Footer,
			Ended
		}
		private Stream innerStream;
		private readonly OpenMode mode;
		private readonly byte[] transferBuffer;
		private readonly bool leaveOpen;
		/// <summary>
		/// Starts as the total encrypted length, header and footer included. Once the header is
		/// processed it is reduced by both sizes and from then on counts the body bytes still to
		/// transform.
		/// </summary>
		private long remaining;
		private byte[] header;
		private byte[] footer;
		/// <summary>
		/// Bytes buffered into header so far in Write mode; reaching header.Length completes the
		/// header.
		/// </summary>
		private int headerLength;
		private int footerLength;
		private StreamPhase phase;
		protected abstract void TransformData(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);
		protected abstract int HeaderSize {
			get;
		}
		protected abstract int FooterSize {
			get;
		}
		protected abstract void ProcessHeader(byte[] data, int offset, int count);
		protected abstract void ProcessFooter(byte[] data, int offset, int count);
		protected EncryptionStreamBase(Stream inner, OpenMode mode, long length, bool leaveOpen) {
			if(inner == null) {
				throw new ArgumentNullException("inner", "Stream cannot be null.");
			}
			switch(mode) {
			case OpenMode.Read:
			case OpenMode.Write:
				this.innerStream = inner;
				this.mode = mode;
				this.leaveOpen = leaveOpen;
				this.remaining = length;
				this.transferBuffer = new byte[512];
				return;
			default:
				throw ExceptionFactory.CreateArgumentOutOfRange("mode", mode, "Specified mode is invalid.");
			}
		}
		/// <summary>
		/// Throws CryptographicException when the inner stream ends before count bytes arrive, so a
		/// truncated header or footer is never handed to the subclass.
		/// </summary>
		protected void ReadExactly(byte[] data, int offset, int count) {
			int num = StreamHelper.ReadFully(this.innerStream, data, offset, count);
			if(num < count) {
				throw new CryptographicException("Not enough data within the encrypted stream.");
			}
		}
		private void CompleteHeader() {
			this.ProcessHeader(this.header, 0, this.header.Length);
			this.phase = StreamPhase.Body;
		}
		private void CompleteFooter() {
			this.ProcessFooter(this.footer, 0, this.footer.Length);
			this.phase = StreamPhase.Ended;
		}
		private void ReadHeader() {
			this.header = new byte[this.HeaderSize];
			this.ReadExactly(this.header, 0, this.header.Length);
			this.headerLength = this.header.Length;
		}
		private void ReadFooter() {
			this.footer = new byte[this.FooterSize];
			this.ReadExactly(this.footer, 0, this.footer.Length);
			this.footerLength = this.footer.Length;
		}
		/// <summary>
		/// Copies only as many bytes as the header still lacks and returns that count, so the rest
		/// of the caller's data carries on to the body. For example, with an 18-byte header already
		/// holding 10 bytes and 100 bytes offered, 8 are copied.
		/// </summary>
		private int BufferHeader(byte[] data, int offset, int count) {
			if(this.header == null) {
				this.header = new byte[this.HeaderSize];
			}
			int num = Math.Min(this.header.Length - this.headerLength, count);
			Array.Copy(data, offset, this.header, this.headerLength, num);
			this.headerLength += num;
			return num;
		}
		private int BufferFooter(byte[] data, int offset, int count) {
			if(this.footer == null) {
				this.footer = new byte[this.FooterSize];
			}
			int num = Math.Min(this.footer.Length - this.footerLength, count);
			Array.Copy(data, offset, this.footer, this.footerLength, num);
			this.footerLength += num;
			return num;
		}
		public override int Read(byte[] buffer, int offset, int count) {
			if(this.mode != OpenMode.Read) {
				throw new NotSupportedException("The stream is not opened for reading.");
			}
			if(buffer == null) {
				throw new ArgumentNullException("buffer", "Output buffer cannot be null.");
			}
			if(offset < 0 || offset > buffer.Length) {
				throw ExceptionFactory.CreateArgumentOutOfRange("offset", offset, "Offset is outside the bounds of an array.");
			}
			if(count < 0 || offset + count > buffer.Length) {
				throw new ArgumentException("Count is outside the bounds of an array.", "count");
			}
			int num = 0;
			// ReadDecrypted returns 0 while handling the header or footer, so the loop keeps going
			// until the range is filled with body bytes or the footer has been checked.
			while(count > 0 && this.phase != StreamPhase.Ended) {
				int num2 = this.ReadDecrypted(buffer, offset, count);
				offset += num2;
				count -= num2;
				num += num2;
			}
			return num;
		}
		protected int ReadDecrypted(byte[] output, int offset, int count) {
			int num = 0;
			switch(this.phase) {
			case StreamPhase.Header:
				this.ReadHeader();
				this.CompleteHeader();
				// Example: a 1028-byte input with an 18-byte header and a 10-byte footer leaves
				// 1000 body bytes.
				this.remaining -= (long)(this.HeaderSize + this.FooterSize);
				// An empty body goes straight to reading and checking the footer in the same call.
				if(this.remaining != 0L) {
					break;
				}
				this.phase = StreamPhase.Footer;
				this.ReadFooter();
				this.CompleteFooter();
				break;
			case StreamPhase.Body:
				// Limited by the caller's count, the 512-byte buffer and the body bytes left, so a
				// read never takes footer bytes as body.
				num = (int)Math.Min((long)Math.Min(count, this.transferBuffer.Length), this.remaining);
				num = this.innerStream.Read(this.transferBuffer, 0, num);
				// The inner stream may return fewer bytes than asked; only zero, meaning it ended
				// inside the body, is an error.
				if(num <= 0) {
					throw new CryptographicException("Not enough data within the encrypted stream.");
				}
				this.TransformData(this.transferBuffer, 0, num, output, offset);
				this.remaining -= (long)num;
				// The footer is read and checked as soon as the last body byte is transformed, so
				// a bad footer fails the same read that returns the end of the body.
				if(this.remaining == 0L) {
					this.phase = StreamPhase.Footer;
					this.ReadFooter();
					this.CompleteFooter();
				}
				break;
			case StreamPhase.Footer:
				this.ReadFooter();
				this.CompleteFooter();
				break;
			}
			return num;
		}
		public override void Write(byte[] buffer, int offset, int count) {
			if(this.mode != OpenMode.Write) {
				throw new NotSupportedException("The stream is not opened for writing.");
			}
			if(buffer == null) {
				throw new ArgumentNullException("buffer", "Input buffer cannot be null.");
			}
			if(offset < 0 || offset > buffer.Length) {
				throw ExceptionFactory.CreateArgumentOutOfRange("offset", offset, "Offset is outside the bounds of an array.");
			}
			if(count < 0 || offset + count > buffer.Length) {
				throw new ArgumentException("Count is outside the bounds of an array.", "count");
			}
			if(count == 0) {
				return;
			}
			while(count > 0) {
				switch(this.phase) {
				case StreamPhase.Header:
				{
					int num = this.BufferHeader(buffer, offset, count);
					offset += num;
					count -= num;
					if(this.headerLength == this.header.Length) {
						this.CompleteHeader();
						this.remaining -= (long)(this.HeaderSize + this.FooterSize);
					}
					// Becomes true once the header is complete and leaves no body bytes, so the
					// next bytes go to the footer.
					if(this.remaining == 0L) {
						this.phase = StreamPhase.Footer;
					}
					break;
				}
				case StreamPhase.Body:
				{
					int num = (int)Math.Min((long)Math.Min(count, this.transferBuffer.Length), this.remaining);
					// The caller's encrypted bytes are transformed into the transfer buffer, and
					// only the transformed result reaches the inner stream.
					this.TransformData(buffer, offset, num, this.transferBuffer, 0);
					offset += num;
					count -= num;
					this.remaining -= (long)num;
					this.innerStream.Write(this.transferBuffer, 0, num);
					if(this.remaining == 0L) {
						this.phase = StreamPhase.Footer;
					}
					break;
				}
				case StreamPhase.Footer:
				{
					int num = this.BufferFooter(buffer, offset, count);
					count -= num;
					// With a zero-size footer this completes at once, so any byte written past the
					// body reaches the Ended case and throws.
					if(this.footerLength == this.footer.Length) {
						this.CompleteFooter();
					}
					break;
				}
				case StreamPhase.Ended:
					throw new InvalidOperationException("Unable to accept more data because the encrypted data has already ended.");
				}
			}
		}
		public override void Flush() {
			if(this.mode == OpenMode.Write) {
				this.innerStream.Flush();
			}
		}
		public override bool CanRead {
			get {
				return this.mode == OpenMode.Read && this.innerStream.CanRead;
			}
		}
		public override bool CanSeek {
			get {
				return false;
			}
		}
		public override bool CanWrite {
			get {
				return this.mode == OpenMode.Write && this.innerStream.CanWrite;
			}
		}
		public override long Length {
			get {
				throw new NotSupportedException();
			}
		}
		public override long Position {
			get {
				throw new NotSupportedException();
			}
			set {
				throw new NotSupportedException();
			}
		}
		public override long Seek(long offset, SeekOrigin origin) {
			throw new NotSupportedException();
		}
		public override void SetLength(long value) {
			throw new NotSupportedException();
		}
		/// <summary>
		/// Dispose does not require the Ended phase; it only closes the inner stream or, with
		/// leaveOpen, replaces it with NullStream.Instance.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(this.leaveOpen) {
					this.innerStream = NullStream.Instance;
					return;
				}
				this.innerStream.Close();
			}
		}
	}
}
