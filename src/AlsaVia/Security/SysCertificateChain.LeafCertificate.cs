using System.Collections.ObjectModel;

namespace AlsaVia.Security
{
	/// <summary>
	/// A certificate chain, leaf (end-entity) certificate first.
	/// </summary>
	public partial class SysCertificateChain : Collection<SysCertificate>
	{
		public SysCertificate LeafCertificate
		{
			get { return Count > 0 ? this[0] : null; }
		}
	}
}
