/*
 * File stream that flushes after every position change, whether it comes through the Position
 * setter or through Seek. End-relative seeks are first turned into begin-relative ones using the
 * current length.
 */
using System.IO;

namespace AlsaVia
{
    internal class FlushingFileStream : FileStream
    {
        public FlushingFileStream(string path, FileMode mode, FileAccess access, FileShare share) :
            base(path, mode, access, share)
        { }

        public override long Position
        {
            get { return base.Position; }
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
                // Example: length 100 and offset -10 give the absolute offset 90, which is then
                // sought from the beginning.
                offset = base.Length + offset;
                origin = SeekOrigin.Begin;
            }
            offset = base.Seek(offset, origin);
            base.Flush();
            return offset;
        }
    }
}
