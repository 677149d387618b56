using System.IO;

namespace AlsaVia.IO
{
	/// <summary>
	/// A stream that passes every call on to the stream it wraps; derived streams change what they
	/// need (FlushOnDisposeStream: dispose).
	/// </summary>
	internal abstract class StreamWrapper : Stream
	{
		private readonly Stream innerStream;

		protected StreamWrapper(Stream stream)
		{
			this.innerStream = stream;
		}

		protected Stream InnerStream
		{
			get { return this.innerStream; }
		}

		public override bool CanRead
		{
			get { return this.innerStream.CanRead; }
		}

		public override bool CanSeek
		{
			get { return this.innerStream.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return this.innerStream.CanWrite; }
		}

		public override long Length
		{
			get { return this.innerStream.Length; }
		}

		public override long Position
		{
			get { return this.innerStream.Position; }
			set { this.innerStream.Position = value; }
		}

		public override void Flush()
		{
			this.innerStream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return this.innerStream.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return this.innerStream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			this.innerStream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			this.innerStream.Write(buffer, offset, count);
		}
	}
}
