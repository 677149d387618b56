/*
 * Represents a content-info SEQUENCE of a content type identifier followed by optional content, an
 * octet string under explicit tag 0. The node is built from an EnvelopedContentInfo, or by the
 * decoder through StartConstructed, after which Finish requires a type. WriteTo writes only the
 * type when content is null, so excludeContent or setting Content to null gives a type-only
 * sequence.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class ContentInfoNode : IAsn1Component
	{
		// Members
		//

		private Asn1ObjectIdentifier contentType;
		private Asn1OctetString content;


		// Constructors
		//

		public ContentInfoNode( )
		{
		}

		public ContentInfoNode( EnvelopedContentInfo contentInfo, bool excludeContent )
		{
			// With no content info, the node gets a fixed default type and no content, so WriteTo
			// writes only the identifier.
			if ( contentInfo == null )
			{
				contentType = new Asn1ObjectIdentifier( "1.2.840.113549.1.7.1" );
				return;
			}

			this.contentType = new Asn1ObjectIdentifier( contentInfo.ContentType );
			if ( !excludeContent )
			{
				this.content = new Asn1OctetString( contentInfo.Content, false );
			}
		}


		// Properties
		//

		public Asn1ObjectIdentifier ContentType
		{
			get { return this.contentType; }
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
				if ( value == null )
				{
					this.content = null;
					return;
				}
				this.content = new Asn1OctetString( value, false );
			}
		}


		// Methods
		//

		public ContentInfoNode Clone( )
		{
			ContentInfoNode result = new ContentInfoNode( );

			result.contentType = this.contentType;

			if ( this.content != null )
			{
				// The clone shares the content type object by reference. Only the octet string
				// node is rebuilt, passing true where the other constructors pass false.
				result.content = new Asn1OctetString( this.content.Content, true );
			}

			return result;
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
			// create content info
			// ------
			switch ( index )
			{
				// The tagged content element comes in as index 0x10000. The octet string is stored
				// in the field before it is wrapped, so Content reads it from the field after
				// decoding.
				case 0x10000:
					this.content = new Asn1OctetString( );

					return new ExplicitTaggedElement( this.content, 0 );

				case 0:
					this.contentType = new Asn1ObjectIdentifier( );
					return this.contentType;
			}

			return null;
		}

		void IAsn1Component.WriteContent( byte[] buffer, int index, int length )
		{
			// children already did all the stuff, just return
		}

		void IAsn1Component.Finish( )
		{
			// do nothing else
			if ( this.contentType == null )
			{
				throw new CryptographicException( "Content info does not contain a type." );
			}
		}

		void IAsn1Component.WriteTo( Asn1Writer writer )
		{
			if ( this.content == null )
			{
				writer.WriteSequence( this.contentType );
			}
			else
			{
				writer.WriteSequence( this.contentType, new ExplicitTaggedElement( this.content, 0 ) );
			}
		}
	}
}
