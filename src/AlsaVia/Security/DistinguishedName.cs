using System;
using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Security
{
	/// <summary>An X.500 name, kept as its DER encoding (a Name SEQUENCE).</summary>
	public class DistinguishedName
	{
		private readonly byte[] encoded;

		public DistinguishedName(byte[] encoded)
		{
			if (encoded == null)
			{
				throw new ArgumentNullException("encoded");
			}
			this.encoded = (byte[])encoded.Clone();
		}

		public byte[] ToArray()
		{
			return (byte[])this.encoded.Clone();
		}

		public DistinguishedName Clone()
		{
			return new DistinguishedName(this.encoded);
		}

		public override string ToString()
		{
			return new X500DistinguishedName(this.encoded).Name;
		}
	}
}
