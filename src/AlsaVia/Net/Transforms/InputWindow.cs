/*
 * Appends incoming bytes to the byte_0 array after int_13, sliding its content toward index 0 when
 * int_13 nears the end, and keeps the int_2 and int_3 values in step with each slide.
 */
using System;

namespace AlsaVia.Net.Transforms
{
    internal partial class InputWindow
    {
        private void FillWindow(byte[] buffer, ref int offset, ref int count)
        {
            if (this.int_13 >= this.int_1 - this.int_8)
            {
                this.SlideWindow();
            }
            // Bytes land after int_13 plus any pending int_14, and only as many as fit before
            // int_1.
            int start = this.int_13 + this.int_14;
            int copied = Math.Min(count, this.int_1 - start);
            Array.Copy(buffer, offset, this.byte_0, start, copied);
            offset += copied;
            count -= copied;
            this.int_14 += copied;
        }

        private void SlideWindow()
        {
            // Keeps the int_7 bytes before int_13 plus the int_14 pending ones; int_13 100 and
            // int_7 32 give shift 68, moving byte_0[68..] down to 0.
            int shift = this.int_13 - this.int_7;
            Array.Copy(this.byte_0, shift, this.byte_0, 0, this.int_7 + this.int_14);
            this.int_13 = this.int_7;
            this.int_16 += shift;
            // Once the accumulated shift reaches int.MaxValue minus int_1, it is subtracted from
            // the stored int_3 and int_2 entries, clamping at 0, and the total restarts at 0.
            if (this.int_16 < 2147483647 - this.int_1)
            {
                Array.Copy(this.int_2, shift, this.int_2, 0, this.int_7 + this.int_14);
                return;
            }
            Array.Copy(this.int_2, shift, this.int_2, 0, this.int_7 + this.int_14);
            shift = this.int_16;
            this.int_16 = 0;
            for (int i = 0; i < this.int_4; i++)
            {
                this.int_3[i] = ((this.int_3[i] - shift <= 0) ? 0 : (this.int_3[i] - shift));
            }
            for (int i = 0; i < this.int_13; i++)
            {
                this.int_2[i] = ((this.int_2[i] - shift <= 0) ? 0 : (this.int_2[i] - shift));
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                this.FillWindow(buffer, ref offset, ref count);
                this.int_13 += this.int_14;
                this.int_14 = 0;
            }
        }
    }
}
