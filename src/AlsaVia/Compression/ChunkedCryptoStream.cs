/*
 * Turns an encrypted record made of a fixed-size header, a body and a fixed-size footer into
 * transformed body bytes; subclasses supply the header check, the body transform and the footer
 * check. A single state field moves Start, Body, Trailer, Finished and serves both directions. In
 * read mode the record is pulled from the inner stream and Read returns transformed body bytes. In
 * write mode the record is pushed through Write, where the header and footer are only buffered and
 * checked and the transformed body goes to the inner stream. A remaining counter, set from the
 * total record length, tells when the body ends and the footer is due.
 */
namespace AlsaVia.Compression
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    using AlsaVia.Security;

    internal abstract class ChunkedCryptoStream : Stream
    {
        private Stream innerStream;
        private readonly OpenMode mode;
        private readonly byte[] dataBuffer;
        private readonly bool leaveOpen;

        /// <summary>
        /// Starts as the whole record length; once the header is processed, the header and footer
        /// sizes are subtracted, so it then counts body bytes still due. Example: length 100 with a
        /// 10-byte header and a 10-byte footer leaves 80 body bytes.
        /// </summary>
        private long remaining;
        private byte[] header;
        private byte[] footer;
        /// <summary>
        /// Number of header bytes gathered so far; in write mode the header can arrive across
        /// several Write calls.
        /// </summary>
        private int headerLength;
        private int footerLength;
        private ChunkState state;

        protected abstract void Transform(byte[] buffer, int offset, int count, byte[] output, int outputOffset);
        protected abstract int HeaderSize { get; }

        protected abstract int FooterSize { get; }

        protected abstract void ProcessHeader(byte[] buffer, int offset, int count);

        protected abstract void VerifyFooter(byte[] buffer, int offset, int count);

        protected ChunkedCryptoStream(Stream inner, OpenMode mode, long length, bool leaveOpen)
        {
            if (inner == null)
            {
                throw new ArgumentNullException("inner", "Stream cannot be null.");
            }
            switch (mode)
            {
                case OpenMode.Read:
                case OpenMode.Write:
                    break;
                default:
                    throw ArgumentChecks.smethod_1("mode", mode, "Specified mode is invalid.");
            }
            this.innerStream = inner;
            this.mode = mode;
            this.leaveOpen = leaveOpen;
            this.remaining = length;
            // Body bytes pass through this 512-byte buffer, which caps the size of each chunk read
            // or written.
            this.dataBuffer = new byte[512];
        }

        /// <summary>
        /// Throws when the helper returns fewer than count bytes, so a truncated header or footer
        /// surfaces as a CryptographicException.
        /// </summary>
        protected void ReadExact(byte[] buffer, int offset, int count)
        {
            if (StreamUtil.smethod_0(this.innerStream, buffer, offset, count) < count)
            {
                throw new CryptographicException("Not enough data within the encrypted stream.");
            }
        }

        /// <summary>
        /// Header processing sets up the subclass state that Transform depends on, so the Body
        /// state is entered only after it succeeds; if it throws, the state stays Start.
        /// </summary>
        private void CompleteHeader()
        {
            this.ProcessHeader(this.header, 0, this.header.Length);
            this.state = ChunkState.Body;
        }

        private void CompleteFooter()
        {
            this.VerifyFooter(this.footer, 0, this.footer.Length);
            this.state = ChunkState.Finished;
        }

        private void ReadHeader()
        {
            this.header = new byte[this.HeaderSize];
            this.ReadExact(this.header, 0, this.header.Length);
            this.headerLength = this.header.Length;
        }

        private void ReadFooter()
        {
            this.footer = new byte[this.FooterSize];
            this.ReadExact(this.footer, 0, this.footer.Length);
            this.footerLength = this.footer.Length;
        }

        /// <summary>
        /// Copies no more than the bytes still missing from the header and returns how many it
        /// took, so the caller can step past them and leave the rest of the input for the body.
        /// </summary>
        private int BufferHeader(byte[] buffer, int offset, int count)
        {
            if (this.header == null)
            {
                this.header = new byte[this.HeaderSize];
            }

            int num = Math.Min(header.Length - this.headerLength, count);
            Array.Copy(buffer, offset, this.header, this.headerLength, num);
            this.headerLength += num;
            return num;
        }

        private int BufferFooter(byte[] buffer, int offset, int count)
        {
            if (this.footer == null)
            {
                this.footer = new byte[this.FooterSize];
            }

            int num = Math.Min(footer.Length - this.footerLength, count);
            Array.Copy(buffer, offset, this.footer, this.footerLength, num);
            this.footerLength += num;
            return num;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (this.mode != OpenMode.Read)
            {
                throw new NotSupportedException("The stream is not opened for reading.");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "Output buffer cannot be null.");
            }
            if (offset < 0 || offset > buffer.Length)
            {
                throw ArgumentChecks.smethod_1("offset", offset, "Offset is outside the bounds of an array.");
            }
            if (count < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentException("Count is outside the bounds of an array.", "count");
            }

            int num_result = 0;
            // The loop stops once the footer is verified, so a read near the end returns fewer
            // bytes than asked for, and 0 once the stream is finished.
            while (count > 0 && this.state != ChunkState.Finished)
            {
                int num = this.ReadDecrypted(buffer, offset, count);
                offset += num;
                count -= num;
                num_result += num;
            }

            return num_result;
        }

        /// <summary>
        /// Advances the state machine by one step and returns how many body bytes were placed in
        /// buffer; the Start and Trailer steps consume only header or footer bytes and return 0.
        /// </summary>
        protected int ReadDecrypted(byte[] buffer, int offset, int count)
        {
            int num = 0;
            switch (this.state)
            {
                case ChunkState.Start:
                    this.ReadHeader();
                    this.CompleteHeader();
                    // From here on remaining counts body bytes only.
                    this.remaining -= (long)(this.HeaderSize + this.FooterSize);
                    // An empty body goes straight to reading and checking the footer.
                    if (this.remaining == 0)
                    {
                        this.state = ChunkState.Trailer;
                        this.ReadFooter();
                        this.CompleteFooter();
                    }
                    break;
                case ChunkState.Body:
                    // Asks for no more than the caller wants, the buffer holds and the body has
                    // left; the inner stream may still return fewer.
                    num = (int)Math.Min(Math.Min(count, dataBuffer.Length), this.remaining);
                    num = this.innerStream.Read(dataBuffer, 0, num);
                    // A zero-byte read while body bytes are still due means the record is
                    // truncated.
                    if (num <= 0)
                    {
                        throw new CryptographicException("Not enough data within the encrypted stream.");
                    }
                    // Transforms from the internal buffer straight into the caller's buffer at
                    // offset.
                    this.Transform(this.dataBuffer, 0, num, buffer, offset);
                    this.remaining -= num;
                    // The footer is read and checked in the same call that consumes the last body
                    // byte, so that read throws if the footer check fails.
                    if (this.remaining == 0)
                    {
                        this.state = ChunkState.Trailer;
                        this.ReadFooter();
                        this.CompleteFooter();
                    }
                    break;
                // Reached only when an earlier footer read or check threw after the state became
                // Trailer; the footer is then read again from the inner stream.
                case ChunkState.Trailer:
                    this.ReadFooter();
                    this.CompleteFooter();
                    break;
            }

            return num;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (this.mode != OpenMode.Write)
            {
                throw new NotSupportedException("The stream is not opened for writing.");
            }
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "Input buffer cannot be null.");
            }
            if (offset < 0 || offset > buffer.Length)
            {
                throw ArgumentChecks.smethod_1("offset", offset, "Offset is outside the bounds of an array.");
            }
            if (count < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentException("Count is outside the bounds of an array.", "count");
            }

            if (count == 0)
            {
                return;
            }

            while (count > 0)
            {
                switch (this.state)
                {
                    case ChunkState.Start:
                        {
                            int num = this.BufferHeader(buffer, offset, count);
                            offset += num;
                            count -= num;

                            // Header bytes are buffered and never forwarded to the inner stream;
                            // processing waits until all HeaderSize bytes have arrived.
                            if (this.headerLength == this.header.Length)
                            {
                                this.CompleteHeader();
                                this.remaining -= this.HeaderSize + this.FooterSize;
                            }

                            // This check also runs while the header is still incomplete; remaining
                            // then still holds the full length, which the subclass constructors
                            // keep above zero.
                            if (this.remaining == 0)
                            {
                                this.state = ChunkState.Trailer;
                            }
                            break;
                        }
                    case ChunkState.Body:
                        {
                            // Body bytes are transformed into the internal buffer and then written
                            // to the inner stream, at most 512 bytes per pass.
                            int num = (int)Math.Min(Math.Min(count, dataBuffer.Length), remaining);
                            this.Transform(buffer, offset, num, dataBuffer, 0);
                            offset += num;
                            count -= num;
                            this.remaining -= num;
                            this.innerStream.Write(dataBuffer, 0, num);

                            if (this.remaining == 0)
                            {
                                this.state = ChunkState.Trailer;
                            }
                            break;
                        }
                    case ChunkState.Trailer:
                        {
                            // Footer bytes are only buffered for VerifyFooter and are not written
                            // to the inner stream.
                            int num = this.BufferFooter(buffer, offset, count);
                            count -= num;

                            if (this.footerLength == footer.Length)
                            {
                                this.CompleteFooter();
                            }
                            break;
                        }
                    // Any bytes past the end of the record are refused.
                    case ChunkState.Finished:
                        throw new InvalidOperationException("Unable to accept more data because the encrypted data has "
                            + "already ended.");
                }
            }
        }

        public override void Flush()
        {
            if (this.mode == OpenMode.Write)
            {
                this.innerStream.Flush();
            }
        }

        public override bool CanRead
        {
            get { return mode == OpenMode.Read && innerStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return this.mode == OpenMode.Write && innerStream.CanWrite; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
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
                // With leaveOpen the inner stream is swapped for a placeholder instead of being
                // closed, so the caller's stream stays open and this object no longer refers to
                // it.
                if (this.leaveOpen)
                {
                    this.innerStream = PlaceholderStreams.Stream77_0;
                }
                else
                {
                    this.innerStream.Close();
                }
            }
        }

        private enum ChunkState
        {
            Start,
            Body,
            Trailer,
            Finished
        }
    }
}
