/*
 * Private key formats: Pkcs8 (0), Putty (1) and OpenSsh (2).
 */
namespace AlsaVia.Net
{
	public enum SshPrivateKeyFormat
	{
		Pkcs8,
		Putty,
		OpenSsh
	}
}
