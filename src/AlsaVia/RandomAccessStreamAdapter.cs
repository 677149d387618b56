/*
 * Wraps a Windows Runtime random-access stream as a .NET Stream, passing data operations to its
 * AsStream view while enforcing read and write permissions fixed at construction. The constructor
 * sets canRead and canWrite from the requested access mode combined with the underlying stream's
 * own capabilities, and for one open mode moves to the end first. Read, Write and SetLength throw
 * NotSupportedException when the matching flag is off, while Seek and Position are always passed
 * through. Disposal releases both the wrapper and the random-access stream.
 */
using System;
using System.IO;
using Windows.Storage.Streams;

namespace AlsaVia
{
	/// <exclude/>
	class RandomAccessStreamAdapter : Stream
	{
		readonly string filePath;
		readonly IRandomAccessStream randomAccessStream;
		readonly Stream stream;
		bool canRead;
		bool canWrite;
		public RandomAccessStreamAdapter(IRandomAccessStream randomAccessStream, string filePath, OpenMode fileMode, AccessMode fileAccess)
		{
			this.filePath = filePath;
			this.randomAccessStream = randomAccessStream;
			this.stream = randomAccessStream.AsStream();
			// For this open mode the position starts at the end, so later writes append to
			// existing content.
			if (fileMode == OpenMode.const_5)
			{
				this.stream.Seek(0L, SeekOrigin.End);
			}
			// An access mode not matched below leaves both flags false, so the stream is neither
			// readable nor writable.
			switch (fileAccess)
			{
			case AccessMode.const_0:
				this.canRead = this.randomAccessStream.CanRead;
				return;
			case AccessMode.const_1:
				this.canWrite = this.randomAccessStream.CanWrite;
				return;
			case AccessMode.const_2:
				this.canRead = this.randomAccessStream.CanRead;
				this.canWrite = this.randomAccessStream.CanWrite;
				return;
			}
		}
		public string FilePath
		{
			get
			{
				return this.filePath;
			}
		}
		public override bool CanRead
		{
			get
			{
				return this.canRead;
			}
		}
		public override bool CanSeek
		{
			get
			{
				return true;
			}
		}
		public override bool CanWrite
		{
			get
			{
				return this.canWrite;
			}
		}
		public override void Flush()
		{
			if (this.canWrite == true)
			{
				this.stream.Flush();
			}
		}
		public override long Length
		{
			get
			{
				return this.stream.Length;
			}
		}
		public override long Position
		{
			get
			{
				return this.stream.Position;
			}
			set
			{
				this.stream.Position = value;
			}
		}
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (this.canRead == false)
			{
				throw new NotSupportedException("The stream is not readable.");
			}
			return this.stream.Read(buffer, offset, count);
		}
		public override long Seek(long offset, SeekOrigin origin)
		{
			return this.stream.Seek(offset, origin);
		}
		public override void SetLength(long value)
		{
			if (this.canWrite == false)
			{
				throw new NotSupportedException("The stream is not writable.");
			}
			this.stream.SetLength(value);
		}
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (this.canWrite == false)
			{
				throw new NotSupportedException("The stream is not writable.");
			}
			this.stream.Write(buffer, offset, count);
		}
		/// <summary>
		/// Disposes the AsStream view first, then the random-access stream it was created from.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing == true)
			{
				this.stream.Dispose();
				this.randomAccessStream.Dispose();
			}
		}
	}
}
