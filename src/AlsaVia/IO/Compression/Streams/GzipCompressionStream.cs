/*
 * Gzip compression stream that exposes the member header fields held by the gzip codec: file name,
 * last write time and comment. It can end one gzip member and start another in the same output.
 * Metadata is stored straight into the codec's fields, so the values in place when a header is
 * written are the ones recorded.
 */
namespace AlsaVia.IO.Compression.Streams
{
    using System;
    using System.IO;
    using AlsaVia.IO.Compression.Internal;

    public class GzipCompressionStream : CompressionStream
    {
        /// <summary>
        /// The cast holds because the base constructor always builds a GzipCompressorBase for Gzip
        /// with Deflate.
        /// </summary>
        private GzipCompressorBase GzipCodec
        {
            get
            {
                return (GzipCompressorBase)this.Codec;
            }
        }

        public GzipCompressionStream(Stream inner, OpenMode mode)
            : base(inner, mode, CompressionFormat.Gzip, CompressionMethod.Deflate)
        {
        }

        public GzipCompressionStream(Stream inner, OpenMode mode, int compressionLevel)
            : base(inner, mode, CompressionFormat.Gzip, CompressionMethod.Deflate, compressionLevel)
        {
        }

        /// <summary>
        /// Sets the header fields only after the base constructor has built the codec; null
        /// arguments are stored as null.
        /// </summary>
        public GzipCompressionStream(Stream inner, OpenMode mode, int compressionLevel, string fileName, DateTime? lastWriteTime, string comment)
            : base(inner, mode, CompressionFormat.Gzip, CompressionMethod.Deflate, compressionLevel)
        {
            this.GzipCodec.fileName_ = fileName;
            this.GzipCodec.lastWriteTime_ = lastWriteTime;
            this.GzipCodec.comment_ = comment;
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
        /// Starts a member with no file name, time or comment.
        /// </summary>
        public void StartNextFile()
        {
            this.StartNextFile(null, null, null);
        }

        /// <summary>
        /// Write mode only. Finishes the current member with CloseInner, resets the codec, stores
        /// the new metadata and writes the next header straight to inner. InputEnded stays false
        /// for the whole sequence, so if any step throws, Close will not try to finish the codec
        /// again.
        /// </summary>
        public void StartNextFile(string fileName, DateTime? lastWriteTime, string comment)
        {
            if (this.Mode != OpenMode.Write)
            {
                throw new NotSupportedException("The stream is not opened for writing.");
            }

            this.InputEnded = false;
            this.CloseInner();
            this.GzipCodec.Reset();

            this.GzipCodec.fileName_ = fileName;
            this.GzipCodec.lastWriteTime_ = lastWriteTime;
            this.GzipCodec.comment_ = comment;

            this.GzipCodec.WriteHeader(this.Inner);

            this.InputEnded = true;
        }
    }
}
