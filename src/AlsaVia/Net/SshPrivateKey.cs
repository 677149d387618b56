using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.Security;
using global::FileSystem;

namespace AlsaVia.Net
{
	/// <summary>
	/// An SSH private key (RSA or DSA), loaded from a PEM file (PKCS#1, PKCS#8, encrypted PKCS#8) or
	/// generated; signs in the SSH signature format ("ssh-rsa"/"ssh-dss" followed by the signature).
	/// .NET does the key work.
	/// </summary>
	public class SshPrivateKey
	{
		private readonly AsymmetricAlgorithm key;
		private readonly SysCertificate certificate;

		private SshPrivateKey(AsymmetricAlgorithm key)
		{
			if (!(key is RSA) && !(key is DSA))
				throw new NotSupportedException("Only RSA and DSA keys are supported.");
			this.key = key;
		}

		/// <summary>Loads a PEM key file; the password is needed for an encrypted key only.</summary>
		public SshPrivateKey(string path, string password) : this(Load(File.ReadAllText(path), password))
		{
		}

		/// <summary>Loads a PEM key; the password is needed for an encrypted key only.</summary>
		public SshPrivateKey(Stream stream, string password) : this(Load(new StreamReader(stream).ReadToEnd(), password))
		{
		}

		/// <summary>A certificate with its private key (RSA or DSA), used as an X.509 host key.</summary>
		public SshPrivateKey(SysCertificate certificate) : this((AsymmetricAlgorithm)certificate.GetRSAPrivateKey() ?? certificate.GetDSAPrivateKey())
		{
			this.certificate = certificate;
		}

		private static AsymmetricAlgorithm Load(string pem, string password)
		{
			AsymmetricAlgorithm result = pem.Contains("DSA PRIVATE KEY") ? DSA.Create() : RSA.Create();
			try
			{
				if (pem.Contains("ENCRYPTED PRIVATE KEY"))
					result.ImportFromEncryptedPem(pem, password);
				else
					result.ImportFromPem(pem);
			}
			catch (ArgumentException)
			{
				// A PKCS#8 file does not name its algorithm in the label, so DSA is tried second.
				if (!(result is RSA))
					throw;
				result = DSA.Create();
				if (pem.Contains("ENCRYPTED PRIVATE KEY"))
					result.ImportFromEncryptedPem(pem, password);
				else
					result.ImportFromPem(pem);
			}
			return result;
		}

		/// <summary>Generates a new key: RSA (e.g. 2048 bits) or DSS (1024 bits).</summary>
		public static SshPrivateKey Generate(SshHostKeyAlgorithm algorithm, int keySize)
		{
			switch (algorithm)
			{
				case SshHostKeyAlgorithm.RSA:
					return new SshPrivateKey(RSA.Create(keySize));
				case SshHostKeyAlgorithm.DSS:
					return new SshPrivateKey(DSA.Create(keySize));
				default:
					throw new ArgumentOutOfRangeException("algorithm", algorithm, "Only RSA and DSS keys can be generated.");
			}
		}

		public SshHostKeyAlgorithm KeyAlgorithm
		{
			get
			{
				if (certificate != null)
					return SshHostKeyAlgorithm.Certificate;
				return key is RSA ? SshHostKeyAlgorithm.RSA : SshHostKeyAlgorithm.DSS;
			}
		}

		/// <summary>The SSH name of the key type: "ssh-rsa", "ssh-dss", or an X.509 name.</summary>
		public string KeyAlgorithmId
		{
			get
			{
				if (certificate != null)
					return key is RSA ? "x509v3-sign-rsa" : "x509v3-sign-dss";
				return key is RSA ? "ssh-rsa" : "ssh-dss";
			}
		}

		public SysCertificate GetCertificate()
		{
			return certificate;
		}

		/// <summary>The public key blob in SSH wire format (or the certificate for an X.509 key).</summary>
		public byte[] GetPublicKey()
		{
			if (certificate != null)
				return certificate.RawData;
			ByteBuffer buffer = new ByteBuffer();
			RSA rsa = key as RSA;
			if (rsa != null)
			{
				RSAParameters p = rsa.ExportParameters(false);
				buffer.WriteString("ssh-rsa");
				buffer.WriteMpInt(p.Exponent);
				buffer.WriteMpInt(p.Modulus);
			}
			else
			{
				DSAParameters p = ((DSA)key).ExportParameters(false);
				buffer.WriteString("ssh-dss");
				buffer.WriteMpInt(p.P);
				buffer.WriteMpInt(p.Q);
				buffer.WriteMpInt(p.G);
				buffer.WriteMpInt(p.Y);
			}
			return buffer.ToArray();
		}

		/// <summary>Signs data; the result is the SSH signature blob (algorithm name, then signature bytes).</summary>
		public byte[] CreateSignature(byte[] data, SignatureHashAlgorithm hashAlgorithm)
		{
			ByteBuffer buffer = new ByteBuffer();
			RSA rsa = key as RSA;
			if (rsa != null)
			{
				HashAlgorithmName hash = SshPublicKey.GetHashName(hashAlgorithm);
				string name = certificate != null ? "x509v3-sign-rsa" : "ssh-rsa";
				if (hash == HashAlgorithmName.SHA256)
					name += "-sha256@ssh.com";
				buffer.WriteString(name);
				buffer.WriteSizedBytes(rsa.SignData(data, hash, RSASignaturePadding.Pkcs1));
			}
			else
			{
				buffer.WriteString(certificate != null ? "x509v3-sign-dss" : "ssh-dss");
				buffer.WriteSizedBytes(((DSA)key).SignData(data, HashAlgorithmName.SHA1, DSASignatureFormat.IeeeP1363FixedFieldConcatenation));
			}
			return buffer.ToArray();
		}

		/// <summary>The fingerprint of the public key, as OpenSSH shows it ("SHA256:" and unpadded Base64).</summary>
		public string GetFingerprint()
		{
			return SshPublicKey.Fingerprint(GetPublicKey());
		}
	}
}
