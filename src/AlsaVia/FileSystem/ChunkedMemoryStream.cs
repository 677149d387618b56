/*
 * Buffers bytes as a first-in, first-out queue of 64 KiB arrays: writes append to the newest chunk
 * and reads consume from the oldest, so each byte can be read only once. Length counts bytes
 * written but not yet read, and it falls as Read consumes them. No seeking or positioning is
 * offered, and Close leaves the buffered data in place.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AlsaVia.FileSystem
{
    class ChunkedMemoryStream : Stream
    {
        private const int ChunkSize = 65536;

        private byte[] readChunk;

        private int readPosition;

        private byte[] writeChunk;

        private int writePosition;

        private Queue<byte[]> chunks;

        private long length;

        public ChunkedMemoryStream()
        {
            readChunk = null;
            // Both positions start at ChunkSize so that the first write allocates a chunk and the
            // first read dequeues one, instead of either touching a null array.
            writePosition = ChunkSize;
            readPosition = ChunkSize;
            chunks = new Queue<byte[]>();
        }
		
        public override bool CanRead
        {
            get
            {
                return true;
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
                return true;
            }
        }
		
        public override long Length
        {
            get
            {
                return length;
            }
        }
		
        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
		
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }
		
        public override void SetLength(long v)
        {
            throw new NotSupportedException();
        }
		
        public override void Flush()
        {
        }
		
        public override void Close()
        {
        }
		
        public override void WriteByte(byte value)
        {
            if (writePosition == ChunkSize)
            {
                writeChunk = new byte[ChunkSize];
                writePosition = 0;
                chunks.Enqueue(writeChunk);
            }
            writeChunk[writePosition] = value;
            writePosition++;
            length += 1L;
        }


        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                // Example: writing 70000 bytes into a new stream, the first pass finds no room
                // (num 0), enqueues a chunk and copies 65536. The second pass finds that chunk
                // full, enqueues another for the last 4464, and leaves Length at 70000.
                int num = Math.Min(count, ChunkSize - writePosition);
                if (num == 0)
                {
                    writeChunk = new byte[ChunkSize];
                    writePosition = 0;
                    chunks.Enqueue(writeChunk);
                    num = Math.Min(count, ChunkSize);
                }
                Array.Copy(buffer, offset, writeChunk, writePosition, num);
                offset += num;
                count -= num;
                writePosition += num;
                length += (long)num;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int num = 0;
            // Clamping to the unread length stops the loop before it would dequeue from an empty
            // queue. When the reader catches up with the writer, both use the same array, so later
            // writes into it stay readable.
            count = (int)Math.Min((long)count, length);
            while (count != 0)
            {
                if (readPosition == ChunkSize)
                {
                    readChunk = chunks.Dequeue();
                    readPosition = 0;
                }
                int num2 = Math.Min(count, ChunkSize - readPosition);
                Array.Copy(readChunk, readPosition, buffer, offset, num2);
                readPosition += num2;
                offset += num2;
                count -= num2;
                length -= (long)num2;
                num += num2;
                count = (int)Math.Min((long)count, length);
            }
            return num;
        }

        /// <summary>
        /// Returns every unread byte and leaves the stream empty; the exception guards against Read
        /// returning nothing while length still reports bytes remaining.
        /// </summary>
        public byte[] ReadAllBytes()
        {
            int num = 0;
            int num2 = (int)length;
            byte[] result = new byte[num2];
            while (num2 > 0)
            {
                int num3 = Read(result, num, num2);
                if (num3 == 0)
                {
                    throw new InvalidOperationException("Corrupted queue stream.");
                }
                num += num3;
                num2 -= num3;
            }
            return result;
        }
    }
}
