/*
 * Exposes a remote SFTP file handle as a Stream, keeping its own position and turning reads,
 * writes, length queries and truncation into session calls on that handle. Flags given at
 * construction decide whether the stream can be read, written and sought.
 * CacheLengthAndDisableSeek can later move the position to the file's current length and turn
 * seeking off, after which Position, Length, Seek and SetLength throw. Reads and writes move in
 * chunks of at most 65536 bytes at the tracked offset. Disposing hands the handle to the session
 * once and nulls it, after which every member throws ObjectDisposedException.
 */
using System;
using System.IO;

namespace AlsaVia.Net
{
    internal class SftpFileStream : DisposeHookStream
    {
        private readonly SftpSession session;
        /// <summary>
        /// Offset of the next read or write, kept locally and never asked of the server; it may lie
        /// past the file end because Seek does not check the length.
        /// </summary>
        private long position;
        /// <summary>
        /// Null once disposed; EnsureNotDisposed treats null as the disposed state.
        /// </summary>
        private SftpFileHandle handle;
        /// <summary>
        /// flag_1 allows reading, flag_2 allows writing, and flag_3 marks the stream as not
        /// seekable.
        /// </summary>
        private SftpStreamFlags flags;

        internal SftpFileStream(SftpSession session, SftpFileHandle handle, SftpStreamFlags flags)
        {
            if (session == null)
            {
                throw new ArgumentNullException("sftp");
            }
            if (handle == null)
            {
                throw new ArgumentNullException("handle");
            }
            this.session = session;
            this.handle = handle;
            this.flags = flags;
        }

        /// <summary>
        /// Called first by every public member, so a disposed stream fails before any session call
        /// is made.
        /// </summary>
        private void EnsureNotDisposed()
        {
            if (this.handle == null)
            {
                throw new ObjectDisposedException("SftpStream");
            }
        }

        /// <summary>
        /// Sets the position to the length taken from the handle's attributes, so later writes land
        /// at the end, then sets flag_3; after this even reading Position throws.
        /// </summary>
        internal void CacheLengthAndDisableSeek()
        {
            this.position = this.session.method_13(this.handle, SftpAttributeKind.const_1, true, null).Length;
            this.flags = (this.flags | SftpStreamFlags.flag_3);
        }

        public override bool CanRead
        {
            get
            {
                this.EnsureNotDisposed();
                return (this.flags & SftpStreamFlags.flag_1) != 0;
            }
        }

        public override bool CanSeek
        {
            get
            {
                this.EnsureNotDisposed();
                // Seekable only while flag_3 is clear.
                return (this.flags & SftpStreamFlags.flag_3) == 0;
            }
        }

        public override bool CanWrite
        {
            get
            {
                this.EnsureNotDisposed();
                return (this.flags & SftpStreamFlags.flag_2) != 0;
            }
        }

        /// <summary>
        /// Nothing is buffered locally, so Flush only checks for disposal.
        /// </summary>
        public override void Flush()
        {
            this.EnsureNotDisposed();
        }

        public override long Length
        {
            get
            {
                this.EnsureNotDisposed();
                if ((this.flags & SftpStreamFlags.flag_3) != 0)
                {
                    throw new InvalidOperationException("Stream is not seekable.");
                }
                // Queried from the session on every call rather than cached.
                return this.session.method_13(this.handle, SftpAttributeKind.const_1, true, null).Length;
            }
        }

