/*
 * Encryption kinds. None is 0, the AES key sizes are 2 to 4, and Zip20 is 5.
 */
namespace AlsaVia.Compression
{
	public enum EncryptionAlgorithm
	{
		None = 0,
		Unknown = 1,
		Aes128 = 2,
		Aes192 = 3,
		Aes256 = 4,
		Zip20 = 5
	}
}
