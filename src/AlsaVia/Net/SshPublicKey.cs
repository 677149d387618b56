using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.Security;
using global::FileSystem;

namespace AlsaVia.Net
{
	/// <summary>
	/// An SSH public key ("ssh-rsa" or "ssh-dss" blob, or an X.509 certificate) that checks SSH
	/// signatures. .NET does the key work.
	/// </summary>
	public class SshPublicKey
	{
		private readonly byte[] blob;
		private readonly string keyAlgorithmId;
		private readonly AsymmetricAlgorithm key;

		/// <summary>Reads a public key blob in SSH wire format.</summary>
		public SshPublicKey(byte[] blob)
		{
			if (blob == null)
				throw new ArgumentNullException("blob");
			this.blob = (byte[])blob.Clone();
			ByteBuffer buffer = new ByteBuffer(this.blob);
			keyAlgorithmId = buffer.ReadString();
			switch (keyAlgorithmId)
			{
				case "ssh-rsa":
				{
					RSAParameters p = new RSAParameters();
					p.Exponent = Unsigned(buffer.ReadMpInt());
					p.Modulus = Unsigned(buffer.ReadMpInt());
					RSA rsa = RSA.Create();
					rsa.ImportParameters(p);
					key = rsa;
					break;
				}
				case "ssh-dss":
				{
					DSAParameters p = new DSAParameters();
					p.P = Unsigned(buffer.ReadMpInt());
					p.Q = Unsigned(buffer.ReadMpInt());
					p.G = Unsigned(buffer.ReadMpInt());
					p.Y = Unsigned(buffer.ReadMpInt());
					// .NET wants G and Y as long as P.
					p.G = Pad(p.G, p.P.Length);
					p.Y = Pad(p.Y, p.P.Length);
					DSA dsa = DSA.Create();
					dsa.ImportParameters(p);
					key = dsa;
					break;
				}
				default:
					throw new NotSupportedException("Unsupported key algorithm: " + keyAlgorithmId);
			}
		}

		/// <summary>The key of an X.509 certificate (RSA or DSA).</summary>
		public SshPublicKey(SysCertificate certificate)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate");
			blob = certificate.RawData;
			key = (AsymmetricAlgorithm)certificate.GetRSAPublicKey() ?? certificate.GetDSAPublicKey();
			if (key == null)
				throw new NotSupportedException("Only RSA and DSA certificates are supported.");
			keyAlgorithmId = key is RSA ? "x509v3-sign-rsa" : "x509v3-sign-dss";
		}

		private static byte[] Unsigned(byte[] value)
		{
			int i = 0;
			while (i < value.Length - 1 && value[i] == 0)
				i++;
			byte[] result = new byte[value.Length - i];
			Array.Copy(value, i, result, 0, result.Length);
			return result;
		}

		private static byte[] Pad(byte[] value, int length)
		{
			if (value.Length >= length)
				return value;
			byte[] result = new byte[length];
			Array.Copy(value, 0, result, length - value.Length, value.Length);
			return result;
		}

		internal static HashAlgorithmName GetHashName(SignatureHashAlgorithm hashAlgorithm)
		{
			switch (hashAlgorithm)
			{
				case SignatureHashAlgorithm.Md5: return HashAlgorithmName.MD5;
				case SignatureHashAlgorithm.Sha1: return HashAlgorithmName.SHA1;
				case SignatureHashAlgorithm.Sha256: return HashAlgorithmName.SHA256;
				case SignatureHashAlgorithm.Sha384: return HashAlgorithmName.SHA384;
				default: return HashAlgorithmName.SHA512;
			}
		}

		/// <summary>The SSH name of the key type ("ssh-rsa", "ssh-dss", ...).</summary>
		public string KeyAlgorithmId
		{
			get { return keyAlgorithmId; }
		}

		/// <summary>
		/// Checks an SSH signature blob (algorithm name, then signature bytes) over data. The hash
		/// follows the name in the blob ("-sha256@ssh.com" names use SHA-256), else the given hash.
		/// </summary>
		public bool VerifySignature(byte[] data, byte[] signature, SignatureHashAlgorithm hashAlgorithm)
		{
			ByteBuffer buffer = new ByteBuffer(signature);
			string name;
			byte[] value;
			try
			{
				name = buffer.ReadString();
				value = buffer.ReadSizedBytes();
			}
			catch (Exception)
			{
				return false;
			}
			if (name.EndsWith("-sha256@ssh.com", StringComparison.Ordinal))
				hashAlgorithm = SignatureHashAlgorithm.Sha256;
			RSA rsa = key as RSA;
			if (rsa != null)
			{
				if (!name.StartsWith(keyAlgorithmId.StartsWith("x509") ? "x509v3-sign-rsa" : "ssh-rsa", StringComparison.Ordinal))
					return false;
				return rsa.VerifyData(data, value, GetHashName(hashAlgorithm), RSASignaturePadding.Pkcs1);
			}
			if (name != (keyAlgorithmId.StartsWith("x509") ? "x509v3-sign-dss" : "ssh-dss") || value.Length != 40)
				return false;
			return ((DSA)key).VerifyData(data, value, HashAlgorithmName.SHA1, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
		}

		/// <summary>The fingerprint of the key, as OpenSSH shows it ("SHA256:" and unpadded Base64).</summary>
		public string GetFingerprint()
		{
			return Fingerprint(blob);
		}

		internal static string Fingerprint(byte[] blob)
		{
			return "SHA256:" + Convert.ToBase64String(SHA256.HashData(blob)).TrimEnd('=');
		}
	}
}
