/*
 * Keeps the newest 2^bits bytes of output in a circular buffer and replays earlier bytes from it
 * as distance/length back-references. Plain data enters through WriteByte or Write. CopyHistoryTo
 * copies a back-reference into a caller's array and appends it to the window, WriteMatch performs
 * one in place, and CopyLastBytes reads out the newest bytes. Append is the wrapping write shared
 * by Write and CopyHistoryTo.
 */
namespace Streams
{
    internal class SlidingWindow
    {
        public readonly int Capacity;

        public readonly byte[] Buffer;

        /// <summary>
        /// Next write index, from 0 to Capacity inclusive; WriteByte and Append may leave it at
        /// Capacity, and WriteByte wraps it to 0 before writing.
        /// </summary>
        public int Position;

        public SlidingWindow(int bits)
        {
            this.Capacity = 1 << bits;
            this.Buffer = new byte[this.Capacity];
        }

        public void WriteByte(byte value)
        {
            if (this.Position == this.Capacity)
            {
                this.Position = 0;
            }
            this.Buffer[this.Position++] = value;
        }

        public void Write(byte[] source, int offset, int count)
        {
            // Only the last Capacity bytes of a long write can survive, so they fill the buffer
            // from 0, and Position 0 then marks the oldest byte.
            if (count >= this.Capacity)
            {
                this.Position = 0;
                global::System.Array.Copy(source, offset + count - this.Capacity, this.Buffer, 0, this.Capacity);
            }
            else
            {
                this.Append(source, offset, count);
            }
        }

        /// <summary>
        /// Returns true when the write wrapped. Example: Capacity 8, Position 6, count 5 copies 2
        /// bytes to 6..7 and 3 to 0..2, leaving Position 3.
        /// </summary>
        private bool Append(byte[] source, int offset, int count)
        {
            int num = this.Capacity - this.Position;
            bool result;
            if (count <= num)
            {
                global::System.Array.Copy(source, offset, this.Buffer, this.Position, count);
                this.Position += count;
                result = false;
            }
            else
            {
                global::System.Array.Copy(source, offset, this.Buffer, this.Position, num);
                this.Position = count - num;
                global::System.Array.Copy(source, offset + num, this.Buffer, 0, this.Position);
                result = true;
            }
            return result;
        }

        public void CopyHistoryTo(int distance, int length, byte[] destination, int destinationOffset)
        {
            distance = this.Position - distance;
            if (distance < 0)
            {
                distance += this.Capacity;
            }
            while (length > 0)
            {
                // The source lies in the older tail and is readable up to the buffer end; that
                // span is no longer than the room after Position, so the direct copy below fits.
                if (distance >= this.Position)
                {
                    int num = this.Capacity - distance;
                    if (length <= num)
                    {
                        global::System.Array.Copy(this.Buffer, distance, destination, destinationOffset, length);
                        global::System.Array.Copy(destination, destinationOffset, this.Buffer, this.Position, length);
                        this.Position += length;
                        break;
                    }
                    global::System.Array.Copy(this.Buffer, distance, destination, destinationOffset, num);
                    global::System.Array.Copy(destination, destinationOffset, this.Buffer, this.Position, num);
                    this.Position += num;
                    destinationOffset += num;
                    length -= num;
                    // The source continues at index 0; if more is needed than the bytes already
                    // there, all of them are copied and appended, and the loop goes on.
                    if (length > this.Position)
                    {
                        distance = this.Position;
                        global::System.Array.Copy(this.Buffer, 0, destination, destinationOffset, this.Position);
                        destinationOffset += this.Position;
                        length -= this.Position;
                        this.Append(this.Buffer, 0, this.Position);
                    }
                    else
                    {
                        global::System.Array.Copy(this.Buffer, 0, destination, destinationOffset, length);
                        this.Append(destination, destinationOffset, length);
                        break;
                    }
                }
                else
                {
                    // Here the readable span ends at Position, so a match longer than its distance
                    // comes out in repeats. Example: Capacity 8, Position 5, distance 2, length 5
                    // copies indices 3..4 and appends them (Position 7), then copies 3 bytes from
                    // index 3 and appends them, wrapping Position to 2.
                    int num = this.Position - distance;
                    if (length <= num)
                    {
                        global::System.Array.Copy(this.Buffer, distance, destination, destinationOffset, length);
                        this.Append(destination, destinationOffset, length);
                        break;
                    }
                    global::System.Array.Copy(this.Buffer, distance, destination, destinationOffset, num);
                    // Without a wrap, the source stays put and the next pass reads a span grown by
                    // the bytes just appended; after a wrap, it moves past the bytes read.
                    if (this.Append(destination, destinationOffset, num))
                    {
                        distance += num;
                    }
                    destinationOffset += num;
                    length -= num;
                }
            }
        }

