using System;
using System.IO;
using MK = MimeKit;

namespace AlsaVia.Mime.TransferEncoding
{
	/// <summary>Write-only stream: decodes a transfer encoding and writes the result to output.</summary>
	internal class DecodingStream : Stream
	{
		private readonly Stream output;
		private readonly MK.IO.Filters.IMimeFilter filter;
		private bool finished;

		internal DecodingStream(Stream output, MK.IO.Filters.IMimeFilter filter)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			this.output = output;
			this.filter = filter;
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return !this.finished; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (this.finished)
			{
				throw new ObjectDisposedException(this.GetType().Name);
			}
			int outputIndex, outputLength;
			byte[] decoded = this.filter.Filter(buffer, offset, count, out outputIndex, out outputLength);
			this.output.Write(decoded, outputIndex, outputLength);
		}

		public override void Flush()
		{
			this.output.Flush();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && !this.finished)
			{
				int outputIndex, outputLength;
				byte[] decoded = this.filter.Flush(new byte[0], 0, 0, out outputIndex, out outputLength);
				this.output.Write(decoded, outputIndex, outputLength);
				this.output.Flush();
				this.finished = true;
			}
			base.Dispose(disposing);
		}

		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
