using System;
using System.Numerics;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>A Diffie-Hellman group: prime P and generator G, big-endian unsigned bytes.</summary>
	public struct DiffieHellmanParameters
	{
		public byte[] P;
		public byte[] G;
	}

	internal enum AsymmetricKeyAlgorithmId
	{
		DiffieHellman
	}

	/// <summary>
	/// What 008 asks of AsymmetricKeyAlgorithm (014's holds RSA/DSA signing): finite-field
	/// Diffie-Hellman over BigInteger (.NET has no class for it). Encrypt gives this side's public
	/// value, Decrypt turns the peer's public value into the shared secret.
	/// </summary>
	public partial class AsymmetricKeyAlgorithm
	{
		// The Oakley groups of RFC 2409 (group 2, 1024 bits) and RFC 3526 (groups 14, 15, 16), all
		// with generator 2; the fixed-group key exchanges name these by size.
		internal const string Group2 =
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
			"EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
			"EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF";
		internal const string Group14 =
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
			"EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
			"EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F" +
			"83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B" +
			"E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA0510" +
			"15728E5A8AACAA68FFFFFFFFFFFFFFFF";
		internal const string Group15 =
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
			"EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
			"EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F" +
			"83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B" +
			"E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA0510" +
			"15728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7" +
			"ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200C" +
			"BBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A93AD2CAFFFFFFFFFFFFFFFF";
		internal const string Group16 =
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DD" +
			"EF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7ED" +
			"EE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F" +
			"83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3B" +
			"E39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA0510" +
			"15728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7" +
			"ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200C" +
			"BBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D7" +
			"88719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6" +
			"287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA9" +
			"93B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF";

		private BigInteger p;
		private BigInteger g;
		private BigInteger x;
		private int keySize;

		internal int KeySize
		{
			get { return keySize; }
		}

		internal static byte[] FromHex(string hex)
		{
			return Convert.FromHexString(hex);
		}

		private static BigInteger ToInteger(byte[] value)
		{
			// Unsigned big-endian: reversed, with a zero sign byte (a call .NET Framework has too).
			byte[] littleEndian = new byte[value.Length + 1];
			for (int i = 0; i < value.Length; i++)
				littleEndian[i] = value[value.Length - 1 - i];
			return new BigInteger(littleEndian);
		}

		private static byte[] ToBytes(BigInteger value)
		{
			return value.ToByteArray(true, true);
		}

		internal void ImportKey(DiffieHellmanParameters parameters)
		{
			if (parameters.P == null || parameters.G == null)
				throw new CryptographicException("Invalid Diffie-Hellman parameters.");
			p = ToInteger(parameters.P);
			g = ToInteger(parameters.G);
			if (p.IsEven || p < 3 || g < 2 || g >= p)
				throw new CryptographicException("Invalid Diffie-Hellman parameters.");
			keySize = (int)p.GetBitLength();
			x = BigInteger.Zero;
		}

		internal void GenerateKey(AsymmetricKeyAlgorithmId algorithm, int keySize)
		{
			string prime;
			switch (keySize)
			{
				case 1024: prime = Group2; break;
				case 2048: prime = Group14; break;
				case 3072: prime = Group15; break;
				case 4096: prime = Group16; break;
				default: throw new CryptographicException("Unsupported Diffie-Hellman key size.");
			}
			ImportKey(new DiffieHellmanParameters { P = FromHex(prime), G = new byte[] { 2 } });
		}

		private void EnsurePrivateKey()
		{
			if (p.IsZero)
				throw new CryptographicException("No Diffie-Hellman parameters.");
			if (x.IsZero)
			{
				// A random exponent of twice the 128-bit security level per the key size, kept in 1 < x < p - 1.
				int bytes = Math.Min((keySize + 7) / 8, 64);
				do
				{
					x = ToInteger(RandomNumberGenerator.GetBytes(bytes)) % (p - 2);
				} while (x < 2);
			}
		}

		/// <summary>Returns this side's public value g^x mod p (the input is not used).</summary>
		internal byte[] Encrypt(byte[] data)
		{
			EnsurePrivateKey();
			return ToBytes(BigInteger.ModPow(g, x, p));
		}

		/// <summary>Returns the shared secret peer^x mod p; a peer value outside 1 &lt; y &lt; p - 1 is refused.</summary>
		internal byte[] Decrypt(byte[] peerPublicValue)
		{
			EnsurePrivateKey();
			BigInteger y = ToInteger(peerPublicValue);
			if (y <= 1 || y >= p - 1)
				throw new CryptographicException("Invalid Diffie-Hellman public value.");
			return ToBytes(BigInteger.ModPow(y, x, p));
		}

		/// <summary>Makes a new group with a safe prime p = 2q + 1 of the given size and generator 2.</summary>
		internal static DiffieHellmanParameters GenerateDiffieHellmanParameters(int keySize)
		{
			if (keySize < 512)
				throw new CryptographicException("Unsupported Diffie-Hellman key size.");
			while (true)
			{
				byte[] bytes = RandomNumberGenerator.GetBytes(keySize / 8);
				bytes[0] |= 0xC0;
				bytes[bytes.Length - 1] |= 0x03;
				BigInteger p = ToInteger(bytes);
				// p = 2q + 1 with q odd means p = 3 (mod 4); p = 23 (mod 24) keeps 2 a generator of the q-subgroup.
				p += (23 - (int)(p % 24) + 24) % 24;
				for (int i = 0; i < 4096; i++, p += 24)
				{
					BigInteger q = (p - 1) / 2;
					if (IsProbablePrime(q, 1) && IsProbablePrime(p, 1) && IsProbablePrime(q, 24) && IsProbablePrime(p, 24))
						return new DiffieHellmanParameters { P = ToBytes(p), G = new byte[] { 2 } };
				}
			}
		}

		private static readonly int[] SmallPrimes = { 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37, 41, 43, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97 };

		/// <summary>Miller-Rabin with random bases, after trial division by small primes.</summary>
		private static bool IsProbablePrime(BigInteger n, int rounds)
		{
			if (n < 2) return false;
			foreach (int prime in SmallPrimes)
			{
				if (n == prime) return true;
				if (n % prime == 0) return false;
			}
			BigInteger d = n - 1;
			int s = 0;
			while (d.IsEven) { d >>= 1; s++; }
			int length = n.GetByteCount(true);
			for (int i = 0; i < rounds; i++)
			{
				BigInteger a = ToInteger(RandomNumberGenerator.GetBytes(length)) % (n - 3) + 2;
				BigInteger y = BigInteger.ModPow(a, d, n);
				if (y.IsOne || y == n - 1) continue;
				bool composite = true;
				for (int r = 1; r < s && composite; r++)
				{
					y = BigInteger.ModPow(y, 2, n);
					if (y == n - 1) composite = false;
				}
				if (composite) return false;
			}
			return true;
		}
	}
}

