/*
 * Wraps another stream with a compressor codec so data is compressed as it passes through, in
 * either direction. In Write mode, bytes given to Write go into the codec, and every chunk it
 * emits is written to the inner stream; Flush and Close push the codec with SyncFlush or Finish.
 * In Read mode, Read pulls raw bytes from the inner stream, feeds them to the same compressor and
 * returns compressed bytes, so reading yields compressed data. Both directions run the codec as a
 * state machine keyed on its Status. GzipCompressionStream reuses the internal Codec, Inner, Mode
 * and InputEnded members to write several gzip members.
 */
namespace AlsaVia.IO.Compression.Streams
{
    using System;
    using System.IO;
    using AlsaVia.IO.Compression.Internal;

    /// <summary>
    /// Forward-only stream: CanSeek is false, and Length, Position, Seek and SetLength all throw
    /// NotSupportedException.
    /// </summary>
    public class CompressionStream : Stream
    {
        /// <summary>
        /// Level used by the constructors that take no compressionLevel; it is passed to the codec
        /// unchanged.
        /// </summary>
        public const int DefaultCompressionLevel = 6;

        /// <summary>
        /// Stream the codec reads from or writes to. It is not readonly because Dispose swaps it
        /// for Stream.Null when leaveInner_ is set.
        /// </summary>
        private Stream inner_;
        private readonly OpenMode mode_;
        /// <summary>
        /// Scratch buffer shared by Read, for raw bytes pulled from inner_, and by WriteOutput, for
        /// compressed bytes on their way to inner_. It is one byte longer than the size handed to
        /// the codec.
        /// </summary>
        private readonly byte[] inBuf_;

        private readonly IZipCodec codec_;

        /// <summary>
        /// True while no SetInput/WriteOutput pair is in progress. Write, Flush and StartNextFile
        /// clear it around their codec calls, so if one of them throws it stays false and Close
        /// skips finishing the codec.
        /// </summary>
        private bool inputEnded_;
        /// <summary>
        /// Set on the first Close, so later Close calls return at once and the codec is never
        /// finished twice through Close.
        /// </summary>
        private bool closed_;
        /// <summary>
        /// When true, Dispose leaves inner_ open.
        /// </summary>
        private readonly bool leaveInner_;

        /// <summary>
        /// Exposed so the gzip subclass can cast the codec and set its header fields.
        /// </summary>
        internal IZipCodec Codec
        {
            get
            {
                return this.codec_;
            }
        }

        internal Stream Inner
        {
            get
            {
                return this.inner_;
            }
        }

        internal OpenMode Mode
        {
            get
            {
                return this.mode_;
            }
        }

        /// <summary>
        /// Also set by GzipCompressionStream.StartNextFile, which guards its own codec calls the
        /// same way Write does.
        /// </summary>
        internal bool InputEnded
        {
            get
            {
                return this.inputEnded_;
            }

            set
            {
                this.inputEnded_ = value;
            }
        }

        public CompressionStream(Stream inner, OpenMode mode,
            CompressionFormat format, CompressionMethod method)
            : this(inner, mode, format, method, DefaultCompressionLevel)
        {
        }

        /// <summary>
        /// Public constructors always pass leaveInner false, so disposing this stream also closes
        /// inner.
        /// </summary>
        public CompressionStream(Stream inner, OpenMode mode,
            CompressionFormat format, CompressionMethod method,
            int compressionLevel)
            : this(inner, mode, format, method, compressionLevel, false)
        {
        }

