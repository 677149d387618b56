/*
 * Wraps a Windows Runtime random-access stream as a .NET Stream whose read and write rights are
 * the requested access narrowed by what the underlying stream supports. The constructor fixes
 * those rights once, and Append mode moves the position to the end. Read, Write and SetLength
 * check the stored flags before forwarding, while seeking and position calls pass straight
 * through.
 */
using System;
using System.IO;
using Windows.Storage.Streams;

namespace AlsaVia
{
    // Stream over a file in the application's storage.
    internal class StorageFileStream : Stream
    {
        private readonly string _fileName;
        private readonly IRandomAccessStream _randomAccessStream;
        private readonly Stream _stream;
        private bool _canRead;
        private bool _canWrite;

        /// <summary>
        /// The wrapper owns randomAccessStream and disposes it in Dispose; fileName is only stored
        /// for FileName and is never used to open anything.
        /// </summary>
        public StorageFileStream(IRandomAccessStream randomAccessStream, string fileName, StorageFileMode mode, StorageFileAccess access)
        {
            _fileName = fileName;
            _randomAccessStream = randomAccessStream;
            _stream = randomAccessStream.AsStream();
            // Append starts at the end, so writes append.
            if (mode == StorageFileMode.Append)
                _stream.Seek(0L, SeekOrigin.End);

            // An access outside these three leaves both flags false, so the stream can neither read
            // nor write.
            switch (access)
            {
                case StorageFileAccess.Read:
                    // Each flag copies the underlying capability, so a requested right can only be
                    // narrowed: Write access on a stream whose CanWrite is false leaves both flags
                    // false.
                    _canRead = _randomAccessStream.CanRead;
                    break;
                case StorageFileAccess.Write:
                    _canWrite = _randomAccessStream.CanWrite;
                    break;
                case StorageFileAccess.ReadWrite:
                    _canRead = _randomAccessStream.CanRead;
                    _canWrite = _randomAccessStream.CanWrite;
                    break;
            }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public override bool CanRead
        {
            get { return _canRead; }
        }

        /// <summary>
        /// Reports true without consulting the wrapped stream.
        /// </summary>
        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return _canWrite; }
        }

        public override void Flush()
        {
            // On a non-writable stream, Flush does nothing instead of throwing.
            if (_canWrite)
                _stream.Flush();
        }

        public override long Length
        {
            get { return _stream.Length; }
        }

        /// <summary>
        /// Position and Seek are not gated by the access flags, so even a stream with no read or
        /// write right can be repositioned.
        /// </summary>
        public override long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!_canRead)
                throw new NotSupportedException("The stream is not readable.");
            return _stream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            if (!_canWrite)
                throw new NotSupportedException("The stream is not writable.");
            _stream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!_canWrite)
                throw new NotSupportedException("The stream is not writable.");
            _stream.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, as on a finalizer path, neither stream is released here.
            if (disposing)
            {
                // The .NET wrapper is released before the Windows Runtime stream it was created
                // over.
                _stream.Dispose();
                _randomAccessStream.Dispose();
            }
        }
    }
}
