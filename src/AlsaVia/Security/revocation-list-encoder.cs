/*
 * Builds or parses the signed body of a certificate revocation list. The fields are an optional
 * version, the signature algorithm, the issuer, a thisUpdate time, an optional nextUpdate time,
 * the revoked certificates and extensions under explicit tag 0. During parsing, StartConstructed
 * maps each incoming tag to a field, and tagOffset counts the optional elements already seen so
 * later fields keep the same case numbers. The two collections create a fresh item for every
 * constructed child they receive. SysCertificateRevocationListCollection calls Complete on each
 * list once its set is finished.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Collections;

namespace AlsaVia.Security
{
	/// <summary>
	/// Defines the signed part of a certificate revocation list: not meant to be used by users
	/// </summary>
	internal class RevocationListEncoder : IAsn1Component
	{
		#region members
		private DsaInteger version;
		private AlgorithmId signatureAlgorithm;
		private IssuerName issuer;
		private Asn1Time thisUpdate;
		private Asn1Time nextUpdate;
		private RevokedCertificateCollection revokedCertificates = new RevokedCertificateCollection ();
		private SysCertificateExtCollection certificateExtensions = new SysCertificateExtCollection ();
		/// <summary>
		/// Reset to 0 in Start and raised by one for a version and again for a nextUpdate, then
		/// subtracted from each tag.
		/// </summary>
		private int tagOffset;
		#endregion
		#region constructors

		internal RevocationListEncoder (SysCertificate issuerCertificate, AlgorithmId algorithm, DateTime notBefore, DateTime notAfter)
		{
			// Built lists always carry version value 1, which WriteTo emits first.
			version = new DsaInteger (1);
			signatureAlgorithm = algorithm;
			issuer = new IssuerName (issuerCertificate.GetSubject ());
			thisUpdate = new Asn1Time (notBefore);
			nextUpdate = new Asn1Time (notAfter);
		}
		
		/// <summary>
		/// Used for parsing; the fields stay null until StartConstructed fills them.
		/// </summary>
		internal RevocationListEncoder ()
		{}
		#endregion
		#region properties

		public AlgorithmId SignatureAlgorithm {
			get { 
				return signatureAlgorithm; 
			}
		}

		
		public DistinguishedName IssuerName {
			get { 
				return issuer.Name; 
			}
		}

		
		public DateTime NotBefore {
			get { 
				return thisUpdate.ToDateTime (); 
			}
		}
		
		public DateTime NotAfter {
			get { 
				// Without a nextUpdate, the result is one day after thisUpdate, so a thisUpdate at
				// noon gives noon the next day.
				if (nextUpdate == null)
					return thisUpdate.ToDateTime ().AddDays (1.0);
				return nextUpdate.ToDateTime (); 
			}
		}

		
		public RevokedCertificateCollection RevokedCertificates {
			get { 
				return revokedCertificates; 
			}
		}

		
		public SysCertificateExtCollection CertificateExtensions {
			get { 
				return certificateExtensions; 
			}
		}
		#endregion
		#region IAsn1Component members
		
		void IAsn1Component.Start (Asn1Type type, bool constructed, int tag)
		{
			Asn1Encoder.CheckType (Asn1Type.Sequence, type, constructed);
			tagOffset = 0;
		}

		
		IAsn1Component IAsn1Component.StartConstructed (Asn1Type type, bool constructed, int tag)
		{
			// The value 65536 selects the extensions; other tags at or above it fall through to
			// the positional switch.
			if (tag >= 65536) {
				int i = tag;
				if (i == 65536)
					return new ExplicitTagEncoder (certificateExtensions, 0);
			}
			switch (tag - tagOffset) {
				case 0:
					// Worked example with a version present: tag 0 is the integer, so tagOffset
					// becomes 1; tag 1 then gives case 0, the algorithm, and tag 2 gives case 1,
					// the issuer. Without a version, tag 0 is not an integer and goes straight to
					// the algorithm.
					if (tagOffset == 0 && type == Asn1Type.Integer) {
						version = new DsaInteger ();
						tagOffset = 1;
						return version;
					}
					signatureAlgorithm = new AlgorithmId ();
					return signatureAlgorithm;
				case 1:
					issuer = new IssuerName ();
					return issuer;
				case 2:
					thisUpdate = new Asn1Time ();
					return thisUpdate;
				case 3:
					// A time here is the nextUpdate; raising tagOffset lets the following sequence
					// land on case 3 again, for example version, algorithm, issuer, thisUpdate,
					// nextUpdate, then list at tag 5 gives 5 - 2 = 3.
					if (type == Asn1Type.UtcTime || type == Asn1Type.GeneralizedTime) {
						if (nextUpdate == null) {
							nextUpdate = new Asn1Time ();
							tagOffset++;
							return nextUpdate;
						}
					}
					// Parsing replaces the collection made at construction with a fresh one.
					if (type == Asn1Type.Sequence) {
						revokedCertificates = new RevokedCertificateCollection ();
						return revokedCertificates;
					}
					break;
			}
			return null;
		}


		void IAsn1Component.WriteContent (byte[] data, int offset, int count)
		{}
		
		void IAsn1Component.Finish ()
		{
			// Only these three fields are required; the version and nextUpdate may be absent.
			if (signatureAlgorithm == null)
				throw new CryptographicException ("Signature not found in certificate.");
			if (issuer == null)
				throw new CryptographicException ("Issuer algorithm not found in certificate.");
			if (thisUpdate == null)
				throw new CryptographicException ("Update time not found in certificate.");
		}

		
		void IAsn1Component.WriteTo (Asn1Writer writer)
		{
			// Optional parts are written only when present, and empty collections are left out
			// entirely.
			ArrayList arrayList = new ArrayList ();
			if (version != null)
				arrayList.Add (version);
			arrayList.Add (signatureAlgorithm);
			arrayList.Add (issuer);
			arrayList.Add (thisUpdate);
			if (nextUpdate != null)
				arrayList.Add (nextUpdate);
			if (revokedCertificates.Count > 0)
				arrayList.Add (revokedCertificates);
			if (certificateExtensions.Count > 0)
				arrayList.Add (new ExplicitTagEncoder (certificateExtensions, 0));
			writer.WriteConstructed (Asn1Type.Sequence, arrayList);
		}
		#endregion
	}

	/// <summary>
	/// Collection to hold revoked certificates
	/// </summary>
	public class RevokedCertificateCollection : CryptographicCollection, IAsn1Component
	{
		/// <summary>
		/// Constructs a revoked certificate collection
		/// </summary>
		public RevokedCertificateCollection () : base (Asn1Type.Sequence)
		{}

		
		/// <summary>
		/// Each child element becomes a new RevokedCertificate, added to the collection before it
		/// is filled.
		/// </summary>
		IAsn1Component IAsn1Component.StartConstructed (Asn1Type type, bool constructed, int tag)
		{
			IAsn1Component item = new RevokedCertificate ();
			AddItem (item);
			return item;
		}

		/// <summary>
		/// Add a certificate to collection
		/// </summary>
		/// <param name="certificate"></param>
		public void Add (RevokedCertificate certificate)
		{
			// Null is rejected before anything is added.
			if (certificate == null)
				throw new ArgumentNullException ("certificate");
			AddItem (certificate);
		}

		/// <summary>
		/// Removes a certificate from collection
		/// </summary>
		/// <param name="certificate"></param>
		public void Remove (RevokedCertificate certificate)
		{
			if (certificate == null)
				throw new ArgumentNullException ("certificate");
			RemoveItem (certificate);
		}
		
		/// <summary>
		/// Clear collection
		/// </summary>
		public void Clear ()
		{
			ClearItems ();
		}
		

	 	/// <summary>
	 	/// Get the certificate at the specified index (Read only)
	 	/// </summary>
		public RevokedCertificate this [int index] {
			get {
				RevokedCertificate certificate = (RevokedCertificate)base[index];
				return certificate;
			}
		}
		/// <summary>
		/// copy certificate collection to an array
		/// </summary>
		/// <param name="array">array to  copy to</param>
		public void CopyTo (RevokedCertificate[] array, int index)
		{
			base.CopyTo (array, index);
		}
	}

	/// <summary>
	/// Holds a collection of <see cref="SysCertificateRevocationList"/> objects
	/// </summary>
	public class SysCertificateRevocationListCollection : CryptographicCollection, IAsn1Component
	{
		#region constructors
		/// <summary>
		/// Unlike the revoked-certificate collection, this one is encoded as an ASN.1 SET.
		/// </summary>
		internal SysCertificateRevocationListCollection () : base (Asn1Type.Set)
		{}
		#endregion
		#region IAsn1Component members
		
		IAsn1Component IAsn1Component.StartConstructed (Asn1Type type, bool constructed, int tag)
		{
			// Every constructed child becomes a new revocation list, whatever its type or tag.
			IAsn1Component item = new SysCertificateRevocationList ();
			AddItem (item);
			return item;
		}
		#endregion
		#region properties

		/// <summary>
		/// indexer
		/// </summary>
		public SysCertificateRevocationList this [int index] {
			get { 
				return (SysCertificateRevocationList)base [index]; 
			}
		}
		#endregion
		#region methods

		/// <summary>
		/// Adds each list of this collection, in the same order, to a new collection.
		/// </summary>
		internal SysCertificateRevocationListCollection Duplicate ()
		{
			SysCertificateRevocationListCollection copy = new SysCertificateRevocationListCollection ();
			for (int i = 0; i < Count; i++) {
				SysCertificateRevocationList list = this [i];
				copy.AddItem (list);
			}
			return copy;
		}

		
		/// <summary>
		/// Runs after the set is read, so each decoded list can finish its own processing through
		/// Complete.
		/// </summary>
		void IAsn1Component.Finish ()
		{
			for (int i = 0; i < Count; i++) {
				SysCertificateRevocationList list = this [i];
				list.Complete ();
			}
		}
		#endregion
	}
}