        /// <summary>
        /// Validates in the order inner, mode, format, method, so the first bad argument decides
        /// the exception. For example, Gzip with EnhancedDeflate throws NotSupportedException,
        /// while an undefined method value goes through ArgumentOutOfRange. Read and Write build
        /// the same compressor codec and differ only in which way data flows. inputEnded_ starts
        /// true, so a stream closed without any Write still finishes the codec on Close.
        /// </summary>
        internal CompressionStream(Stream inner, OpenMode mode,
            CompressionFormat format, CompressionMethod method,
            int compressionLevel, bool leaveInner)
        {
            if (inner == null)
            {
                throw new ArgumentNullException("inner", "Stream cannot be null.");
            }

            switch (mode)
            {
            case OpenMode.Read:
            case OpenMode.Write:
                switch (format)
                {
                case CompressionFormat.Deflate:
                    switch (method)
                    {
                    case CompressionMethod.Deflate:
                    case CompressionMethod.EnhancedDeflate:
                        // Plain Deflate and EnhancedDeflate share one codec type; the bool selects
                        // the enhanced variant.
                        this.inBuf_ = new byte[49153];
                        this.codec_ = new DeflateCompressorBase(method == CompressionMethod.EnhancedDeflate, compressionLevel, 49152);
                        break;
                    case CompressionMethod.NoCompression:
                        throw new NotSupportedException("Specified compression method is not supported.");
                    default:
                        throw Check.Argument.ArgumentOutOfRange("method", method, "Specified compression method is invalid.");
                    }
                    break;
                case CompressionFormat.Zlib:
                    switch (method)
                    {
                    case CompressionMethod.Deflate:
                    case CompressionMethod.EnhancedDeflate:
                        this.inBuf_ = new byte[49153];
                        this.codec_ = new ZlibCompressorBase(method == CompressionMethod.EnhancedDeflate, compressionLevel, 49152, true, true);
                        break;
                    case CompressionMethod.NoCompression:
                        throw new NotSupportedException("Specified compression method is not supported.");
                    default:
                        throw Check.Argument.ArgumentOutOfRange("method", method, "Specified compression method is invalid.");
                    }
                    break;
                case CompressionFormat.Gzip:
                    switch (method)
                    {
                    case CompressionMethod.Deflate:
                        // Gzip accepts only plain Deflate, and its codec takes just the level.
                        this.inBuf_ = new byte[49153];
                        this.codec_ = new GzipCompressorBase(compressionLevel);
                        break;
                    case CompressionMethod.NoCompression:
                    case CompressionMethod.EnhancedDeflate:
                        throw new NotSupportedException("Specified compression method is not supported.");
                    default:
                        throw Check.Argument.ArgumentOutOfRange("method", method, "Specified compression method is invalid.");
                    }
                    break;
                default:
                    throw Check.Argument.ArgumentOutOfRange("format", format, "Specified format is invalid.");
                }
                break;
            default:
                throw Check.Argument.ArgumentOutOfRange("mode", mode, "Specified mode is invalid.");
            }

            this.inner_ = inner;
            this.mode_ = mode;
            this.leaveInner_ = leaveInner;
            this.inputEnded_ = true;
        }

