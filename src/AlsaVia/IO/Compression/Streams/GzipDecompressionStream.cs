/*
 * Gzip decompression stream that exposes the current member's file name, last write time and
 * comment from the codec. It lets callers move to the next gzip member by reading its header.
 */
namespace AlsaVia.IO.Compression.Streams
{
    using System;
    using System.IO;
    using AlsaVia.IO.Compression.Internal;

    public class GzipDecompressionStream : DecompressionStream
    {
        /// <summary>
        /// The cast holds because the base constructor builds a GzipDecompressorBase for Gzip with
        /// Deflate.
        /// </summary>
        private GzipDecompressorBase GzipCodec
        {
            get
            {
                return (GzipDecompressorBase)this.Codec;
            }
        }

        public GzipDecompressionStream(Stream inner, OpenMode mode)
            : base(inner, mode, CompressionFormat.Gzip, CompressionMethod.Deflate)
        {
        }

        public string FileName
        {
            get
            {
                return this.GzipCodec.fileName_;
            }
        }

        public DateTime? LastWriteTime
        {
            get
            {
                return this.GzipCodec.lastWriteTime_;
            }
        }

        public string Comment
        {
            get
            {
                return this.GzipCodec.comment_;
            }
        }

        /// <summary>
        /// Allowed in Read mode only, and only while the codec accepts more input; the message ties
        /// this to a freshly opened stream or a Read that returned no data. The codec parses the
        /// header and footer from Inner using the shared ReadBuffer, and its bool result is
        /// returned unchanged.
        /// </summary>
        public bool ReadNextFileHeader()
        {
            if (this.Mode != OpenMode.Read)
            {
                throw new NotSupportedException("The stream is not opened for reading.");
            }

            if (!this.GzipCodec.AcceptsMoreInput)
            {
                throw new InvalidOperationException("The method can be called only when the stream was just opened or when the Read method returns no data.");
            }

            return this.GzipCodec.ReadHeaderAndFooter(this.Inner, this.ReadBuffer);
        }
    }
}
