using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>SubjectPublicKeyInfo ::= SEQUENCE { algorithm AlgorithmIdentifier, subjectPublicKey BIT STRING }</summary>
	public class PublicKeyInfo : IAsn1Component
	{
		private AlgorithmId algorithm;

		private BitStringNode key;

		internal PublicKeyInfo()
		{
		}

		public PublicKeyInfo(RSAParameters parameters)
		{
			using (RSA rsa = RSA.Create())
			{
				rsa.ImportParameters(parameters);
				this.algorithm = new AlgorithmId(new ObjectIdentifier(Asn1ObjectIdentifier.RsaEncryptionOid), new Asn1Null());
				this.key = new BitStringNode(rsa.ExportRSAPublicKey(), 0);
			}
		}

		public KeyAlgorithm GetKeyAlgorithm()
		{
			switch (this.algorithm.Oid.Value)
			{
				case Asn1ObjectIdentifier.RsaEncryptionOid:
					return KeyAlgorithm.RSA;
				case Asn1ObjectIdentifier.DsaOid:
					return KeyAlgorithm.DSA;
			}
			return KeyAlgorithm.Unsupported;
		}

		internal RSAParameters GetRSAParameters()
		{
			using (RSA rsa = RSA.Create())
			{
				rsa.ImportRSAPublicKey(this.key.Contents, out _);
				return rsa.ExportParameters(false);
			}
		}

		/// <summary>Loads the key into a new .NET algorithm (RSA or DSA).</summary>
		internal AsymmetricAlgorithm CreateAlgorithm()
		{
			AsymmetricAlgorithm result;
			switch (this.GetKeyAlgorithm())
			{
				case KeyAlgorithm.RSA:
					result = RSA.Create();
					break;
				case KeyAlgorithm.DSA:
					result = DSA.Create();
					break;
				default:
					throw new CryptographicException("Unsupported public key algorithm " + this.algorithm.Oid.Value + ".");
			}
			result.ImportSubjectPublicKeyInfo(this.Encode(), out _);
			return result;
		}

		/// <summary>Checks that an RSA or DSA key can be loaded; other algorithms pass unread.</summary>
		internal void Validate()
		{
			if (this.GetKeyAlgorithm() != KeyAlgorithm.Unsupported)
			{
				this.CreateAlgorithm().Dispose();
			}
		}

		public byte[] Encode()
		{
			return Asn1Writer.Encode(this);
		}

		internal SubjectPublicKeyInfo ToSubjectPublicKeyInfo()
		{
			return new SubjectPublicKeyInfo(this.Encode());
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
					this.algorithm = new AlgorithmId();
					return this.algorithm;
				case 1:
					this.key = new BitStringNode();
					return this.key;
			}
			return null;
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
		}

		void IAsn1Component.Finish()
		{
			if (this.algorithm == null)
			{
				throw new CryptographicException("Algorithm not found in public key info.");
			}
			if (this.key == null)
			{
				throw new CryptographicException("Public key not found in public key info.");
			}
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			writer.WriteSequence(this.algorithm, this.key);
		}
	}

	/// <summary>The encoded SubjectPublicKeyInfo that the older PublicKeyInfo properties give.</summary>
	public class SubjectPublicKeyInfo
	{
		private readonly byte[] encoded;

		internal SubjectPublicKeyInfo(byte[] encoded)
		{
			this.encoded = encoded;
		}
	}
}
