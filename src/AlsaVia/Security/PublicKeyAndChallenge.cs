namespace AlsaVia.Security
{
	using System;
	using System.Security.Cryptography;

	/// <summary>
	/// Represents a public key and challenge.
	/// </summary>
	internal class PublicKeyAndChallenge : IAsn1Component
	{
		#region Class Variables

		/// <summary>
		/// Both fields stay null until decoding. Finish guarantees they are set once a decode
		/// completes.
		/// </summary>
		private PublicKeyInfo publicKeyInfo;
		private Asn1String challengeString;

		#endregion Class Variables
		#region Class Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PublicKeyAndChallenge">PublicKeyAndChallenge</see> class.
		/// </summary>
		internal PublicKeyAndChallenge() 
		{
		}

		#endregion Class Constructors
		#region Class Properties

		/// <summary>
		/// Gets the challenge string associated with the public key.
		/// </summary>
		/// <value>
		/// A <see cref="System.String">System.String</see> object containing the challenge string associated
		/// with the public key.
		/// </value>
		public string Challenge 
		{
			get 
			{
				// Valid only after decoding, because challengeString is dereferenced without a
				// check.
				return this.challengeString.ToString();
			}
		}
		#endregion Class Properties

		#region Class Functions

		public RSAParameters GetRsaParameters() 
		{
			return this.publicKeyInfo.GetRSAParameters();
		}

		#endregion Class Functions

		public PublicKeyInfo KeyInfo 
		{
			get { return this.publicKeyInfo; }
		}

		#region ASN1Stream Interface

		void IAsn1Component.Start(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			Asn1Encoder.CheckType(Asn1Type.Sequence, tagContext, tagConstructed);
		}

		/// <summary>
		/// Child 0 is the public key info and child 1 is the challenge string. Any other number
		/// returns null, and a repeated number replaces the earlier value.
		/// </summary>
		IAsn1Component IAsn1Component.StartConstructed(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			switch (tagNumber) 
			{
				case 0:
					this.publicKeyInfo = new PublicKeyInfo();
					return this.publicKeyInfo;
				case 1:
					this.challengeString = new Asn1String();
					return this.challengeString;
				default:
					return null;
			}
		}

		void IAsn1Component.WriteContent(byte[] octets, int offset, int length)
		{
		}

		/// <summary>
		/// A structure lacking either the key or the challenge is rejected, so the properties are
		/// usable after a successful decode.
		/// </summary>
		void IAsn1Component.Finish() 
		{
			if (this.publicKeyInfo == null) 
			{
				throw new CryptographicException("Public key info not found in public key and challenge.");
			}

			if (this.challengeString == null) 
			{
				throw new CryptographicException("Challenge not found in public key and challenge.");
			}
		}

		/// <summary>
		/// The write order must stay key then challenge, matching the numbering 0 and 1 in
		/// StartConstructed.
		/// </summary>
		void IAsn1Component.WriteTo(Asn1Writer asn1Stream)
		{
			//	PublicKeyAndChallenge ::= SEQUENCE {
			//	SubjectPublicKeyInfo  PublicKeyInfo,
			//	challenge             IA5String }
			//
			//	SubjectPublicKeyInfo ::= SEQUENCE {
			//		algorithm AlgorithmIdentifier,
			//		publicKey BIT STRING }
			//		AlgorithmIdentifier ::= SEQUENCE {
			//			oid   OBJECT IDENTIFIER,
			//			parameters [See RFC5280] }
			asn1Stream.WriteSequence(new IAsn1Component[2] {this.publicKeyInfo, this.challengeString});
		}
		#endregion ASN1Stream Interface
	}
}
