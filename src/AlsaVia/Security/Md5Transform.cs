/*
 * Runs the MD5 compression function on one block. ProcessBlock fills the inherited blockWords
 * buffer from data and copies the chaining words stateA to stateD into locals. It then runs 64
 * steps in four rounds of 16 and adds the locals back into the state, so each call continues from
 * the state the previous call left. Every step goes through one of four private helpers that share
 * one shape and differ only in their per-bit mixing function. Each step supplies its own word
 * index, shift and 32-bit constant.
 */
namespace AlsaVia.Security
{
	using System.Security;
	using System.Security.Cryptography;

	internal class Md5Transform : MdTransformBase
	{
		public Md5Transform()
		{
		}
		
		protected override void ProcessBlock(byte[] data, int offset)
		{
			// Local copies keep the starting chaining words for the feed-forward at the end.
			uint num = this.stateA;
			uint num2 = this.stateB;
			uint num3 = this.stateC;
			uint num4 = this.stateD;
			// Reads four bytes per entry of blockWords from offset. data must hold 4 * blockWords.Length
			// bytes past offset, and the steps need at least 16 words.
			for (int i = 0; i < this.blockWords.Length; i++)
			{
				this.blockWords[i] = MdTransformBase.ReadUInt32LittleEndian(data, offset);
				offset += 4;
			}
			// Round one reads words 0 to 15 in order with shifts 7, 12, 17, 22. As in every round,
			// the updated register cycles a, d, c, b and the arguments rotate with it, so each
			// step's result becomes the next step's b.
			uint[] array = this.blockWords;
			num = Md5Transform.RoundOne(num, num2, num3, num4, array[0], 7, 3614090360u);
			num4 = Md5Transform.RoundOne(num4, num, num2, num3, array[1], 12, 3905402710u);
			num3 = Md5Transform.RoundOne(num3, num4, num, num2, array[2], 17, 606105819u);
			num2 = Md5Transform.RoundOne(num2, num3, num4, num, array[3], 22, 3250441966u);
			num = Md5Transform.RoundOne(num, num2, num3, num4, array[4], 7, 4118548399u);
			num4 = Md5Transform.RoundOne(num4, num, num2, num3, array[5], 12, 1200080426u);
			num3 = Md5Transform.RoundOne(num3, num4, num, num2, array[6], 17, 2821735955u);
			num2 = Md5Transform.RoundOne(num2, num3, num4, num, array[7], 22, 4249261313u);
			num = Md5Transform.RoundOne(num, num2, num3, num4, array[8], 7, 1770035416u);
			num4 = Md5Transform.RoundOne(num4, num, num2, num3, array[9], 12, 2336552879u);
			num3 = Md5Transform.RoundOne(num3, num4, num, num2, array[10], 17, 4294925233u);
			num2 = Md5Transform.RoundOne(num2, num3, num4, num, array[11], 22, 2304563134u);
			num = Md5Transform.RoundOne(num, num2, num3, num4, array[12], 7, 1804603682u);
			num4 = Md5Transform.RoundOne(num4, num, num2, num3, array[13], 12, 4254626195u);
			num3 = Md5Transform.RoundOne(num3, num4, num, num2, array[14], 17, 2792965006u);
			num2 = Md5Transform.RoundOne(num2, num3, num4, num, array[15], 22, 1236535329u);
			// Round two uses word (1 + 5k) mod 16 for step k, giving 1, 6, 11, 0, 5, 10, and so
			// on, with shifts 5, 9, 14, 20.
			num = Md5Transform.RoundTwo(num, num2, num3, num4, array[1], 5, 4129170786u);
			num4 = Md5Transform.RoundTwo(num4, num, num2, num3, array[6], 9, 3225465664u);
			num3 = Md5Transform.RoundTwo(num3, num4, num, num2, array[11], 14, 643717713u);
			num2 = Md5Transform.RoundTwo(num2, num3, num4, num, array[0], 20, 3921069994u);
			num = Md5Transform.RoundTwo(num, num2, num3, num4, array[5], 5, 3593408605u);
			num4 = Md5Transform.RoundTwo(num4, num, num2, num3, array[10], 9, 38016083u);
			num3 = Md5Transform.RoundTwo(num3, num4, num, num2, array[15], 14, 3634488961u);
			num2 = Md5Transform.RoundTwo(num2, num3, num4, num, array[4], 20, 3889429448u);
			num = Md5Transform.RoundTwo(num, num2, num3, num4, array[9], 5, 568446438u);
			num4 = Md5Transform.RoundTwo(num4, num, num2, num3, array[14], 9, 3275163606u);
			num3 = Md5Transform.RoundTwo(num3, num4, num, num2, array[3], 14, 4107603335u);
			num2 = Md5Transform.RoundTwo(num2, num3, num4, num, array[8], 20, 1163531501u);
			num = Md5Transform.RoundTwo(num, num2, num3, num4, array[13], 5, 2850285829u);
			num4 = Md5Transform.RoundTwo(num4, num, num2, num3, array[2], 9, 4243563512u);
			num3 = Md5Transform.RoundTwo(num3, num4, num, num2, array[7], 14, 1735328473u);
			num2 = Md5Transform.RoundTwo(num2, num3, num4, num, array[12], 20, 2368359562u);
			// Round three uses word (5 + 3k) mod 16, giving 5, 8, 11, 14, 1, 4, and so on, with
			// shifts 4, 11, 16, 23.
			num = Md5Transform.RoundThree(num, num2, num3, num4, array[5], 4, 4294588738u);
			num4 = Md5Transform.RoundThree(num4, num, num2, num3, array[8], 11, 2272392833u);
			num3 = Md5Transform.RoundThree(num3, num4, num, num2, array[11], 16, 1839030562u);
			num2 = Md5Transform.RoundThree(num2, num3, num4, num, array[14], 23, 4259657740u);
			num = Md5Transform.RoundThree(num, num2, num3, num4, array[1], 4, 2763975236u);
			num4 = Md5Transform.RoundThree(num4, num, num2, num3, array[4], 11, 1272893353u);
			num3 = Md5Transform.RoundThree(num3, num4, num, num2, array[7], 16, 4139469664u);
			num2 = Md5Transform.RoundThree(num2, num3, num4, num, array[10], 23, 3200236656u);
			num = Md5Transform.RoundThree(num, num2, num3, num4, array[13], 4, 681279174u);
			num4 = Md5Transform.RoundThree(num4, num, num2, num3, array[0], 11, 3936430074u);
			num3 = Md5Transform.RoundThree(num3, num4, num, num2, array[3], 16, 3572445317u);
			num2 = Md5Transform.RoundThree(num2, num3, num4, num, array[6], 23, 76029189u);
			num = Md5Transform.RoundThree(num, num2, num3, num4, array[9], 4, 3654602809u);
			num4 = Md5Transform.RoundThree(num4, num, num2, num3, array[12], 11, 3873151461u);
			num3 = Md5Transform.RoundThree(num3, num4, num, num2, array[15], 16, 530742520u);
			num2 = Md5Transform.RoundThree(num2, num3, num4, num, array[2], 23, 3299628645u);
			// Round four uses word 7k mod 16, giving 0, 7, 14, 5, 12, 3, and so on, with shifts 6,
			// 10, 15, 21.
			num = Md5Transform.RoundFour(num, num2, num3, num4, array[0], 6, 4096336452u);
			num4 = Md5Transform.RoundFour(num4, num, num2, num3, array[7], 10, 1126891415u);
			num3 = Md5Transform.RoundFour(num3, num4, num, num2, array[14], 15, 2878612391u);
			num2 = Md5Transform.RoundFour(num2, num3, num4, num, array[5], 21, 4237533241u);
			num = Md5Transform.RoundFour(num, num2, num3, num4, array[12], 6, 1700485571u);
			num4 = Md5Transform.RoundFour(num4, num, num2, num3, array[3], 10, 2399980690u);
			num3 = Md5Transform.RoundFour(num3, num4, num, num2, array[10], 15, 4293915773u);
			num2 = Md5Transform.RoundFour(num2, num3, num4, num, array[1], 21, 2240044497u);
			num = Md5Transform.RoundFour(num, num2, num3, num4, array[8], 6, 1873313359u);
			num4 = Md5Transform.RoundFour(num4, num, num2, num3, array[15], 10, 4264355552u);
			num3 = Md5Transform.RoundFour(num3, num4, num, num2, array[6], 15, 2734768916u);
			num2 = Md5Transform.RoundFour(num2, num3, num4, num, array[13], 21, 1309151649u);
			num = Md5Transform.RoundFour(num, num2, num3, num4, array[4], 6, 4149444226u);
			num4 = Md5Transform.RoundFour(num4, num, num2, num3, array[11], 10, 3174756917u);
			num3 = Md5Transform.RoundFour(num3, num4, num, num2, array[2], 15, 718787259u);
			num2 = Md5Transform.RoundFour(num2, num3, num4, num, array[9], 21, 3951481745u);
			// Feed-forward into the chaining words; uint sums wrap modulo 2^32 in an unchecked
			// context.
			this.stateA += num;
			this.stateB += num2;
			this.stateC += num3;
			this.stateD += num4;
		}

