using System;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	/// <summary>
	/// The default server certificate check: the chain must build to a trusted root (the other
	/// certificates the server sent help build it), the leaf must be in its validity period and
	/// carry the expected name.
	/// </summary>
	internal class StandardCertificateValidator : IServerCertificateValidator
	{
		public TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, SysCertificateChain certificateChain)
		{
			if (certificateChain.LeafCertificate == null)
				return TlsCertificateAcceptance.Bad;
			X509Certificate2 leaf = X509CertificateLoader.LoadCertificate(certificateChain.LeafCertificate.GetRawCertData());
			DateTime now = DateTime.Now;
			if (now < leaf.NotBefore || now > leaf.NotAfter)
				return TlsCertificateAcceptance.Expired;
			using (X509Chain chain = new X509Chain())
			{
				chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
				for (int i = 1; i < certificateChain.Count; i++)
					chain.ChainPolicy.ExtraStore.Add(X509CertificateLoader.LoadCertificate(certificateChain[i].GetRawCertData()));
				if (!chain.Build(leaf))
					return TlsCertificateAcceptance.UnknownAuthority;
			}
			if (!string.IsNullOrEmpty(commonName) && !leaf.MatchesHostname(commonName))
				return TlsCertificateAcceptance.CommonNameMismatch;
			return TlsCertificateAcceptance.Accept;
		}
	}
}
