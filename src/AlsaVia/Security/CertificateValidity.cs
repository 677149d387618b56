namespace AlsaVia.Security
{
	using System;
	using System.Security.Cryptography;

	/// <summary>
	/// Represents the validity period of a certificate and enables us to perform DER encoding of it.
	/// </summary>
	internal class CertificateValidity : IAsn1Component
	{
		#region Class Variables

		private Asn1Time notBefore;
		private Asn1Time notAfter;

		#endregion Class Variables

		#region Class Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CertificateValidity">CertificateValidity</see> class.
		/// </summary>
		internal CertificateValidity() 
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CertificateValidity">CertificateValidity</see> class.
		/// </summary>
		/// <param name="dtNotBefore">Not before date.</param>
		/// <param name="dtNotAfter">Not after date.</param>
		internal CertificateValidity(DateTime dtNotBefore, DateTime dtNotAfter) 
		{
			this.notBefore = new Asn1Time(dtNotBefore);
			this.notAfter = new Asn1Time(dtNotAfter);
		}

		#endregion Class Constructors

		#region Class Properties

		/// <summary>
		/// Gets the not before date.
		/// </summary>
		/// <value>Not before date in an ASN.1 encoded X509 certificate.</value>
		public DateTime EffectiveDate 
		{
			get { return this.notBefore.GetTime(); }
		}

		/// <summary>
		/// Gets the expiration date.
		/// </summary>
		/// <value>Not after (expiration) date in an ASN.1 encoded X509 certificate.</value>
		public DateTime ExpirationDate 
		{
			get { return this.notAfter.GetTime(); }
		}
		
		#endregion Class Properties
		#region Class Functions

		#region ASN1Stream Interface

		/// <summary>
		/// Called with the outer tag of the validity block, which is checked to be a SEQUENCE
		/// before any child is read.
		/// </summary>
		void IAsn1Component.Start(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			Asn1Encoder.VerifyTag(Asn1Type.Sequence, tagContext, tagConstructed);
		}

		/// <summary>
		/// Children are told apart by tagNumber: 0 becomes notBefore and 1 becomes notAfter. Any
		/// other number returns null. A repeated number replaces the earlier time.
		/// </summary>
		IAsn1Component IAsn1Component.StartConstructed(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			switch (tagNumber) 
			{
				case 0:
					this.notBefore = new Asn1Time();
					return this.notBefore;
				case 1:
					this.notAfter = new Asn1Time();
					return this.notAfter;
				default:
					return null;
			}
		}

		void IAsn1Component.WriteContent(byte[] octets, int offset, int length)
		{
		}

		/// <summary>
		/// Both times are required, so a block missing either one is rejected here. The
		/// parameterless constructor leaves both null until decoding fills them.
		/// </summary>
		void IAsn1Component.Finish() 
		{
			if (notBefore == null) 
			{
				throw new CryptographicException("Effective date not found in certificate.");
			}

			if (notAfter == null) 
			{
				throw new CryptographicException("Expiration date not found in certificate.");
			}
		}
		
		/// <summary>
		/// The write order must stay notBefore then notAfter, matching the numbering 0 and 1 in
		/// StartConstructed.
		/// </summary>
		void IAsn1Component.Encode(Asn1Writer asn1Stream)
		{
			// Validity ::= SEQUENCE {
			// 		notBefore UTCTime,
			// 		notAfter UTCTime
			// }
			asn1Stream.WriteSequence(new IAsn1Component [2] {this.notBefore, this.notAfter});
		}

		#endregion ASN1Stream Interface

		#endregion Class Functions
	}
}
