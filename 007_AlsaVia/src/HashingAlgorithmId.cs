namespace AlsaVia.Security
{
	/// <summary>Hash algorithms HashingAlgorithm computes.</summary>
	public enum HashingAlgorithmId
	{
		MD4,
		MD5,
		SHA1,
		SHA256,
		SHA384,
		SHA512
	}
}
