/*
 * Wraps another stream and caps read and write bandwidth by cutting transfers into chunks and
 * sleeping until each chunk's time slot comes due. The read and write directions are scheduled
 * separately, each with its own limit, chunk size, interval and next-slot time. Setting a limit
 * computes the chunk size and interval and starts the schedule at the current tick count. Each
 * throttled transfer calls WaitForSlot first and UpdateNextTime afterward, which pushes the next
 * slot forward. Every other member passes straight through to the inner stream.
 */
using System;
using System.IO;
using System.Threading;

internal class ThrottledStream : ___ddRG, IDisposable
{
    const int MaxReadChunkSize = 65536;
    const int MaxWriteChunkSize = 65536;

    const int MinChunkSize = 512;

    readonly Stream _innerStream;

    /// <summary>
    /// Limits are in units of 1024 bytes per second, and 0 means unthrottled.
    /// </summary>
    int _readLimit;
    int _writeLimit;

    /// <summary>
    /// Times and intervals are milliseconds multiplied by 4294967295, so fractions of a millisecond
    /// survive integer division.
    /// </summary>
    long _readChunkInterval;
    long _writeChunkInterval;
    long _nextReadTime;
    long _nextWriteTime;

    int _readChunkSize;
    int _writeChunkSize;

    /// <summary>
    /// Latches after the inner stream returns 0 bytes, so later reads return 0 without touching it.
    /// </summary>
    bool _endOfStream;

    enum Direction
    {
        Read,
        Write
    }

    public int ReadBytesPerSecond
    {
        get { return _readLimit; }
        set { SetLimit(value, Direction.Read); }
    }

    public int WriteBytesPerSecond
    {
        get { return _writeLimit; }
        set { SetLimit(value, Direction.Write); }
    }

    /// <summary>
    /// Picks the smallest power of two from minSize that covers a quarter of the rate, capped at
    /// maxSize. For example, 102400 bytes per second becomes 25600, giving 32768 after 512, 1024
    /// and so on.
    /// </summary>
    int GetChunkSize(long bytesPerSecond, int minSize, int maxSize)
    {
        if (bytesPerSecond > int.MaxValue) return maxSize;

        // We want it smaller so that bandwidth throttling is more accurate.
        bytesPerSecond /= 4;

        for (int i = minSize; i < maxSize; i *= 2)
            if (i >= bytesPerSecond) return i;

        return maxSize;
    }

    void SetLimit(int value, Direction direction)
    {
        if (value < 0)
            throw ___ddU.___ddQG("value", value, "Argument is out of range of valid values.");

        // Both 0 and int.MaxValue switch throttling off, and a zero next time is the marker
        // WaitForSlot checks.
        if (value == 0 || value == int.MaxValue)
        {
            switch (direction)
            {
                case Direction.Read:
                    _readLimit = 0;
                    _nextReadTime = 0;
                    _readChunkInterval = 0;
                    _readChunkSize = MaxReadChunkSize;
                    break;

                case Direction.Write:
                    _writeLimit = 0;
                    _nextWriteTime = 0;
                    _writeChunkInterval = 0;
                    _writeChunkSize = MaxWriteChunkSize;
                    break;
            }
            return;
        }

        long bytesPerSecond;

        switch (direction)
        {
            case Direction.Read:
                _readLimit = value;
                // Multiplying by 1024L widens to long before the multiply, so large limits do not
                // overflow int.
                bytesPerSecond = value * 1024L;

                _readChunkSize = GetChunkSize(bytesPerSecond, MinChunkSize, MaxReadChunkSize);
                // Multiply by UInt32.MaxValue (4294967295) to have more precise values.
                _readChunkInterval = 1000 * _readChunkSize * 4294967295L / bytesPerSecond;
                _nextReadTime = Environment.TickCount * 4294967295L;
                break;

            case Direction.Write:
                _writeLimit = value;
                bytesPerSecond = value * 1024L;

                _writeChunkSize = GetChunkSize(bytesPerSecond, MinChunkSize, MaxWriteChunkSize);
                // Multiply by UInt32.MaxValue (4294967295) to have more precise values.
                _writeChunkInterval = 1000 * _writeChunkSize * 4294967295L / bytesPerSecond;
                _nextWriteTime = Environment.TickCount * 4294967295L;
                break;
        }
    }

