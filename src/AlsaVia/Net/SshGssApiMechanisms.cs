/*
 * Plain, non-flag values with no zero member: Ntlm is 1 and KerberosV5 is 2.
 */
namespace AlsaVia.Net
{
	public enum SshGssApiMechanisms
	{
		Ntlm = 1,
		KerberosV5
	}
}
