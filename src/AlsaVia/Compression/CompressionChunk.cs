/*
 * Buffers input for one Deflater, runs the compression on a thread-pool thread once enough data or
 * a flush or finish request arrives, and then hands the result to the reader. The chunk cycles
 * through three states. In Primary it accepts input through SetInput. In Secondary the work is
 * queued or running. In Tertiary ReadOutput drains the output, and the chunk returns to Primary
 * when the output is empty. The completed event is the only hand-off between the worker and the
 * reader, so output, outputLength and error are read only after waiting on it.
 */
using System;
using System.IO;
using System.Threading;

namespace AlsaVia.Compression
{
    internal class CompressionChunk
    {
        public CompressionChunk(Deflater deflater, int chunkSize)
        {
            this.chunkSize = chunkSize;
            this.deflater = deflater;
            this.input = new MemoryStream();
            this.completed = new ManualResetEvent(false);
            // The output buffer starts at a quarter of the chunk size, and Compress grows it as
            // needed.
            this.output = new byte[this.chunkSize / 4];
        }

        public bool SetInput(byte[] data, int offset, int count, InflateOptions options)
        {
            if (this.state != PatchMode.Primary)
            {
                throw new InvalidOperationException("Invalid state.");
            }
            this.input.Write(data, offset, count);
            // Any nonzero options value forces dispatch even for a partly filled chunk; otherwise
            // the chunk waits until it holds at least chunkSize bytes. The method returns false
            // once the chunk is handed off, so the caller stops feeding it.
            if (options != 0 || this.input.Length >= (long)this.chunkSize)
            {
                this.state = PatchMode.Secondary;
                // The worker receives one of two option values, chosen by whether the caller asked
                // for Maximum.
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.Compress), (InflateOptions)((options == InflateOptions.Maximum) ? 3 : 5));
                return false;
            }
            return true;
        }

        private void Compress(object argument)
        {
            try
            {
                InflateOptions options = (InflateOptions)argument;
                // GetBuffer avoids a copy, but only the first Length bytes are valid, so the
                // length is passed explicitly.
                this.deflater.Decode(this.input.GetBuffer(), 0, (int)this.input.Length, options);
                this.outputPosition = 0;
                this.outputLength = 0;
                while (this.deflater.State == DecoderLevel.Medium)
                {
                    int num = this.output.Length - this.outputLength;
                    // The buffer grows by 64 KiB whenever less than 32 KiB is free before a read.
                    // For example, with chunkSize 131072 the buffer starts at 32768; after a first
                    // read of 10000 bytes only 22768 are free, so it grows to 98304.
                    if (num < 32768)
                    {
                        byte[] array = new byte[this.output.Length + 65536];
                        this.output.CopyTo(array, 0);
                        this.output = array;
                        num = this.output.Length - this.outputLength;
                    }
                    this.outputLength += this.deflater.ReadBytes(this.output, this.outputLength, num);
                }
                // Resetting the deflater and emptying the input leave the chunk ready for its next
                // cycle.
                this.deflater.Reset();
                this.input.SetLength(0L);
            }
            catch (Exception exception)
            {
                // The failure is kept so that ReadOutput can rethrow it on the reader's thread.
                this.error = exception;
            }
            finally
            {
                // The event is set in finally so the reader never waits forever, even after an
                // error.
                this.completed.Set();
            }
        }

        internal int ReadOutput(byte[] buffer, int offset, int count, out bool drained)
        {
            if (this.state == PatchMode.Secondary)
            {
                // Blocks until the worker finishes; Reset rearms the event for the next cycle.
                this.completed.WaitOne();
                this.completed.Reset();
                this.state = PatchMode.Tertiary;
            }
            else if (this.state != PatchMode.Tertiary)
            {
                throw new InvalidOperationException("Invalid state.");
            }
            if (this.error != null)
            {
                throw this.error;
            }
            count = Math.Min(count, this.outputLength - this.outputPosition);
            Array.Copy(this.output, this.outputPosition, buffer, offset, count);
            this.outputPosition += count;
            // Once all output is copied, drained tells the caller the chunk can be reused. An
            // empty result drains on the first call, with zero bytes returned.
            if (this.outputPosition == this.outputLength)
            {
                this.state = PatchMode.Primary;
                drained = true;
            }
            else
            {
                drained = false;
            }
            return count;
        }

        private PatchMode state;

        private readonly int chunkSize;

        private readonly Deflater deflater;

        private readonly MemoryStream input;

        private readonly ManualResetEvent completed;

        private Exception error;

        private byte[] output;

        private int outputPosition;

        private int outputLength;
    }
}
