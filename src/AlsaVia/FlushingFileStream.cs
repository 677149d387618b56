/*
 * File stream that calls Flush after every Seek call and every Position assignment.
 */
using System.IO;

namespace AlsaVia
{
	class FlushingFileStream : FileStream
	{
		// Methods
		public FlushingFileStream(string path, FileMode mode, FileAccess access, FileShare share) : base(path, mode, access, share)
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			// End-relative offsets become absolute before seeking: with length 100 and offset -10,
			// the seek goes to 90 from the beginning.
			if (origin == SeekOrigin.End)
			{
				offset = base.Length + offset;
				origin = SeekOrigin.Begin;
			}

			offset = base.Seek(offset, origin);
			Flush();
			return offset;
		}

		// Properties
		public override long Position
		{
			get
			{
				return base.Position;
			}
			set
			{
				base.Position = value;
				Flush();
			}
		}
	}
}
