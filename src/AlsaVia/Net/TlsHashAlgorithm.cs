/*
 * Hash choices: NoHash (0), Md5Hash (1) and Sha1Hash (2).
 */
namespace AlsaVia.Net
{
	internal enum TlsHashAlgorithm
	{
		NoHash,
		Md5Hash,
		Sha1Hash
	}
}
