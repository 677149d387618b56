// Stand-in for Windows SSPI (the Kerberos/Negotiate security package interface), which 008's
// SSH server names for its GSS-API key exchange and cannot be had on this host. Creating it
// always fails, as on a system without SSPI.
using System;

namespace AlsaVia.Security
{
	internal enum SspiCredentialType
	{
		Outbound,
		Inbound
	}

	internal enum SspiDataRepresentation
	{
		Network,
		Native
	}

	[Flags]
	internal enum SspiRequirements
	{
		None = 0,
		MutualAuthentication = 2
	}

	internal class SspiAuthentication
	{
		public SspiAuthentication(string package, SspiCredentialType credentialType, SspiDataRepresentation dataRepresentation, string targetName, SspiRequirements requirements, string userName, string password, string domain)
		{
			throw new PlatformNotSupportedException("SSPI is not available on this system.");
		}
	}
}
