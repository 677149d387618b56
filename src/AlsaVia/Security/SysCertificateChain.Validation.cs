using System;
using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Security
{
	/// <summary>Building and validating a chain (007's SysCertificateChain holds the list).</summary>
	public partial class SysCertificateChain
	{
		private static X509Chain CreateChain(X509Certificate2Collection extra)
		{
			X509Chain chain = new X509Chain();
			chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			chain.ChainPolicy.ExtraStore.AddRange(extra);
			return chain;
		}

		/// <summary>
		/// Builds the chain of issuers of a certificate from the additional store (may be null)
		/// and the system's stores, as far as they reach.
		/// </summary>
		internal static SysCertificateChain BuildChain(SysCertificate certificate, SysCertificateStore additional)
		{
			using (X509Chain chain = CreateChain(additional == null ? new X509Certificate2Collection() : additional.Certificates))
			{
				chain.Build(certificate);
				SysCertificateChain result = new SysCertificateChain();
				result.Add(certificate);
				for (int i = 1; i < chain.ChainElements.Count; i++)
				{
					result.Add(new SysCertificate(chain.ChainElements[i].Certificate));
				}
				return result;
			}
		}

		/// <summary>Validates the chain (signatures, validity times, trust of its root) against the system's trusted roots.</summary>
		public SysCertValidationResult Validate()
		{
			if (this.Count == 0)
			{
				throw new InvalidOperationException("The chain is empty.");
			}
			X509Certificate2Collection extra = new X509Certificate2Collection();
			for (int i = 1; i < this.Count; i++)
			{
				extra.Add(this[i]);
			}
			using (X509Chain chain = CreateChain(extra))
			{
				bool valid = chain.Build(this[0]);
				long status = 0;
				foreach (X509ChainElement element in chain.ChainElements)
				{
					foreach (X509ChainStatus item in element.ChainElementStatus)
					{
						status |= (long)item.Status;
					}
				}
				foreach (X509ChainStatus item in chain.ChainStatus)
				{
					status |= (long)item.Status;
				}
				return new SysCertValidationResult(valid, status, valid ? 0 : (int)(status & -status));
			}
		}
	}

	/// <summary>Problems found when validating a chain (the values of .NET's X509ChainStatusFlags).</summary>
	[Flags]
	public enum SysCertValidationStatus : long
	{
		None = 0,
		TimeNotValid = 0x1,
		Revoked = 0x4,
		SignatureNotValid = 0x8,
		UsageNotValid = 0x10,
		UntrustedRoot = 0x20,
		RevocationStatusUnknown = 0x40,
		Cyclic = 0x80,
		InvalidBasicConstraints = 0x400,
		PartialChain = 0x10000
	}
}
