/*
 * Paces reads and writes on an SshSecureChannel so each direction stays near a configured rate in
 * KiB per second. Setting a rate picks a block size and the time one full block may take. Each
 * transfer then waits in WaitForNextSlot for that direction's next slot and moves at most one
 * block. ScheduleNext then pushes the slot forward by the time those bytes are worth. A rate of
 * zero leaves a direction unthrottled, and its calls go straight to the channel; schedule state
 * lives in plain fields with no locking.
 */
using AlsaVia.FileSystem;
using System;
using System.Linq;
using System.Threading;

namespace AlsaVia.Net
{
    internal class ChannelThrottle
    {
        /// <summary>
        /// Block sizes are powers of two between MinBlockSize and 64 KiB, and unlimited directions
        /// use the largest.
        /// </summary>
        private const int MaxBlockSize = 0x10000;
        private const int UnlimitedBlockSize = 0x10000;
        private const int MinBlockSize = 0x200;
        private readonly SshSecureChannel channel;
        private int receiveRate;
        private int sendRate;
        /// <summary>
        /// Times and intervals are Environment.TickCount milliseconds multiplied by 0xffffffff, a
        /// fixed-point form that keeps fractions of a millisecond when a block's time is split; a
        /// next time of 0 means the direction has no schedule.
        /// </summary>
        private long receiveInterval;
        private long sendInterval;
        private long nextReceiveTime;
        private long nextSendTime;
        private int receiveBlockSize;
        private int sendBlockSize;
        private bool endOfStream;

        public ChannelThrottle(SshSecureChannel channel)
        {
            this.channel = channel;
        }

        public SshSecureChannel Channel
        {
            get
            {
                return this.channel;
            }
        }

        /// <summary>
        /// Reads back the rate in KiB per second, or 0 when unthrottled, which includes after
        /// int.MaxValue was set.
        /// </summary>
        public int ReceiveWindow
        {
            get
            {
                return receiveRate;
            }
            set
            {
                SetRate(value, ThrottleDirection.Receive);
            }
        }

        public int SendWindow
        {
            get
            {
                return sendRate;
            }
            set
            {
                SetRate(value, ThrottleDirection.Send);
            }
        }

		/// <summary>
		/// Returns the smallest power-of-two size, doubling from minimum, that holds a quarter
		/// second of data, capped at maximum. For 100 KiB/s, 102400 / 4 = 25600, so doubling from
		/// 512 stops at 32768; above int.MaxValue bytes per second it returns maximum at once.
		/// </summary>
		private int GetBlockSize(long bytesPerSecond, int minimum, int maximum)
        {
            if (bytesPerSecond > 0x7fffffffL)
            {
                return maximum;
            }
            bytesPerSecond /= 4L;
            int size = minimum;
            while (size < maximum)
            {
                if (size >= bytesPerSecond)
                {
                    return size;
                }
                size *= 2;
            }
            return maximum;
		}

		private void SetRate(int value, ThrottleDirection direction)
        {
            if (value < 0)
            {
                throw ArgumentErrors.ArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
            }
            // Both 0 and int.MaxValue switch the direction off: a zero interval and next time make
            // WaitForNextSlot and ScheduleNext return without doing anything.
            if (value == 0 || value == 0x7fffffff)
            {
                switch (direction)
                {
                    default:
                        return;
                    case ThrottleDirection.Receive:
                        this.receiveRate = 0;
                        this.nextReceiveTime = 0L;
                        this.receiveInterval = 0L;
                        this.receiveBlockSize = 0x10000;
                        return;
                    case ThrottleDirection.Send:
                        this.sendRate = 0;
                        this.nextSendTime = 0L;
                        this.sendInterval = 0L;
                        this.sendBlockSize = 0x10000;
                        return;
                }
            }
            else
            {
                switch (direction)
                {
                    default:
                        return;
                    case ThrottleDirection.Receive:
                        this.receiveRate = value;
                        {
                            long bytesPerSecond;
                            bytesPerSecond = ((long)value) * ((long)0x400);
                            this.receiveBlockSize = this.GetBlockSize(bytesPerSecond, MinBlockSize, 0x10000);
                            // Time for one full block in scaled milliseconds; at 100 KiB/s a
                            // 32768-byte block gets 1000 * 32768 / 102400 = 320 ms.
                            this.receiveInterval = ((((long)1000) * this.receiveBlockSize) * ((long)0xffffffffL)) / bytesPerSecond;
                            // The schedule starts at the current time, so the first transfer after
                            // a rate change goes ahead without waiting.
                            this.nextReceiveTime = ((long)Environment.TickCount) * ((long)0xffffffffL);
                            return;
                        }
                    case ThrottleDirection.Send:
                        this.sendRate = value;
                        {
                            long bytesPerSecond;
                            bytesPerSecond = ((long)value) * ((long)0x400);
                            this.sendBlockSize = this.GetBlockSize(bytesPerSecond, MinBlockSize, 0x10000);
                            this.sendInterval = ((((long)1000) * this.sendBlockSize) * ((long)0xffffffffL)) / bytesPerSecond;
                            this.nextSendTime = ((long)Environment.TickCount) * ((long)0xffffffffL);
                            return;
                        }
                }
            }
        }

