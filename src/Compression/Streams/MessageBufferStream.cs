/*
 * Acts as an unbounded in-memory FIFO: writes append to fixed 64 KiB chunks held in a queue and
 * reads consume them from the front, so Length counts bytes written but not yet read. Seeking and
 * Position are unsupported, and Close and Flush do nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Compression.Streams
{
    internal class MessageBufferStream : Stream
    {
        private const int ChunkSize = 0x10000;
        private byte[] readChunk;
        private int readOffset;
        private byte[] writeChunk;
        private int writeOffset;

        private Queue<byte[]> chunks;
        private long length;

        public MessageBufferStream()
        {
            this.readChunk = null;
            // Starting both offsets at ChunkSize makes the first write allocate a chunk and the
            // first read dequeue one.
            this.writeOffset = readOffset = ChunkSize;
            chunks = new Queue<byte[]>();
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return length; } }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long v) { throw new NotSupportedException(); }
        public override void Flush() { }
        public override void Close() { }

        public override void WriteByte(byte value)
        {
            if (writeOffset == ChunkSize)
            {
                writeChunk = new byte[ChunkSize];
                writeOffset = 0;
                chunks.Enqueue(writeChunk);
            }
            writeChunk[writeOffset++] = value;
            ++length;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int copied = Math.Min(count, ChunkSize - writeOffset);
                // Zero room means the current chunk is full or none exists yet; writing 100000
                // bytes to a new stream fills one chunk with 65536 bytes and a second with 34464.
                if (copied == 0)
                {
                    writeChunk = new byte[ChunkSize];
                    writeOffset = 0;
                    chunks.Enqueue(writeChunk);
                    copied = Math.Min(count, ChunkSize);
                }
                System.Array.Copy(buffer, offset, writeChunk, writeOffset, copied);
                offset += copied;
                count -= copied;
                writeOffset += copied;
                length += copied;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            // Capping the request at the unread length keeps the loop from dequeuing a chunk that
            // was never written; a request on an empty stream returns 0.
            count = (int)Math.Min(count, length);
            while (count != 0)
            {
                if (readOffset == ChunkSize)
                {
                    // The dequeued chunk can still be the one the writer is filling, so reader and
                    // writer share that array, and length keeps reads behind the writes.
                    readChunk = chunks.Dequeue();
                    readOffset = 0;
                }
                int copied = Math.Min(count, ChunkSize - readOffset);
                System.Array.Copy(readChunk, readOffset, buffer, offset, copied);
                readOffset += copied;
                offset += copied;
                count -= copied;
                length -= copied;
                total += copied;
            }
            return total;
        }

        /// <summary>
        /// Copies every unread byte into a new array and consumes them; each Read lowers length, so
        /// Length is 0 afterwards.
        /// </summary>
        public byte[] ToArray()
        {
            int index = 0;
            int remaining = (int)length;
            byte[] dst = new byte[remaining];
            while (remaining > 0)
            {
                int read = this.Read(dst, index, remaining);
                if (read == 0)
                {
                    throw new InvalidOperationException("Corrupted queue stream.");
                }
                index += read;
                remaining -= read;
            }
            return dst;
        }
    }
}
