/*
 * Reads a file download from an FTP data connection, either as a raw byte stream or in FTP block
 * mode, where each block starts with a three-byte header. Read checks its arguments and hands off
 * to ReceiveData, which waits on the data socket while watching the control connection for a reply
 * that would end or fail the transfer. ReceiveData and CloseCore share the end-of-data, failure
 * and block-remaining state. CloseCore uses that state to choose between finishing the transfer
 * normally, reporting a failure, or asking the server to abort.
 */
using AlsaVia;
using AlsaVia.Net;
using System;
using System.Net.Sockets;

internal class FtpDownloadStream : FtpInternalStream
{
    #region Init

    /// <summary>
    /// Set once the server signals the end of the data, either by closing the connection or by
    /// sending an end-of-file block; later reads return 0 without touching the socket.
    /// </summary>
    private bool _endOfData;

    /// <summary>
    /// Guards CloseCore so that the data connection is torn down and the transfer is ended at most
    /// once.
    /// </summary>
    private bool _closed;
    /// <summary>
    /// Set when a receive throws and the data socket has been closed; CloseCore then reports a
    /// failed transfer instead of aborting it.
    /// </summary>
    private bool _failed;

    /// <summary>
    /// Payload bytes still unread in the current block-mode block; 0 means the next read must parse
    /// a new header first.
    /// </summary>
    int _blockRemaining;

    /// <summary>
    /// Tick count of the last control-channel check, so ReceiveData polls the control connection
    /// only after about five seconds have passed.
    /// </summary>
    int _lastCheckTime;

    public FtpDownloadStream(bool option, Ftp ftp, FtpInternalStream baseStream, string remotePath, long position)
        : base(option, ftp, baseStream, remotePath, position, null)
    {
    }

    #endregion

    public override bool CanRead
    {
        get
        {
            return true;
        }
    }

    #region Utils

    /// <summary>
    /// Reads a control reply without blocking; a null result means none has arrived, and nothing
    /// changes. A reply passes only while the stored response is preliminary (group 1), and the new
    /// reply must itself be preliminary or a completion (group 2). Anything else sets the stream
    /// state and throws.
    /// </summary>
    void CheckControlResponse()
    {
        FtpResponse response = _ftp.TryReadResponse(true);
        if (response != null)
        {
            if (_response.Group != 1)
            {
                _response = response;
                SetState(FtpStreamState.UnexpectedResponse);
                throw new FtpException(_response);
            }
            _response = response;
            if (_response.Group != 1 && _response.Group != 2)
            {
                SetState(FtpStreamState.Failed);
                throw new FtpException(_response);
            }
        }
    }
    #endregion

    internal int ReceiveData(byte[] buffer, int offset, int count)
    {
        try
        {
            if (_socket == null)
                throw new ObjectDisposedException("FtpStream");

            if (_endOfData)
                return 0;

            // Polling goes through the TLS wrapper when one exists, since the raw socket then
            // carries encrypted bytes.
            ISocket socket = _socket;
            if (_secureSocket != null)
                socket = _secureSocket;

            _ftp.WriteLog(LogLevel.Debug, "Info", "Checking incoming data.");

            int now = _ftp.GetTickCount();

            int elapsed = now - _lastCheckTime;
            // A negative difference means the tick counter wrapped around, so the check runs then
            // as well instead of being skipped for a long time.
            if (elapsed < 0 || elapsed > 5000)
            {
                _lastCheckTime = now;
                CheckControlResponse();
            }

            // Each Poll waits at most 1,000,000 microseconds, which is one second, so the control
            // reply and the overall timeout are checked about once a second while no data is
            // readable.
            while (!socket.Poll(1000000, SocketSelectMode.SelectRead))
            {
                CheckControlResponse();
                _ftp.CheckTimeout();
            }

            if (_transferMode == FtpTransferMode.Block)
            {
                if (_blockRemaining == 0)
                {
                    // A block header is a descriptor byte followed by a 16-bit big-endian byte
                    // count; header bytes 0, 1, 0 give descriptor 0 and a block of 256 bytes.
                    Byte[] header = new Byte[3];

                    int remaining = header.Length;
                    do
                    {
                        int received;

                        if (_secureSocket != null)
                            received = _secureSocket.Receive(header, header.Length - remaining, remaining, SocketFlags.None);
                        else
                            received = _socket.Receive(header, header.Length - remaining, remaining, SocketFlags.None);

                        // The header may arrive in pieces, so the loop keeps reading; a connection
                        // closed partway through a header is treated as a protocol violation.
                        if (received == 0)
                            throw new FtpException(FtpMessages.UnsupportedBlockDescriptor, FtpExceptionStatus.ServerProtocolViolation);

                        remaining -= received;
                    } while (remaining > 0);

                    Int32 descriptor = header[0];

                    _blockRemaining = header[1] * 256 + header[2];

                    switch (descriptor)
                    {
                        case 0:
                            break;

                        // In FTP block mode, descriptor 64 marks end of file, so the transfer ends
                        // here and the read returns 0.
                        case 64:
                            _endOfData = true;
                            _endTime = Environment.TickCount;
                            return 0;

                        default:
                            throw new FtpException(FtpMessages.UnsupportedBlockDescriptor, FtpExceptionStatus.ServerProtocolViolation);
                    }
                }

                // A read never crosses a block boundary. With 100 bytes left in the block and
                // count 4096, only 100 bytes are requested, and the next call reads a fresh
                // header.
                count = Math.Min(_blockRemaining, count);
            }
            int bytesRead;

            if (_secureSocket != null)
                bytesRead = _secureSocket.Receive(buffer, offset, count, SocketFlags.None);
            else
                bytesRead = _socket.Receive(buffer, offset, count, SocketFlags.None);

            if (bytesRead > 0)
                _ftp.WriteLog(LogLevel.Debug, "Info", "Received {0} bytes of data through data connection.", bytesRead);

            if (_transferMode == FtpTransferMode.Block)
                _blockRemaining -= bytesRead;

            _bytesTransferred += bytesRead;

            // A zero-byte receive means the server closed the data connection, which marks the end
            // of the file.
            if (bytesRead == 0)
            {
                _ftp.WriteLog(LogLevel.Info, "Info", "Data transfer ended. {0} bytes transferred.", _bytesTransferred);
                _endOfData = true;
            }

            return bytesRead;
        }
        catch
        {
            // Any failure closes the data socket and sets _failed, so CloseCore reports a failed
            // transfer instead of sending an abort; the exception is rethrown unchanged.
            if (_socket != null)
            {
                _failed = true;
                _socket.Close();
            }
            throw;
        }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (buffer == null)
            throw new ArgumentNullException("buffer", "Buffer cannot be null.");

        if (offset < 0)
            throw ExceptionHelper.ArgumentOutOfRange("offset", offset, "Argument is out of range of valid values.");

        if (count < 0)
            throw ExceptionHelper.ArgumentOutOfRange("count", count, "Argument is out of range of valid values.");

        if (buffer.Length - offset < count)
            throw new ArgumentException("Invalid offset.");

        // A zero-length request returns before any socket or control-channel check.
        if (count == 0)
            return 0;

        try
        {
            return ReceiveData(buffer, offset, count);
        }
        catch (Exception ex)
        {
            _ftp.WriteLog(LogLevel.Error, "Info", "Error while reading data: {0}", ex);
            throw;
        }
    }

