/*
 * File stream that flushes after every reposition through Position or Seek, so buffered data is
 * written before the file offset moves.
 */
namespace AlsaVia
{
	internal class FlushingFileStream : System.IO.FileStream
	{
		public FlushingFileStream(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share) : base(path, mode, access, share)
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
				this.Flush();
			}
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			if (origin == System.IO.SeekOrigin.End)
			{
				// End-relative seeks become absolute first; with Length 100 and offset -10, the
				// base seek goes to 90 from Begin.
				offset = this.Length + offset;
				origin = System.IO.SeekOrigin.Begin;
			}
			offset = base.Seek(offset, origin);
			this.Flush();
			return offset;
		}
	}
}
