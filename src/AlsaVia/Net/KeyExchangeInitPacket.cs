/*
 * Builds, parses and serializes the SSH key exchange init message, and negotiates algorithms
 * between two such messages. The first constructor builds local preference lists from
 * SshParameters, from which hashes and ciphers the platform supports, and from FIPS mode, passing
 * each list through GetAlgorithmNames to drop disabled entries. The second constructor reads a
 * received message field by field, and Write emits the same fields in the same order. The Select
 * and Create methods take another packet as `other` and use SelectCommonAlgorithm to take the
 * first name in its list that this packet also lists. They then map that name to a descriptor,
 * enum value or key exchange object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AlsaVia.Helpers;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	internal class KeyExchangeInitPacket : SshPacket
	{
		/// <summary>
		/// Message number 20 is the SSH transport protocol's KEXINIT type. Write emits it, and the
		/// parsing constructor rejects any other first byte.
		/// </summary>
		private const byte KexInitMessageType = 20;

		/// <summary>
		/// Sixteen random bytes in a locally built packet, or the bytes as received in a parsed
		/// one.
		/// </summary>
		private byte[] m_cookie;

		/// <summary>
		/// Each name list is in preference order, with index 0 as the most preferred entry.
		/// AreFirstAlgorithmsCompatible and SelectCommonAlgorithm depend on that order.
		/// </summary>
		private string[] m_keyExchangeAlgorithms;
		private string[] m_hostKeyAlgorithms;
		private string[] m_encryptionAlgorithmsClientToServer;
		private string[] m_encryptionAlgorithmsServerToClient;
		private string[] m_macAlgorithmsClientToServer;
		private string[] m_macAlgorithmsServerToClient;
		private string[] m_compressionAlgorithmsClientToServer;
		private string[] m_compressionAlgorithmsServerToClient;
		private string[] m_languagesClientToServer;
		private string[] m_languagesServerToClient;

		/// <summary>
		/// The local constructor never assigns this, so a locally built packet always writes false.
		/// </summary>
		private bool m_firstKeyExchangePacketFollows;

		/// <summary>
		/// The order of names in each list is the local preference. Lists for both directions end
		/// up identical because the server-to-client fields are assigned from the client-to-server
		/// ones at the end.
		/// </summary>
		public KeyExchangeInitPacket(SshParameters sshParameters, string serverHello)
		{
			// The cookie has no effect on negotiation. It is only written out with the other
			// fields.
			m_cookie = new byte[16];
			RandomGenerator.Fill(m_cookie, 0, m_cookie.Length);

			SshKeyExchangeAlgorithm keyExchangeAlgorithms = sshParameters.GetKeyExchangeAlgorithms();
			SshEncryptionAlgorithm encryptionAlgorithms = sshParameters.EncryptionAlgorithms;
			string[] supportedEncryptionAlgorithms = sshParameters.GetEncryptionAlgorithms();

			// EncryptionModes is a flag set, so CBC and CTR can both be on, and that combination
			// chooses the cipher list below.
			bool isCBCSupported = (sshParameters.EncryptionModes & SshEncryptionMode.CBC) != 0;
			bool isCTRSupported = (sshParameters.EncryptionModes & SshEncryptionMode.CTR) != 0;

			// Compatibility mode is only turned on when CTR is enabled and the server hello
			// contains "OpenSSH_4". It moves every CBC name ahead of the CTR names.
			bool isCompatibilityMode = false;
			if (isCTRSupported && serverHello.IndexOf("OpenSSH_4") >= 0)
			{
				isCompatibilityMode = true;
			}

			if (!HashingAlgorithm.IsSupported(HashingAlgorithmId.Sha256))
			{
				// Each name is kept only if its paired enum flag is set in the enabled key
				// exchange flags. For example, enabling only Group14SHA1 gives the one entry
				// "diffie-hellman-group14-sha1".
				m_keyExchangeAlgorithms = GetAlgorithmNames(keyExchangeAlgorithms, new[] { "diffie-hellman-group-exchange-sha1", "diffie-hellman-group14-sha1", "diffie-hellman-group1-sha1" }, new System.Enum[] { SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1, SshKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1, SshKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1 });

				SshHostKeyAlgorithm preferredHostKeyAlgorithm = sshParameters.PreferredHostKeyAlgorithm;

				// The preferred host key type goes first. The default branch covers DSS and any
				// other value, and puts ssh-dss first.
				switch (preferredHostKeyAlgorithm)
				{
					case SshHostKeyAlgorithm.Certificate:
						// Both x509v3 names map to the Certificate flag, so enabling Certificate
						// admits both or neither.
						m_hostKeyAlgorithms = GetAlgorithmNames(sshParameters.HostKeyAlgorithms, new[] { "x509v3-sign-rsa", "x509v3-sign-dss", "ssh-dss", "ssh-rsa" }, new System.Enum[] { SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.DSS, SshHostKeyAlgorithm.RSA });
						break;
					case SshHostKeyAlgorithm.RSA:
						m_hostKeyAlgorithms = GetAlgorithmNames(sshParameters.HostKeyAlgorithms, new[] { "ssh-rsa", "ssh-dss", "x509v3-sign-rsa", "x509v3-sign-dss" }, new System.Enum[] { SshHostKeyAlgorithm.RSA, SshHostKeyAlgorithm.DSS, SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.Certificate });
						break;
					default:
						m_hostKeyAlgorithms = GetAlgorithmNames(sshParameters.HostKeyAlgorithms, new[] { "ssh-dss", "ssh-rsa", "x509v3-sign-rsa", "x509v3-sign-dss" }, new System.Enum[] { SshHostKeyAlgorithm.DSS, SshHostKeyAlgorithm.RSA, SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.Certificate });
						break;
				}
			}
			else
			{
				m_keyExchangeAlgorithms = GetAlgorithmNames(keyExchangeAlgorithms, new[] { "diffie-hellman-group-exchange-sha256", "diffie-hellman-group-exchange-sha1", "diffie-hellman-group14-sha1", "diffie-hellman-group1-sha1" }, new System.Enum[] { SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA256, SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1, SshKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1, SshKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1 });

				SshHostKeyAlgorithm preferredHostKeyAlgorithm = sshParameters.PreferredHostKeyAlgorithm;

				switch (preferredHostKeyAlgorithm)
				{
					case SshHostKeyAlgorithm.Certificate:
						m_hostKeyAlgorithms = GetAlgorithmNames(sshParameters.HostKeyAlgorithms, new[] { "x509v3-sign-rsa-sha256@ssh.com", "x509v3-sign-rsa", "x509v3-sign-dss", "ssh-dss", "ssh-rsa-sha256@ssh.com", "ssh-rsa" }, new System.Enum[] { SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.DSS, SshHostKeyAlgorithm.RSA, SshHostKeyAlgorithm.RSA });
						break;
					case SshHostKeyAlgorithm.RSA:
						m_hostKeyAlgorithms = GetAlgorithmNames(sshParameters.HostKeyAlgorithms, new[] { "ssh-rsa-sha256@ssh.com", "ssh-rsa", "ssh-dss", "x509v3-sign-rsa-sha256@ssh.com", "x509v3-sign-rsa", "x509v3-sign-dss" }, new System.Enum[] { SshHostKeyAlgorithm.RSA, SshHostKeyAlgorithm.RSA, SshHostKeyAlgorithm.DSS, SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.Certificate });
						break;
					default:
						m_hostKeyAlgorithms = GetAlgorithmNames(sshParameters.HostKeyAlgorithms, new[] { "ssh-dss", "ssh-rsa-sha256@ssh.com", "ssh-rsa", "x509v3-sign-rsa-sha256@ssh.com", "x509v3-sign-rsa", "x509v3-sign-dss" }, new System.Enum[] { SshHostKeyAlgorithm.DSS, SshHostKeyAlgorithm.RSA, SshHostKeyAlgorithm.RSA, SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.Certificate, SshHostKeyAlgorithm.Certificate });
						break;
				}
			}

			// This list goes in as excludedNames. GetAlgorithmNames only consults it when no
			// separate ordering list is in effect, that is, when supportedEncryptionAlgorithms is
			// null.
			string[] emptyEncryption = new[] { "arcfour" };

			// Outside FIPS mode, the combination of enabled modes picks the list.
			// supportedEncryptionAlgorithms then sets the final order and filters out names it
			// does not contain.
			if (!CryptoHelper.UseFipsAlgorithmsOnly)
			{
				if (isCTRSupported && isCBCSupported && isCompatibilityMode)
				{
					// Compatibility ordering lists every CBC cipher, then the arcfour names, and
					// only then the CTR names.
					m_encryptionAlgorithmsClientToServer = GetAlgorithmNames(encryptionAlgorithms, new[] { "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-cbc", "twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc", "blowfish-cbc", "arcfour256", "arcfour128", "arcfour", "aes256-ctr", "aes192-ctr", "aes128-ctr", "3des-ctr", "twofish256-ctr", "twofish192-ctr", "twofish128-ctr", "blowfish-ctr" }, new System.Enum[] { SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.TripleDES, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Blowfish, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.TripleDES, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Blowfish }, supportedEncryptionAlgorithms, emptyEncryption);
				}
				else if (isCTRSupported && isCBCSupported)
				{
					// With both modes on, the usual ordering puts each cipher's CTR names ahead of
					// its CBC names.
					m_encryptionAlgorithmsClientToServer = GetAlgorithmNames(encryptionAlgorithms, new[] { "aes256-ctr", "aes192-ctr", "aes128-ctr", "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-ctr", "3des-cbc", "twofish256-ctr", "twofish192-ctr", "twofish128-ctr", "twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc", "blowfish-ctr", "blowfish-cbc", "arcfour256", "arcfour128", "arcfour" }, new System.Enum[] { SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.TripleDES, SshEncryptionAlgorithm.TripleDES, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Blowfish, SshEncryptionAlgorithm.Blowfish, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4 }, supportedEncryptionAlgorithms, emptyEncryption);
				}
				else if (isCBCSupported)
				{
					m_encryptionAlgorithmsClientToServer = GetAlgorithmNames(encryptionAlgorithms, new[] { "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-cbc", "twofish256-cbc", "twofish192-cbc", "twofish128-cbc", "twofish-cbc", "blowfish-cbc", "arcfour256", "arcfour128", "arcfour" }, new System.Enum[] { SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.TripleDES, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Blowfish, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4 }, supportedEncryptionAlgorithms, emptyEncryption);
				}
				else if (isCTRSupported)
				{
					m_encryptionAlgorithmsClientToServer = GetAlgorithmNames(encryptionAlgorithms, new[] { "aes256-ctr", "aes192-ctr", "aes128-ctr", "3des-ctr", "twofish256-ctr", "twofish192-ctr", "twofish128-ctr", "blowfish-ctr", "arcfour256", "arcfour128", "arcfour" }, new System.Enum[] { SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.TripleDES, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Twofish, SshEncryptionAlgorithm.Blowfish, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4 }, supportedEncryptionAlgorithms, emptyEncryption);
				}
				else
				{
					// Neither mode is enabled, so only the RC4-flagged arcfour names can be
					// offered.
					m_encryptionAlgorithmsClientToServer = GetAlgorithmNames(encryptionAlgorithms, new[] { "arcfour256", "arcfour128", "arcfour" }, new System.Enum[] { SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4, SshEncryptionAlgorithm.RC4 }, supportedEncryptionAlgorithms, emptyEncryption);
				}
			}
			else
			{
				// FIPS mode offers only CBC ciphers. The AES names appear only when the platform
				// supports AES, otherwise 3des-cbc is the only candidate.
				if (isCBCSupported)
				{
					if (!SymmetricKeyAlgorithm.IsSupported(SymmetricKeyAlgorithmId.AES))
					{
						m_encryptionAlgorithmsClientToServer = GetAlgorithmNames(encryptionAlgorithms, new[] { "3des-cbc" }, new System.Enum[] { SshEncryptionAlgorithm.TripleDES }, supportedEncryptionAlgorithms, emptyEncryption);
					}
					else
					{
						m_encryptionAlgorithmsClientToServer = GetAlgorithmNames(encryptionAlgorithms, new[] { "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-cbc" }, new System.Enum[] { SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.AES, SshEncryptionAlgorithm.TripleDES }, supportedEncryptionAlgorithms, emptyEncryption);
					}
				}
				else
				{
					// The encryption list is empty here, so SelectCommonAlgorithm finds no common
					// cipher in either direction.
					m_encryptionAlgorithmsClientToServer = new string[0];
				}
			}

			// The hmac-sha2 names depend on SHA-256 support. FIPS mode removes the MD5 and
			// truncated -96 variants.
			if (!HashingAlgorithm.IsSupported(HashingAlgorithmId.Sha256))
			{
				if (!CryptoHelper.UseFipsAlgorithmsOnly)
				{
					m_macAlgorithmsClientToServer = GetAlgorithmNames(sshParameters.MacAlgorithms, new[] { "hmac-sha1", "hmac-md5", "hmac-sha1-96", "hmac-md5-96" }, new System.Enum[] { SshMacAlgorithm.SHA1, SshMacAlgorithm.MD5, SshMacAlgorithm.SHA1, SshMacAlgorithm.MD5 });
				}
				else
				{
					m_macAlgorithmsClientToServer = GetAlgorithmNames(sshParameters.MacAlgorithms, new[] { "hmac-sha1" }, new System.Enum[] { SshMacAlgorithm.SHA1 });
				}
			}
			else
			{
				if (!CryptoHelper.UseFipsAlgorithmsOnly)
				{
					m_macAlgorithmsClientToServer = GetAlgorithmNames(sshParameters.MacAlgorithms, new[] { "hmac-sha2-256", "hmac-sha2-512", "hmac-sha1", "hmac-md5", "hmac-sha1-96", "hmac-md5-96" }, new System.Enum[] { SshMacAlgorithm.SHA256, SshMacAlgorithm.SHA512, SshMacAlgorithm.SHA1, SshMacAlgorithm.MD5, SshMacAlgorithm.SHA1, SshMacAlgorithm.MD5 });
				}
				else
				{
					m_macAlgorithmsClientToServer = GetAlgorithmNames(sshParameters.MacAlgorithms, new[] { "hmac-sha2-256", "hmac-sha2-512", "hmac-sha1" }, new System.Enum[] { SshMacAlgorithm.SHA256, SshMacAlgorithm.SHA512, SshMacAlgorithm.SHA1 });
				}
			}

			// All three compression names are always offered. The Compression setting only decides
			// whether "none" comes first or last.
			if (!sshParameters.Compression)
			{
				m_compressionAlgorithmsClientToServer = new[] { "none", "zlib", "zlib@openssh.com" };
			}
			else
			{
				m_compressionAlgorithmsClientToServer = new[] { "zlib", "zlib@openssh.com", "none" };
			}

			m_languagesClientToServer = new string[0];

			// These assignments share the same array instances between directions rather than
			// copying them.
			m_encryptionAlgorithmsServerToClient = m_encryptionAlgorithmsClientToServer;
			m_macAlgorithmsServerToClient = m_macAlgorithmsClientToServer;
			m_compressionAlgorithmsServerToClient = m_compressionAlgorithmsClientToServer;
			m_languagesServerToClient = m_languagesClientToServer;
		}

		/// <summary>
		/// Reads fields in KEXINIT wire order: type byte, cookie, ten name lists, the follows flag
		/// and a trailing 32-bit value. Reordering these reads would misalign every field after the
		/// change.
		/// </summary>
		public KeyExchangeInitPacket(byte[] buffer, int offset, int count, System.Text.Encoding encoding)
		{
			var reader = new SshPacketReader(buffer, offset, count, encoding);
			// A first byte other than 20 raises SshException with ProtocolError and the byte's
			// value in the message.
			byte packetType = reader.ReadByte();

			if (packetType != KexInitMessageType)
			{
				throw new SshException(SshErrorReason.ProtocolError, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", packetType));
			}

			// The cookie is the fixed 16 bytes that follow the type byte.
			m_cookie = reader.ReadBytes(16);

			// Each ReadNames call reads one name list from the wire.
			m_keyExchangeAlgorithms = reader.ReadNames();
			m_hostKeyAlgorithms = reader.ReadNames();

			m_encryptionAlgorithmsClientToServer = reader.ReadNames();
			m_encryptionAlgorithmsServerToClient = reader.ReadNames();

			m_macAlgorithmsClientToServer = reader.ReadNames();
			m_macAlgorithmsServerToClient = reader.ReadNames();

			m_compressionAlgorithmsClientToServer = reader.ReadNames();
			m_compressionAlgorithmsServerToClient = reader.ReadNames();

			m_languagesClientToServer = reader.ReadNames();
			m_languagesServerToClient = reader.ReadNames();

			m_firstKeyExchangePacketFollows = reader.ReadBool();
			// The trailing 32-bit field is read only so the reader moves past it. Its value is
			// discarded.
			reader.ReadInt32();
		}

		public bool FirstKexPacketFollows
		{
			get { return m_firstKeyExchangePacketFollows; }
		}

		/// <summary>
		/// Returns true only when both packets list the same first key exchange name and the same
		/// first host key name. An empty list on either side returns false.
		/// </summary>
		public bool AreFirstAlgorithmsCompatible(KeyExchangeInitPacket other)
		{
			if (this.m_keyExchangeAlgorithms.Length == 0 || other.m_keyExchangeAlgorithms.Length == 0)
				return false;

			if (this.m_hostKeyAlgorithms.Length == 0 || other.m_hostKeyAlgorithms.Length == 0)
				return false;

			if (this.m_keyExchangeAlgorithms[0] != other.m_keyExchangeAlgorithms[0])
				return false;

			if (this.m_hostKeyAlgorithms[0] != other.m_hostKeyAlgorithms[0])
				return false;

			return true;
		}

		/// <summary>
		/// The outer loop walks `first`, so the order of the first list decides the winner. For
		/// example, first = {a,b} and second = {b,a} gives a. Empty lists or no shared name return
		/// null.
		/// </summary>
		private static string SelectCommonAlgorithm(string[] first, string[] second)
		{
			for (int i = 0; i < first.Length; i++)
			{
				for (int j = 0; j < second.Length; j++)
				{
					if (first[i] == second[j])
					{
						return second[j];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Every out parameter is assigned on each return path. A null return means no usable key
		/// exchange was negotiated.
		/// </summary>
		public KeyExchange CreateKeyExchange(KeyExchangeInitPacket other, out SshKeyExchangeAlgorithm keyExchangeAlgorithm, out SshHostKeyAlgorithm hostKeyAlgorithm, out IHashTransform hashAlgorithm)
		{
			// `other` is passed first, so its key exchange and host key order decide the choice.
			// The same holds in every Select method.
			string commonKeyExchangeAlgorithm = SelectCommonAlgorithm(other.m_keyExchangeAlgorithms, this.m_keyExchangeAlgorithms);
			string commonHostKeyAlgorithm = SelectCommonAlgorithm(other.m_hostKeyAlgorithms, this.m_hostKeyAlgorithms);

			// A missing common key exchange name or host key name resets all outputs to None or
			// null.
			if (commonKeyExchangeAlgorithm == null || commonHostKeyAlgorithm == null)
			{
				keyExchangeAlgorithm = SshKeyExchangeAlgorithm.None;
				hostKeyAlgorithm = SshHostKeyAlgorithm.None;
				hashAlgorithm = null;
				return null;
			}

			switch (commonHostKeyAlgorithm)
			{
				case "ssh-rsa":
				case "ssh-rsa-sha256@ssh.com":
					hostKeyAlgorithm = SshHostKeyAlgorithm.RSA;
					break;
				case "ssh-dss":
					hostKeyAlgorithm = SshHostKeyAlgorithm.DSS;
					break;
				case "x509v3-sign-rsa":
				case "x509v3-sign-dss":
				case "x509v3-sign-rsa-sha256@ssh.com":
					hostKeyAlgorithm = SshHostKeyAlgorithm.Certificate;
					break;
				default:
					throw new NotSupportedException();
			}

			// SHA-1 is the default hash. Only the group-exchange sha256 name switches it to
			// SHA-256.
			HashingAlgorithmId hashingAlgorithmId = HashingAlgorithmId.Sha1;
			// groupId stays 0 for both group-exchange names. Group1 sets it to 2 and group14 sets
			// it to 14, and these values go straight to DiffieHellmanKeyExchange.
			int groupId = 0;
			switch (commonKeyExchangeAlgorithm)
			{
				case "diffie-hellman-group1-sha1":
					keyExchangeAlgorithm = SshKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1;
					groupId = 2;
					break;
				case "diffie-hellman-group14-sha1":
					keyExchangeAlgorithm = SshKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1;
					groupId = 14;
					break;
				case "diffie-hellman-group-exchange-sha1":
					keyExchangeAlgorithm = SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1;
					break;
				case "diffie-hellman-group-exchange-sha256":
					keyExchangeAlgorithm = SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA256;
					hashingAlgorithmId = HashingAlgorithmId.Sha256;
					break;
				// An unknown key exchange name returns null. hostKeyAlgorithm already holds its
				// mapped value at this point.
				default:
					keyExchangeAlgorithm = SshKeyExchangeAlgorithm.None;
					hashAlgorithm = null;
					return null;
			}

			// The hash transform is created for every recognized key exchange name, but only
			// GroupExchangeKeyExchange receives it.
			hashAlgorithm = new HashingAlgorithm(hashingAlgorithmId).CreateTransform();

			// A zero groupId marks a group-exchange name, and those names get
			// GroupExchangeKeyExchange.
			if (groupId == 0)
			{
				return new GroupExchangeKeyExchange(commonHostKeyAlgorithm, hashAlgorithm);
			}
			else
			{
				return new DiffieHellmanKeyExchange(groupId, commonHostKeyAlgorithm);
			}
		}

		/// <summary>
		/// Null is returned when the descriptor built from the common name reports no Name. That
		/// includes the case where no common name was found.
		/// </summary>
		public CipherDescriptor SelectEncryptionClientToServer(KeyExchangeInitPacket other)
		{
			string commonEncryptionAlgorithm = SelectCommonAlgorithm(other.m_encryptionAlgorithmsClientToServer, this.m_encryptionAlgorithmsClientToServer);
			// The true flag is the only difference from the server-to-client method, which passes
			// false.
			CipherDescriptor sshEncryption = new CipherDescriptor(commonEncryptionAlgorithm, true);
			if (sshEncryption.Name == null)
			{
				return null;
			}

			return sshEncryption;
		}

		public CipherDescriptor SelectEncryptionServerToClient(KeyExchangeInitPacket other)
		{
			string commonEncryptionAlgorithm = SelectCommonAlgorithm(other.m_encryptionAlgorithmsServerToClient, this.m_encryptionAlgorithmsServerToClient);
			CipherDescriptor sshEncryption = new CipherDescriptor(commonEncryptionAlgorithm, false);
			if (sshEncryption.Name == null)
			{
				return null;
			}

			return sshEncryption;
		}

		/// <summary>
		/// Returns null when there is no common MAC name or when the name is not one
		/// CreateMessageAuthenticationCode recognizes.
		/// </summary>
		public SshMacDescriptor SelectMacClientToServer(KeyExchangeInitPacket other)
		{
			string commonAuthenticationCodeAlgorithm = SelectCommonAlgorithm(other.m_macAlgorithmsClientToServer, this.m_macAlgorithmsClientToServer);
			SshMacDescriptor sshMessageAuthenticationCode = CreateMessageAuthenticationCode(commonAuthenticationCodeAlgorithm);
			return sshMessageAuthenticationCode;
		}

		public SshMacDescriptor SelectMacServerToClient(KeyExchangeInitPacket other)
		{
			string commonAuthenticationCodeAlgorithm = SelectCommonAlgorithm(other.m_macAlgorithmsServerToClient, this.m_macAlgorithmsServerToClient);
			SshMacDescriptor sshMessageAuthenticationCode = CreateMessageAuthenticationCode(commonAuthenticationCodeAlgorithm);
			return sshMessageAuthenticationCode;
		}

		/// <summary>
		/// Returns the zlib name to use, or null. A null result covers both a negotiated "none" and
		/// no common name.
		/// </summary>
		public string SelectCompressionClientToServer(KeyExchangeInitPacket other)
		{
			string commonCompressionAlgorithm = SelectCommonAlgorithm(other.m_compressionAlgorithmsClientToServer, this.m_compressionAlgorithmsClientToServer);
			return CreateCompression(commonCompressionAlgorithm);
		}

		public string SelectCompressionServerToClient(KeyExchangeInitPacket other)
		{
			string commonCompressionAlgorithm = SelectCommonAlgorithm(other.m_compressionAlgorithmsServerToClient, this.m_compressionAlgorithmsServerToClient);
			return CreateCompression(commonCompressionAlgorithm);
		}

		/// <summary>
		/// Only the two zlib names pass through. "none", null and any other name all map to null.
		/// </summary>
		private static string CreateCompression(string commonCompressionAlgorithm)
		{
			switch (commonCompressionAlgorithm)
			{
				case "zlib":
				case "zlib@openssh.com":
					return commonCompressionAlgorithm;
				default:
					return null;
			}
		}

		/// <summary>
		/// The fourth argument equals the hash's full output size. The fifth is that same size for
		/// full-length variants and 12 (96 bits) for the -96 variants.
		/// </summary>
		private static SshMacDescriptor CreateMessageAuthenticationCode(string commonAuthenticationCodeAlgorithm)
		{
			switch (commonAuthenticationCodeAlgorithm)
			{
				case "hmac-md5":
					return new SshMacDescriptor(commonAuthenticationCodeAlgorithm, HashingAlgorithmId.Md5, SshMacAlgorithm.MD5, 16, 16);
				case "hmac-md5-96":
					return new SshMacDescriptor(commonAuthenticationCodeAlgorithm, HashingAlgorithmId.Md5, SshMacAlgorithm.MD5, 16, 12);
				case "hmac-sha1":
					return new SshMacDescriptor(commonAuthenticationCodeAlgorithm, HashingAlgorithmId.Sha1, SshMacAlgorithm.SHA1, 20, 20);
				case "hmac-sha1-96":
					return new SshMacDescriptor(commonAuthenticationCodeAlgorithm, HashingAlgorithmId.Sha1, SshMacAlgorithm.SHA1, 20, 12);
				case "hmac-sha2-256":
					return new SshMacDescriptor(commonAuthenticationCodeAlgorithm, HashingAlgorithmId.Sha256, SshMacAlgorithm.SHA256, 32, 32);
				case "hmac-sha2-512":
					return new SshMacDescriptor(commonAuthenticationCodeAlgorithm, HashingAlgorithmId.Sha512, SshMacAlgorithm.SHA512, 64, 64);
				default:
					return null;
			}
		}

		/// <summary>
		/// Must write fields in the same order the parsing constructor reads them, since another
		/// KeyExchangeInitPacket parses this output.
		/// </summary>
		public override void Write(PacketStream stream)
		{
			WriteTo(stream, KexInitMessageType);

			WriteTo(stream, m_cookie, true);

			WriteTo(stream, m_keyExchangeAlgorithms);
			WriteTo(stream, m_hostKeyAlgorithms);

			WriteTo(stream, m_encryptionAlgorithmsClientToServer);
			WriteTo(stream, m_encryptionAlgorithmsServerToClient);

			WriteTo(stream, m_macAlgorithmsClientToServer);
			WriteTo(stream, m_macAlgorithmsServerToClient);

			WriteTo(stream, m_compressionAlgorithmsClientToServer);
			WriteTo(stream, m_compressionAlgorithmsServerToClient);

			WriteTo(stream, m_languagesClientToServer);
			WriteTo(stream, m_languagesServerToClient);

			// A locally built packet always writes false here, because nothing in this class sets
			// the flag after construction.
			WriteTo(stream, m_firstKeyExchangePacketFollows);

			// Writes the trailing 32-bit field as zero. The parsing constructor reads this field
			// and discards it.
			WriteTo(stream, (UInt32)0);
		}

		/// <summary>
		/// Keeps a name only when the flag paired with it in `values` overlaps the enabled flags,
		/// comparing both as Int64 bit masks. `names` and `values` must be the same length,
		/// otherwise ArgumentException lists the names.
		/// </summary>
		private static string[] GetAlgorithmNames(System.Enum enabledAlgorithms, string[] names, System.Enum[] values, string[] orderedNames = null, string[] excludedNames = null)
		{
			if (names.Length != values.Length)
			{
				throw new ArgumentException(string.Format("Array length mismatch ({0}).", string.Join(",", names)));
			}

			// Without an ordering list, `names` itself sets the order. The two arrays then being
			// the same reference is what the test inside the loop checks.
			if (orderedNames == null)
			{
				orderedNames = names;
			}

			List<string> result = new List<string>();
			for (int i = 0; i < orderedNames.Length; i++)
			{
				string name;
				int index;
				// The reference test selects the exclusion-list path. That path checks names
				// against excludedNames and does not remove duplicates.
				if (orderedNames == names)
				{
					index = i;
					name = names[index];
					if (excludedNames != null && Array.IndexOf(excludedNames, name) >= 0)
					{
						continue;
					}
				}
				else
				{
					name = orderedNames[i];
					index = Array.IndexOf(names, name);
					// On the ordering-list path, names outside `names` and repeats are skipped.
					// For example, orderedNames {"aes128-ctr","x","aes128-ctr"} can yield only
					// "aes128-ctr", and only once.
					if (index < 0 || result.Contains(name))
					{
						continue;
					}
				}

				// The flag for the matched index is ANDed with the enabled mask. A nonzero result
				// means at least one bit is shared, so the name is added.
				if ((Convert.ToInt64(values[index], CultureInfo.InvariantCulture) & Convert.ToInt64(enabledAlgorithms, CultureInfo.InvariantCulture)) != 0)
				{
					result.Add(name);
				}
			}

			return result.ToArray();
		}
	}
}
