/*
 * Appends input into byte_0 in chunks, sliding the buffer left when int_13 reaches int_1 minus
 * int_8. MoveWindow keeps int_7 bytes before int_13 plus the int_14 pending bytes, and adds each
 * shift to int_16.
 */
using System;

namespace AlsaVia.Compression
{
	internal partial class SlidingWindow
	{
		private void CopyToWindow(byte[] source, ref int offset, ref int count)
		{
			if (this.int_13 >= this.int_1 - this.int_8)
			{
				this.MoveWindow();
			}
			int num = this.int_13 + this.int_14;
			int num2 = Math.Min(count, this.int_1 - num);
			Array.Copy(source, offset, this.byte_0, num, num2);
			offset += num2;
			count -= num2;
			this.int_14 += num2;
		}

		private void MoveWindow()
		{
			int num = this.int_13 - this.int_7;
			Array.Copy(this.byte_0, num, this.byte_0, 0, this.int_7 + this.int_14);
			this.int_13 = this.int_7;
			this.int_16 += num;
			// Once int_16 reaches int.MaxValue minus int_1, int_16 is subtracted from every int_3
			// and int_2 entry, clamping at 0, and then reset.
			if (this.int_16 < 2147483647 - this.int_1)
			{
				Array.Copy(this.int_2, num, this.int_2, 0, this.int_7 + this.int_14);
				return;
			}
			Array.Copy(this.int_2, num, this.int_2, 0, this.int_7 + this.int_14);
			num = this.int_16;
			this.int_16 = 0;
			for (int i = 0; i < this.int_4; i++)
			{
				this.int_3[i] = ((this.int_3[i] - num <= 0) ? 0 : (this.int_3[i] - num));
			}
			for (int j = 0; j < this.int_13; j++)
			{
				this.int_2[j] = ((this.int_2[j] - num <= 0) ? 0 : (this.int_2[j] - num));
			}
		}

		public void Write(byte[] source, int offset, int count)
		{
			while (count > 0)
			{
				this.CopyToWindow(source, ref offset, ref count);
				this.int_13 += this.int_14;
				this.int_14 = 0;
			}
		}
	}
}
