/*
 * Represents a DSA private key as the six-integer sequence version, p, q, g, y, x. It is filled
 * from an SSH-style pair of readers, from a .NET DSAParameters, or by the ASN.1 parser through the
 * IAsn1Component callbacks. It can be turned back into DSAParameters, or split into an AlgorithmId
 * carrying p, q and g plus an octet string carrying x.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class DsaPrivateKey : IAsn1Component
	{
		private bool complete;

		private readonly DsaInteger version = new DsaInteger();

		private readonly DsaInteger p = new DsaInteger();

		private readonly DsaInteger q = new DsaInteger();

		private readonly DsaInteger g = new DsaInteger();

		private readonly DsaInteger y = new DsaInteger();

		private readonly DsaInteger x = new DsaInteger();

		public DsaPrivateKey()
		{
		}

		/// <summary>
		/// The public reader must yield the "ssh-dss" tag followed by p, q, g and y, in that order;
		/// the private reader supplies only x, and the version is fixed at 0.
		/// </summary>
		internal DsaPrivateKey(BinaryReader publicReader, BinaryReader privateReader)
		{
			byte[] keyType = ReadBlob(publicReader);
			if (keyType.Length != 7 || CharMap.ASCII.GetString(keyType, 0, keyType.Length) != "ssh-dss")
			{
				throw new CryptographicException("Invalid DSA private key.");
			}
			byte[] pBytes = ReadBlob(publicReader);
			byte[] qBytes = ReadBlob(publicReader);
			byte[] gBytes = ReadBlob(publicReader);
			byte[] yBytes = ReadBlob(publicReader);
			byte[] xBytes = ReadBlob(privateReader);
			version = new DsaInteger(0);
			p = new DsaInteger(pBytes, false);
			q = new DsaInteger(qBytes, false);
			g = new DsaInteger(gBytes, false);
			y = new DsaInteger(yBytes, false);
			x = new DsaInteger(xBytes, false);
		}

		internal DsaPrivateKey(DSAParameters parameters)
		{
			version = new DsaInteger(0);
			p = new DsaInteger(parameters.P, false);
			q = new DsaInteger(parameters.Q, false);
			g = new DsaInteger(parameters.G, false);
			y = new DsaInteger(parameters.Y, false);
			x = new DsaInteger(parameters.X, false);
		}

		/// <summary>
		/// Reads a length-prefixed blob: four bytes taken as a big-endian Int32, reversed on
		/// little-endian hosts before conversion, then that many bytes; a stream that ends early
		/// gives a shorter array.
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

		public Asn1OctetString GetPrivateValueOctets()
		{
			return new Asn1OctetString(x.method_0());
		}

		public AlgorithmId GetAlgorithmIdentifier()
		{
			// The OID is id-dsa; p, q and g travel as its parameters, while GetPrivateValueOctets
			// carries x separately.
			return new AlgorithmId(new ObjectIdentifier("1.2.840.10040.4.1"), Asn1Writer.smethod_1(new DsaParameters(p, q, g)));
		}

		public DSAParameters ToDsaParameters()
		{
			return new DSAParameters
			{
				P = DsaInteger.smethod_4(p.Byte_0),
				Q = DsaInteger.smethod_4(q.Byte_0),
				G = DsaInteger.smethod_4(g.Byte_0),
				Y = DsaInteger.smethod_4(y.Byte_0),
				X = DsaInteger.smethod_4(x.Byte_0)
			};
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
				return p;
			case 2:
				return q;
			case 3:
				return g;
			case 4:
				return y;
			// complete is set only when the sixth element arrives.
			case 5:
				complete = true;
				return x;
			}
		}

		void IAsn1Component.imethod_2(byte[] data, int offset, int count)
		{
		}

		void IAsn1Component.imethod_3()
		{
			if (!complete)
			{
				throw new CryptographicException("Invalid DssPrivateKey.");
			}
		}

		public void Encode(Asn1Writer writer)
		{
			writer.method_4(version, p, q, g, y, x);
		}
	}
}
