/*
 * Holds the settings an SSH session negotiates with. These are flag sets for the allowed MAC,
 * cipher, key-exchange, host-key, cipher-mode and authentication choices, plus an optional list of
 * cipher ids, a preferred host-key algorithm, a Diffie-Hellman minimum size and a compression
 * switch. LockedCopy yields a frozen copy, on which every setter that calls ThrowIfLocked raises
 * InvalidOperationException, while the source instance stays editable.
 * GetEffectiveKeyExchangeAlgorithms narrows the key-exchange set further by the minimum key size.
 */
using System;
using System.ComponentModel;

namespace AlsaVia.Net {
	public class SshParameters {
		const SshEncryptionAlgorithm DefaultEncryptionAlgorithms = SshEncryptionAlgorithm.Any;
		const SshHostKeyAlgorithm DefaultHostKeyAlgorithms = SshHostKeyAlgorithm.Any;
		const SshKeyExchangeAlgorithm DefaultKeyExchangeAlgorithms = SshKeyExchangeAlgorithm.Any;
		const SshMacAlgorithm DefaultMacAlgorithms = SshMacAlgorithm.Any;
		/// <summary>
		/// True only on copies made by LockedCopy; Clone does not carry it over, so cloning a
		/// locked instance gives an editable one.
		/// </summary>
		bool locked;
		/// <summary>
		/// Optional explicit cipher ids; null means none are set, and SetEncryptionAlgorithms
		/// stores null for an empty list as well.
		/// </summary>
		string[] encryptionAlgorithmIds;
		bool compression;
		SshMacAlgorithm macAlgorithms = SshMacAlgorithm.Any;
		SshEncryptionAlgorithm encryptionAlgorithms = SshEncryptionAlgorithm.Any;
		SshKeyExchangeAlgorithm keyExchangeAlgorithms = SshKeyExchangeAlgorithm.Any;
		SshHostKeyAlgorithm hostKeyAlgorithms = SshHostKeyAlgorithm.Any;
		/// <summary>
		/// Default preference; the setter only accepts RSA, DSS or Certificate here.
		/// </summary>
		SshHostKeyAlgorithm preferredHostKeyAlgorithm = SshHostKeyAlgorithm.DSS;
		SshEncryptionMode encryptionModes = SshEncryptionMode.Any;
		SshAuthnMethod authenticationMethods = SshAuthnMethod.Any;
		/// <summary>
		/// Defaults to 1024 bits; the setter accepts 512 to 16384 inclusive and feeds
		/// GetEffectiveKeyExchangeAlgorithms.
		/// </summary>
		int minimumDiffieHellmanKeySize = 1024;

		public SshParameters() {
		}

		/// <summary>
		/// Copies every setting field by field except locked; the cipher-id array reference is
		/// shared, but GetEncryptionAlgorithms and SetEncryptionAlgorithms only hand out and store
		/// copies.
		/// </summary>
		public SshParameters Clone() {
			SshParameters result = new SshParameters();
			result.macAlgorithms = this.macAlgorithms;
			result.encryptionAlgorithms = this.encryptionAlgorithms;
			result.encryptionAlgorithmIds = this.encryptionAlgorithmIds;
			result.keyExchangeAlgorithms = this.keyExchangeAlgorithms;
			result.hostKeyAlgorithms = this.hostKeyAlgorithms;
			result.preferredHostKeyAlgorithm = this.preferredHostKeyAlgorithm;
			result.compression = this.compression;
			result.encryptionModes = this.encryptionModes;
			result.authenticationMethods = this.authenticationMethods;
			result.minimumDiffieHellmanKeySize = this.minimumDiffieHellmanKeySize;
			return result;
		}

		/// <summary>
		/// Clones first and then sets locked, so the result rejects changes made through setters
		/// that check the flag while this instance does not.
		/// </summary>
		internal SshParameters LockedCopy() {
			SshParameters result = this.Clone();
			result.locked = true;
			return result;
		}

		void ThrowIfLocked() {
			if (this.locked) {
				throw new InvalidOperationException("Cannot change parameters that are being used for a session.");
			}
		}

		internal bool IsLocked {
			get {
				return this.locked;
			}
		}

		[DefaultValue(SshMacAlgorithm.Any)]
		public SshMacAlgorithm MacAlgorithms {
			get {
				return this.macAlgorithms;
			}
			set {
				this.ThrowIfLocked();
				if (value == SshMacAlgorithm.None) {
					throw new ArgumentException("Missing algorithm.", "value");
				}
				this.macAlgorithms = value;
			}
		}

