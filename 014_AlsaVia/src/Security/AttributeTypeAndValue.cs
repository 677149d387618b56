using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>
	/// One name attribute: an OID and its value kept as raw encoded bytes.
	/// </summary>
	internal class AttributeTypeAndValue : IAsn1Component
	{
		// Members
		//

		private readonly AttributeType attributeType;
		private readonly EncodedBlock attributeValue;


		// Constructors
		//

		public AttributeTypeAndValue( )
		{
			this.attributeType = new AttributeType( );
			// Both parts exist before decoding, so GetChild hands back these instances rather than
			// creating new ones.
			this.attributeValue = new EncodedBlock( );
		}

		public AttributeTypeAndValue( ObjectIdentifier oid, IAsn1Component component )
		{
			this.attributeType = new AttributeType( oid );
			// The component is encoded once here; later changes to it are not reflected in Value.
			this.attributeValue = new EncodedBlock( Asn1Writer.Encode( component ) );
		}


		// Properties
		//

		public ObjectIdentifier Oid
		{
			get { return this.attributeType.Identifier; }
		}

		public byte[] Value
		{
			// Returns the encoded value bytes unparsed; callers decode it according to the OID.
			get { return this.attributeValue.Contents; }
		}


		// Decoding interface methods
		//

		void IAsn1Component.Open( Asn1Type tag, bool constructed, int index )
		{
			// read and check sequence tag in optimal way
			// ------
			Asn1Encoder.CheckTag( Asn1Type.Sequence, tag, constructed );
		}

		IAsn1Component IAsn1Component.GetChild( Asn1Type tag, bool constructed, int index )
		{
			// create children
			// ------
			switch ( index )
			{
				case 0:
					return this.attributeType;

				case 1:
					return this.attributeValue;
			}
			// Elements after the first two return null.
			return null;
		}

		void IAsn1Component.AppendContent( byte[] buffer, int index, int length )
		{
			// children already did all the stuff, just return
		}

		void IAsn1Component.Finish( )
		{
			// do nothing
		}

		void IAsn1Component.WriteTo( Asn1Writer writer )
		{
			writer.Write( this.attributeType, this.attributeValue );
		}
	}
}
