/*
 * Public key formats: Ssh2Base64 (0) and Ssh2Raw (1).
 */
namespace AlsaVia.Net
{
	public enum SshPublicKeyFormat
	{
		Ssh2Base64,
		Ssh2Raw
	}
}
