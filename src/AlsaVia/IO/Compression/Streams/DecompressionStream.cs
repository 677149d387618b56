/*
 * Wraps another stream with a decompressor codec for Deflate, zlib or gzip data. In Read mode,
 * Read pulls compressed bytes from the inner stream through a buffer and returns decompressed
 * bytes. In Write mode, Write feeds compressed bytes to the codec and writes the decompressed
 * result to the inner stream. Both directions are driven by the codec's Status.
 * GzipDecompressionStream reuses Codec, Inner, Mode and ReadBuffer to step through the headers of
 * several gzip members.
 */
namespace AlsaVia.IO.Compression.Streams
{
    using System;
    using System.IO;
    using AlsaVia.IO.Compression.Internal;

    /// <summary>
    /// Forward-only stream. There is no Close override, so closing gives the codec no further
    /// input; only Read notices data that ends early.
    /// </summary>
    public class DecompressionStream : Stream
    {
        private Stream inner_;
        private readonly OpenMode mode_;
        /// <summary>
        /// Holds compressed bytes read from inner in Read mode and decompressed bytes on their way
        /// to inner in Write mode; it is also handed out as ReadBuffer.
        /// </summary>
        private readonly byte[] inBuf_;

        private readonly IZipCodec codec_;

        private readonly bool leaveInner_;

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
        /// Lets GzipDecompressionStream pass this same buffer to the codec's header reader.
        /// </summary>
        internal byte[] ReadBuffer
        {
            get
            {
                return this.inBuf_;
            }
        }

        /// <summary>
        /// Public callers always get leaveInner false, so disposing this stream closes inner.
        /// </summary>
        public DecompressionStream(Stream inner, OpenMode mode,
            CompressionFormat format, CompressionMethod method)
            : this(inner, mode, format, method, false)
        {
        }

        /// <summary>
        /// Same validation order as CompressionStream: inner, then mode, format and method. Every
        /// format rejects NoCompression, and gzip also rejects EnhancedDeflate, with
        /// NotSupportedException. No compression level is involved.
        /// </summary>
        internal DecompressionStream(Stream inner, OpenMode mode,
            CompressionFormat format, CompressionMethod method, bool leaveInner)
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
                        this.inBuf_ = new byte[49153];
                        this.codec_ = new DeflateDecompressorBase(method == CompressionMethod.EnhancedDeflate);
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
                        this.codec_ = new ZlibDecompressorBase(method == CompressionMethod.EnhancedDeflate, true, true);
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
                        this.inBuf_ = new byte[49153];
                        this.codec_ = new GzipDecompressorBase();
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
        }

        /// <summary>
        /// Loops on codec Status: End returns the bytes gathered so far, NeedsInput refills from
        /// inner, and NeedsOutput copies into the caller's window. Fewer than count bytes come back
        /// only after the codec reaches End, and later calls return 0.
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

            if (offset < 0 || offset > buffer.Length)
            {
                throw Check.Argument.ArgumentOutOfRange("offset", offset, "Offset is outside the bounds of an array.");
            }

            if (count < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentException("Count is outside the bounds of an array.", "count");
            }

            // Returns before any inner read, so a zero-length read consumes no compressed input.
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
                        // Inner ran dry while the codec still wants input, so the compressed data
                        // is cut short; the call throws, and bytes already copied into buffer
                        // during this call are not reported.
                        if (readCount <= 0)
                        {
                            throw new InvalidOperationException("Data does not end properly.");
                        }

                        this.codec_.SetInput(this.inBuf_, 0, readCount, CompressorFlushMode.NoFlush);
                    }
                    break;

                case CompressorCodecStatus.NeedsOutput:
                    {
                        int size = this.codec_.FetchOutput(buffer, offset, count);
                        // Moves the window past the copied bytes, so the next fetch appends to
                        // them.
                        count -= size;
                        offset += size;
                        totalReadCount += size;
                        if (count == 0)
                        {
                            return totalReadCount;
                        }
                    }

                    break;

                default:
                    break;
                }
            }
        }

        /// <summary>
        /// Write mode only: feeds compressed bytes to the codec and writes all decompressed output
        /// to inner before returning.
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

            // Checked before the zero-count shortcut, so after the codec reaches End any further
            // Write throws, even one with count 0.
            if (this.codec_.Status != CompressorCodecStatus.NeedsInput)
            {
                throw new InvalidOperationException("Unable to accept more data because the compressed data has already ended.");
            }

            if (count == 0)
            {
                return;
            }

            this.codec_.SetInput(buffer, offset, count, CompressorFlushMode.NoFlush);
            this.WriteOutput();
        }

        /// <summary>
        /// Drains decompressed output into inner through inBuf_ until the codec stops reporting
        /// NeedsOutput.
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
        /// Only flushes inner; there is no codec flush step, so output the codec has not yet
        /// produced stays inside it.
        /// </summary>
        public override void Flush()
        {
            if (this.mode_ == OpenMode.Write)
            {
                this.inner_.Flush();
            }
        }

        public override bool CanRead
        {
            get { return this.mode_ == OpenMode.Read && this.inner_.CanRead; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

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
        /// With leaveInner_ set, inner is not closed but replaced by Stream.Null, so the caller's
        /// stream stays usable.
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