        /// <summary>
        /// Writes at Position without wrapping it, so the match must fit before the buffer end; num
        /// is the source index, negative when it lies back across the wrap.
        /// </summary>
        public void WriteMatch(int distance, int length)
        {
            int num = this.Position - distance;
            // Short cases copy one or two bytes singly; after two, distance grows by 2, so
            // Position minus distance still equals num.
            if (distance < 3 || length < 3)
            {
                if (length == 1)
                {
                    if (num >= 0)
                    {
                        this.Buffer[this.Position++] = this.Buffer[num];
                    }
                    else
                    {
                        this.Buffer[this.Position++] = this.Buffer[num + this.Capacity];
                    }
                    return;
                }
                if (num >= 0)
                {
                    this.Buffer[this.Position++] = this.Buffer[num];
                    this.Buffer[this.Position++] = this.Buffer[num + 1];
                }
                else
                {
                    this.Buffer[this.Position++] = this.Buffer[num + this.Capacity];
                    if (num == -1)
                    {
                        this.Buffer[this.Position++] = this.Buffer[0];
                    }
                    else
                    {
                        this.Buffer[this.Position++] = this.Buffer[num + 1 + this.Capacity];
                    }
                }
                if (length == 2)
                {
                    return;
                }
                distance += 2;
                length -= 2;
            }
            while (true)
            {
                if (num < 0)
                {
                    if (num + length <= 0)
                    {
                        global::System.Array.Copy(this.Buffer, num + this.Capacity, this.Buffer, this.Position, length);
                        this.Position += length;
                        return;
                    }
                    global::System.Array.Copy(this.Buffer, num + this.Capacity, this.Buffer, this.Position, -num);
                    this.Position -= num;
                    length += num;
                    num = 0;
                }
                else
                {
                    // Each pass copies one full period without overlap, then doubles distance
                    // because the region from num now holds two periods. Example: distance 3,
                    // length 10 copies 3, then 6, then 1.
                    if (length <= distance)
                    {
                        break;
                    }
                    global::System.Array.Copy(this.Buffer, num, this.Buffer, this.Position, distance);
                    this.Position += distance;
                    length -= distance;
                    distance <<= 1;
                }
            }
            global::System.Array.Copy(this.Buffer, num, this.Buffer, this.Position, length);
            this.Position += length;
        }

        public void CopyLastBytes(byte[] destination, int offset, int count)
        {
            if (count == 0)
            {
                return;
            }
            // When the newest count bytes start before index 0, the tail is read first. Example:
            // Capacity 8, Position 2, count 5 reads indices 5..7, then 0..1.
            int num = this.Position - count;
            if (num >= 0)
            {
                global::System.Array.Copy(this.Buffer, num, destination, offset, count);
                return;
            }
            global::System.Array.Copy(this.Buffer, this.Capacity + num, destination, offset, -num);
            global::System.Array.Copy(this.Buffer, 0, destination, offset - num, this.Position);
        }
    }
}