    /// <summary>
    /// Returns 0 when the direction is unthrottled; otherwise it blocks until the slot is due and
    /// returns the scaled current time.
    /// </summary>
    long WaitForSlot(Direction direction)
    {
        long nextTime;

        switch (direction)
        {
            case Direction.Read:
                nextTime = _nextReadTime;
                break;

            case Direction.Write:
                nextTime = _nextWriteTime;
                break;

            default:
                return 0;
        }

        // Return if throttling is disabled.
        if (nextTime == 0)
            return 0;

        long now, remaining;

        while (true)
        {
            now = Environment.TickCount * 4294967295L;
            remaining = nextTime - now;

            // Return if there is no need to sleep.
            if (remaining <= 0)
                return now;

            // The loop usually sleeps too much time, therefore we
            // subtract 1 ms to avoid the oversleep within reasonable limits.
            int sleepTime = Math.Max((int)(remaining / 4294967295) - 1, 0);
            Thread.Sleep(sleepTime);
        }
    }

    /// <summary>
    /// Advances the schedule from the previous slot rather than from now, so a short stall can be
    /// made up by sending the next chunks without waiting.
    /// </summary>
    void UpdateNextTime(Direction direction, long startTime, int transferred, int chunkSize)
    {
        long nextTime;
        long interval, delay;

        switch (direction)
        {
            case Direction.Read:
                nextTime = _nextReadTime;
                interval = _readChunkInterval;
                break;

            case Direction.Write:
                nextTime = _nextWriteTime;
                interval = _writeChunkInterval;
                break;

            default:
                return;
        }

        // Return if throttling is disabled.
        if (interval == 0)
            return;

        // A partial chunk costs a proportional share of the interval: 8192 bytes of a 32768 chunk
        // at 320 ms advances by 80 ms.
        interval = interval * transferred / chunkSize;
        nextTime += interval;

        // When the schedule lags the start of this transfer by more than 500 ms, it restarts from
        // that start. This keeps a long idle period from allowing an unlimited burst.
        delay = (startTime - nextTime) / 4294967295;

        // Allow to exceed the value by more than 500 ms to
        // start from the initial value again.
        if (delay > 500)
            nextTime = startTime + interval;

        switch (direction)
        {
            case Direction.Read:
                _nextReadTime = nextTime;
                break;

            case Direction.Write:
                _nextWriteTime = nextTime;
                break;
        }
    }

    /// <summary>
    /// No limits are set here, so both directions start unthrottled until a BytesPerSecond property
    /// is assigned.
    /// </summary>
    public ThrottledStream(Stream innerStream)
    {
        _innerStream = innerStream;
    }

    public override bool CanRead
    {
        get { return _innerStream.CanRead; }
    }

    public override bool CanSeek
    {
        get { return _innerStream.CanSeek; }
    }

    public override bool CanWrite
    {
        get { return _innerStream.CanWrite; }
    }

    public override long Length
    {
        get { return _innerStream.Length; }
    }

    public override long Position
    {
        get { return _innerStream.Position; }
        set { _innerStream.Position = value; }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        long position = _innerStream.Seek(offset, origin);
        return position;
    }

    public override void SetLength(long value)
    {
        _innerStream.SetLength(value);
    }

    public override void Flush()
    {
        _innerStream.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (_endOfStream || count == 0)
            return 0;

        if (_readLimit == 0)
        {
            var read = _innerStream.Read(buffer, offset, count);
            if (read == 0)
                _endOfStream = true;
            return read;
        }

        int totalRead = 0;

        // Reads at most one chunk per call and returns whatever the inner stream delivered, so a
        // call waits for one slot only.
        while (count > 0)
        {
            // startTime is 0 here only if throttling was disabled, and then UpdateNextTime returns
            // early on its zero interval.
            long startTime;
            startTime = WaitForSlot(Direction.Read);

            var chunk = Math.Min(count, _readChunkSize);
            var read = _innerStream.Read(buffer, offset, chunk);

            offset += read;
            count -= read;
            totalRead += read;

            if (read == 0)
            {
                _endOfStream = true;
                break;
            }

            UpdateNextTime(Direction.Read, startTime, read, _readChunkSize);
            // This unconditional break means the loop body runs at most once.
            break;
        }

        return totalRead;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (count == 0)
            return;

        if (_writeLimit == 0)
        {
            _innerStream.Write(buffer, offset, count);
            return;
        }

        // Unlike Read, Write blocks until every chunk of the request has gone out, waiting for a
        // slot before each one.
        while (count > 0)
        {
            long startTime;
            startTime = WaitForSlot(Direction.Write);

            var chunk = Math.Min(count, _writeChunkSize);
            _innerStream.Write(buffer, offset, chunk);

            offset += chunk;
            count -= chunk;

            UpdateNextTime(Direction.Write, startTime, chunk, _writeChunkSize);
        }
    }

    /// <summary>
    /// Closing the wrapper also closes the inner stream, so the wrapper owns it.
    /// </summary>
    protected override void ___ddSG()
    {
        base.___ddSG();
        _innerStream.Close();
    }
}
