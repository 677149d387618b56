/*
 * A Stream that produces Deflate, Zlib or Gzip compressed data in either direction. In Read mode
 * it pulls raw bytes from the inner stream and hands the caller compressed bytes; in Write mode it
 * compresses what the caller writes and sends it to the inner stream. Both paths drive one
 * ICompressor as a state machine: they call Input while it reports NeedsInput and drain Output
 * while it reports HasOutput, through one shared transfer buffer. In Write mode, Dispose finishes
 * the compressed data unless a Write or Flush was cut short. Dispose also closes the inner stream
 * unless it was told to leave it open.
 */
using System;
using System.IO;
using AlsaVia;
using AlsaVia.Compression;

namespace CompressionStreams {
	public class CompressionStream : Stream {
		public const int DefaultCompressionLevel = 6;
		/// <summary>
		/// Not readonly because Dispose swaps it for NullStream.Instance when leaveOpen is set.
		/// </summary>
		private Stream innerStream;
		private readonly OpenMode mode;
		private readonly byte[] transferBuffer;
		private readonly bool leaveOpen;
		private readonly ICompressor compressor;
		/// <summary>
		/// Cleared for the span of each Write and Flush and set back only after they complete. If
		/// compression or the inner write throws partway, the flag stays false and Dispose does not
		/// emit the final data.
		/// </summary>
		private bool autoFinish;
		private bool disposed;
		internal ICompressor Compressor {
			get {
				return this.compressor;
			}
		}
		internal Stream InnerStream {
			get {
				return this.innerStream;
			}
		}
		internal OpenMode Mode {
			get {
				return this.mode;
			}
		}
		internal bool AutoFinish {
			get {
				return this.autoFinish;
			}
			set {
				this.autoFinish = value;
			}
		}
		/// <summary>
		/// Uses level 6, the same value as DefaultCompressionLevel.
		/// </summary>
		public CompressionStream(Stream inner, OpenMode mode, CompressionFormat format, CompressionMethod method) : this(inner, mode, format, method, 6) {
		}
		/// <summary>
		/// Passes leaveOpen as false, so disposing this stream also closes inner.
		/// </summary>
		public CompressionStream(Stream inner, OpenMode mode, CompressionFormat format, CompressionMethod method, int compressionLevel) : this(inner, mode, false, new CompressionSettings(format, method, compressionLevel)) {
		}
		internal CompressionStream(Stream inner, OpenMode mode, bool leaveOpen, CompressionSettings settings) {
			if(inner == null) {
				throw new ArgumentNullException("inner", "Stream cannot be null.");
			}
			// Only Read and Write are accepted; any other value throws before a buffer or
			// compressor is created.
			switch(mode) {
			case OpenMode.Read:
			case OpenMode.Write:
				// One buffer serves both directions: Read fills it from the inner stream, while
				// Write and Flush drain compressor output through it.
				this.transferBuffer = new byte[49153];
				this.compressor = CompressionStream.CreateCompressor(settings);
				this.innerStream = inner;
				this.mode = mode;
				this.leaveOpen = leaveOpen;
				this.autoFinish = true;
				return;
			default:
				throw ExceptionFactory.CreateArgumentOutOfRange("mode", mode, "Specified mode is invalid.");
			}
		}
		private static ICompressor CreateCompressor(CompressionSettings settings) {
			// The flag is true only for EnhancedDeflate; Gzip rejects that method, so the flag
			// matters only for the Deflate and Zlib encoders.
			bool flag = settings.Method == CompressionMethod.EnhancedDeflate;
			switch(settings.Format) {
			case CompressionFormat.Deflate:
				switch(settings.Method) {
				case CompressionMethod.Deflate:
				case CompressionMethod.EnhancedDeflate:
					// Parallel encoding is used only for the Deflate format with more than one
					// thread and a positive level. For example, ThreadCount 4 at level 6 builds
					// four encoders under a ParallelDeflateEncoder, while ThreadCount 4 at level 0
					// falls back to one encoder.
					if(settings.ThreadCount <= 1 || settings.Level <= 0) {
						return new DeflateEncoder(flag, settings.Level, 49152, 9);
					}
					{
						DeflateEncoder[] array = new DeflateEncoder[settings.ThreadCount];
						for(int i = 0; i < array.Length; i++) {
							// Each parallel encoder is given the requested level and the same
							// arguments as the single encoder.
							int compressionLevel = settings.Level;
							array[i] = new DeflateEncoder(flag, compressionLevel, 49152, 9);
						}
						return new ParallelDeflateEncoder(array, settings.BlockSize);
					}
				case CompressionMethod.NoCompression:
					throw new NotSupportedException("Specified compression method is not supported.");
				default:
					throw ExceptionFactory.CreateArgumentOutOfRange("method", settings.Method, "Specified compression method is invalid.");
				}
			case CompressionFormat.Zlib:
				switch(settings.Method) {
				case CompressionMethod.Deflate:
				case CompressionMethod.EnhancedDeflate:
					// Zlib always uses a single encoder, whatever ThreadCount is.
					return new ZlibEncoder(flag, settings.Level, 49152, true, true);
				case CompressionMethod.NoCompression:
					throw new NotSupportedException("Specified compression method is not supported.");
				default:
					throw ExceptionFactory.CreateArgumentOutOfRange("method", settings.Method, "Specified compression method is invalid.");
				}
			case CompressionFormat.Gzip:
				switch(settings.Method) {
				case CompressionMethod.NoCompression:
				case CompressionMethod.EnhancedDeflate:
					throw new NotSupportedException("Specified compression method is not supported.");
				case CompressionMethod.Deflate:
					return new GzipEncoder(settings.Level);
				default:
					throw ExceptionFactory.CreateArgumentOutOfRange("method", settings.Method, "Specified compression method is invalid.");
				}
			default:
				throw ExceptionFactory.CreateArgumentOutOfRange("format", settings.Format, "Specified format is invalid.");
			}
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
			// A zero-length read returns at once without reading the inner stream or advancing the
			// compressor.
			if(count == 0) {
				return 0;
			}
			int num = 0;
			// Loops until the caller's range is full or the compressor finishes, so one call may
			// read the inner stream several times. A return of 0 for a nonzero count means all
			// compressed output has been delivered.
			while(true) {
				switch(this.compressor.State) {
				case CompressorState.NeedsInput:
				{
					int num2 = this.innerStream.Read(this.transferBuffer, 0, this.transferBuffer.Length);
					if(num2 > 0) {
						this.compressor.Input(this.transferBuffer, 0, num2, FlushMode.None);
						break;
					}
					this.compressor.Input(this.transferBuffer, 0, 0, FlushMode.Finish);
					break;
				}
				case CompressorState.HasOutput:
				{
					int num3 = this.compressor.Output(buffer, offset, count);
					offset += num3;
					count -= num3;
					num += num3;
					if(count == 0) {
						return num;
					}
					break;
				}
				case CompressorState.Finished:
					return num;
				}
			}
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
			// Once the compressor has left NeedsInput, further data is refused, even when count is
			// 0.
			if(this.compressor.State != CompressorState.NeedsInput) {
				throw new InvalidOperationException("Unable to accept more data because the stream has already been closed.");
			}
			if(count == 0) {
				return;
			}
			this.autoFinish = false;
			this.compressor.Input(buffer, offset, count, FlushMode.None);
			this.WriteOutput();
			this.autoFinish = true;
		}
		private void WriteOutput() {
			// Drains every pending compressed byte to the inner stream before returning;
			// zero-length outputs are skipped rather than written.
			while(this.compressor.State == CompressorState.HasOutput) {
				int num = this.compressor.Output(this.transferBuffer, 0, this.transferBuffer.Length);
				if(num > 0) {
					this.innerStream.Write(this.transferBuffer, 0, num);
				}
			}
		}
		public override void Flush() {
			// A no-op in Read mode, where nothing is buffered for the inner stream.
			if(this.mode != OpenMode.Write) {
				return;
			}
			this.autoFinish = false;
			// The empty input with FlushMode.Flush makes the compressor emit what it holds so far.
			// That output is drained before the inner stream itself is flushed.
			this.compressor.Input(this.transferBuffer, 0, 0, FlushMode.Flush);
			this.WriteOutput();
			this.innerStream.Flush();
			this.autoFinish = true;
		}
		/// <summary>
		/// Ends the compressed data and writes all remaining output to the inner stream; Dispose
		/// calls it when CanWrite and AutoFinish are both true.
		/// </summary>
		internal void FinishCompression() {
			this.compressor.Input(this.transferBuffer, 0, 0, FlushMode.Finish);
			this.WriteOutput();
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
		protected override void Dispose(bool disposing) {
			// The disposed flag makes later Dispose calls do nothing, so finishing and closing
			// happen at most once.
			if(disposing && !this.disposed) {
				this.disposed = true;
				// CanWrite also checks the inner stream, so finishing is skipped if the inner
				// stream no longer reports CanWrite.
				if(this.CanWrite && this.autoFinish) {
					this.FinishCompression();
				}
				// With leaveOpen the inner stream stays open for its owner, and this stream's
				// reference is replaced by NullStream.Instance.
				if(this.leaveOpen) {
					this.innerStream = NullStream.Instance;
					return;
				}
				this.innerStream.Close();
			}
		}
	}
}
