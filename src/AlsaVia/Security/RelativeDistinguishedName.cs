/*
 * Decodes a SET in which each child the decoder starts becomes a new AttributeTypeAndValue added
 * to the collection, whatever its tag or index. The indexer returns items cast to that type.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class RelativeDistinguishedName : CryptographicCollection, IAsn1Component
	{
		// Constructors
		//

		internal RelativeDistinguishedName( ) : base( Asn1Type.Set )
		{

		}


		IAsn1Component IAsn1Component.StartConstructed( Asn1Type tag, bool constructed, int index )
		{
			// create child
			IAsn1Component result = new AttributeTypeAndValue( );
			this.AddItem( result );

			return result;
		}

		public new AttributeTypeAndValue this[int index]
		{
			get
			{
				return (AttributeTypeAndValue) base[index];
			}
		}
	}
}
