/*
 * Spreads input across several CompressionChunk workers, one per Deflater, so chunks compress at
 * the same time on the thread pool while output comes back in the order the input was submitted. A
 * chunk moves from idleChunks to inputChunk while filling, then to the FIFO pendingChunks queue
 * once dispatched, and back to idleChunks after ReadBytes drains it. State tells the caller what
 * to do next. It is Low while input can be taken and Medium when output must be read. It becomes
 * High or Highest once a Maximum (finishing) call has been made and chunks drain.
 */
using System;
using System.Collections.Generic;

namespace AlsaVia.Compression
{
    internal class ParallelCompressor : IStreamDecoder
    {
        public ParallelCompressor(Deflater[] deflaters, int chunkSize)
        {
            this.state = DecoderLevel.Low;
            this.idleChunks = new Queue<CompressionChunk>();
            this.pendingChunks = new Queue<CompressionChunk>();
            for (int i = 0; i < deflaters.Length; i++)
            {
                this.idleChunks.Enqueue(new CompressionChunk(deflaters[i], chunkSize));
            }
        }

        public DecoderLevel State
        {
            get
            {
                return this.state;
            }
        }

        void IStreamDecoder.Decode(byte[] buffer, int offset, int count, InflateOptions options)
        {
            // After finishing no new chunk is taken, so further input fails unless a chunk is
            // still being filled.
            if (!this.finishing && this.inputChunk == null && this.idleChunks.Count > 0)
            {
                this.inputChunk = this.idleChunks.Dequeue();
            }
            if (this.inputChunk == null)
            {
                throw new InvalidOperationException("SetInput method can be called only when State is CompressorState.NewInput.");
            }
            if (options == InflateOptions.Maximum)
            {
                this.finishing = true;
            }
            // SetInput returns false when the chunk was dispatched; once every chunk is busy, the
            // caller must read output before sending more.
            if (!this.inputChunk.SetInput(buffer, offset, count, options))
            {
                this.pendingChunks.Enqueue(this.inputChunk);
                this.inputChunk = null;
                if (this.idleChunks.Count == 0)
                {
                    this.state = DecoderLevel.Medium;
                }
            }
            // A Maximum call always dispatches its chunk, so from here on the caller only reads.
            if (this.finishing)
            {
                this.state = DecoderLevel.Medium;
            }
        }

        int IStreamDecoder.ReadBytes(byte[] buffer, int offset, int count)
        {
            // The oldest pending chunk is read first, which keeps output in submission order;
            // ReadOutput may block until that chunk's compression ends.
            if (this.outputChunk == null && this.pendingChunks.Count > 0)
            {
                this.outputChunk = this.pendingChunks.Dequeue();
            }
            if (this.outputChunk == null)
            {
                throw new InvalidOperationException("Process method can be called only when State is CompressorState.MoreOutput.");
            }
            bool drained;
            int result = this.outputChunk.ReadOutput(buffer, offset, count, out drained);
            if (drained)
            {
                this.idleChunks.Enqueue(this.outputChunk);
                this.outputChunk = null;
                if (this.finishing)
                {
                    // While finishing, Highest means every dispatched chunk has been drained, and
                    // High means more are still pending.
                    this.state = ((this.pendingChunks.Count == 0) ? DecoderLevel.Highest : DecoderLevel.High);
                }
                else
                {
                    this.state = DecoderLevel.Low;
                }
            }
            return result;
        }

        int IStreamDecoder.GetRemaining()
        {
            // Valid only in High; nothing is buffered here, so it returns 0.
            if (this.state != DecoderLevel.High)
            {
                throw new InvalidOperationException("Finish method can be called only when State is CompressorState.Finish.");
            }
            return 0;
        }

        private DecoderLevel state;

        private Queue<CompressionChunk> idleChunks;

        private CompressionChunk inputChunk;

        private Queue<CompressionChunk> pendingChunks;

        private CompressionChunk outputChunk;

        private bool finishing;
    }
}