		[DefaultValue(SshEncryptionAlgorithm.Any)]
		public SshEncryptionAlgorithm EncryptionAlgorithms {
			get {
				return this.encryptionAlgorithms;
			}
			set {
				this.ThrowIfLocked();
				if (value == SshEncryptionAlgorithm.None) {
					throw new ArgumentException("Missing algorithm.", "value");
				}
				this.encryptionAlgorithms = value;
			}
		}

		/// <summary>
		/// Returns a copy, so a caller editing the result cannot change the stored ids; null when
		/// none were set.
		/// </summary>
		public String[] GetEncryptionAlgorithms() {
			if (this.encryptionAlgorithmIds == null) {
				return null;
			}
			return (String[])this.encryptionAlgorithmIds.Clone();
		}

		/// <summary>
		/// A null or empty argument clears the list, so calling it with no arguments resets to
		/// null; otherwise a copy of the caller's array is kept.
		/// </summary>
		public void SetEncryptionAlgorithms(params String[] algorithmIds) {
			this.ThrowIfLocked();
			if (algorithmIds == null || algorithmIds.Length == 0) {
				this.encryptionAlgorithmIds = null;
				return;
			}
			this.encryptionAlgorithmIds = (String[])algorithmIds.Clone();
		}

		public SshEncryptionMode EncryptionModes {
			get {
				return this.encryptionModes;
			}
			set {
				this.ThrowIfLocked();
				if (value == SshEncryptionMode.None) {
					throw new ArgumentException("Missing algorithm.", "value");
				}
				this.encryptionModes = value;
			}
		}

		public SshAuthnMethod AuthenticationMethods {
			get {
				return this.authenticationMethods;
			}
			set {
				this.ThrowIfLocked();
				if (value == SshAuthnMethod.None) {
					throw new ArgumentException("Missing algorithm.", "value");
				}
				this.authenticationMethods = value;
			}
		}

		[DefaultValue(SshKeyExchangeAlgorithm.Any)]
		public SshKeyExchangeAlgorithm KeyExchangeAlgorithms {
			get {
				return this.keyExchangeAlgorithms;
			}
			set {
				this.ThrowIfLocked();
				if (value == SshKeyExchangeAlgorithm.None) {
					throw new ArgumentException("Missing algorithm.", "value");
				}
				this.keyExchangeAlgorithms = value;
			}
		}

		/// <summary>
		/// Drops the key-exchange groups that are smaller than the required minimum. With a minimum
		/// of 2048, Group1 is removed (2048 &gt; 1024) but Group14 stays (2048 is not &gt; 2048);
		/// with 4096 both are removed.
		/// </summary>
		internal SshKeyExchangeAlgorithm GetEffectiveKeyExchangeAlgorithms() {
			SshKeyExchangeAlgorithm result = this.keyExchangeAlgorithms;
			if (this.minimumDiffieHellmanKeySize > 1024) {
				result &= ~SshKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1;
			}
			if (this.minimumDiffieHellmanKeySize > 2048) {
				result &= ~SshKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1;
			}
			return result;
		}

		[DefaultValue(SshHostKeyAlgorithm.Any)]
		public SshHostKeyAlgorithm HostKeyAlgorithms {
			get {
				return this.hostKeyAlgorithms;
			}
			set {
				this.ThrowIfLocked();
				if (value == SshHostKeyAlgorithm.None) {
					throw new ArgumentException("Missing algorithm.", "value");
				}
				this.hostKeyAlgorithms = value;
			}
		}

		public SshHostKeyAlgorithm PreferredHostKeyAlgorithm {
			get {
				return this.preferredHostKeyAlgorithm;
			}
			set {
				this.ThrowIfLocked();
				// None and values outside RSA, DSS and Certificate both throw ArgumentException
				// with different messages; only the three listed single values are stored.
				switch (value) {
					case SshHostKeyAlgorithm.None:
						throw new ArgumentException("Missing algorithm.", "value");
					case SshHostKeyAlgorithm.RSA:
					case SshHostKeyAlgorithm.DSS:
					case SshHostKeyAlgorithm.Certificate:
						this.preferredHostKeyAlgorithm = value;
						return;
					default:
						throw new ArgumentException("Either RSA or DSS has to be specified.", "value");
				}
			}
		}

		public int MinimumDiffieHellmanKeySize {
			get {
				return this.minimumDiffieHellmanKeySize;
			}
			set {
				// Rejects sizes below 512 or above 16384, for example 256 or 32768, before
				// storing.
				if (value < 512 || value > 16384) {
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Unsupported key size.");
				}
				this.minimumDiffieHellmanKeySize = value;
			}
		}

		public bool Compression {
			get {
				return this.compression;
			}
			set {
				this.compression = value;
			}
		}
	}
}
