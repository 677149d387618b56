/*
 * Decodes a SEQUENCE of relative distinguished names. Each child the decoder starts becomes a new
 * RelativeDistinguishedName added to the collection, whatever its tag or index, and the indexer
 * casts items back to that type.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class RdnSequence : CryptographicCollection, IAsn1Component
	{
		// Constructors
		//

		internal RdnSequence( ) : base( Asn1Type.Sequence )
		{

		}


		IAsn1Component IAsn1Component.StartConstructed( Asn1Type tag, bool constructed, int index )
		{
			// create child
			IAsn1Component result = new RelativeDistinguishedName( );
			this.AddItem( result );

			return result;
		}

		public new RelativeDistinguishedName this[int index]
		{
			get
			{
				return (RelativeDistinguishedName) base[index];
			}
		}
	}
}
