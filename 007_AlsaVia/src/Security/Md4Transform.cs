using System;

namespace AlsaVia.Security
{
	/// <summary>
	/// MD4 (RFC 1320), which .NET does not provide.
	/// </summary>
	internal sealed class Md4Transform : IHashTransform
	{
		private readonly uint[] state = new uint[4];
		private readonly byte[] block = new byte[64];
		private readonly uint[] x = new uint[16];
		private int blockLength;
		private long totalLength;

		public Md4Transform()
		{
			Reset();
		}

		public int HashSize { get { return 128; } }

		public void Reset()
		{
			state[0] = 0x67452301;
			state[1] = 0xefcdab89;
			state[2] = 0x98badcfe;
			state[3] = 0x10325476;
			blockLength = 0;
			totalLength = 0;
		}

		public void Process(byte[] buffer, int offset, int count)
		{
			totalLength += count;
			while (count > 0)
			{
				int n = Math.Min(64 - blockLength, count);
				Buffer.BlockCopy(buffer, offset, block, blockLength, n);
				blockLength += n;
				offset += n;
				count -= n;
				if (blockLength == 64)
				{
					Compress();
					blockLength = 0;
				}
			}
		}

		public byte[] GetHash()
		{
			long bits = totalLength * 8;
			byte[] padding = new byte[(blockLength < 56 ? 56 : 120) - blockLength];
			padding[0] = 0x80;
			Process(padding, 0, padding.Length);
			byte[] length = new byte[8];
			for (int i = 0; i < 8; i++)
				length[i] = (byte)(bits >> (8 * i));
			Process(length, 0, 8);
			byte[] result = new byte[16];
			for (int i = 0; i < 16; i++)
				result[i] = (byte)(state[i / 4] >> (8 * (i % 4)));
			Reset();
			return result;
		}

		public void Dispose()
		{
		}

		private static uint Rotl(uint v, int s)
		{
			return (v << s) | (v >> (32 - s));
		}

		private void Compress()
		{
			for (int i = 0; i < 16; i++)
				x[i] = BitConverter.ToUInt32(block, i * 4);
			uint a = state[0], b = state[1], c = state[2], d = state[3];
			int[] s1 = { 3, 7, 11, 19 };
			for (int i = 0; i < 16; i++)
			{
				uint t = a + ((b & c) | (~b & d)) + x[i];
				a = d; d = c; c = b; b = Rotl(t, s1[i % 4]);
			}
			int[] s2 = { 3, 5, 9, 13 };
			for (int i = 0; i < 16; i++)
			{
				uint t = a + ((b & c) | (b & d) | (c & d)) + x[(i % 4) * 4 + i / 4] + 0x5a827999;
				a = d; d = c; c = b; b = Rotl(t, s2[i % 4]);
			}
			int[] s3 = { 3, 9, 11, 15 };
			int[] order = { 0, 8, 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11, 7, 15 };
			for (int i = 0; i < 16; i++)
			{
				uint t = a + (b ^ c ^ d) + x[order[i]] + 0x6ed9eba1;
				a = d; d = c; c = b; b = Rotl(t, s3[i % 4]);
			}
			state[0] += a; state[1] += b; state[2] += c; state[3] += d;
		}
	}
}
