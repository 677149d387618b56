using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Security
{
	/// <summary>
	/// An X.509 certificate; .NET's X509Certificate2 does the work.
	/// </summary>
	public partial class SysCertificate : X509Certificate2
	{
		public SysCertificate(byte[] rawData) : base(rawData)
		{
		}
	}
}