		/// <summary>
		/// Every helper returns b + rotate(a + f(b, c, d) + x + constant, shift). Here f takes each
		/// bit from c where b has a 1 and from d where b has a 0, so b=0, c=1, d=0 gives 0.
		/// </summary>
		private static uint RoundOne(uint a, uint b, uint c, uint d, uint x, int shift, uint constant)
		{
			return b + MdTransformBase.RotateLeft(a + ((b & c) | (~b & d)) + x + constant, shift);
		}

		/// <summary>
		/// The same selection as round one but with d as the selector: b where d has a 1 bit, c
		/// where d has a 0.
		/// </summary>
		private static uint RoundTwo(uint a, uint b, uint c, uint d, uint x, int shift, uint constant)
		{
			return b + MdTransformBase.RotateLeft(a + ((b & d) | (c & ~d)) + x + constant, shift);
		}

		/// <summary>
		/// Per-bit parity of b, c and d.
		/// </summary>
		private static uint RoundThree(uint a, uint b, uint c, uint d, uint x, int shift, uint constant)
		{
			return b + MdTransformBase.RotateLeft(a + (b ^ c ^ d) + x + constant, shift);
		}

		/// <summary>
		/// c XOR (b OR NOT d). When b=0 and d=0 the OR gives 1, so the result bit is the inverse of
		/// c.
		/// </summary>
		private static uint RoundFour(uint a, uint b, uint c, uint d, uint x, int shift, uint constant)
		{
			return b + MdTransformBase.RotateLeft(a + (c ^ (b | ~d)) + x + constant, shift);
		}
	}
	
}
