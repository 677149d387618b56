/*
 * Wraps another stream so that data written to it is compressed, or data read from it is
 * decompressed, through a Codec chosen once in the constructor. A compressing instance is
 * write-only and a decompressing one is read-only. Bytes move between the caller, the codec and
 * the inner stream through one shared scratch buffer. Closing finishes the compressed output
 * before closing the inner stream.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.Connection;
internal class CompressedTransferStream : StreamBase
{
    private readonly Stream _stream;
    private readonly byte[] _buffer;
    private readonly Codec _codec;
    private readonly bool _compress;
    /// <summary>
    /// Guards CloseCore so the Finish step runs at most once, even if Close is called again.
    /// </summary>
    private bool _finished;
    public CompressedTransferStream(System.IO.Stream stream, bool compress)
    {
        _compress = compress;
        // Scratch buffer of 0xC000 (49152) bytes. It holds data read from the inner stream for the
        // codec, and codec output written to the inner stream.
        _buffer = new Byte[0XC000];
        _stream = stream;
        if (!_compress)
        {
            this._codec = new Decompressor();
        }
        else
        {
            this._codec = new Compressor();
        }
    }

    public override bool CanRead
    {
        get
        {
            return !_compress;
        }
    }


    public override bool CanSeek
    {
        get
        {
            return false;
        }
    }

    public override bool CanWrite
    {
        get
        {
            return _compress;
        }
    }

    public override long Length
    {
        get
        {
            throw (new NotSupportedException());
        }
    }

    public override long Position
    {
        get
        {
            throw (new NotSupportedException());
        }
        set
        {
            throw (new NotSupportedException());
        }
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        throw (new NotSupportedException());
    }

    public override void SetLength(long value)
    {
        throw (new NotSupportedException());
    }

    /// <summary>
    /// Loops on the codec state, feeding it more inner-stream data while it needs input, and
    /// returns as soon as Output yields bytes. It returns 0 when the inner stream runs dry or the
    /// codec has finished.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        if (_compress)
        {
            throw (new NotSupportedException());
        }
        if (count == 0)
        {
            return 0;
        }

        int read;

        while (true)
        {
            switch (_codec.State)
            {
                case CodecState.Finished:
                    {
                        read = _stream.Read(_buffer, 0, _buffer.Length);
                        if (read > 0)
                        {
                            read = _stream.Read(_buffer, 0, _buffer.Length);
                        }

                        // A finished codec always reports end of data, whatever the reads above
                        // returned.
                        return 0;
                    }
                case CodecState.NeedsInput:
                    {
                        read = _stream.Read(_buffer, 0, (_buffer.Length));

                        // The inner stream ended before the codec finished, and this is also
                        // reported as end of data.
                        if (read == 0)
                        {
                            return 0;
                        }
                        _codec.Input(_buffer, 0, read,
                            FlushMode.None);

                        continue;
                    }
                case CodecState.HasOutput:
                    {
                        read = _codec.Output(buffer, offset,
                            count);
                        if (read > 0)
                        {
                            return read;
                        }

                        // Output produced nothing even though the state was HasOutput, so the loop
                        // reads the state again.
                        break;
                    }
            }
        }
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (!_compress)
        {
            throw (new NotSupportedException());
        }

        // All written bytes go to the codec first, and then whatever it can emit is drained to the
        // inner stream.
        _codec.Input(buffer, offset, count,
            FlushMode.None);

        WriteOutput();
    }

    /// <summary>
    /// Sends a zero-length input with FlushMode.Flush so the codec emits pending output. On a
    /// decompressing stream it does nothing.
    /// </summary>
    public override void Flush()
    {
        if (_compress)
        {
            _codec.Input(_buffer, 0, 0, FlushMode.Flush);

            WriteOutput();
        }
    }

    /// <summary>
    /// Drains codec output through the scratch buffer until the state leaves HasOutput.
    /// </summary>
    private void WriteOutput()
    {
        int read;

        while (_codec.State == CodecState.HasOutput)
        {
            read = _codec.Output(_buffer, 0, _buffer.Length);
            if (read > 0)
            {
                _stream.Write(_buffer, 0, read);
            }
        }
    }

    protected override void CloseCore()
    {
        base.CloseCore();

        // Only a compressing stream sends FlushMode.Finish, which lets the codec emit its
        // remaining output before the inner stream is closed.
        if (!_finished && _compress)
        {
            _finished = true;

            _codec.Input(_buffer, 0, 0,
                FlushMode.Finish);

            WriteOutput();
        }

        _stream.Close();
    }
}
