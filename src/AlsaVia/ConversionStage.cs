/*
 * Declares an internal enum of four conversion stages, whose zero value None is the default.
 */
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Rb = AlsaVia;

namespace AlsaVia
{
	internal enum ConversionStage
	{
		None,
		Basic,
		Standard,
		Extended
	}
}