        /// <summary>
        /// Read mode only: fills buffer with compressed bytes made from whatever inner yields. It
        /// loops on the codec Status: NeedsInput reads up to a full inBuf_ from inner, NeedsOutput
        /// copies into the caller's range, and End returns what has been gathered. Fewer than count
        /// bytes come back only once End is reached. Example: with count 10, the codec gives 4
        /// bytes and then asks for input; the loop reads more from inner and keeps fetching until
        /// the remaining 6 bytes are filled.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (this.mode_ != OpenMode.Read)
            {
                throw new NotSupportedException("The stream is not opened for reading.");
            }

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "Output buffer cannot be null.");
            }

            // offset may equal buffer.Length, which passes the next check only with count 0.
            if (offset < 0 || offset > buffer.Length)
            {
                throw Check.Argument.ArgumentOutOfRange("offset", offset, "Offset is outside the bounds of an array.");
            }

            if (count < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentException("Count is outside the bounds of an array.", "count");
            }

            // Returns before touching the codec or inner, so a zero-length read consumes no input.
            if (count == 0)
            {
                return 0;
            }

            int totalReadCount = 0;

            while (true)
            {
                switch (this.codec_.Status)
                {
                case CompressorCodecStatus.End:
                    return totalReadCount;

                case CompressorCodecStatus.NeedsInput:
                    {
                        int readCount = this.inner_.Read(this.inBuf_, 0, this.inBuf_.Length);
                        // Inner is exhausted; an empty Finish tells the codec to emit its
                        // remaining output and move toward End.
                        if (readCount <= 0)
                        {
                            this.codec_.SetInput(this.inBuf_, 0, 0, CompressorFlushMode.Finish);
                        }
                        else
                        {
                            this.codec_.SetInput(this.inBuf_, 0, readCount, CompressorFlushMode.NoFlush);
                        }
                    }
                    break;

                case CompressorCodecStatus.NeedsOutput:
                    {
                        int size = this.codec_.FetchOutput(buffer, offset, count);
                        // Moves the caller's window forward, so the next fetch continues right
                        // after the bytes already copied.
                        count -= size;
                        offset += size;
                        totalReadCount += size;
                        if (count == 0)
                        {
                            return totalReadCount;
                        }
                    }

                    break;

                // Any other status loops and reads Status again.
                default:
                    break;
                }
            }
        }

        /// <summary>
        /// Write mode only: hands the caller's bytes to the codec, then drains all available
        /// compressed output into inner before returning.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (this.mode_ != OpenMode.Write)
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

            // Checked before the zero-count shortcut, so even an empty Write throws once a Finish
            // has moved the codec out of NeedsInput.
            if (this.codec_.Status != CompressorCodecStatus.NeedsInput)
            {
                throw new InvalidOperationException("Unable to accept more data because the stream has already been closed.");
            }

            if (count == 0)
            {
                return;
            }

            // Cleared while the codec is mid-call. If SetInput or WriteOutput throws, the flag
            // stays false and Close will not Finish a codec left in that state.
            this.inputEnded_ = false;
            this.codec_.SetInput(buffer, offset, count, CompressorFlushMode.NoFlush);
            this.WriteOutput();
            this.inputEnded_ = true;
        }

        /// <summary>
        /// Drains the codec into inner through inBuf_ until Status leaves NeedsOutput; fetches that
        /// return 0 bytes write nothing.
        /// </summary>
        private void WriteOutput()
        {
            while (this.codec_.Status == CompressorCodecStatus.NeedsOutput)
            {
                int size = this.codec_.FetchOutput(this.inBuf_, 0, this.inBuf_.Length);
                if (size > 0)
                {
                    this.inner_.Write(this.inBuf_, 0, size);
                }
            }
        }

        /// <summary>
        /// In Write mode, an empty SyncFlush makes the codec emit what it has buffered; that output
        /// is written before inner is flushed. In Read mode it does nothing.
        /// </summary>
        public override void Flush()
        {
            if (this.mode_ == OpenMode.Write)
            {
                this.inputEnded_ = false;
                this.codec_.SetInput(this.inBuf_, 0, 0, CompressorFlushMode.SyncFlush);
                this.WriteOutput();

                this.inner_.Flush();
                this.inputEnded_ = true;
            }
        }

        /// <summary>
        /// Finishes the codec only for a writable stream whose last codec call completed, then lets
        /// base.Close call Dispose(true) to close or detach inner. Because Stream.Dispose calls
        /// Close, a using block also ends the compressed data properly.
        /// </summary>
        public override void Close()
        {
            if (this.closed_)
            {
                return;
            }

            this.closed_ = true;

            if (this.CanWrite && this.inputEnded_)
            {
                this.CloseInner();
            }

            base.Close();
        }

        /// <summary>
        /// Sends an empty Finish and writes all remaining output to inner. StartNextFile also uses
        /// it to end the current gzip member without closing anything.
        /// </summary>
        internal void CloseInner()
        {
            this.codec_.SetInput(this.inBuf_, 0, 0, CompressorFlushMode.Finish);
            this.WriteOutput();
        }

        public override bool CanRead
        {
            get { return this.mode_ == OpenMode.Read && this.inner_.CanRead; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        /// <summary>
        /// Depends on both the mode and inner; over a non-writable inner it reports false, and
        /// Close then skips finishing.
        /// </summary>
        public override bool CanWrite
        {
            get { return this.mode_ == OpenMode.Write && this.inner_.CanWrite; }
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

        /// <summary>
        /// With leaveInner_ set, inner is not closed but replaced by Stream.Null, so later writes
        /// go to a no-op stream instead of the caller's stream.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.leaveInner_)
                {
                    this.inner_ = Stream.Null;
                }
                else
                {
                    this.inner_.Close();
                }
            }
        }
    }
}
