/*
 * Models an RSA private key as the nine-integer sequence version, modulus, public and private
 * exponents, two primes, two CRT exponents and coefficient, plus an optional tenth element kept as
 * an opaque EncodedBlock. Instances come from the ASN.1 parser, from .NET RSAParameters, or from
 * an SSH-style reader pair. They convert back to RSAParameters or re-encode through Encode.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class RsaPrivateKey : IAsn1Component
	{
		private readonly DsaInteger version;

		private readonly DsaInteger modulus;

		private readonly DsaInteger publicExponent;

		private readonly DsaInteger privateExponent;

		private readonly DsaInteger prime1;

		private readonly DsaInteger prime2;

		private readonly DsaInteger exponent1;

		private readonly DsaInteger exponent2;

		private readonly DsaInteger coefficient;

		private EncodedBlock otherPrimeInfos;

		private bool complete;

		public RsaPrivateKey()
		{
			version = new DsaInteger();
			modulus = new DsaInteger();
			publicExponent = new DsaInteger();
			privateExponent = new DsaInteger();
			prime1 = new DsaInteger();
			prime2 = new DsaInteger();
			exponent1 = new DsaInteger();
			exponent2 = new DsaInteger();
			coefficient = new DsaInteger();
		}

		/// <summary>
		/// The version is fixed at 0 and each RSAParameters field maps to its matching ASN.1 slot.
		/// </summary>
		public RsaPrivateKey(RSAParameters parameters)
		{
			version = new DsaInteger(0);
			modulus = new DsaInteger(parameters.Modulus, false);
			publicExponent = new DsaInteger(parameters.Exponent, false);
			privateExponent = new DsaInteger(parameters.D, false);
			prime1 = new DsaInteger(parameters.P, false);
			prime2 = new DsaInteger(parameters.Q, false);
			exponent1 = new DsaInteger(parameters.DP, false);
			exponent2 = new DsaInteger(parameters.DQ, false);
			coefficient = new DsaInteger(parameters.InverseQ, false);
		}

		/// <summary>
		/// The public reader gives "ssh-rsa", then the exponent before the modulus; the private
		/// reader gives d, p, q and the inverse of q, in that order.
		/// </summary>
		internal RsaPrivateKey(BinaryReader publicReader, BinaryReader privateReader)
		{
			byte[] keyType = ReadBlob(publicReader);
			if (keyType.Length != 7 || CharMap.ASCII.GetString(keyType, 0, keyType.Length) != "ssh-rsa")
			{
				throw new CryptographicException("Invalid RSA private key.");
			}
			byte[] exponentBytes = ReadBlob(publicReader);
			byte[] modulusBytes = ReadBlob(publicReader);
			byte[] dBytes = ReadBlob(privateReader);
			byte[] pBytes = ReadBlob(privateReader);
			byte[] qBytes = ReadBlob(privateReader);
			byte[] inverseQBytes = ReadBlob(privateReader);
			version = new DsaInteger(0);
			modulus = new DsaInteger(modulusBytes, false);
			publicExponent = new DsaInteger(exponentBytes, false);
			privateExponent = new DsaInteger(dBytes, false);
			prime1 = new DsaInteger(pBytes, false);
			prime2 = new DsaInteger(qBytes, false);
			coefficient = new DsaInteger(inverseQBytes, false);
			// The SSH data has no CRT exponents, so they are derived as d mod (p-1) and d mod
			// (q-1); for d = 7, p = 5 and q = 3 this gives 7 mod 4 = 3 and 7 mod 2 = 1.
			LargeInteger pMinusOne = LargeInteger.Difference(new LargeInteger(pBytes, false), LargeInteger.FromInt(1));
			LargeInteger qMinusOne = LargeInteger.Difference(new LargeInteger(qBytes, false), LargeInteger.FromInt(1));
			LargeInteger d = new LargeInteger(dBytes, false);
			LargeInteger dp = LargeInteger.Remainder(d, pMinusOne);
			LargeInteger dq = LargeInteger.Remainder(d, qMinusOne);
			exponent1 = new DsaInteger(dp.ToBytes(false), false);
			exponent2 = new DsaInteger(dq.ToBytes(false), false);
		}

		/// <summary>
		/// This is the same length-prefixed read as in DsaPrivateKey: a big-endian four-byte
		/// length, then that many bytes.
		/// </summary>
		private static byte[] ReadBlob(BinaryReader reader)
		{
			byte[] lengthBytes = reader.ReadBytes(4);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(lengthBytes, 0, lengthBytes.Length);
			}
			int count = BitConverter.ToInt32(lengthBytes, 0);
			return reader.ReadBytes(count);
		}

		public RSAParameters ToRsaParameters()
		{
			RSAParameters result = default(RSAParameters);
			result.Modulus = DsaInteger.smethod_4(modulus.Byte_0);
			// The modulus byte length sizes the rest: D receives it and length + 1, while the
			// primes and CRT values receive half of it. A 256-byte modulus gives 256/257 for D and
			// 128/129 for the others, and odd lengths round down.
			int length = result.Modulus.Length;
			result.Exponent = DsaInteger.smethod_4(publicExponent.Byte_0);
			result.D = DsaInteger.smethod_5(privateExponent.Byte_0, length, length + 1);
			length /= 2;
			result.P = DsaInteger.smethod_5(prime1.Byte_0, length, length + 1);
			result.Q = DsaInteger.smethod_5(prime2.Byte_0, length, length + 1);
			result.DP = DsaInteger.smethod_5(exponent1.Byte_0, length, length + 1);
			result.DQ = DsaInteger.smethod_5(exponent2.Byte_0, length, length + 1);
			result.InverseQ = DsaInteger.smethod_5(coefficient.Byte_0, length, length + 1);
			return result;
		}

		void IAsn1Component.imethod_0(Asn1Type type, bool isConstructed, int index)
		{
			Asn1Encoder.smethod_3(Asn1Type.Sequence, type, isConstructed);
		}

		IAsn1Component IAsn1Component.imethod_1(Asn1Type type, bool isConstructed, int index)
		{
			switch (index)
			{
			default:
				return null;
			case 0:
				return version;
			case 1:
				return modulus;
			case 2:
				return publicExponent;
			case 3:
				return privateExponent;
			case 4:
				return prime1;
			case 5:
				return prime2;
			case 6:
				return exponent1;
			case 7:
				return exponent2;
			// Reaching the ninth element marks the key complete; a tenth is captured raw so that
			// Encode can write it back.
			case 8:
				complete = true;
				return coefficient;
			case 9:
				otherPrimeInfos = new EncodedBlock();
				return otherPrimeInfos;
			}
		}

		void IAsn1Component.imethod_2(byte[] data, int offset, int count)
		{
		}

		void IAsn1Component.imethod_3()
		{
			if (!complete)
			{
				throw new CryptographicException("Invalid RsaPrivateKey.");
			}
		}

		public void Encode(Asn1Writer writer)
		{
			// Keys built from RSAParameters or SSH data never set otherPrimeInfos, so they encode
			// as exactly nine elements.
			if (otherPrimeInfos != null)
			{
				writer.method_4(version, modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient, otherPrimeInfos);
				return;
			}
			writer.method_4(version, modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
		}
	}
}
