/*
 * Wraps an open data stream so that FtpException from reads, writes and close reaches callers as
 * WebException, and ties the FTP session's lifetime to the stream. Reads and writes go straight
 * through, and Disconnect is called only from Close, so the session ends when this wrapper is
 * closed or disposed, not when the inner stream is.
 */
using System.IO;
namespace AlsaVia.Net
{
    /// <summary>
    /// Passes calls through to the data stream, turns FtpException into WebException, and ends the
    /// FTP session on close.
    /// </summary>
    internal class FtpTransferStream : Stream
    {
        /// <summary>
        /// The wrapped stream that every member delegates to.
        /// </summary>
        private readonly Stream _stream;
        /// <summary>
        /// The session object used only by Close to disconnect.
        /// </summary>
        private readonly AlsaVia.Net.Ftp _ftp;
        public override int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                // Returns the inner stream's count unchanged; exceptions other than FtpException
                // propagate as they are.
                return _stream.Read(buffer, offset, count);
            }
            catch (AlsaVia.Net.FtpException fe)
            {
                throw fe.ToWebException();
            }
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            try
            {
                _stream.Write(buffer, offset, count);
            }
            catch (AlsaVia.Net.FtpException fe)
            {
                throw fe.ToWebException();
            }
        }



        /// <summary>
        /// Unlike Read, Write and Close, these members catch nothing, so whatever the inner stream
        /// throws propagates unchanged.
        /// </summary>
        public override bool CanRead
        {
            get { return _stream.CanRead; }
        }

        public override bool CanWrite
        {
            get { return _stream.CanWrite; }
        }

        public override bool CanSeek
        {
            get { return _stream.CanSeek; }
        }

        public override long Length
        {
            get { return _stream.Length; }
        }

        public override long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }

        public override void SetLength(long length)
        {
            _stream.SetLength(length);
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        public override void Flush()
        {
            _stream.Flush();
        }
        /// <summary>
        /// Disconnect runs in finally, so the session ends even when closing the data stream
        /// throws.
        /// </summary>
        public override void Close()
        {
            try
            {
                _stream.Close();
            }

            catch (AlsaVia.Net.FtpException fe)
            {
                throw fe.ToWebException();
            }
            finally
            {
                // If Disconnect itself throws, that exception replaces any exception raised in the
                // try block.
                _ftp.Disconnect();
            }
        }
        /// <summary>
        /// Neither argument is checked for null before being stored.
        /// </summary>
        public FtpTransferStream(Stream stream, AlsaVia.Net.Ftp ftp)
        {
            _stream = stream;
            _ftp = ftp;
        }
    }
}
