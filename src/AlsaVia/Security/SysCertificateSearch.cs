/*
 * Finds the certificate chain for a subject identifier given either by issuer and serial number or
 * by subject key identifier. One finder checks caller-supplied chains and then always defers to
 * Default. The other searches an optional extra store and, unless it is limited to that store, the
 * My, TrustedPeople and AddressBook system stores in turn. Each store match is turned into a chain
 * by SysCertificateChain.BuildChain, which also receives the extra store.
 */
using System;
using System.Security.Cryptography;

namespace AlsaVia.Security {
	/// <summary>
	/// A abstract based class with ultility methods to find certificates from the specified store of certificates.
	/// </summary>
	public abstract class SysCertificateSearch {
		/// <summary>
		/// The private constructor allows no instances and lets only the nested classes derive from
		/// this type.
		/// </summary>
		private SysCertificateSearch() {
		}

		/// <summary>
		/// An instance of <see cref="ICertificateFinder"/> interface to find certificate from certificate store.
		/// </summary>
		public static readonly ICertificateFinder Default = new StoreChainFinder(false);
		/// <summary>
		/// Searches only the extra store passed to Find and returns null when it has no match.
		/// </summary>
		internal static readonly ICertificateFinder AdditionalOnlyFinder = new StoreChainFinder(true);

		/// <summary>
		/// Creates <see cref="ICertificateFinder"/> interface to find certificate from a list of certificate chain.
		/// </summary>
		/// <param name="certificates">List of certificate chain from where certificate will be find.</param>
		/// <returns>Instance of <see cref="ICertificateFinder"/> interface.</returns>
		public static ICertificateFinder CreateFinder(params SysCertificateChain[] certificates) {
			// The returned finder tries these chains first and then falls back to Default.
			return new ExplicitChainFinder(certificates);
		}

		#region Private internal class

		private class ExplicitChainFinder : ICertificateFinder {
			private readonly SysCertificateChain[] chains;

			public ExplicitChainFinder(SysCertificateChain[] chains) {
				this.chains = chains;
			}

			/// <summary>
			/// Returns the whole chain that contains a matching certificate at any position, not a
			/// chain that starts at that certificate. Identifier types other than the two handled
			/// here match nothing in the chains.
			/// </summary>
			public SysCertificateChain Find(SubjectIdentifier subjectIdentifier, SysCertificateStore additional) {
				if (chains != null) {
					for (int i = 0; i < chains.Length; i++) {
						for (int j = 0; j < chains[i].Count; j++) {
							switch (subjectIdentifier.Type) {
								case SubjectIdentifierType.IssuerAndSerialNumber:
									// Issuers are compared by their string forms, and serial
									// numbers byte by byte.
									if (subjectIdentifier.Issuer.ToString() == chains[i][j].GetIssuer().ToString() && DsaInteger.ArraysEqual(subjectIdentifier.SerialNumber, chains[i][j].SerialNumberBytes.ToArray())) {
										return chains[i];
									}
									// Moves on to the next certificate in the chain.
									continue;
								case SubjectIdentifierType.SubjectKeyIdentifier: {
										byte[] ski = chains[i][j].GetSubjectKeyIdentifier();
										byte[] byteToCompare = subjectIdentifier.SubjectKeyIdentifier;
										if (DsaInteger.ArraysEqual(byteToCompare, ski)) {
											return chains[i];
										}
										// A certificate without a subject key identifier extension
										// is matched by SHA-1 computed two ways: first over
										// GetPublicKey's bytes, then over an encoded PublicKeyInfo
										// built from its public RSA parameters.
										if (ski == null) {
											var hashAlgo = new HashingAlgorithm(HashingAlgorithmId.Sha1);
											ski = hashAlgo.ComputeHash(chains[i][j].GetPublicKey());
											if (DsaInteger.ArraysEqual(byteToCompare, ski)) {
												return chains[i];
											}
											RSAParameters rsaParams = chains[i][j].GetRSAParameters(false, true);
											PublicKeyInfo pki = new PublicKeyInfo(rsaParams);
											ski = hashAlgo.ComputeHash(pki.Encode());
											if (DsaInteger.ArraysEqual(byteToCompare, ski)) {
												return chains[i];
											}
										}
									}
									break;
							}
						}
					}
				}

				// Reached on any miss, including when chains is null, so the supplied extra store
				// and the system stores are still searched.
				return SysCertificateSearch.Default.Find(subjectIdentifier, additional);
			}
		}

		private class StoreChainFinder : ICertificateFinder {
			private readonly bool additionalOnly;

			public StoreChainFinder(bool additionalOnly) {
				this.additionalOnly = additionalOnly;
			}

			/// <summary>
			/// The extra store is searched before any system store, so a match there wins.
			/// </summary>
			public SysCertificateChain Find(SubjectIdentifier subjectIdentifier, SysCertificateStore additional) {
				if (additional != null) {
					var certificateChain = FindInStore(additional, subjectIdentifier, additional);
					if (certificateChain != null) {
						return certificateChain;
					}
				}
				if (additionalOnly) {
					return null;
				}

				SysCertificateStoreName[] storeNames = new SysCertificateStoreName[] {
					SysCertificateStoreName.My,
					SysCertificateStoreName.TrustedPeople,
					SysCertificateStoreName.AddressBook
				};
				// Stores that do not exist are skipped, and each opened store is disposed before
				// its result is checked.
				for (int i = 0; i < storeNames.Length; i++) {
					if (SysCertificateStore.Exists(storeNames[i])) {
						var certificateStore = new SysCertificateStore(storeNames[i]);
						var certificateChain = FindInStore(certificateStore, subjectIdentifier, additional);
						certificateStore.Dispose();
						if (certificateChain != null) {
							return certificateChain;
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Only the first certificate the store returns is used to build the chain; an empty
			/// result gives null.
			/// </summary>
			private static SysCertificateChain FindInStore(SysCertificateStore store, SubjectIdentifier subjectIdentifier, SysCertificateStore additional) {
				DistinguishedName distinguishedName = subjectIdentifier.Issuer;
				byte[] serialNumber = subjectIdentifier.SerialNumber;
				byte[] subjectKeyIdentifier = subjectIdentifier.SubjectKeyIdentifier;
				SysCertificate[] foundCertificate;
				if (subjectIdentifier.Type == SubjectIdentifierType.IssuerAndSerialNumber) {
					foundCertificate = store.FindCertificates(distinguishedName, serialNumber, SysCertificateSearchFlags.None);
				}
				else {
					foundCertificate = store.FindCertificates(SysCertificateSearchType.SubjectKeyIdentifier, subjectKeyIdentifier, SysCertificateSearchFlags.None);
				}
				if (foundCertificate.Length == 0) {
					return null;
				}
				SysCertificateChain certificateChain = SysCertificateChain.BuildChain(foundCertificate[0], additional);
				return certificateChain;
			}
		}
		#endregion
	}
}
