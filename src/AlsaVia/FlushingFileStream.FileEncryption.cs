/*
 * File stream that flushes its buffer each time it is repositioned, through either the Position
 * setter or Seek.
 */
using System.IO;

namespace AlsaVia
{
    internal class FlushingFileStream : System.IO.FileStream
    {
        public FlushingFileStream(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
            : base(path, mode, access, share)
        {
        }

        public override long Position
        {
            get { return base.Position; }
            set
            {
                base.Position = value;
                base.Flush();
            }
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            if (origin == System.IO.SeekOrigin.End)
            {
                // An end-relative offset becomes absolute using the current Length. For example,
                // Length 100 with offset -10 seeks to 90.
                offset = base.Length + offset;
                origin = System.IO.SeekOrigin.Begin;
            }
            offset = base.Seek(offset, origin);
            // The new position returned by the base Seek is passed back after the flush.
            base.Flush();
            return offset;
        }
    }
}
