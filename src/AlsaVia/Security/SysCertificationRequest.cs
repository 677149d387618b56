using System;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace AlsaVia.Security
{
	/// <summary>
	/// Implements PKCS #10 certification request.
	/// </summary>
	/// 
	/// <remarks><para>The class implements certification request as specified in PKCS (Public-Key Cryptography Standards) #10
	/// (<a href="http://www.rsa.com/rsalabs/node.asp?id=2132">http://www.rsa.com/rsalabs/node.asp?id=2132</a>) and in <a href="http://www.ietf.org/rfc/rfc2986.txt">RFC2986</a>.</para>
	/// 
	/// <para><note>This implementation is based on <a href="http://www.ietf.org/rfc/rfc2314.txt">RFC2314</a> where
	/// certification request is defined as follows:
	/// <code>
	/// CertificationRequest ::= SEQUENCE {
	///		certificationRequestInfo CertificationRequestInfo,
	///     signatureAlgorithm AlgorithmIdentifier,
	///     signature Signature
	/// }
	/// </code>
	/// where
	/// <code>
	/// CertificationRequestInfo ::= SEQUENCE {
	///		version Integer,
	///     subject Name,
	///     subjectPKInfo SubjectPublicKeyInfo,
	///     attributes [0] IMPLICIT Attributes
	/// }
	/// </code></note>
	/// </para></remarks>
	/// 
	/// <seealso cref="DistinguishedName"/>
	/// <seealso cref="PublicKeyInfo"/>
	/// <seealso cref="SysCertificateExt"/>
	public class SysCertificationRequest : IAsn1Component
	{
		// Members
		//

		private Asn1Container					encodedCertificateRequestInfo = null;
		private AlgorithmId				signatureAlgorithmIdentifier = null;
		private BitStringNode				signatureBits = null;

		private CertificationRequestInfo	certificationRequestInfo = null;

		private DistinguishedName				subject;
		private SysCertificateExtCollection		certificateExtensions;


		// Constructors
		//

		/// <summary>
		/// Creates new instance of the class.
		/// </summary>
		/// 
		/// <param name="subject">Subject's distinguished name.</param>
		/// <param name="publicKey">Public key.</param>
		/// 
		/// <exception cref="ArgumentNullException">Thrown if one or both parameters are null.</exception>
		public SysCertificationRequest( DistinguishedName subject, PublicKeyInfo publicKey )
		{
			if ( subject == null )
			{
				throw new ArgumentNullException( "subject" );
			}
			if ( publicKey == null )
			{
				throw new ArgumentNullException( "publicKey" );
			}

			this.certificationRequestInfo = new CertificationRequestInfo( );
			this.certificationRequestInfo.Subject = subject;
			this.certificationRequestInfo.PublicKey = publicKey;

			this.subject = subject;
			this.certificateExtensions = new SysCertificateExtCollection( );
		}

		/// <summary>
		/// Creates certification request by loading it from a array of bytes.
		/// </summary>
		/// 
		/// <param name="request">Binary representation of certification request.</param>
		/// 
		/// <exception cref="ArgumentNullException">Thrown if data array is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentException">Thrown if data array is empty.</exception>
		public SysCertificationRequest( byte[] request )
		{
			if ( request == null )
			{
				throw new ArgumentNullException( "request" );
			}
			if ( request.Length == 0 )
			{
				throw new ArgumentException( "No data.", "request" );
			}

			// A DER SEQUENCE starts with tag 0x30, so any other first byte is treated as PEM text
			// and converted before decoding.
			if ( request[0] != 0x30 )
			{
				request = SysCertificationRequest.ConvertPemRequest( request );
			}

			Asn1Encoder.Decode( this, request );
		}

		private static byte[] ConvertPemRequest( byte[] request )
		{
			// BASE64 check
			for ( int i = 0; i < request.Length; i++ )
			{
				// Base64 armour is plain ASCII; any byte of 0x7f or above means the input is
				// neither DER nor PEM text.
				if ( request[i] >= 0x7f )
				{
					throw new CryptographicException( "Invalid certification request format." );
				}
			}

			string requestString = Encoding.ASCII.GetString( request, 0, request.Length );
			// Trailing NULs are trimmed first so a zero-padded buffer still ends with the END
			// marker after whitespace is trimmed.
			requestString = requestString.TrimEnd( '\0' ).Trim( );

			// replace non-standard requests
			requestString = requestString.Replace( "NEW CERTIFICATE REQUEST",
												   "CERTIFICATE REQUEST" );

			const string BEGIN_REQUEST = "-----BEGIN CERTIFICATE REQUEST-----";
			const string END_REQUEST = "-----END CERTIFICATE REQUEST-----";

			if ( !requestString.StartsWith( BEGIN_REQUEST, StringComparison.Ordinal ) )
			{
				throw new CryptographicException( "Invalid certification request format." );
			}
			if ( !requestString.EndsWith( END_REQUEST, StringComparison.Ordinal ) )
			{
				throw new CryptographicException( "Invalid certification request format." );
			}

			// Takes only the text between the markers; line breaks inside are left for
			// Convert.FromBase64String, which ignores whitespace.
			requestString = requestString.Substring( BEGIN_REQUEST.Length,
													 requestString.Length - BEGIN_REQUEST.Length - END_REQUEST.Length );

			byte[] bytes;

			try
			{
				bytes = Convert.FromBase64String( requestString );
			}
			catch ( FormatException exception )
			{
				// A malformed body is reported as a CryptographicException, like every other
				// format error from this method.
				throw new CryptographicException( "Invalid Base-64 encoding of a certification request.",
												  exception );
			}

			return bytes;
		}

		/// <summary>
		/// Validates certification request signature.
		/// </summary>
		/// 
		/// <returns>Returns <b>true</b> if the signature is valid or <b>false</b> otherwise.</returns>
		/// 
		/// <exception cref="InvalidOperationException">Thrown if the request has not been signed / decoded yet.</exception>
		/// 
		/// <remarks>The method validates certification request by validating its signature.</remarks>
		public bool Validate( )
		{
			return this.Validate( null );
		}

		/// <summary>
		/// Validates subject's <see cref="DistinguishedName"/> and certification request signature.
		/// </summary>
		/// 
		/// <param name="subject">Subject's distinguished name to validate.</param>
		/// 
		/// <returns>Returns <b>true</b> if distinguished name and signature are valid or <b>false</b> otherwise.</returns>
		/// 
		/// <exception cref="InvalidOperationException">Thrown if the request has not been signed / decoded yet.</exception>
		/// 
		/// <remarks>The method validates certification request by validating its signature and subject's distinguished name.</remarks>
		public bool Validate( DistinguishedName subject )
		{
			// signatureBits is set only by signing or decoding, so its absence means there is
			// nothing to verify yet.
			if ( this.signatureBits == null )
			{
				throw new InvalidOperationException( "The request has not been signed yet." );
			}

			SignatureHashAlgorithm signatureHashAlgorithm;
			HashingAlgorithm hashingAlgorithm = this.GetHashingAlgorithm( out signatureHashAlgorithm );

			// hash encoded certificate request info
			byte[] requestInfoHash = hashingAlgorithm.ComputeHash( this.encodedCertificateRequestInfo.Content );

			using ( AsymmetricKeyAlgorithm algorithm = new AsymmetricKeyAlgorithm( ) )
			{
				// load the key
				algorithm.ImportKey( this.certificationRequestInfo.PublicKey );

				// validate the signature
				if ( !algorithm.VerifyHash( requestInfoHash, signatureHashAlgorithm, this.signatureBits.Contents ) )
				{
					return false;
				}
			}

			// Names are compared by their string form, and only after the signature has verified;
			// a null subject skips this check.
			if ( ( subject != null ) && ( this.certificationRequestInfo.Subject.ToString( ) != subject.ToString( ) ) )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Signs certification request with specified <see cref="PrivateKeyInfo">private key</see>.
		/// </summary>
		/// 
		/// <param name="privateKey">Private key to use for request signing.</param>
		/// <param name="signatureHashAlgorithm">Hash algorithm to use for signing.</param>
		/// 
		/// <exception cref="ArgumentNullException">Thrown if private key is <see langword="null"/>.</exception>
		/// <exception cref="InvalidOperationException">Thrown if the request has already been signed.</exception>
		/// <exception cref="CryptographicException">Thrown if failed to obtain private key algorithm correspondent to the public one.</exception>
		/// 
		/// <remarks><para>The method does certification request signing with specified private key and using
		/// specified signature hash algorithm. In order to sign a request different parts of it are encoded
		/// into internal array.</para>
		/// 
		/// <para><note>Public key is not specified on request singing. Instead it must be specified when creating
		/// an instance of <b>SysCertificationRequest</b> class.</note></para></remarks>
		public void Sign( PrivateKeyInfo privateKey, SignatureHashAlgorithm signatureHashAlgorithm )
		{
			if ( privateKey == null )
			{
				throw new ArgumentNullException( "privateKey" );
			}

			if ( this.signatureBits != null )
			{
				throw new InvalidOperationException( "The request has already been signed." );
			}

			// create algorithm identifier
			this.signatureAlgorithmIdentifier = AlgorithmId.CreateSignatureAlgorithm( signatureHashAlgorithm, this.certificationRequestInfo.PublicKey.GetKeyAlgorithm( ) );

			using ( AsymmetricKeyAlgorithm algorithm = new AsymmetricKeyAlgorithm( ) )
			{
				// load private key into the algorithm
				algorithm.ImportKey( privateKey );

				// sign request
				this.Sign( algorithm );
			}
		}

		/// <summary>
		/// Signs certification request with specified <see cref="AsymmetricKeyAlgorithm">asymmetric key algorithm</see>.
		/// </summary>
		/// 
		/// <param name="algorithm">Asymmetric key algorithm to use for certification request signing.</param>
		/// <param name="signatureHashAlgorithm">Hash algorithm to use for signing.</param>
		/// 
		/// <exception cref="ArgumentNullException">Thrown if algorithm is <see langword="null"/>.</exception>
		/// <exception cref="InvalidOperationException">Thrown if the request has already been signed.</exception>
		/// 
		/// <remarks>This method allows usage of advanced cryptographic key algorithms which
		/// keep decrypted private key data protected from read in memory.
		/// The algorithm must contain private key part in order to sign the request.
		/// The client of the library should call Dispose() method of the specified algorithm
		/// object in order to free unmanaged resources and properly dispose data the
		/// cryptographic algorithm has decrypted and still keeps in memory.</remarks>
		public void Sign( AsymmetricKeyAlgorithm algorithm, SignatureHashAlgorithm signatureHashAlgorithm )
		{
			if ( algorithm == null )
			{
				throw new ArgumentNullException( "algorithm" );
			}

			if ( this.signatureBits != null )
			{
				throw new InvalidOperationException( "The request has already been signed." );
			}

			// create algorithm identifier
			this.signatureAlgorithmIdentifier = AlgorithmId.CreateSignatureAlgorithm( signatureHashAlgorithm, this.certificationRequestInfo.PublicKey.GetKeyAlgorithm( ) );

			// sign request
			this.Sign( algorithm );
		}

		/// <summary>
		/// Signs certification request with specified asymmetric algorithm.
		/// </summary>
		/// 
		/// <param name="algorithm">Asymmetric key algorithm to use for certification request signing.</param>
		/// <param name="signatureHashAlgorithm">Hash algorithm to use for signing.</param>
		/// 
		/// <exception cref="ArgumentNullException">Thrown if algorithm is <see langword="null"/>.</exception>
		/// <exception cref="InvalidOperationException">Thrown if the request has already been signed.</exception>
		/// <exception cref="CryptographicException">Thrown if failed to obtain private key algorithm correspondent to the public one.</exception>
		/// 
		/// <remarks>The method does certification request signing with specified asymmetric algorithm.
		/// The algorithm must contain private key part in order to sign the request. In order to sign
		/// a request different parts of it are encoded into internal array.</remarks>
		public void Sign( System.Security.Cryptography.AsymmetricAlgorithm algorithm, SignatureHashAlgorithm signatureHashAlgorithm )
		{
			if ( algorithm == null )
			{
				throw new ArgumentNullException( "algorithm" );
			}

			if ( this.signatureBits != null )
			{
				throw new InvalidOperationException( "The request has already been signed." );
			}

			// create algorithm identifier
			this.signatureAlgorithmIdentifier = AlgorithmId.CreateSignatureAlgorithm( signatureHashAlgorithm, this.certificationRequestInfo.PublicKey.GetKeyAlgorithm( ) );

			// The wrapper is disposed here; the false argument is passed through unchanged to
			// CreateFrom.
			using ( AsymmetricKeyAlgorithm asymmetricAlgorithm = AsymmetricKeyAlgorithm.CreateFrom( algorithm, false ) )
			{
				// sign request
				this.Sign( asymmetricAlgorithm );
			}
		}

		/// <summary>
		/// Adds extensions as an attribute, encodes the request info, hashes and signs it. Callers
		/// set signatureAlgorithmIdentifier first.
		/// </summary>
		private void Sign( AsymmetricKeyAlgorithm algorithm )
		{
			SignatureHashAlgorithm signatureHashAlgorithm;
			HashingAlgorithm hashingAlgorithm = this.GetHashingAlgorithm( out signatureHashAlgorithm );

			#region Create encoded certification request info
			// Extensions travel as one attribute with OID 1.2.840.113549.1.9.14 holding the
			// encoded collection; with no extensions no attribute is added.
			if ( this.certificateExtensions.Count > 0 )
			{
				// encode extensions
				byte[] encodedExtensions = Asn1Writer.Encode( this.certificateExtensions );

				// create cryptographic attribute that holds extensions
				CryptographicAttributeNode cryptograpnicAttribute = new
					CryptographicAttributeNode( new ObjectIdentifier( "1.2.840.113549.1.9.14" ),
													new byte[][] { encodedExtensions } );

				// attach cryptograpnic attribute to certification request
				this.certificationRequestInfo.Attributes.Add( cryptograpnicAttribute );
			}

			// Both collections are committed before encoding so the bytes that are hashed are the
			// bytes written out by Encode.
			this.certificateExtensions.Commit( );
			this.certificationRequestInfo.Attributes.Commit( );

			// encoded certificate request
			byte[] encodedCertificateRequestInfoBytes = Asn1Writer.Encode( this.certificationRequestInfo );

			// The encoded bytes are kept so Validate and WriteTo use exactly what was signed.
			this.encodedCertificateRequestInfo = new Asn1Container( encodedCertificateRequestInfoBytes );
			#endregion

			// hash encoded certificate request info
			byte[] requestInfoHash = hashingAlgorithm.ComputeHash( encodedCertificateRequestInfoBytes );
			// sign it
			byte[] signedHash = algorithm.SignHash( requestInfoHash, signatureHashAlgorithm );

			// Signature bits are stored with 0 unused bits; setting this field marks the request
			// as signed.
			this.signatureBits = new BitStringNode( signedHash, 0 );
		}

		private HashingAlgorithm GetHashingAlgorithm( out SignatureHashAlgorithm signatureHashAlgorithm )
		{
			// Throws NullReferenceException if called before signing or decoding, since the
			// identifier is still null.
			signatureHashAlgorithm = this.signatureAlgorithmIdentifier.GetSignatureHashAlgorithm( );

			AlgorithmId hashAlgId = AlgorithmId.CreateHashAlgorithm( signatureHashAlgorithm );

			// get hashing algorithm
			HashingAlgorithm hashingAlgorithm = hashAlgId.CreateHashingAlgorithm( );

			// An identifier whose hash has no implementation yields null, reported as an
			// unsupported hash algorithm.
			if ( hashingAlgorithm == null )
			{
				throw new CryptographicException( "Unsupported hash algorithm." );
			}

			return hashingAlgorithm;
		}


		// Properties
		//

		/// <summary>
		/// Object's public key.
		/// </summary>
		/// 
		/// <remarks>The property returns public key information specified on request creation.</remarks>
		public PublicKeyInfo PublicKey
		{
			get
			{
				return this.certificationRequestInfo.PublicKey;
			}
		}

		/// <summary>
		/// Subject's public key.
		/// </summary>
		/// 
		/// <remarks><para>The property returns subject's public key embedded into
		/// certification request as specified in PKCS #10.</para>
		/// 
		/// <para><note>This property is deprecated. Use the <see cref="PublicKey"/>
		/// property instead.</note></para></remarks>
		[Obsolete( "This property is deprecated. Use PublicKey property instead." )]
		public SubjectPublicKeyInfo PublicKeyInfo
		{
			get
			{
				return this.certificationRequestInfo.PublicKey.ToSubjectPublicKeyInfo( );
			}
		}

		/// <summary>
		/// Subject's distinguished name.
		/// </summary>
		/// 
		/// <remarks>The property returns subject distinguished name that was passed to <b>SysCertificationRequest</b>
		/// constructor on invocation or as of certifiacte request encoded in PKCS #10 format.</remarks>
		public DistinguishedName Subject
		{
			// For a decoded request this is a clone, so changes to it do not alter the encoded
			// request info.
			get { return this.subject; }
		}

		/// <summary>
		/// Gets alternative hostnames included into the certification request.
		/// </summary>
		/// 
		/// <returns>Returns array of alternative hostnames included into the certification request or <see langword="null"/>
		/// if no such extension exists.</returns>
		/// 
		/// <remarks>The method returns array of alternative host names included into the certification request
		/// as a subject alternative name certificate extension.</remarks>
		public string[] GetAlternativeHostnames( )
		{
			SysCertificateExt extension = null;

			// find extension that holds alternative hostnames
			for ( int i = 0, count = this.certificateExtensions.Count; i < count; i++ )
			{
				if ( this.certificateExtensions[i].Oid == "2.5.29.17" )
				{
					extension = this.certificateExtensions[i];
					break;
				}
			}

			if ( extension == null )
			{
				return null;
			}

			// decode the extension
			Ia5StringCollection dataEncoder = new Ia5StringCollection( );
			Asn1Encoder.Decode( dataEncoder, extension.Value );

			// get all alternative hostnames encoded in the extension
			ArrayList hostnames = new ArrayList( );

			// Only DNS name entries are returned; other alternative name kinds are skipped.
			foreach ( string hostname in dataEncoder.GetStrings( AttributeKind.DnsName ) )
			{
				hostnames.Add( hostname );
			}

			// Null is returned both when the extension is absent and when it holds no DNS names.
			if ( hostnames.Count == 0 )
			{
				return null;
			}

			return (string[]) hostnames.ToArray( typeof( string ) );
		}

		/// <summary>
		/// Cryptographic attributes to include into request.
		/// </summary>
		/// 
		/// <remarks>The property allows to specify cryptograhic attributes to include into the request
		/// like certificate type and so on. Cryptographic attributes are optional and usually
		/// not used in the requests.</remarks>
		public CryptographicAttributeCollection Attributes
		{
			get
			{
				return this.certificationRequestInfo.Attributes;
			}
		}

		/// <summary>
		/// Certificate extensions to include into request.
		/// </summary>
		/// 
		/// <remarks>The property allows to add additional extensions to the request as defined in
		/// <a href="http://www.ietf.org/rfc/rfc3280.txt">RFC3280</a> (x.509v3 - extensions
		/// are commonly supported by modern certificate issuring authorities).</remarks>
		public SysCertificateExtCollection CertificateExtensions
		{
			get
			{
				return this.certificateExtensions;
			}
		}

		/// <summary>
		/// Signature hash algorithm.
		/// </summary>
		internal SignatureHashAlgorithm HashAlgorithm
		{
			// Throws NullReferenceException until the request has been signed or decoded.
			get { return this.signatureAlgorithmIdentifier.GetSignatureHashAlgorithm( ); }
		}


		// Methods
		//

		/// <summary>
		/// Converts certificate signing request to ASN encoded array of bytes.
		/// </summary>
		public byte[] Encode( )
		{
			if ( this.signatureBits == null )
			{
				throw new InvalidOperationException( "The request has not been signed yet." );
			}

			return Asn1Writer.Encode( this );
		}


		// Decoding interface methods
		//

		void IAsn1Component.Start( Asn1Type tag, bool constructed, int index )
		{
			// read and check sequence tag in optimal way
			// ------
			Asn1Encoder.CheckType( Asn1Type.Sequence, tag, constructed );
		}

		/// <summary>
		/// Children are taken by position: request info, signature algorithm, then signature bits.
		/// </summary>
		IAsn1Component IAsn1Component.StartConstructed( Asn1Type tag, bool constructed, int index )
		{
			// create children
			// ------
			switch ( index )
			{
				case 0:
					// The request info is kept as raw encoded bytes so the signature can be
					// checked over them unchanged.
					this.encodedCertificateRequestInfo = new Asn1Container( );
					return this.encodedCertificateRequestInfo;

				case 1:
					this.signatureAlgorithmIdentifier = new AlgorithmId( );
					return this.signatureAlgorithmIdentifier;

				case 2:
					this.signatureBits = new BitStringNode( );
					return this.signatureBits;
			}
			return null;
		}

		void IAsn1Component.WriteContent( byte[] buffer, int index, int length )
		{
			// children already did all the stuff, just return
		}

		void IAsn1Component.Finish( )
		{
			// check all parts of certification request
			// ------
			if ( this.encodedCertificateRequestInfo == null )
			{
				throw new CryptographicException( "Certificate request info not found in certification request." );
			}
			if ( this.signatureAlgorithmIdentifier == null )
			{
				throw new CryptographicException( "Signature algorithm not found in certification request." );
			}
			if ( this.signatureBits == null )
			{
				throw new CryptographicException( "Signature not found in certification request." );
			}

			// Request info is decoded only after all three parts are present.
			this.certificationRequestInfo = new CertificationRequestInfo( );
			Asn1Encoder.Decode( this.certificationRequestInfo, this.encodedCertificateRequestInfo.Content );

			this.subject = this.certificationRequestInfo.Subject.Clone( );
			this.certificateExtensions = new SysCertificateExtCollection( );

			// find extensions
			foreach ( CryptographicAttributeNode cryptographicAttribute in this.certificationRequestInfo.Attributes )
			{
				if ( cryptographicAttribute.Oid.Value == "1.2.840.113549.1.9.14" )
				{
					if ( cryptographicAttribute.Values.Count > 0 )
					{
						// Only the first value of the extension attribute is decoded; a later
						// matching attribute replaces earlier extensions.
						byte[] extensionBytes = cryptographicAttribute.Values[0];

						// decode extensions
						this.certificateExtensions = new SysCertificateExtCollection( extensionBytes );
						this.certificateExtensions.Commit( );
					}
				}
			}

			// do nothing else
		}

		void IAsn1Component.WriteTo( Asn1Writer writer )
		{
			writer.WriteSequence( this.encodedCertificateRequestInfo, this.signatureAlgorithmIdentifier, this.signatureBits );
		}
	}
}