        public override long Position
        {
            get
            {
                this.EnsureNotDisposed();
                if ((this.flags & SftpStreamFlags.flag_3) != 0)
                {
                    throw new InvalidOperationException("Stream is not seekable.");
                }
                return this.position;
            }
            set
            {
                this.EnsureNotDisposed();
                // Goes through Seek, so it throws when seeking is disabled and rejects negative
                // results.
                this.Seek(value, SeekOrigin.Begin);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            this.EnsureNotDisposed();
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "Buffer cannot be null.");
            }
            if (offset < 0)
            {
                throw Class2973.smethod_1("offset", offset, "Argument is out of range of valid values.");
            }
            if (count < 0)
            {
                throw Class2973.smethod_1("count", count, "Argument is out of range of valid values.");
            }
            // Written as a subtraction so a large offset plus count cannot overflow; example:
            // buffer length 10, offset 8 and count 3 fail because 2 < 3.
            if (buffer.Length - offset < count)
            {
                throw new ArgumentException("Invalid offset.");
            }
            if ((this.flags & SftpStreamFlags.flag_1) == 0)
            {
                throw new InvalidOperationException("Stream is not readable.");
            }
            // Keeps the starting offset so the return value is the total number of bytes copied
            // across all chunks.
            int start = offset;
            while (count > 0)
            {
                // Example: count 150000 asks for 65536, 65536, then 18928 bytes, unless a chunk
                // comes back short first.
                int chunkSize = Math.Min(count, 65536);
                byte[] data = this.session.method_7(this.handle, this.position, chunkSize, null);
                // Stops on null or on an empty chunk, so a read that gets nothing returns 0.
                if (data == null || data.Length == 0)
                {
                    break;
                }
                // A short chunk is accepted, and the loop then asks for the rest from the advanced
                // position.
                data.CopyTo(buffer, offset);
                this.position += data.Length;
                offset += data.Length;
                count -= data.Length;
            }
            return offset - start;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            this.EnsureNotDisposed();
            if ((this.flags & SftpStreamFlags.flag_3) != 0)
            {
                throw new InvalidOperationException("Stream is not seekable.");
            }
            long newPosition = 0L;
            // Only computes the new position; no server call is made except for SeekOrigin.End,
            // which reads Length.
            switch (origin)
            {
                case SeekOrigin.Begin:
                    newPosition = offset;
                    break;
                case SeekOrigin.Current:
                    newPosition = this.position + offset;
                    break;
                case SeekOrigin.End:
                    // Example: length 1000 and offset -24 give 976.
                    newPosition = this.Length + offset;
                    break;
                default:
                    throw Class2973.smethod_1("origin", origin, "Argument is out of range of valid values.");
            }
            // A negative result throws and leaves the current position unchanged.
            if (newPosition < 0L)
            {
                throw Class2968.smethod_15("An attempt was made to move the position before the beginning of the stream.", new object[0]);
            }
            this.position = newPosition;
            return this.position;
        }

        /// <summary>
        /// Requires the stream to be both seekable and writable. It sends a new attributes object
        /// with the length in Int64_0 and leaves the position untouched, even if that position is
        /// now past the end.
        /// </summary>
        public override void SetLength(long value)
        {
            this.EnsureNotDisposed();
            if ((this.flags & SftpStreamFlags.flag_3) != 0)
            {
                throw new InvalidOperationException("Stream is not seekable.");
            }
            if ((this.flags & SftpStreamFlags.flag_2) == 0)
            {
                throw new InvalidOperationException("Stream is not writable.");
            }
            SftpAttributes attrs = new SftpAttributes();
            attrs.Int64_0 = value;
            this.session.RaiseTraversing(this.handle, attrs, null);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.EnsureNotDisposed();
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "Buffer cannot be null.");
            }
            if (offset < 0)
            {
                throw Class2973.smethod_1("offset", offset, "Argument is out of range of valid values.");
            }
            if (count < 0)
            {
                throw Class2973.smethod_1("count", count, "Argument is out of range of valid values.");
            }
            if (buffer.Length - offset < count)
            {
                throw new ArgumentException("Invalid offset.");
            }
            if ((this.flags & SftpStreamFlags.flag_2) == 0)
            {
                throw new InvalidOperationException("Stream is not writable.");
            }
            // Unlike Read, each chunk is taken as fully written: the position advances by
            // chunkSize, not by any count from the session.
            while (count > 0)
            {
                // Example: count 70000 sends 65536 bytes, then 4464 bytes.
                int chunkSize = Math.Min(count, 65536);
                this.session.method_10(this.handle, this.position, buffer, offset, chunkSize, null);
                this.position += (long)chunkSize;
                offset += chunkSize;
                count -= chunkSize;
            }
        }

        /// <summary>
        /// The null check makes any disposal after the first a no-op, and nulling the handle puts
        /// every other member into the disposed state.
        /// </summary>
        protected override void OnDisposing()
        {
            base.OnDisposing();
            if (this.handle != null)
            {
                this.session.method_6(this.handle, true, null);
                this.handle = null;
            }
        }
    }
}