		/// <summary>
		/// Blocks until the direction's slot arrives and returns the current scaled time, which
		/// callers hand to ScheduleNext as the block's start; returns 0 at once when no schedule
		/// exists.
		/// </summary>
		private long WaitForNextSlot(ThrottleDirection direction)
        {
            long next;
            switch (direction)
            {
                case ThrottleDirection.Receive:
                    next = this.nextReceiveTime;
                    break;
                case ThrottleDirection.Send:
                    next = this.nextSendTime;
                    break;
                default:
                    return 0L;
            }
            if (next == 0L)
            {
                return 0L;
            }
            while (true)
            {
                long now = ((long)Environment.TickCount) * ((long)0xffffffffL);
                long remaining = next - now;
                if (remaining <= 0L)
                {
                    return now;
                }
                // Sleeps one millisecond less than what remains and loops to recheck, so the wait
                // ends close to the slot without overshooting; under two milliseconds it calls
                // Sleep(0) and spins.
                int delay = Math.Max((int)(remaining / ((long)0xffffffffL)) - 1, 0);
                Thread.Sleep(delay);
            }
        }

		/// <summary>
		/// Advances the slot by the part of a full block's interval that the bytes actually moved
		/// account for: at a 320 ms interval, 8192 of 32768 bytes adds 80 ms.
		/// </summary>
		private void ScheduleNext(ThrottleDirection direction, long startTime, int transferred, int blockSize)
        {
            long next;
            long interval;
            switch (direction)
            {
                case ThrottleDirection.Receive:
                    next = this.nextReceiveTime;
                    interval = this.receiveInterval;
                    break;
                case ThrottleDirection.Send:
                    next = this.nextSendTime;
                    interval = this.sendInterval;
                    break;
                default:
                    return;
            }
            if (interval == 0L)
            {
                return;
            }
            interval = (interval * transferred) / blockSize;
            next += interval;
            // Measures how many whole milliseconds this transfer started after the new slot.
            // Beyond 500 ms the schedule restarts from the start time, so an idle stretch isn't
            // repaid later as a long burst at full speed.
            long lag = (startTime - next) / ((long)0xffffffffL);
            if (lag > ((long)500))
            {
                next = startTime + interval;
            }
            switch (direction)
            {
                case ThrottleDirection.Receive:
                    this.nextReceiveTime = next;
                    return;
                case ThrottleDirection.Send:
                    this.nextSendTime = next;
                    return;
                default:
                    return;
            }
        }

		/// <summary>
		/// Once the channel has returned 0, every later call returns 0 without reading. A count of
		/// 0 also returns 0 and leaves that state alone.
		/// </summary>
		public int ThrottledReceive(byte[] buffer, int offset, int count)
        {
            if (!endOfStream && (count != 0))
            {
                int received;
                if (this.receiveRate == 0)
                {
                    received = this.channel.Receive(buffer, offset, count);
                    if (received == 0)
                    {
                        this.endOfStream = true;
                    }
                    return received;
                }
                int total = 0;
                while (count > 0)
                {
                    long startTime = this.WaitForNextSlot(ThrottleDirection.Receive);
                    int chunk = Math.Min(count, this.receiveBlockSize);
                    received = this.channel.Receive(buffer, offset, chunk);
                    offset += received;
                    count -= received;
                    total += received;
                    if (received == 0)
                    {
                        this.endOfStream = true;
                        break;
                    }
                    this.ScheduleNext(ThrottleDirection.Receive, startTime, received, receiveBlockSize);
                    // Returns what has been read as soon as the channel has nothing buffered,
                    // giving a partial result instead of waiting for all count bytes.
                    if (this.channel.Available == 0)
                    {
                        break;
                    }
                }
                return total;
            }
            return 0;
        }

		/// <summary>
		/// Unlike receive, this keeps looping until all count bytes have gone to the channel, one
		/// block per slot, and returns the total.
		/// </summary>
		public int ThrottledSend(byte[] buffer, int offset, int count)
        {
            int sent;
            if (count == 0)
            {
                return 0;
            }
            if (this.sendRate == 0)
            {
                return this.channel.Send(buffer, offset, count);
            }
            int total = 0;
            while (count > 0)
            {
                long startTime = this.WaitForNextSlot(ThrottleDirection.Send);
                int chunk = Math.Min(count, this.sendBlockSize);
                total += sent = this.channel.Send(buffer, offset, chunk);
                offset += sent;
                count -= sent;
                this.ScheduleNext(ThrottleDirection.Send, startTime, sent, this.sendBlockSize);
            }
            return total;
		}

		private enum ThrottleDirection
        {
            Receive,
            Send
        }
    }
}
