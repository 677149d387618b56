/*
 * Keeps a name both as raw encoded bytes in the base container and as a parsed DistinguishedName.
 * The constructor sets both. After decoding, Finish parses Content once the base Finish has run.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class IssuerName : Asn1Container
	{
		// Members
		//

		private DistinguishedName distinguishedName;


		// Constructors
		//

		public IssuerName( )
		{
		}

		public IssuerName( DistinguishedName name )
			: base( name.ToArray( ) )
		{
			this.distinguishedName = name;
		}


		// Properties
		//

		public DistinguishedName Name
		{
			get { return this.distinguishedName; }
		}


		// Decoding interface methods
		//

		public override void Finish( )
		{
			base.Finish( );
			this.distinguishedName = new DistinguishedName( this.Content );
		}
	}
}