    protected override void CloseCore()
    {
        base.CloseCore();

        // Base cleanup runs on every call, but everything below runs only once.
        if (_closed)
            return;

        try
        {
            // The transfer is finished normally when all data has arrived or when the control
            // channel has left the preliminary state; otherwise it is still running on the server.
            if (_endOfData || _response.Group != 1)
            {
                _ftp.WriteLog(LogLevel.Info, "Info", "Closing downloading data connection.");

                try
                {
                    // In block mode with all data received, the data socket is left open, and the
                    // return still passes through the finally block that ends the transfer. An
                    // unfinished block transfer falls back to stream mode so that its socket gets
                    // closed.
                    if (_transferMode == FtpTransferMode.Block)
                    {
                        if (_endOfData)
                        {
                            _closed = true;
                            return;
                        }
                        else
                            _transferMode = FtpTransferMode.Stream;
                    }

                    try
                    {
                        // Shutdown is sent only on a plain socket; a failure there is logged and
                        // does not stop the close.
                        if (_secureSocket == null)
                        {
                            if (_socket != null)
                                _socket.Shutdown(SocketShutdown.Both);
                        }
                    }
                    catch (Exception ex)
                    {
                        _ftp.WriteLog(LogLevel.Debug, "Info", "Error while closing data connection: {0}", ex);
                    }

                    if (_secureSocket != null)
                    {
                        _secureSocket.Close();
                        _secureSocket = null;
                        _socket = null;
                        _socketClosed = true;
                    }
                    else if (_socket != null)
                    {
                        _socket.Close();
                        _socket = null;
                        _socketClosed = true;
                    }
                }
                finally
                {
                    // Runs even when closing the sockets throws, so the transfer is always
                    // reported with the last control response and the close is not repeated.
                    _closed = true;
                    _ftp.EndTransfer(this, _response, _remotePath, 0, _length, false, _asyncState);
                }

                _ftp.WriteLog(LogLevel.Info, "Info", "Data connection closed.");
            }
            else
            {
                // After a failed receive the socket is already closed, so only the pending
                // transfer is ended; otherwise the server is told to abort, with the byte count
                // received so far.
                if (_failed)
                {
                    _ftp.WriteLog(LogLevel.Info, "Info", "Data connection failed.");
                    _ftp.EndTransfer(_asyncState);
                }
                else
                {
                    _ftp.WriteLog(LogLevel.Info, "Info", "Aborting downloading data connection.");
                    _ftp.AbortTransfer(this, _bytesTransferred, _asyncState);
                }

                _transferMode = FtpTransferMode.Stream;
                _socket = null;

                _closed = true;
            }
        }
        catch (Exception ex)
        {
            _ftp.WriteLog(LogLevel.Error, "Info", "Error while closing data connection: {0}", ex);
            throw;
        }
    }
}
