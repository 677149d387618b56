/*
 * Holds one ASN.1 SEQUENCE made of an object identifier and a value. The decoder calls Start to
 * check the sequence tag, then StartConstructed once per child with its position: index 0 gets the
 * identifier node and index 1 the raw value container, and any other index returns null. WriteTo
 * writes the same two nodes in that order. The value stays as encoded bytes, and Value returns
 * them without decoding.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class AttributeTypeAndValue : IAsn1Component
	{
		// Members
		//

		private readonly Asn1ObjectIdentifier attributeType;
		private readonly Asn1Container attributeValue;


		// Constructors
		//

		public AttributeTypeAndValue( )
		{
			this.attributeType = new Asn1ObjectIdentifier( );
			this.attributeValue = new Asn1Container( );
		}

		public AttributeTypeAndValue( ObjectIdentifier oid, IAsn1Component component )
		{
			this.attributeType = new Asn1ObjectIdentifier( oid );
			this.attributeValue = new Asn1Container( Asn1Writer.Encode( component ) );
		}


		// Properties
		//

		public ObjectIdentifier Oid
		{
			get { return this.attributeType.Oid; }
		}

		public byte[] Value
		{
			get { return this.attributeValue.Content; }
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
				case 0:
					return this.attributeType;

				case 1:
					return this.attributeValue;
			}
			return null;
		}

		void IAsn1Component.WriteContent( byte[] buffer, int index, int length )
		{
			// children already did all the stuff, just return
		}

		void IAsn1Component.Finish( )
		{
			// do nothing
		}

		void IAsn1Component.WriteTo( Asn1Writer writer )
		{
			writer.WriteSequence( this.attributeType, this.attributeValue );
		}
	}
}
