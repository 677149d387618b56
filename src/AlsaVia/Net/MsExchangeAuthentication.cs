/*
 * Gives each scheme a distinct power-of-two value above Auto, which is zero.
 */
namespace AlsaVia.Net;


public enum MsExchangeAuthentication
{
	Auto = 0,

	Basic = 1,
	Ntlm = 2,
	Kerberos = 4,

	Negotiate = 8
}
