using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Security
{
	/// <summary>Names of the system certificate stores searched.</summary>
	public enum SysCertificateStoreName
	{
		My,
		TrustedPeople,
		AddressBook
	}

	public enum SysCertificateSearchType
	{
		SubjectKeyIdentifier
	}

	[Flags]
	public enum SysCertificateSearchFlags
	{
		None = 0
	}

	/// <summary>A set of certificates: one of the current user's system stores, or one in memory.</summary>
	public class SysCertificateStore : IDisposable
	{
		private readonly X509Store store;

		private readonly X509Certificate2Collection certificates;

		/// <summary>An empty store in memory.</summary>
		public SysCertificateStore()
		{
			this.certificates = new X509Certificate2Collection();
		}

		public SysCertificateStore(SysCertificateStoreName name)
		{
			this.store = new X509Store(ToStoreName(name), StoreLocation.CurrentUser);
			this.store.Open(OpenFlags.ReadOnly);
			this.certificates = this.store.Certificates;
		}

		private static StoreName ToStoreName(SysCertificateStoreName name)
		{
			switch (name)
			{
				case SysCertificateStoreName.TrustedPeople: return StoreName.TrustedPeople;
				case SysCertificateStoreName.AddressBook: return StoreName.AddressBook;
			}
			return StoreName.My;
		}

		public static bool Exists(SysCertificateStoreName name)
		{
			try
			{
				using (X509Store store = new X509Store(ToStoreName(name), StoreLocation.CurrentUser))
				{
					store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
					return true;
				}
			}
			catch (CryptographicException)
			{
				return false;
			}
		}

		internal X509Certificate2Collection Certificates
		{
			get { return this.certificates; }
		}

		public void Add(SysCertificate certificate)
		{
			if (this.store != null)
			{
				throw new InvalidOperationException("A system store is opened read-only.");
			}
			this.certificates.Add(certificate);
		}

		/// <summary>Certificates with the given issuer name and serial number.</summary>
		public SysCertificate[] FindCertificates(DistinguishedName issuer, byte[] serialNumber, SysCertificateSearchFlags flags)
		{
			List<SysCertificate> found = new List<SysCertificate>();
			foreach (X509Certificate2 item in this.certificates)
			{
				SysCertificate certificate = new SysCertificate(item);
				if (certificate.GetIssuer().ToString() == issuer.ToString() && DsaInteger.ArraysEqual(certificate.SerialNumberBytes.ToArray(), serialNumber))
				{
					found.Add(certificate);
				}
			}
			return found.ToArray();
		}

		/// <summary>Certificates whose subject key identifier is the given bytes.</summary>
		public SysCertificate[] FindCertificates(SysCertificateSearchType type, object value, SysCertificateSearchFlags flags)
		{
			List<SysCertificate> found = new List<SysCertificate>();
			foreach (X509Certificate2 item in this.certificates)
			{
				SysCertificate certificate = new SysCertificate(item);
				if (DsaInteger.ArraysEqual(certificate.GetSubjectKeyIdentifier(), value as byte[]))
				{
					found.Add(certificate);
				}
			}
			return found.ToArray();
		}

		public void Dispose()
		{
			if (this.store != null)
			{
				this.store.Dispose();
			}
		}
	}
}