namespace AlsaVia.Security.Cryptography
{
	using Org.BouncyCastle.Crypto;
	using Org.BouncyCastle.Crypto.Engines;
	using Org.BouncyCastle.Crypto.Modes;
	using Org.BouncyCastle.Crypto.Parameters;

	/// <summary>
	/// An SSH cipher chosen by its name ("aes128-ctr", "3des-cbc", "blowfish-cbc", "arcfour256",
	/// ...). Key and IV are set after the key exchange; CreateTransform gives a transform that
	/// keeps its chaining state across packets. .NET does AES and 3DES; BouncyCastle does Blowfish,
	/// Twofish and RC4, which .NET lacks.
	/// </summary>
	internal class CipherAlgorithm
	{
		private readonly bool encrypt;
		private readonly bool counterMode;
		private readonly SymmetricAlgorithm algorithm;
		private readonly Func<IBlockCipher> engine;
		private readonly int keySize;
		private readonly int blockSize;
		// Bytes of RC4 key stream thrown away first (RFC 4345); -1 for block ciphers.
		private readonly int discard = -1;
		private byte[] key;
		private byte[] iv;

		public CipherAlgorithm(string name, bool encrypt)
		{
			this.encrypt = encrypt;
			blockSize = 128;
			switch (name)
			{
				case "arcfour": keySize = 128; discard = 0; blockSize = 64; return;
				case "arcfour128": keySize = 128; discard = 1536; blockSize = 64; return;
				case "arcfour256": keySize = 256; discard = 1536; blockSize = 64; return;
				case "twofish-cbc": name = "twofish256-cbc"; break;
			}
			int dash = name.LastIndexOf('-');
			string cipher = dash < 0 ? name : name.Substring(0, dash);
			string mode = dash < 0 ? "" : name.Substring(dash + 1);
			if (mode != "ctr" && mode != "cbc")
				throw new NotSupportedException("Unsupported cipher: " + name);
			counterMode = mode == "ctr";
			switch (cipher)
			{
				case "aes128": algorithm = Aes.Create(); algorithm.KeySize = 128; break;
				case "aes192": algorithm = Aes.Create(); algorithm.KeySize = 192; break;
				case "aes256": algorithm = Aes.Create(); algorithm.KeySize = 256; break;
				case "3des": algorithm = TripleDES.Create(); algorithm.KeySize = 192; break;
				// blowfish-cbc takes a 128-bit key, blowfish-ctr a 256-bit one (RFC 4253, RFC 4344).
				case "blowfish": engine = () => new BlowfishEngine(); keySize = counterMode ? 256 : 128; blockSize = 64; return;
				case "twofish128": engine = () => new TwofishEngine(); keySize = 128; return;
				case "twofish192": engine = () => new TwofishEngine(); keySize = 192; return;
				case "twofish256": engine = () => new TwofishEngine(); keySize = 256; return;
				default: throw new NotSupportedException("Unsupported cipher: " + name);
			}
			algorithm.Padding = PaddingMode.None;
			algorithm.Mode = counterMode ? CipherMode.ECB : CipherMode.CBC;
			keySize = algorithm.KeySize;
			blockSize = algorithm.BlockSize;
		}

