using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class DsaInteger : Asn1Object
	{
		public DsaInteger()
		{
		}

		public DsaInteger(int value)
			: base(Asn1Type.Integer, EncodeInt(value))
		{
		}

		/// <summary>
		/// The array is cloned, so later changes by the caller do not affect the encoding.
		/// </summary>
		public DsaInteger(byte[] data)
			: base(Asn1Type.Integer, CopyData(data))
		{
		}

		public DsaInteger(byte[] data, bool signed)
			: this(new LargeInteger(data, signed).ToBytes(true))
		{
		}

		private static byte[] CopyData(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			return (byte[])data.Clone();
		}

		private static byte[] EncodeInt(int value)
		{
			return new LargeInteger(value).ToBytes(true);
		}

		public override void Start(Asn1Type type, bool constructed, int length)
		{
			// The type is checked before any content is buffered.
			Asn1Encoder.CheckType(Asn1Type.Integer, type, constructed);
			base.Start(type, constructed, length);
		}

		public int IntValue()
		{
			return new LargeInteger(Content, true).IntValue();
		}

		public static DsaInteger FromEncoding(byte[] encoded)
		{
			DsaInteger integer = new DsaInteger();
			Asn1Encoder.Decode(integer, encoded, 0, encoded.Length);
			return integer;
		}

		/// <summary>Returns the minimum size in bytes required to represent the integer.</summary>
		public static int GetMinimalLength(byte[] value)
		{
			if (value == null)
			{
				return 0;
			}
			int i = 0;
			while (i < value.Length && value[i] == 0)
			{
				i++;
			}
			if (i == value.Length)
			{
				return 1;
			}
			int num = Math.Max(1, value.Length - i);
			return num;
		}

		/// <summary>Returns the input with leading zeros removed.</summary>
		public static byte[] TrimLeadingZeroes(byte[] source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			int i = 0;
			while (i < source.Length && source[i] == 0)
			{
				i++;
			}
			if (i == source.Length)
			{
				return new byte[1];
			}
			int num = Math.Max(1, source.Length - i);
			byte[] array = new byte[num];
			Array.Copy(source, i, array, 0, num);
			return array;
		}

		/// <summary>Returns the input with leading zeros removed, padded to the specified size. A longer result is kept
		///     up to the specified maximum size; beyond it an exception is thrown.</summary>
		public static byte[] ToFixedBytes(byte[] source, int length, int maxLength)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			int i = 0;
			while (i < source.Length && source[i] == 0)
			{
				i++;
			}
			if (i == source.Length)
			{
				return new byte[length];
			}
			int num = Math.Max(1, source.Length - i);
			if (num > length)
			{
				if (num > maxLength)
				{
					throw new CryptographicException(string.Format("The integer does not fit into the specified number of bytes ({0}, {1}).", num, maxLength));
				}
				length = num;
			}
			byte[] array = new byte[length];
			Array.Copy(source, i, array, length - num, num);
			return array;
		}

		/// <summary>Returns 0 if the input is empty. Returns the input with a leading zero if the input's MSB is 1. Otherwise, returns the input.</summary>
		public static byte[] EnsurePositive(byte[] value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (value.Length == 0)
			{
				return new byte[1];
			}
			if (value[0] >= 128)
			{
				value = PadToLength(value, value.Length + 1);
			}
			return value;
		}

		/// <summary>Returns the input zero-padded so the size is at least the given size.</summary>
		public static byte[] PadToLength(byte[] value, int length)
		{
			// Returns the same array, not a copy, when it is already long enough.
			if (value.Length >= length)
			{
				return value;
			}
			byte[] array = new byte[length];
			value.CopyTo(array, length - value.Length);
			return array;
		}

		public static bool ArraysEqual(byte[] first, byte[] second)
		{
			// Returns false when either array is null, even when both are.
			if (first != null && second != null)
			{
				if (first.Length != second.Length)
				{
					return false;
				}
				for (int i = 0; i < first.Length; i++)
				{
					if (first[i] != second[i])
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}
}
