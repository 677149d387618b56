namespace AlsaVia.Security
{
	/// <summary>The public key algorithm of a key.</summary>
	public enum KeyAlgorithm
	{
		Unsupported,
		RSA,
		DSA
	}

	/// <summary>The hash algorithm a signature is made with.</summary>
	public enum SignatureHashAlgorithm
	{
		Md5,
		Sha1,
		Sha256,
		Sha384,
		Sha512
	}

	/// <summary>Kinds of general name (their context tags), as IA5 strings.</summary>
	internal enum AttributeKind
	{
		Email = 1,
		DnsName = 2,
		Uri = 6
	}
}