		/// <summary>Block size in bits.</summary>
		public int BlockSize
		{
			get { return blockSize; }
		}

		/// <summary>Key size in bits.</summary>
		public int KeySize
		{
			get { return keySize; }
		}

		public void SetKey(byte[] key)
		{
			this.key = key;
		}

		public void SetIV(byte[] iv)
		{
			this.iv = iv;
		}

		public ICryptoTransform CreateTransform()
		{
			if (discard >= 0)
				return new StreamCipherTransform(key, discard);
			if (engine != null)
			{
				// CTR encrypts the counter in both directions.
				if (counterMode)
					return new CounterModeTransform(new BlockCipherTransform(engine(), true, new KeyParameter(key)), (byte[])iv.Clone());
				return new BlockCipherTransform(new CbcBlockCipher(engine()), encrypt, new ParametersWithIV(new KeyParameter(key), iv));
			}
			algorithm.Key = key;
			if (counterMode)
				return new CounterModeTransform(algorithm.CreateEncryptor(key, null), (byte[])iv.Clone());
			return encrypt ? algorithm.CreateEncryptor(key, iv) : algorithm.CreateDecryptor(key, iv);
		}

		/// <summary>A BouncyCastle block cipher (or mode) as a transform of whole blocks.</summary>
		private sealed class BlockCipherTransform : ICryptoTransform
		{
			private readonly IBlockCipher cipher;

			public BlockCipherTransform(IBlockCipher cipher, bool encrypt, ICipherParameters parameters)
			{
				this.cipher = cipher;
				cipher.Init(encrypt, parameters);
			}

			public int InputBlockSize { get { return cipher.GetBlockSize(); } }
			public int OutputBlockSize { get { return cipher.GetBlockSize(); } }
			public bool CanTransformMultipleBlocks { get { return true; } }
			public bool CanReuseTransform { get { return false; } }

			public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
			{
				int size = cipher.GetBlockSize();
				for (int done = 0; done + size <= inputCount; done += size)
					cipher.ProcessBlock(inputBuffer, inputOffset + done, outputBuffer, outputOffset + done);
				return inputCount - inputCount % size;
			}

			public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				byte[] output = new byte[inputCount];
				TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
				return output;
			}

			public void Dispose()
			{
			}
		}

		/// <summary>RC4 as a transform; SSH pads its packets to 8 bytes, so 8 is the block size it reports.</summary>
		private sealed class StreamCipherTransform : ICryptoTransform
		{
			private readonly RC4Engine cipher;

			public StreamCipherTransform(byte[] key, int discard)
			{
				cipher = new RC4Engine();
				cipher.Init(true, new KeyParameter(key));
				byte[] skipped = new byte[discard];
				cipher.ProcessBytes(skipped, 0, discard, skipped, 0);
			}

			public int InputBlockSize { get { return 8; } }
			public int OutputBlockSize { get { return 8; } }
			public bool CanTransformMultipleBlocks { get { return true; } }
			public bool CanReuseTransform { get { return false; } }

			public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
			{
				cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				return inputCount;
			}

			public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				byte[] output = new byte[inputCount];
				TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
				return output;
			}

			public void Dispose()
			{
			}
		}
	}
}
