/*
 * File stream that flushes its buffer after each explicit repositioning, whether through the
 * Position setter or through Seek.
 */
using System.IO;

namespace AlsaVia
{
	class FlushingFileStream : FileStream
	{
		public FlushingFileStream(string path, FileMode mode, FileAccess access, FileShare share) : base(path, mode, access, share)
		{
		}

		public override long Position
		{
			get
			{
				return base.Position;
			}
			set
			{
				base.Position = value;
				base.Flush();
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (origin == SeekOrigin.End)
			{
				// End-relative seeks become absolute from the current length; for a 100-byte file,
				// offset -10 becomes position 90.
				offset = base.Length + offset;
				origin = SeekOrigin.Begin;
			}
			offset = base.Seek(offset, origin);
			base.Flush();
			return offset;
		}
	}
}
