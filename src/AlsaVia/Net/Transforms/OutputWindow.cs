/*
 * Holds a circular byte history of 2^bits bytes, with position as the next write index. PutByte
 * and AddBytes add literal data, wrapping to index 0. GetMatch and CopyMatch reproduce an earlier
 * run of bytes found distance bytes behind position, and GetMatch also writes that run to a caller
 * buffer. CopyOut reads the most recent bytes back out in order.
 */
using System;

namespace AlsaVia.Net.Transforms
{
    internal class OutputWindow
    {
        public readonly int Capacity;
        public readonly byte[] Buffer;
        public int position;

        public OutputWindow(int bits)
        {
            this.Capacity = 1 << bits;
            this.Buffer = new byte[this.Capacity];
        }

        public void PutByte(byte value)
        {
            // Wrapping is lazy: position may equal Capacity after a write and is reset only before
            // the next byte.
            if (this.position == this.Capacity)
            {
                this.position = 0;
            }
            this.Buffer[this.position++] = value;
        }

        public void AddBytes(byte[] data, int offset, int count)
        {
            // A block at least as long as the window replaces it entirely with its last Capacity
            // bytes; Capacity 8 and count 10 keep data[offset+2..offset+10) and leave position 0.
            if (count >= this.Capacity)
            {
                this.position = 0;
                Array.Copy(data, offset + count - this.Capacity, this.Buffer, 0, this.Capacity);
                return;
            }
            Append(data, offset, count);
        }

        /// <summary>
        /// Returns true when the copy wrapped past the end. With Capacity 8, position 6 and count
        /// 5, two bytes fill indexes 6 and 7, the other three go to 0..2 and position becomes 3.
        /// </summary>
        private bool Append(byte[] data, int offset, int count)
        {
            int free = this.Capacity - this.position;
            if (count <= free)
            {
                Array.Copy(data, offset, this.Buffer, this.position, count);
                this.position += count;
                return false;
            }
            Array.Copy(data, offset, this.Buffer, this.position, free);
            this.position = count - free;
            Array.Copy(data, offset + free, this.Buffer, 0, this.position);
            return true;
        }

        public void GetMatch(int distance, int length, byte[] output, int offset)
        {
            // distance becomes the absolute start index; position 2 and distance 5 in an 8-byte
            // window give 2 - 5 + 8 = 5.
            distance = this.position - distance;
            if (distance < 0)
            {
                distance += this.Capacity;
            }
            while (length > 0)
            {
                // The source lies before position, so up to position - distance bytes are
                // contiguous; the copied bytes are appended back so the window records the repeat
                // as well.
                if (distance < this.position)
                {
                    int available = this.position - distance;
                    if (length <= available)
                    {
                        Array.Copy(this.Buffer, distance, output, offset, length);
                        this.Append(output, offset, length);
                        break;
                    }
                    Array.Copy(this.Buffer, distance, output, offset, available);
                    if (this.Append(output, offset, available))
                    {
                        distance += available;
                    }
                    offset += available;
                    length -= available;
                }
                else
                {
                    // The source lies at or after position, so the run continues to the buffer end
                    // and then resumes at index 0.
                    int tail = this.Capacity - distance;
                    if (length <= tail)
                    {
                        Array.Copy(this.Buffer, distance, output, offset, length);
                        Array.Copy(output, offset, this.Buffer, this.position, length);
                        this.position += length;
                        break;
                    }
                    Array.Copy(this.Buffer, distance, output, offset, tail);
                    Array.Copy(output, offset, this.Buffer, this.position, tail);
                    distance = this.position + tail;
                    this.position += tail;
                    offset += tail;
                    length -= tail;
                    if (length <= this.position)
                    {
                        Array.Copy(this.Buffer, 0, output, offset, length);
                        this.Append(output, offset, length);
                        break;
                    }
                    Array.Copy(this.Buffer, 0, output, offset, this.position);
                    offset += this.position;
                    length -= this.position;
                    this.Append(this.Buffer, 0, this.position);
                }
            }
        }

        public void CopyMatch(int distance, int length)
        {
            int source = this.position - distance;
            // Short distances or lengths are copied byte by byte, two bytes at most, before
            // falling through to the block copy with distance and length adjusted by two.
            if (distance < 3 || length < 3)
            {
                if (length == 1)
                {
                    if (source >= 0)
                    {
                        this.Buffer[this.position++] = this.Buffer[source];
                        return;
                    }
                    this.Buffer[this.position++] = this.Buffer[source + this.Capacity];
                    return;
                }
                else
                {
                    if (source >= 0)
                    {
                        this.Buffer[this.position++] = this.Buffer[source];
                        this.Buffer[this.position++] = this.Buffer[source + 1];
                    }
                    else
                    {
                        this.Buffer[this.position++] = this.Buffer[source + this.Capacity];
                        // A source of -1 means the first byte comes from the last slot and the
                        // second from slot 0.
                        if (source == -1)
                        {
                            this.Buffer[this.position++] = this.Buffer[0];
                        }
                        else
                        {
                            this.Buffer[this.position++] = this.Buffer[source + 1 + this.Capacity];
                        }
                    }
                    if (length == 2)
                    {
                        return;
                    }
                    // position moved ahead by two while source stayed put, so the gap between them
                    // grows by two.
                    distance += 2;
                    length -= 2;
                }
            }
            // A negative source means the run begins near the buffer end: those -source bytes are
            // copied first, and copying then continues from index 0.
            while (source < 0)
            {
                if (source + length > 0)
                {
                    Array.Copy(this.Buffer, source + this.Capacity, this.Buffer, this.position, -source);
                    this.position -= source;
                    length += source;
                    source = 0;
                }
                else
                {
                    Array.Copy(this.Buffer, source + this.Capacity, this.Buffer, this.position, length);
                    this.position += length;
                    return;
                }
            }
            // Copying only distance bytes at a time keeps source and destination from overlapping,
            // and each pass doubles the repeated span. Distance 3 and length 10 copy 3 bytes, then
            // 6, then the last 1.
            while (length > distance)
            {
                Array.Copy(this.Buffer, source, this.Buffer, this.position, distance);
                this.position += distance;
                length -= distance;
                distance <<= 1;
            }
            Array.Copy(this.Buffer, source, this.Buffer, this.position, length);
            this.position += length;
        }

        public void CopyOut(byte[] output, int offset, int length)
        {
            if (length == 0)
            {
                return;
            }
            // A negative start means the bytes wrap; position 3 and length 5 in an 8-byte window
            // take Buffer[6..8) and then Buffer[0..3).
            int start = this.position - length;
            if (start >= 0)
            {
                Array.Copy(this.Buffer, start, output, offset, length);
                return;
            }
            Array.Copy(this.Buffer, this.Capacity + start, output, offset, -start);
            Array.Copy(this.Buffer, 0, output, offset - start, this.position);
        }
    }
}
