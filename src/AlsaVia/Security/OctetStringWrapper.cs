/*
 * Lets an existing Asn1OctetString be written inside a SEQUENCE, for encoding only. WriteTo writes
 * a sequence that holds the wrapped node, and every decoding member throws NotSupportedException,
 * so it must not be given to the decoder.
 */
using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class OctetStringWrapper : IAsn1Component
	{
		// Members
		//

		private readonly Asn1OctetString content;


		// Constructors
		//

		public OctetStringWrapper( Asn1OctetString content )
		{
			this.content = content;
		}


		// Decoding interface methods
		//

		void IAsn1Component.Start( Asn1Type tag, bool constructed, int index )
		{
			throw new NotSupportedException( );
		}

		IAsn1Component IAsn1Component.StartConstructed( Asn1Type tag, bool constructed, int index )
		{
			throw new NotSupportedException( );
		}

		void IAsn1Component.WriteContent( byte[] buffer, int index, int length )
		{
			throw new NotSupportedException( );
		}

		void IAsn1Component.Finish( )
		{
			throw new NotSupportedException( );
		}

		void IAsn1Component.WriteTo( Asn1Writer writer )
		{
			writer.WriteSequence( this.content );
		}
	}
}
