/*
 * Exposes an SFTP file handle as a Stream, with every operation going through the shared session.
 * The access flags decide what the stream allows: flag_1 allows reading, flag_2 allows writing,
 * and flag_3 turns seeking off. The file offset is kept only in the local position field, and each
 * read or write sends that offset to the session in chunks of at most 65536 bytes. CloseHandle
 * releases the handle and clears it, and from then on every member that checks for disposal
 * throws.
 */
using System;
using System.Collections.Generic;
using System.IO;

using AlsaVia.Net;

namespace AlsaVia.Net
{
    internal class SftpFileStream : Stream27
    {
        #region Fields

        private readonly SftpSession session;
        /// <summary>
        /// Once this is null the stream counts as disposed; ThrowIfDisposed and CloseHandle both
        /// test it.
        /// </summary>
        private SftpHandle handle;

        /// <summary>
        /// Flag_1 and flag_2 allow reading and writing; flag_3, when set, turns off Seek, Position
        /// reads, Length and SetLength.
        /// </summary>
        private StreamAccess access;

        /// <summary>
        /// The offset for the next read or write; it moves only here and is never read back from
        /// the server.
        /// </summary>
        private long position;

        #endregion

        #region Methods

        internal SftpFileStream(SftpSession sftp, SftpHandle handle, StreamAccess access)
        {
            // Both arguments must be non-null, because a null handle would make the stream look
            // disposed from the start.
            if (sftp == null)
                throw new ArgumentNullException("sftp");

            if (handle == null)
                throw new ArgumentNullException("handle");

            session = sftp;
            this.handle = handle;
            this.access = access;
        }

        private void ThrowIfDisposed()
        {
            if (handle == null)
                throw new ObjectDisposedException("SftpStream");
        }

        /// <summary>
        /// Moves the position to the file's current length as the server reports it, then sets
        /// flag_3. After that the position can no longer be read or changed through Seek.
        /// </summary>
        internal void CacheLength()
        {
            var attributes = session.method_13(handle, SftpFetchMode.const_1, true, null);

            position = attributes.Length;
            access |= StreamAccess.flag_3;
        }

        public override bool CanRead
        {
            get
            {
                ThrowIfDisposed();
                return (access & StreamAccess.flag_1) != 0;
            }
        }

        public override bool CanSeek
        {
            get
            {
                ThrowIfDisposed();
                return (access & StreamAccess.flag_3) == 0;
            }
        }

        public override bool CanWrite
        {
            get
            {
                ThrowIfDisposed();
                return (access & StreamAccess.flag_2) != 0;
            }
        }

        /// <summary>
        /// Write sends data to the session at once, so nothing is buffered here and only the
        /// disposal check is left.
        /// </summary>
        public override void Flush()
        {
            ThrowIfDisposed();
        }

        public override long Length
        {
            get
            {
                ThrowIfDisposed();

                if ((access & StreamAccess.flag_3) != 0)
                    throw new InvalidOperationException("Stream is not seekable.");

                // Asks the server every time instead of caching, so the result tracks writes made
                // through this stream.
                var attributes = session.method_13(handle, SftpFetchMode.const_1, true, null);

                return attributes.Length;
            }
        }

        public override long Position
        {
            get
            {
                ThrowIfDisposed();

                if ((access & StreamAccess.flag_3) != 0)
                    throw new InvalidOperationException("Stream is not seekable.");

                return position;
            }
            set
            {
                ThrowIfDisposed();
                Seek(value, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Reads from the local position and moves it forward by the bytes actually received.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            ThrowIfDisposed();

            if (buffer == null)
                throw new ArgumentNullException("buffer", "Buffer cannot be null.");
            if (offset < 0)
                throw Class380.smethod_1("offset", offset, "Argument is out of range of valid values.");
            if (count < 0)
                throw Class380.smethod_1("count", count, "Argument is out of range of valid values.");
            if (buffer.Length - offset < count)
                throw new ArgumentException("Invalid offset.");

            if ((access & StreamAccess.flag_1) == 0)
                throw new InvalidOperationException("Stream is not readable.");

            var result = offset;

            while (count > 0)
            {
                // Asks for at most 65536 bytes per request. For example, count 100000 first asks
                // for 65536; if all of it arrives, the next request is 34464.
                var bytesRead = Math.Min(count, 65536);
                var data = session.method_7(handle, position, bytesRead, null);

                // Stops on a null or empty reply; an empty first reply copies nothing, so the
                // call returns zero.
                if (data == null || data.Length == 0)
                    break;

                data.CopyTo(buffer, offset);

                // Moves forward by the length of the reply rather than the requested size, so a
                // short reply simply triggers another request for the rest.
                position += data.Length;
                offset += data.Length;
                count -= data.Length;
            }

            // Returns the total number of bytes copied into buffer.
            return offset - result;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            ThrowIfDisposed();

            if ((access & StreamAccess.flag_3) != 0)
                throw new InvalidOperationException("Stream is not seekable.");

            long newPosition;

            switch (origin)
            {
                case SeekOrigin.Begin:
                    newPosition = offset;
                    break;
                case SeekOrigin.Current:
                    newPosition = position + offset;
                    break;
                case SeekOrigin.End:
                {
                    // Seeking from the end costs a server round trip through Length.
                    var length = Length;

                    newPosition = length + offset;
                    break;
                }
                default:
                    throw Class380.smethod_1("origin", origin, "Argument is out of range of valid values.");
            }

            // Only negative targets are rejected; a position past the end of the file is accepted.
            if (newPosition < 0)
                throw Class375.smethod_15("An attempt was made to move the position before the beginning of the stream.");

            position = newPosition;

            return position;
        }

        public override void SetLength(long value)
        {
            ThrowIfDisposed();

            if ((access & StreamAccess.flag_3) != 0)
                throw new InvalidOperationException("Stream is not seekable.");

            if ((access & StreamAccess.flag_2) == 0)
                throw new InvalidOperationException("Stream is not writable.");

            // Sends a fresh attribute set with only Int64_0 assigned from value.
            var attributes = new SftpAttributes();
            attributes.Int64_0 = value;

            session.RaiseTraversing(handle, attributes, null);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            ThrowIfDisposed();

            if (buffer == null)
                throw new ArgumentNullException("buffer", "Buffer cannot be null.");
            if (offset < 0)
                throw Class380.smethod_1("offset", offset, "Argument is out of range of valid values.");
            if (count < 0)
                throw Class380.smethod_1("count", count, "Argument is out of range of valid values.");
            if (buffer.Length - offset < count)
                throw new ArgumentException("Invalid offset.");

            if ((access & StreamAccess.flag_2) == 0)
                throw new InvalidOperationException("Stream is not writable.");

            while (count > 0)
            {
                // Splits the data into pieces of at most 65536 bytes; count 150000 goes out as
                // 65536, 65536 and 18928, each at the current position.
                var length = Math.Min(count, 65536);

                session.method_10(handle, position, buffer, offset, length, null);

                position += length;
                offset += length;
                count -= length;
            }
        }

        /// <summary>
        /// Runs the base cleanup first, then releases the handle through the session. Clearing the
        /// handle makes a repeated call do nothing and makes later member calls throw
        /// ObjectDisposedException.
        /// </summary>
        protected override void CloseHandle()
        {
            base.CloseHandle();

            if (handle != null)
            {
                session.method_6(handle, true, null);
                handle = null;
            }
        }

        #endregion
    }
}
