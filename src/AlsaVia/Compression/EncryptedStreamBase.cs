/*
 * Frames an encrypted stream as a fixed-size header, a body and a fixed-size footer; subclasses
 * supply the sizes, the byte transform and the header and footer checks. The length given to the
 * constructor covers all three parts. Once the header is processed, remaining drops by the header
 * and footer sizes, so from then on it counts body bytes only. A private state moves from Initial
 * through HeaderConsumed and Body to Ended, driven by DecryptBlock when reading and by Write when
 * writing. Each body step moves at most 512 bytes through transferBuffer, and the stream can't
 * seek or report a length or position.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ZipUtilities;

namespace AlsaVia.Compression
{
    internal abstract class EncryptedStreamBase : Stream
    {
        /// <summary>
        /// Transforms count bytes from input into output; it is called on each body slice in stream
        /// order.
        /// </summary>
        protected abstract void TransformData(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

        protected abstract int HeaderSize { get; }

        protected abstract int FooterSize { get; }

        /// <summary>
        /// Each is called once with the whole header or footer buffer at offset 0, and an
        /// implementation may throw to reject the password or the data.
        /// </summary>
        protected abstract void ProcessHeader(byte[] data, int offset, int count);
        protected abstract void ProcessFooter(byte[] data, int offset, int count);

        protected void ReadInner(byte[] data, int offset, int count)
        {
            // Unlike a single Stream.Read, this waits for the full count and treats a short result
            // as truncated data.
            int num = LittleEndianCodec.ReadFully(this.innerStream, data, offset, count);
            if (num < count)
            {
                throw new CryptographicException("Not enough data within the encrypted stream.");
            }
        }

        protected EncryptedStreamBase(Stream inner, OpenMode mode, long length, bool leaveOpen)
        {
            if (inner == null)
            {
                throw new ArgumentNullException("inner", "Stream cannot be null.");
            }
            // Only Read and Write are accepted, and the mode stays fixed for the stream's
            // lifetime.
            if (mode != OpenMode.Read)
            {
                if (mode != OpenMode.Write)
                {
                    throw ArgumentHelper.ArgumentOutOfRange("mode", mode, "Specified mode is invalid.");
                }
            }
            this.innerStream = inner;
            this.mode = mode;
            this.leaveOpen = leaveOpen;
            // Holds the total encrypted length, header and footer included, until the header is
            // processed.
            this.remaining = length;
            this.transferBuffer = new byte[512];
        }

        private void CompleteHeader()
        {
            ProcessHeader(this.header, 0, this.header.Length);
            this.state = StreamState.HeaderConsumed;
        }

        private void CompleteFooter()
        {
            ProcessFooter(this.footer, 0, this.footer.Length);
            this.state = StreamState.Ended;
        }

        private void ReadHeader()
        {
            this.header = new byte[this.HeaderSize];
            this.ReadInner(this.header, 0, this.header.Length);
            this.headerLength = this.header.Length;
        }

        private void ReadFooter()
        {
            this.footer = new byte[this.FooterSize];
            this.ReadInner(this.footer, 0, this.footer.Length);
            this.footerLength = this.footer.Length;
        }

        /// <summary>
        /// Copies as much of the incoming data as still fits in the header and returns how many
        /// bytes it took, so Write can pass the rest on to the body. For example, with HeaderSize
        /// 12 and 5 bytes already buffered, a 20-byte Write gives up 7 bytes here.
        /// </summary>
        private int BufferHeader(byte[] data, int offset, int count)
        {
            if (this.header == null)
            {
                this.header = new byte[this.HeaderSize];
            }
            int num = Math.Min(this.header.Length - this.headerLength, count);
            Array.Copy(data, offset, this.header, this.headerLength, num);
            this.headerLength += num;
            return num;
        }

        /// <summary>
        /// Works the same way as BufferHeader, for footer bytes.
        /// </summary>
        private int BufferFooter(byte[] data, int offset, int count)
        {
            if (this.footer == null)
            {
                this.footer = new byte[this.FooterSize];
            }
            int num = Math.Min(this.footer.Length - this.footerLength, count);
            Array.Copy(data, offset, this.footer, this.footerLength, num);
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
                throw ArgumentHelper.ArgumentOutOfRange("offset", offset, "Offset is outside the bounds of an array.");
            }
            if (count < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentException("Count is outside the bounds of an array.", "count");
            }
            int num = 0;
            // Keeps decrypting until the request is filled or the footer has been checked, so Read
            // returns fewer than count bytes only at the end of the data, and 0 after that. For
            // example, AES-256 with length 1000 leaves a 972-byte body; a Read of 4096 takes 512
            // bytes, then 460, then checks the footer and returns 972.
            while (count > 0 && this.state != StreamState.Ended)
            {
                int num2 = this.DecryptBlock(buffer, offset, count);
                offset += num2;
                count -= num2;
                num += num2;
            }
            return num;
        }

        /// <summary>
        /// Advances the state machine one step and returns the number of bytes written to output.
        /// In Initial it reads and checks the header and returns 0; both subclass constructors here
        /// call it that way with a null output to check the password up front.
        /// </summary>
        protected int DecryptBlock(byte[] output, int outputOffset, int count)
        {
            int num = 0;
            switch (this.state)
            {
                case StreamState.Initial:
                    this.ReadHeader();
                    this.CompleteHeader();
                    // From here on, remaining is the body length alone.
                    this.remaining -= (long)(this.HeaderSize + this.FooterSize);
                    // An empty body goes straight to the footer in the same call.
                    if (this.remaining == 0L)
                    {
                        this.state = StreamState.Body;
                    }
                    break;
                case StreamState.HeaderConsumed:
                    // Each step is capped by the request, the 512-byte transfer buffer and the
                    // body bytes left, so the checked cast never sees more than 512.
                    num = checked((int)Math.Min(Math.Min((long)count, (long)this.transferBuffer.Length), this.remaining));
                    // A single inner Read may return fewer bytes than asked; only zero means the
                    // data ended early.
                    num = this.innerStream.Read(this.transferBuffer, 0, num);
                    if (num <= 0)
                    {
                        throw new CryptographicException("Not enough data within the encrypted stream.");
                    }
                    this.TransformData(this.transferBuffer, 0, num, output, outputOffset);
                    this.remaining -= (long)num;
                    if (this.remaining == 0L)
                    {
                        this.state = StreamState.Body;
                    }
                    break;
            }
            // This is also reached from Initial when the body is empty, so the footer is checked
            // as soon as the last body byte is consumed.
            if (this.state == StreamState.Body)
            {
                this.ReadFooter();
                this.CompleteFooter();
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
                throw ArgumentHelper.ArgumentOutOfRange("offset", offset, "Offset is outside the bounds of an array.");
            }
            if (count < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentException("Count is outside the bounds of an array.", "count");
            }
            if (count == 0)
            {
                return;
            }
            // Walks the same states as reading, splitting one buffer across the header, body and
            // footer as needed.
            while (count > 0)
            {
                int num;
                switch (this.state)
                {
                    case StreamState.Initial:
                        num = this.BufferHeader(buffer, offset, count);
                        offset += num;
                        count -= num;
                        // The header is processed only once all of its bytes have arrived, which
                        // may take several Write calls.
                        if (this.headerLength == this.header.Length)
                        {
                            this.CompleteHeader();
                            this.remaining -= (long)(this.HeaderSize + this.FooterSize);
                        }
                        if (this.remaining == 0L)
                        {
                            this.state = StreamState.Body;
                        }
                        break;
                    case StreamState.HeaderConsumed:
                        // Body bytes are transformed into transferBuffer and written to the inner
                        // stream in slices of at most 512 bytes.
                        num = checked((int)Math.Min(Math.Min(count, this.transferBuffer.Length), this.remaining));
                        this.TransformData(buffer, offset, num, this.transferBuffer, 0);
                        offset += num;
                        count -= num;
                        this.remaining -= (long)num;
                        this.innerStream.Write(this.transferBuffer, 0, num);
                        if (this.remaining == 0L)
                        {
                            this.state = StreamState.Body;
                        }
                        break;
                    case StreamState.Body:
                        num = this.BufferFooter(buffer, offset, count);
                        count -= num;
                        // The footer check runs when the last footer byte arrives.
                        if (this.footerLength == this.footer.Length)
                        {
                            this.CompleteFooter();
                        }
                        break;
                    case StreamState.Ended:
                        // Any data past the footer is rejected.
                        throw new InvalidOperationException("Unable to accept more data because the encrypted data has already ended.");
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
            get
            {
                return this.mode == OpenMode.Read && this.innerStream.CanRead;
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
                return this.mode == OpenMode.Write && this.innerStream.CanWrite;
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
                // With leaveOpen the inner stream stays open, and NullStream.Instance replaces it
                // so later calls don't reach it.
                if (this.leaveOpen)
                {
                    this.innerStream = NullStream.Instance;
                    return;
                }
                this.innerStream.Close();
            }
        }

        private Stream innerStream;
        private readonly OpenMode mode;
        /// <summary>
        /// A fixed 512-byte scratch buffer that limits the size of each body transfer.
        /// </summary>
        private readonly byte[] transferBuffer;
        private readonly bool leaveOpen;
        private long remaining;
        private byte[] header;
        private byte[] footer;
        private int headerLength;
        private int footerLength;
        private StreamState state;

        private enum StreamState
        {
            Initial,
            HeaderConsumed,
            Body,
            Ended
        }
    }
}
