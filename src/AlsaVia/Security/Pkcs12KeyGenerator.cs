/*
 * Derives key, IV or MAC bytes from a password and salt by the PKCS #12 scheme, exposed through
 * DeriveBytes. Setup builds a 64-byte diversifier filled with the purpose id, plus an input block
 * of salt then password, each repeated to a multiple of 64 bytes. ComputeNextBlock hashes the
 * diversifier and input block iterations times, then adds the hash plus one into every 64-byte
 * chunk of the input block, so each block differs. GetBytes takes up to 20 bytes per block and
 * keeps the unused tail for the next call. Reset restarts the sequence.
 */
namespace AlsaVia.Security
{
	using System;
	using System.Security.Cryptography;
	using System.Text;

	public class Pkcs12KeyGenerator : DeriveBytes
	{
		/// <summary>
		/// Purpose ids: the chosen one fills every diversifier byte, so one password and salt give
		/// a different stream per purpose.
		/// </summary>
		public const int KeyMaterial = 1;
		public const int IVMaterial = 2;
		public const int MacMaterial = 3;
		private IHashTransform hashTransform;
		private byte[] salt;
		private int iterations;
		private byte[] passwordBytes;
		private int blockSize;
		private byte[] diversifier;
		private byte[] inputBlock;
		private byte id;
		private int bufferStart;
		private int bufferEnd;
		private byte[] buffer;
		
		public Pkcs12KeyGenerator(Type alg, string password, byte[] salt, int iterations, int id)
		{
			if (alg == null)
			{
				throw new ArgumentNullException("alg");
			}
			if (!alg.IsSubclassOf(typeof(HashAlgorithm)))
			{
				throw new CryptographicException("The specified type is not a HashAlgorithm.");
			}
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			if (salt == null)
			{
				throw new ArgumentNullException("salt");
			}
			this.hashTransform = HashingAlgorithm.CreateTransform((HashAlgorithm)Activator.CreateInstance(alg));
			this.Initialize(password, salt, iterations, id);
		}

		internal Pkcs12KeyGenerator(HashingAlgorithmId algorithmId, string password, byte[] salt, int iterations, int id)
		{
			this.hashTransform = new HashingAlgorithm(algorithmId).CreateTransform();
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			if (salt == null)
			{
				throw new ArgumentNullException("salt");
			}
			this.Initialize(password, salt, iterations, id);
		}
		
		private void Initialize(string password, byte[] saltBytes, int iterationCount, int materialId)
		{
			this.blockSize = 64;
			this.id = (byte)materialId;
			// The password is encoded as UTF-16 big-endian with a trailing null, so "ab" becomes 6
			// bytes.
			this.passwordBytes = Encoding.BigEndianUnicode.GetBytes(password + "\0");
			this.salt = saltBytes;
			this.iterations = iterationCount;
			this.Setup();
		}

		private void Setup()
		{
			this.diversifier = new byte[this.blockSize];
			for (int i = 0; i < this.diversifier.Length; i++)
			{
				this.diversifier[i] = this.id;
			}
			byte[] array = this.Expand(this.salt);
			byte[] array2 = this.Expand(this.passwordBytes);
			this.inputBlock = new byte[array.Length + array2.Length]; // I[j] = salt || password
			array.CopyTo(this.inputBlock, 0);
			array2.CopyTo(this.inputBlock, array.Length);
			// The old buffer is zeroed before it is replaced, so its leftover output bytes are
			// overwritten.
			if (this.buffer != null)
			{
				Array.Clear(this.buffer, 0, this.buffer.Length);
			}
			this.buffer = new byte[this.diversifier.Length + this.inputBlock.Length];
			this.bufferStart = 0;
			this.bufferEnd = 0;
		}

		/// <summary>
		/// Repeats data to fill 64 * ceil(length / 64) bytes, cutting the last copy short. For
		/// example, 6 bytes become 64 (ten copies plus 4 bytes), 64 stay 64, and 65 become 128.
		/// Null or empty input gives an empty array.
		/// </summary>
		private byte[] Expand(byte[] data)
		{
			if (data != null && data.Length != 0)
			{
				byte[] array = new byte[this.blockSize + this.blockSize * ((data.Length - 1) / this.blockSize)];
				for (int i = 0; i < array.Length; i += data.Length)
				{
					Array.Copy(data, 0, array, i, Math.Min(data.Length, array.Length - i));
				}
				return array;
			}
			return new byte[0];
		}

		/// <summary>
		/// Adds addend plus one into target[offset..offset + addend.Length) as big-endian numbers,
		/// carrying from the last byte forward and dropping the final carry. For example, 0xFF over
		/// 0x00 gives 0x100, which stores 0x00 and carries 1.
		/// </summary>
		private void AddWithCarry(byte[] target, int offset, byte[] addend)
		{
			int num = addend.Length - 1;
			int num2 = (int)(addend[num] + target[offset + num] + 1);
			target[offset + num] = (byte)(num2 & 255);
			while (num > 0)
			{
				num--;
				num2 >>= 8;
				num2 += (int)(addend[num] + target[offset + num]);
				target[offset + num] = (byte)(num2 & 255);
			}
		}

		private byte[] ComputeNextBlock()
		{
			byte[] block = new byte[this.diversifier.Length + this.inputBlock.Length];
			this.diversifier.CopyTo(block, 0);
			this.inputBlock.CopyTo(block, this.diversifier.Length);
			for (int i = 0; i < this.iterations; i++)
			{
				this.hashTransform.Process(block, 0, block.Length);
				block = this.hashTransform.GetHash();
				this.hashTransform.Reset();
			}
			// The hash is expanded to one 64-byte chunk so it can be added into each chunk of the
			// input block.
			byte[] expanded = this.Expand(block);
			for (int i = 0; i < this.inputBlock.Length; i += this.blockSize)
			{
				this.AddWithCarry(this.inputBlock, i, expanded);
			}
			return block;
		}
		
		public override void Reset()
		{
			this.Setup();
		}

		public override byte[] GetBytes(int cb)
		{
			if (cb <= 0)
			{
				throw new ArgumentOutOfRangeException("cb");
			}
			byte[] array = new byte[cb];
			// Leftover bytes from the previous call are served first.
			int num = this.bufferEnd - this.bufferStart;
			int num2 = 0;
			if (num > 0)
			{
				if (cb < num)
				{
					Array.Copy(this.buffer, this.bufferStart, array, 0, cb);
					this.bufferStart += cb;
					return array;
				}
				Array.Copy(this.buffer, this.bufferStart, array, 0, num);
				num2 += num;
				this.bufferStart = 0;
				this.bufferEnd = 0;
			}
			while (num2 < cb)
			{
				byte[] array2 = this.ComputeNextBlock();
				num = cb - num2;
				if (num > 20)
				{
					Array.Copy(array2, 0, array, num2, 20);
					num2 += 20;
				}
				else
				{
					Array.Copy(array2, 0, array, num2, num);
					num2 += num;
					// The unused 20 - num bytes are saved for the next call. For cb = 24 from an
					// empty buffer, the first block gives 20 bytes and the second gives 4, leaving
					// 16 in the buffer.
					Array.Copy(array2, num, this.buffer, this.bufferStart, 20 - num);
					this.bufferEnd = this.bufferEnd + 20 - num;
					return array;
				}
			}
			return array;
		}
	}
}
