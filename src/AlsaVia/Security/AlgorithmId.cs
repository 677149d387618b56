using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>AlgorithmIdentifier ::= SEQUENCE { algorithm OBJECT IDENTIFIER, parameters ANY OPTIONAL }</summary>
	public class AlgorithmId : IAsn1Component
	{
		// Hash, its digest OID, its signature OID with RSA and with DSA (null: none).
		private static readonly object[][] Table = new object[][]
		{
			new object[] { SignatureHashAlgorithm.Md5, HashingAlgorithmId.Md5, "1.2.840.113549.2.5", "1.2.840.113549.1.1.4", null },
			new object[] { SignatureHashAlgorithm.Sha1, HashingAlgorithmId.Sha1, "1.3.14.3.2.26", "1.2.840.113549.1.1.5", "1.2.840.10040.4.3" },
			new object[] { SignatureHashAlgorithm.Sha256, HashingAlgorithmId.Sha256, "2.16.840.1.101.3.4.2.1", "1.2.840.113549.1.1.11", "2.16.840.1.101.3.4.3.2" },
			new object[] { SignatureHashAlgorithm.Sha384, HashingAlgorithmId.Sha384, "2.16.840.1.101.3.4.2.2", "1.2.840.113549.1.1.12", null },
			new object[] { SignatureHashAlgorithm.Sha512, HashingAlgorithmId.Sha512, "2.16.840.1.101.3.4.2.3", "1.2.840.113549.1.1.13", null },
		};

		private Asn1ObjectIdentifier oid;

		private IAsn1Component parameters;

		internal AlgorithmId()
		{
		}

		internal AlgorithmId(ObjectIdentifier oid, IAsn1Component parameters)
		{
			this.oid = new Asn1ObjectIdentifier(oid);
			this.parameters = parameters;
		}

		public ObjectIdentifier Oid
		{
			get { return this.oid.Oid; }
		}

		internal static AlgorithmId CreateSignatureAlgorithm(SignatureHashAlgorithm hash, KeyAlgorithm key)
		{
			object[] row = Find(hash);
			string value = (string)row[key == KeyAlgorithm.RSA ? 3 : 4];
			if (key == KeyAlgorithm.Unsupported || value == null)
			{
				throw new CryptographicException("Unsupported signature algorithm.");
			}
			// RSA signature identifiers carry NULL parameters, DSA ones none.
			return new AlgorithmId(new ObjectIdentifier(value), key == KeyAlgorithm.RSA ? new Asn1Null() : null);
		}

		internal static AlgorithmId CreateHashAlgorithm(SignatureHashAlgorithm hash)
		{
			return new AlgorithmId(new ObjectIdentifier((string)Find(hash)[2]), new Asn1Null());
		}

		private static object[] Find(SignatureHashAlgorithm hash)
		{
			foreach (object[] row in Table)
			{
				if ((SignatureHashAlgorithm)row[0] == hash)
				{
					return row;
				}
			}
			throw new CryptographicException("Unsupported hash algorithm.");
		}

		internal SignatureHashAlgorithm GetSignatureHashAlgorithm()
		{
			foreach (object[] row in Table)
			{
				if (this.oid.Oid.Value == (string)row[3] || this.oid.Oid.Value == (string)row[4])
				{
					return (SignatureHashAlgorithm)row[0];
				}
			}
			throw new CryptographicException("Unsupported signature algorithm " + this.oid.Oid.Value + ".");
		}

		/// <summary>The hash a digest algorithm identifier names, or null when it is unknown.</summary>
		internal HashingAlgorithm CreateHashingAlgorithm()
		{
			foreach (object[] row in Table)
			{
				if (this.oid.Oid.Value == (string)row[2])
				{
					return new HashingAlgorithm((HashingAlgorithmId)row[1]);
				}
			}
			return null;
		}

		/// <summary>The content cipher this identifier names (AES or 3DES in CBC mode), with its IV from the parameters.</summary>
		internal SymmetricKeyAlgorithm CreateSymmetricAlgorithm()
		{
			SymmetricAlgorithm algorithm;
			int keySize;
			switch (this.oid.Oid.Value)
			{
				case "2.16.840.1.101.3.4.1.2": algorithm = Aes.Create(); keySize = 128; break;
				case "2.16.840.1.101.3.4.1.22": algorithm = Aes.Create(); keySize = 192; break;
				case "2.16.840.1.101.3.4.1.42": algorithm = Aes.Create(); keySize = 256; break;
				case Asn1ObjectIdentifier.Des3CbcOid: algorithm = TripleDES.Create(); keySize = 192; break;
				default:
					throw new CryptographicException("Unsupported content encryption algorithm " + this.oid.Oid.Value + ".");
			}
			if (this.parameters == null)
			{
				algorithm.Dispose();
				throw new CryptographicException("The content encryption algorithm has no IV.");
			}
			byte[] iv = Asn1OctetString.FromEncoding(Asn1Writer.Encode(this.parameters)).Content;
			return new SymmetricKeyAlgorithm(algorithm, keySize, iv);
		}

		void IAsn1Component.Start(Asn1Type type, bool constructed, int length)
		{
			Asn1Encoder.CheckType(Asn1Type.Sequence, type, constructed);
		}

		IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int index)
		{
			switch (index)
			{
				case 0:
					this.oid = new Asn1ObjectIdentifier();
					return this.oid;
				case 1:
					this.parameters = new Asn1Container();
					return this.parameters;
			}
			return null;
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
		}

		void IAsn1Component.Finish()
		{
			if (this.oid == null)
			{
				throw new CryptographicException("Algorithm not found in algorithm identifier.");
			}
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			if (this.parameters == null)
			{
				writer.WriteSequence(this.oid);
				return;
			}
			writer.WriteSequence(this.oid, this.parameters);
		}
	}
}
