/*
 * Holds an encrypted content-info SEQUENCE of content type, algorithm identifier and optional
 * tagged encrypted content, and creates the symmetric algorithm that the identifier names. It is
 * filled either from an EnvelopedContentInfo plus an algorithm, or by the decoder through
 * StartConstructed, after which Finish requires both type and algorithm. Decoding expects tag 0
 * over an OctetString-typed node, while WriteTo puts tag 0 with Sequence type over an
 * OctetStringWrapper.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class EncryptedContentInfoNode : IAsn1Component
	{
		// Members
		//

		private Asn1ObjectIdentifier contentType;
		private AlgorithmId algorithmIdentifier;

		// encrypted content
		private Asn1OctetString content;


		// Constructors
		//

		/// <summary>
		/// Creates new instance of the class.
		/// </summary>
		public EncryptedContentInfoNode( )
		{
		}

		/// <summary>
		/// contentInfo is dereferenced straight away and has no default-type path as in
		/// ContentInfoNode. Its current Content becomes the octet string as it is.
		/// </summary>
		public EncryptedContentInfoNode( EnvelopedContentInfo contentInfo, AlgorithmId algorithm )
		{
			this.contentType = new Asn1ObjectIdentifier( contentInfo.ContentType );

			this.content = new Asn1OctetString( contentInfo.Content, false );

			this.algorithmIdentifier = algorithm;
		}


		// Methods
		//

		public EncryptedContentInfoNode Clone( )
		{
			EncryptedContentInfoNode result = new EncryptedContentInfoNode( );

			result.contentType = this.contentType;
			result.algorithmIdentifier = this.algorithmIdentifier;

			if ( this.content != null )
			{
				// Only the content bytes are copied, type and algorithm are shared.
				result.content = new Asn1OctetString( this.content.Content, true );
			}

			return result;
		}


		// Properties
		//

		public Asn1ObjectIdentifier ContentType
		{
			get { return this.contentType; }
		}

		public AlgorithmId Algorithm
		{
			get { return this.algorithmIdentifier; }
		}

		public byte[] Content
		{
			get
			{
				if ( this.content == null )
				{
					return null;
				}

				return this.content.Content;
			}

			set
			{
				// A null value is passed on to the octet string constructor, whereas
				// ContentInfoNode's setter clears the field instead.
				this.content = new Asn1OctetString( value, false );
			}
		}


		// Decoding interface methods
		//

		void IAsn1Component.Start( Asn1Type tag, bool constructed, int index )
		{
			// read and check sequence tag in optimal way
			// ------
			Asn1Encoder.CheckType( Asn1Type.Sequence, tag, constructed );
		}

		IAsn1Component IAsn1Component.StartConstructed( Asn1Type tag, bool constructed, int index )
		{
			// create children
			// ------
			switch ( index )
			{
				// The tagged content comes in as index 0x10000. The octet string is kept in the
				// field and returned inside an Asn1Tagged with tag 0 and OctetString type.
				case 0x10000:
					this.content = new Asn1OctetString( );

					return new Asn1Tagged( this.content, 0, Asn1Type.OctetString );

				case 0:
					this.contentType = new Asn1ObjectIdentifier( );
					return this.contentType;

				case 1:
					this.algorithmIdentifier = new AlgorithmId( );
					return this.algorithmIdentifier;
			}
			return null;
		}

		void IAsn1Component.WriteContent( byte[] buffer, int index, int length )
		{
			// children already did all the stuff, just return
		}

		void IAsn1Component.Finish( )
		{
			if ( this.contentType == null )
			{
				throw new CryptographicException( "Content info does not contain a type." );
			}
			if ( this.algorithmIdentifier == null )
			{
				throw new CryptographicException( "Content info does not contain an encryption algorithm." );
			}
		}

		void IAsn1Component.WriteTo( Asn1Writer writer )
		{
			if ( this.content == null )
			{
				writer.WriteSequence( this.contentType, this.algorithmIdentifier );
			}
			else
			{
				writer.WriteSequence( this.contentType, this.algorithmIdentifier, new
					Asn1Tagged( new OctetStringWrapper( this.content ), 0, Asn1Type.Sequence ) );
			}
		}


		// Methods
		//

		internal SymmetricKeyAlgorithm CreateSymmetricAlgorithm( )
		{
			// algorithmIdentifier is set only by the second constructor, by decoding or by Clone.
			// On a node made by the parameterless constructor alone, it is still null here.
			return algorithmIdentifier.CreateSymmetricAlgorithm( );
		}
	}
}
