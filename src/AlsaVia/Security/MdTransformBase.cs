using System;

namespace AlsaVia.Security
{
	/// <summary>
	/// The shared frame of MD4 and MD5 (RFC 1320, RFC 1321): four 32-bit chaining words, 64-byte
	/// blocks read as sixteen little-endian words, and the final padding with the bit length.
	/// Derived classes give the compression step.
	/// </summary>
	internal abstract class MdTransformBase : IHashTransform
	{
		// Chaining words A, B, C and D.
		protected uint stateA;
		protected uint stateB;
		protected uint stateC;
		protected uint stateD;

		// The current block as sixteen words, filled by ProcessBlock.
		protected readonly uint[] blockWords = new uint[16];

		private readonly byte[] block = new byte[64];

		private int blockLength;

		private long totalLength;

		protected MdTransformBase()
		{
			this.Reset();
		}

		protected abstract void ProcessBlock(byte[] data, int offset);

		public int HashSize
		{
			get { return 16; }
		}

		public void Dispose()
		{
		}

		/// <summary>Reads a little-endian word.</summary>
		protected static uint ReadUInt32LittleEndian(byte[] data, int offset)
		{
			return (uint)(data[offset] | (data[offset + 1] << 8) | (data[offset + 2] << 16) | (data[offset + 3] << 24));
		}

		/// <summary>Rotates left.</summary>
		protected static uint RotateLeft(uint value, int shift)
		{
			return (value << shift) | (value >> (32 - shift));
		}

		public void Reset()
		{
			this.stateA = 0x67452301;
			this.stateB = 0xEFCDAB89;
			this.stateC = 0x98BADCFE;
			this.stateD = 0x10325476;
			this.blockLength = 0;
			this.totalLength = 0;
		}

		public void Process(byte[] buffer, int offset, int count)
		{
			this.totalLength += count;
			while (count > 0)
			{
				int n = Math.Min(count, 64 - this.blockLength);
				Array.Copy(buffer, offset, this.block, this.blockLength, n);
				this.blockLength += n;
				offset += n;
				count -= n;
				if (this.blockLength == 64)
				{
					this.ProcessBlock(this.block, 0);
					this.blockLength = 0;
				}
			}
		}

		/// <summary>Pads, gives the 16-byte digest and starts again.</summary>
		public byte[] GetHash()
		{
			long bits = this.totalLength * 8;
			byte[] padding = new byte[(this.blockLength < 56 ? 56 : 120) - this.blockLength + 8];
			padding[0] = 0x80;
			for (int i = 0; i < 8; i++)
			{
				padding[padding.Length - 8 + i] = (byte)(bits >> (8 * i));
			}
			this.Process(padding, 0, padding.Length);
			byte[] hash = new byte[16];
			uint[] words = new uint[] { this.stateA, this.stateB, this.stateC, this.stateD };
			for (int i = 0; i < 16; i++)
			{
				hash[i] = (byte)(words[i / 4] >> (8 * (i % 4)));
			}
			this.Reset();
			return hash;
		}
	}
}
