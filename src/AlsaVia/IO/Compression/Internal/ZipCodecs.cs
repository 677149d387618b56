using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace AlsaVia.IO.Compression.Internal
{
	/// <summary>
	/// What a codec waits for: more input, the caller to fetch its output, or nothing (End).
	/// </summary>
	internal enum CompressorCodecStatus
	{
		NeedsInput,
		NeedsOutput,
		End,
	}

	/// <summary>
	/// Compressing codec over System.IO.Compression's raw deflate. Subclasses frame it (zlib, gzip)
	/// with a header before the first output and a trailer after Finish.
	/// </summary>
	internal class DeflateCompressorBase : IZipCodec
	{
		private readonly int level_;
		private MemoryStream out_ = new MemoryStream();
		private int outPos_;
		private DeflateStream deflate_;
		private bool fed_;
		private bool finished_;
		internal bool headerWritten_;

		public DeflateCompressorBase(bool enhanced, int compressionLevel, int bufferSize)
		{
			if (enhanced)
				throw new NotSupportedException("Enhanced deflate (Deflate64) compression is not supported.");
			if (compressionLevel < 0 || compressionLevel > 9)
				throw Check.Argument.ArgumentOutOfRange("compressionLevel", compressionLevel, "Compression level must be between 0 and 9.");
			level_ = compressionLevel;
			Reset();
		}

		private CompressionLevel Level
		{
			get { return level_ == 0 ? CompressionLevel.NoCompression : level_ <= 3 ? CompressionLevel.Fastest : level_ >= 8 ? CompressionLevel.SmallestSize : CompressionLevel.Optimal; }
		}

		public CompressorCodecStatus Status
		{
			get
			{
				if (outPos_ < out_.Length) return CompressorCodecStatus.NeedsOutput;
				return finished_ ? CompressorCodecStatus.End : CompressorCodecStatus.NeedsInput;
			}
		}

		protected virtual void WriteHeaderCore(Stream s) { }
		protected virtual void Update(byte[] buf, int offset, int count) { }
		protected virtual void WriteTrailer(Stream s) { }

		public void SetInput(byte[] inBuf, int offset, int count, CompressorFlushMode flush)
		{
			if (finished_)
				throw new InvalidOperationException("The codec has already finished.");
			Compact();
			if (!headerWritten_)
			{
				headerWritten_ = true;
				WriteHeaderCore(out_);
			}
			if (count > 0)
			{
				Update(inBuf, offset, count);
				deflate_.Write(inBuf, offset, count);
				fed_ = true;
			}
			if (flush == CompressorFlushMode.Finish)
			{
				deflate_.Dispose();
				// DeflateStream writes nothing when it was given nothing: empty data is still one
				// final (empty) fixed-Huffman block.
				if (!fed_)
					out_.Write(new byte[] { 3, 0 }, 0, 2);
				WriteTrailer(out_);
				finished_ = true;
			}
			else if (flush == CompressorFlushMode.SyncFlush)
			{
				deflate_.Flush();
			}
		}

		public int FetchOutput(byte[] outBuf, int offset, int count)
		{
			int n = (int)Math.Min(count, out_.Length - outPos_);
			Array.Copy(out_.GetBuffer(), outPos_, outBuf, offset, n);
			outPos_ += n;
			return n;
		}

		private void Compact()
		{
			if (outPos_ > 0 && outPos_ == out_.Length)
			{
				out_.SetLength(0);
				outPos_ = 0;
			}
		}

		public virtual int Reset()
		{
			out_.SetLength(0);
			outPos_ = 0;
			finished_ = false;
			headerWritten_ = false;
			fed_ = false;
			deflate_ = new DeflateStream(out_, Level, true);
			return 0;
		}
	}

	/// <summary>Zlib framing (RFC 1950): a 2-byte header and the Adler-32 of the data.</summary>
	internal class ZlibCompressorBase : DeflateCompressorBase
	{
		private uint adler_ = 1;

		public ZlibCompressorBase(bool enhanced, int compressionLevel, int bufferSize, bool writeHeader, bool writeTrailer)
			: base(enhanced, compressionLevel, bufferSize)
		{
		}

		protected override void WriteHeaderCore(Stream s)
		{
			s.WriteByte(0x78);
			s.WriteByte(0x9C);
		}

		protected override void Update(byte[] buf, int offset, int count)
		{
			adler_ = Adler32.Update(adler_, buf, offset, count);
		}

		protected override void WriteTrailer(Stream s)
		{
			for (int i = 24; i >= 0; i -= 8)
				s.WriteByte((byte)(adler_ >> i));
		}

		public override int Reset()
		{
			adler_ = 1;
			return base.Reset();
		}
	}

	/// <summary>Gzip framing (RFC 1952): member header with name, time and comment; CRC-32 and size.</summary>
	internal class GzipCompressorBase : DeflateCompressorBase
	{
		internal string fileName_;
		internal DateTime? lastWriteTime_;
		internal string comment_;
		private Crc32 crc_;
		private uint size_;

		public GzipCompressorBase(int compressionLevel)
			: base(false, compressionLevel, 49152)
		{
		}

		/// <summary>Writes the member header straight to the stream (StartNextFile, after Reset).</summary>
		internal void WriteHeader(Stream s)
		{
			headerWritten_ = true;
			WriteHeaderCore(s);
		}

		protected override void Update(byte[] buf, int offset, int count)
		{
			crc_.Update(buf, offset, count);
			size_ += (uint)count;
		}

		protected override void WriteHeaderCore(Stream s)
		{
			Encoding latin1 = Encoding.Latin1;
			byte flags = (byte)((fileName_ != null ? 8 : 0) | (comment_ != null ? 16 : 0));
			uint mtime = lastWriteTime_.HasValue ? (uint)Math.Max(0, new DateTimeOffset(lastWriteTime_.Value.ToUniversalTime()).ToUnixTimeSeconds()) : 0;
			s.Write(new byte[] { 0x1F, 0x8B, 8, flags, (byte)mtime, (byte)(mtime >> 8), (byte)(mtime >> 16), (byte)(mtime >> 24), 0, 255 }, 0, 10);
			foreach (string text in new[] { fileName_, comment_ })
			{
				if (text == null) continue;
				byte[] b = latin1.GetBytes(text);
				s.Write(b, 0, b.Length);
				s.WriteByte(0);
			}
		}

		protected override void WriteTrailer(Stream s)
		{
			uint crc = (uint)crc_.Value;
			for (int i = 0; i < 32; i += 8) s.WriteByte((byte)(crc >> i));
			for (int i = 0; i < 32; i += 8) s.WriteByte((byte)(size_ >> i));
		}

		public override int Reset()
		{
			crc_ = new Crc32();
			size_ = 0;
			return base.Reset();
		}

	}

	/// <summary>
	/// Decompressing codec over System.IO.Compression's raw deflate. Input is queued and handed to
	/// the inflater FeedSize bytes a read. The inflater keeps what it took past the end of the
	/// compressed data, so a subclass whose trailer must be found either feeds one byte a read
	/// (zlib) or looks for its trailer in the last bytes fed (gzip). Subclasses parse the zlib or
	/// gzip header and trailer around the deflate data.
	/// </summary>
	internal class DeflateDecompressorBase : IZipCodec
	{
		private enum State { Header, Body, Trailer, End }

		private byte[] in_ = new byte[1024];
		private int inStart_, inEnd_;
		private readonly byte[] out_ = new byte[65536];
		private int outPos_, outLen_;
		private DeflateStream inflate_;
		private State state_;
		private bool starved_;
		private int lastFeed_, lastFeedCount_;

		public DeflateDecompressorBase(bool enhanced)
		{
			if (enhanced)
				throw new NotSupportedException("Enhanced deflate (Deflate64) decompression is not supported.");
			Reset();
		}

		public CompressorCodecStatus Status
		{
			get
			{
				if (outPos_ < outLen_) return CompressorCodecStatus.NeedsOutput;
				return state_ == State.End ? CompressorCodecStatus.End : CompressorCodecStatus.NeedsInput;
			}
		}

		/// <summary>True right after opening (no header read yet) or once a member has ended.</summary>
		internal bool AcceptsMoreInput
		{
			get { return state_ == State.End || (state_ == State.Header && outLen_ == 0); }
		}

		internal int Available { get { return inEnd_ - inStart_; } }

		internal bool HeaderRead { get { return state_ != State.Header; } }

		/// <summary>Most bytes handed to the inflater in one read.</summary>
		protected virtual int FeedSize { get { return 16384; } }

		/// <summary>
		/// Called when the deflate data has ended, with the queue offset and count of the last
		/// bytes fed (the end lies among them); a subclass may move back to search its trailer.
		/// </summary>
		protected virtual void OnBodyEnd(int lastFeedOffset, int lastFeedCount) { }

		internal byte Peek(int index) { return in_[inStart_ + index]; }

		internal void Skip(int count) { inStart_ += count; }

		/// <summary>Parses the header from the queued input; false while more bytes are needed.</summary>
		protected virtual bool TryReadHeader() { return true; }

		/// <summary>Parses and checks the trailer; false while more bytes are needed.</summary>
		protected virtual bool TryReadTrailer() { return true; }

		protected virtual void Update(byte[] buf, int offset, int count) { }

		public void SetInput(byte[] inBuf, int offset, int count, CompressorFlushMode flush)
		{
			int keep = state_ == State.Trailer ? inStart_ : Math.Min(inStart_, lastFeed_);
			if (keep > 0)
			{
				Array.Copy(in_, keep, in_, 0, inEnd_ - keep);
				inEnd_ -= keep;
				inStart_ -= keep;
				lastFeed_ -= keep;
			}
			if (inEnd_ + count > in_.Length)
				Array.Resize(ref in_, Math.Max(in_.Length * 2, inEnd_ + count));
			Array.Copy(inBuf, offset, in_, inEnd_, count);
			inEnd_ += count;
			Advance();
		}

		public int FetchOutput(byte[] outBuf, int offset, int count)
		{
			int n = Math.Min(count, outLen_ - outPos_);
			Array.Copy(out_, outPos_, outBuf, offset, n);
			outPos_ += n;
			if (outPos_ == outLen_)
				Advance();
			return n;
		}

		private void Advance()
		{
			while (outPos_ == outLen_)
			{
				switch (state_)
				{
				case State.Header:
					if (!TryReadHeader()) return;
					state_ = State.Body;
					break;
				case State.Body:
					starved_ = false;
					int n = inflate_.Read(out_, 0, out_.Length);
					if (n > 0)
					{
						Update(out_, 0, n);
						outPos_ = 0;
						outLen_ = n;
						return;
					}
					if (starved_) return;
					state_ = State.Trailer;
					OnBodyEnd(lastFeed_ - inStart_, lastFeedCount_);
					break;
				case State.Trailer:
					if (!TryReadTrailer()) return;
					state_ = State.End;
					return;
				default:
					return;
				}
			}
		}

		public virtual int Reset()
		{
			state_ = State.Header;
			outPos_ = outLen_ = 0;
			lastFeed_ = inStart_;
			lastFeedCount_ = 0;
			inflate_ = new DeflateStream(new Feeder(this), CompressionMode.Decompress);
			return 0;
		}

		/// <summary>Starts the next member: back to reading a header, keeping the queued input.</summary>
		internal void Restart()
		{
			Reset();
		}

		/// <summary>The inflater's source: one queued byte a read, nothing when the queue is empty.</summary>
		private sealed class Feeder : Stream
		{
			private const int Reserve = 64;
			private readonly DeflateDecompressorBase owner_;
			public Feeder(DeflateDecompressorBase owner) { owner_ = owner; }
			public override int Read(byte[] buffer, int offset, int count)
			{
				if (owner_.inStart_ == owner_.inEnd_ || count == 0)
				{
					owner_.starved_ = true;
					return 0;
				}
				// The last Reserve queued bytes go one a read, so that where the data ends among
				// them the end is exact, and where it ends before them its trailer is queued.
				int available = owner_.inEnd_ - owner_.inStart_;
				int n = Math.Min(count, available > Reserve ? Math.Min(owner_.FeedSize, available - Reserve) : 1);
				Array.Copy(owner_.in_, owner_.inStart_, buffer, offset, n);
				owner_.lastFeed_ = owner_.inStart_;
				owner_.lastFeedCount_ = n;
				owner_.inStart_ += n;
				return n;
			}
			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}
	}

	/// <summary>Zlib framing (RFC 1950) around the deflate data, with the Adler-32 check.</summary>
	internal class ZlibDecompressorBase : DeflateDecompressorBase
	{
		private uint adler_ = 1;

		public ZlibDecompressorBase(bool enhanced, bool readHeader, bool readTrailer)
			: base(enhanced)
		{
		}

		/// <summary>One byte a read: the inflater then stops right at the end of the data.</summary>
		protected override int FeedSize { get { return 1; } }

		protected override bool TryReadHeader()
		{
			if (Available < 2) return false;
			int cmf = Peek(0), flg = Peek(1);
			if ((cmf & 0x0F) != 8 || ((cmf << 8) | flg) % 31 != 0 || (flg & 0x20) != 0)
				throw new InvalidDataException("Invalid zlib header.");
			Skip(2);
			return true;
		}

		protected override void Update(byte[] buf, int offset, int count)
		{
			adler_ = Adler32.Update(adler_, buf, offset, count);
		}

		protected override bool TryReadTrailer()
		{
			if (Available < 4) return false;
			uint value = (uint)(Peek(0) << 24 | Peek(1) << 16 | Peek(2) << 8 | Peek(3));
			Skip(4);
			if (value != adler_)
				throw new InvalidDataException("Adler-32 check of the zlib data failed.");
			return true;
		}

		public override int Reset()
		{
			adler_ = 1;
			return base.Reset();
		}
	}

	/// <summary>Gzip framing (RFC 1952): member header (name, time, comment) and CRC-32/size trailer.</summary>
	internal class GzipDecompressorBase : DeflateDecompressorBase
	{
		internal string fileName_;
		internal DateTime? lastWriteTime_;
		internal string comment_;
		private Crc32 crc_;
		private uint size_;
		private int searchCount_;

		public GzipDecompressorBase()
			: base(false)
		{
		}

		protected override bool TryReadHeader()
		{
			if (Available < 10) return false;
			if (Peek(0) != 0x1F || Peek(1) != 0x8B || Peek(2) != 8)
				throw new InvalidDataException("Invalid gzip header.");
			int flags = Peek(3);
			int pos = 10;
			if ((flags & 4) != 0)
			{
				if (Available < pos + 2) return false;
				pos += 2 + (Peek(pos) | Peek(pos + 1) << 8);
			}
			string name = null, comment = null;
			if ((flags & 8) != 0 && !TryReadText(ref pos, out name)) return false;
			if ((flags & 16) != 0 && !TryReadText(ref pos, out comment)) return false;
			if ((flags & 2) != 0) pos += 2;
			if (Available < pos) return false;
			uint mtime = (uint)(Peek(4) | Peek(5) << 8 | Peek(6) << 16 | Peek(7) << 24);
			fileName_ = name;
			comment_ = comment;
			lastWriteTime_ = mtime == 0 ? (DateTime?)null : DateTimeOffset.FromUnixTimeSeconds(mtime).LocalDateTime;
			Skip(pos);
			return true;
		}

		private bool TryReadText(ref int pos, out string text)
		{
			text = null;
			int start = pos;
			while (pos < Available && Peek(pos) != 0) pos++;
			if (pos >= Available) return false;
			byte[] b = new byte[pos - start];
			for (int i = 0; i < b.Length; i++) b[i] = Peek(start + i);
			text = Encoding.Latin1.GetString(b);
			pos++;
			return true;
		}

		protected override void Update(byte[] buf, int offset, int count)
		{
			crc_.Update(buf, offset, count);
			size_ += (uint)count;
		}

		/// <summary>The inflater took part of the last bytes fed past the data's end: go back to them.</summary>
		protected override void OnBodyEnd(int lastFeedOffset, int lastFeedCount)
		{
			Skip(lastFeedOffset);
			searchCount_ = lastFeedCount;
		}

		/// <summary>
		/// The trailer (CRC-32 and size of the data) starts where the deflate data ended, somewhere
		/// in the last bytes fed: it is the first place there that holds these 8 bytes.
		/// </summary>
		protected override bool TryReadTrailer()
		{
			uint crc = (uint)crc_.Value;
			for (int p = 0; p <= searchCount_ && p + 8 <= Available; p++)
			{
				if ((uint)(Peek(p) | Peek(p + 1) << 8 | Peek(p + 2) << 16 | Peek(p + 3) << 24) == crc &&
					(uint)(Peek(p + 4) | Peek(p + 5) << 8 | Peek(p + 6) << 16 | Peek(p + 7) << 24) == size_)
				{
					Skip(p + 8);
					return true;
				}
			}
			if (Available < searchCount_ + 8) return false;
			throw new InvalidDataException("CRC-32 check of the gzip data failed.");
		}

		public override int Reset()
		{
			crc_ = new Crc32();
			size_ = 0;
			return base.Reset();
		}

		/// <summary>
		/// Starts the next member: the ended member's trailer was read by the codec, so this reads
		/// the next header from the queued input and then the inner stream. False at the end of data.
		/// </summary>
		internal bool ReadHeaderAndFooter(Stream inner, byte[] buffer)
		{
			if (Status == CompressorCodecStatus.End)
				Restart();
			SetInput(buffer, 0, 0, CompressorFlushMode.NoFlush);
			while (!HeaderRead)
			{
				int n = inner.Read(buffer, 0, buffer.Length);
				if (n <= 0)
				{
					if (Available == 0) return false;
					throw new InvalidDataException("Data does not end properly.");
				}
				SetInput(buffer, 0, n, CompressorFlushMode.NoFlush);
			}
			return true;
		}
	}

	internal static class Adler32
	{
		internal static uint Update(uint adler, byte[] buf, int offset, int count)
		{
			uint a = adler & 0xFFFF, b = adler >> 16;
			for (int i = offset; i < offset + count; i++)
			{
				a = (a + buf[i]) % 65521;
				b = (b + a) % 65521;
			}
			return (b << 16) | a;
		}
	}
}
