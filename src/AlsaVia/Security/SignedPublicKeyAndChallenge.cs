namespace AlsaVia.Security
{
	#region Imports
	
	using System;
	using System.Security.Cryptography;
	
	#endregion Imports

	/// <summary>
	/// Represents a signed public key and challenge.
	/// </summary>
	public class SignedPublicKeyAndChallenge : IAsn1Component
	{
		#region Class Variables

		/// <summary>
		/// The signed part is kept as raw content so Validate hashes the bytes exactly as received.
		/// The same bytes are parsed into publicKeyAndChallenge in Finish.
		/// </summary>
		private Asn1Container octetStringPublicKeyChallenge;
		private AlgorithmId algorithmIdentifierSignature;
		private BitStringNode signature;
		private PublicKeyAndChallenge publicKeyAndChallenge;

		#endregion Class Variables
		#region Class Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SignedPublicKeyAndChallenge">SignedPublicKeyAndChallenge</see> class.
		/// </summary>
		/// <param name="request">The DER encoded signed public key and challenge.</param>
		public SignedPublicKeyAndChallenge(byte[] request) 
		{
			// Decoding runs in the constructor. Input missing any of the three parts, or the key
			// or challenge, throws CryptographicException from Finish.
			Asn1Encoder.Decode(this, request);
		}
		#endregion Class Constructors

		#region Class Functions
		#region Class Properties

		/// <summary>
		/// Validates the certificate signature.
		/// </summary>
		/// <param name="challenge">A <see cref="System.String">System.String</see> object containing randomly generated text.</param>
		/// <returns>
		/// true if the certificate is verified; otherwise false.
		/// </returns>
		/// <remarks>In the general case, this method will invariably be used by a server in a PKI enrollment scenario.
		/// This method will validate the signature over the public key and challenge and also then explicitly check for the 
		/// challenge string.
		/// </remarks>
		public bool Validate(string challenge) 
		{
			// Validate the certificate signature
			SignatureHashAlgorithm signatureAlgorithm = this.algorithmIdentifierSignature.GetSignatureHashAlgorithm();
			// The signature algorithm is mapped back to an AlgorithmId to reach its hash. A null
			// hash means no hasher is available, and this throws instead of returning false.
			AlgorithmId ai = AlgorithmId.CreateHashAlgorithm(signatureAlgorithm);
			HashingAlgorithm ha = ai.CreateHashingAlgorithm();
			if (ha == null)
			{
				throw new CryptographicException("Unsupported hash algorithm.");
			}
			// Hash the dataValue
			byte[] hash = ha.ComputeHash(this.octetStringPublicKeyChallenge.Content);
			// The key comes from the signed data itself. A good signature shows the signer holds
			// the matching private key, not who the signer is.
			using (AsymmetricKeyAlgorithm rsaAlg = new AsymmetricKeyAlgorithm())
			{
				rsaAlg.ImportKey(this.publicKeyAndChallenge.KeyInfo);
				// A bad signature returns false before the challenge is looked at.
				if (!rsaAlg.VerifyHash(hash, signatureAlgorithm, this.signature.Contents)) 
				{
					return false;
				}
			}

			// Verify the challenge string
			if (this.publicKeyAndChallenge.Challenge != challenge) 
			{
				// String inequality is ordinal and case-sensitive, so the expected challenge must
				// equal the signed text exactly.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the public key.
		/// </summary>
		/// <value>
		/// A <see cref="PublicKeyInfo">PublicKeyInfo</see> object containing the public key.
		/// </value>
		public PublicKeyInfo PublicKey 
		{
			get { return this.publicKeyAndChallenge.KeyInfo; }
		}

		#endregion Class Properties

		/// <summary>
		/// Gets the subject's public key information.
		/// </summary>
		/// <value>
		/// A <see cref="SubjectPublicKeyInfo">SubjectPublicKeyInfo</see> object containing the subject's public key
		/// information.
		/// </value>
		[Obsolete("This property is deprecated. Use PublicKey property instead.", false)]
		public SubjectPublicKeyInfo PublicKeyInfo
		{
			get { return this.publicKeyAndChallenge.KeyInfo.ToSubjectPublicKeyInfo(); }
		}

		#region ASN1Stream Interface

		void IAsn1Component.Start(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			Asn1Encoder.CheckType(Asn1Type.Sequence, tagContext, tagConstructed);
		}

		/// <summary>
		/// Child 0 is the signed content, 1 is the signature algorithm and 2 is the signature. Any
		/// other number returns null.
		/// </summary>
		IAsn1Component IAsn1Component.StartConstructed(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			switch (tagNumber) 
			{
				case 0:
					this.octetStringPublicKeyChallenge = new Asn1Container();
					return this.octetStringPublicKeyChallenge;
				case 1:
					this.algorithmIdentifierSignature = new AlgorithmId();
					return this.algorithmIdentifierSignature;
				case 2:
					this.signature = new BitStringNode();
					return this.signature;
				default:
					return null;
			}
		}

		void IAsn1Component.WriteContent(byte[] octets, int offset, int length)
		{
		}

		/// <summary>
		/// The inner structure is parsed only after all three parts are confirmed. Its own Finish
		/// then requires the key and the challenge.
		/// </summary>
		void IAsn1Component.Finish() 
		{
			if (this.octetStringPublicKeyChallenge == null) 
			{
				throw new CryptographicException("Public key and challenge not found in SPKAC.");
			}

			if (this.algorithmIdentifierSignature == null) 
			{
				throw new CryptographicException("Signature algorithm not found in SPKAC.");
			}

			if (this.signature == null) 
			{
				throw new CryptographicException("Signature not found in SPKAC.");
			}

			this.publicKeyAndChallenge = new PublicKeyAndChallenge();
			Asn1Encoder.Decode(this.publicKeyAndChallenge, this.octetStringPublicKeyChallenge.Content);
		}

		void IAsn1Component.WriteTo(Asn1Writer asn1Stream)
		{
			// SignedPublicKeyAndChallenge ::= SEQUENCE {
			// 		publicKeyAndChallenge PublicKeyAndChallenge,
			// 		signatureAlgorithm AlgorithmIdentifier,
			// 		signature BIT STRING }

			asn1Stream.WriteSequence(new IAsn1Component[3] {this.octetStringPublicKeyChallenge, this.algorithmIdentifierSignature, this.signature});
		}
		#endregion ASN1Stream Interface

		#endregion Class Functions
	}
}
