/*
 * Runs the MD4 compression function on one block. ProcessBlock fills the inherited blockWords
 * buffer from data and copies the chaining words stateA to stateD into locals. It then runs 48
 * steps in three rounds of 16 and adds the results back into the state, so each call continues
 * from the state the previous call left. The three private helpers share one shape and differ only
 * in their per-bit mixing function and added constant.
 */
namespace AlsaVia.Security
{
	using System.Security;
	using System.Security.Cryptography;

	/// <summary>
	/// Compression step of MD4. Each call folds one block of data into the four chaining words
	/// stateA to stateD.
	/// </summary>
	internal class Md4Transform : MdTransformBase
	{
		public Md4Transform()
		{
		}
		
		protected override void ProcessBlock(byte[] data, int offset)
		{
			// Works on copies so the starting chaining words are still there for the final
			// addition.
			uint num = this.stateA;
			uint num2 = this.stateB;
			uint num3 = this.stateC;
			uint num4 = this.stateD;
			// Reads four bytes per entry of blockWords, starting at offset. data must hold 4 *
			// blockWords.Length bytes from offset, and blockWords needs at least 16 entries because the
			// steps index words 0 to 15.
			for (int i = 0; i < this.blockWords.Length; i++)
			{
				this.blockWords[i] = MdTransformBase.ReadUInt32LittleEndian(data, offset);
				offset += 4;
			}
			// Round one takes words 0 to 15 in order, with shifts cycling 3, 7, 11, 19. In every
			// round the updated register cycles a, d, c, b and the arguments rotate with it.
			uint[] array = this.blockWords;
			num = Md4Transform.RoundOne(num, num2, num3, num4, array[0], 3);
			num4 = Md4Transform.RoundOne(num4, num, num2, num3, array[1], 7);
			num3 = Md4Transform.RoundOne(num3, num4, num, num2, array[2], 11);
			num2 = Md4Transform.RoundOne(num2, num3, num4, num, array[3], 19);
			num = Md4Transform.RoundOne(num, num2, num3, num4, array[4], 3);
			num4 = Md4Transform.RoundOne(num4, num, num2, num3, array[5], 7);
			num3 = Md4Transform.RoundOne(num3, num4, num, num2, array[6], 11);
			num2 = Md4Transform.RoundOne(num2, num3, num4, num, array[7], 19);
			num = Md4Transform.RoundOne(num, num2, num3, num4, array[8], 3);
			num4 = Md4Transform.RoundOne(num4, num, num2, num3, array[9], 7);
			num3 = Md4Transform.RoundOne(num3, num4, num, num2, array[10], 11);
			num2 = Md4Transform.RoundOne(num2, num3, num4, num, array[11], 19);
			num = Md4Transform.RoundOne(num, num2, num3, num4, array[12], 3);
			num4 = Md4Transform.RoundOne(num4, num, num2, num3, array[13], 7);
			num3 = Md4Transform.RoundOne(num3, num4, num, num2, array[14], 11);
			num2 = Md4Transform.RoundOne(num2, num3, num4, num, array[15], 19);
			// Round two takes the words column-wise (0, 4, 8, 12, then 1, 5, 9, 13, and so on)
			// with shifts 3, 5, 9, 13.
			num = Md4Transform.RoundTwo(num, num2, num3, num4, array[0], 3);
			num4 = Md4Transform.RoundTwo(num4, num, num2, num3, array[4], 5);
			num3 = Md4Transform.RoundTwo(num3, num4, num, num2, array[8], 9);
			num2 = Md4Transform.RoundTwo(num2, num3, num4, num, array[12], 13);
			num = Md4Transform.RoundTwo(num, num2, num3, num4, array[1], 3);
			num4 = Md4Transform.RoundTwo(num4, num, num2, num3, array[5], 5);
			num3 = Md4Transform.RoundTwo(num3, num4, num, num2, array[9], 9);
			num2 = Md4Transform.RoundTwo(num2, num3, num4, num, array[13], 13);
			num = Md4Transform.RoundTwo(num, num2, num3, num4, array[2], 3);
			num4 = Md4Transform.RoundTwo(num4, num, num2, num3, array[6], 5);
			num3 = Md4Transform.RoundTwo(num3, num4, num, num2, array[10], 9);
			num2 = Md4Transform.RoundTwo(num2, num3, num4, num, array[14], 13);
			num = Md4Transform.RoundTwo(num, num2, num3, num4, array[3], 3);
			num4 = Md4Transform.RoundTwo(num4, num, num2, num3, array[7], 5);
			num3 = Md4Transform.RoundTwo(num3, num4, num, num2, array[11], 9);
			num2 = Md4Transform.RoundTwo(num2, num3, num4, num, array[15], 13);
			// Round three takes the words in bit-reversed index order: 1 (0001) becomes 8 (1000)
			// and 2 becomes 4, giving 0, 8, 4, 12, 2, 10, 6, 14, and so on. Its shifts are 3, 9,
			// 11, 15.
			num = Md4Transform.RoundThree(num, num2, num3, num4, array[0], 3);
			num4 = Md4Transform.RoundThree(num4, num, num2, num3, array[8], 9);
			num3 = Md4Transform.RoundThree(num3, num4, num, num2, array[4], 11);
			num2 = Md4Transform.RoundThree(num2, num3, num4, num, array[12], 15);
			num = Md4Transform.RoundThree(num, num2, num3, num4, array[2], 3);
			num4 = Md4Transform.RoundThree(num4, num, num2, num3, array[10], 9);
			num3 = Md4Transform.RoundThree(num3, num4, num, num2, array[6], 11);
			num2 = Md4Transform.RoundThree(num2, num3, num4, num, array[14], 15);
			num = Md4Transform.RoundThree(num, num2, num3, num4, array[1], 3);
			num4 = Md4Transform.RoundThree(num4, num, num2, num3, array[9], 9);
			num3 = Md4Transform.RoundThree(num3, num4, num, num2, array[5], 11);
			num2 = Md4Transform.RoundThree(num2, num3, num4, num, array[13], 15);
			num = Md4Transform.RoundThree(num, num2, num3, num4, array[3], 3);
			num4 = Md4Transform.RoundThree(num4, num, num2, num3, array[11], 9);
			num3 = Md4Transform.RoundThree(num3, num4, num, num2, array[7], 11);
			num2 = Md4Transform.RoundThree(num2, num3, num4, num, array[15], 15);
			// Feed-forward: each working value is added to the chaining word it started from, and
			// uint sums wrap modulo 2^32 in an unchecked context.
			this.stateA += num;
			this.stateB += num2;
			this.stateC += num3;
			this.stateD += num4;
		}

		/// <summary>
		/// Selection: each bit comes from c where b has a 1 and from d where b has a 0, so b=1,
		/// c=0, d=1 gives 0. Unlike MD5, nothing is added after the rotation.
		/// </summary>
		private static uint RoundOne(uint a, uint b, uint c, uint d, uint x, int shift)
		{
			return MdTransformBase.RotateLeft(a + ((b & c) | (~b & d)) + x, shift);
		}

		/// <summary>
		/// Majority: a bit is 1 when at least two of b, c, d have it set, so 1,1,0 gives 1 and
		/// 1,0,0 gives 0. A fixed constant is added before rotating.
		/// </summary>
		private static uint RoundTwo(uint a, uint b, uint c, uint d, uint x, int shift)
		{
			return MdTransformBase.RotateLeft(a + ((b & c) | (b & d) | (c & d)) + x + 1518500249u, shift);
		}

		/// <summary>
		/// Per-bit parity of b, c and d, plus a different fixed constant, then rotated.
		/// </summary>
		private static uint RoundThree(uint a, uint b, uint c, uint d, uint x, int shift)
		{
			return MdTransformBase.RotateLeft(a + (b ^ c ^ d) + x + 1859775393u, shift);
		}
	}
}
