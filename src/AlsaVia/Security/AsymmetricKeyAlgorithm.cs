using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>Signs and verifies hashes with an RSA (PKCS#1 v1.5) or DSA key; .NET does the work.</summary>
	public partial class AsymmetricKeyAlgorithm : IDisposable
	{
		private AsymmetricAlgorithm algorithm;

		// False when the algorithm belongs to the caller and is not disposed here.
		private bool ownsAlgorithm;

		public AsymmetricKeyAlgorithm()
		{
		}

		public static AsymmetricKeyAlgorithm CreateFrom(AsymmetricAlgorithm algorithm, bool ownsAlgorithm)
		{
			if (algorithm == null)
			{
				throw new ArgumentNullException("algorithm");
			}
			if (!(algorithm is RSA) && !(algorithm is DSA))
			{
				throw new CryptographicException("Unsupported key algorithm.");
			}
			AsymmetricKeyAlgorithm result = new AsymmetricKeyAlgorithm();
			result.algorithm = algorithm;
			result.ownsAlgorithm = ownsAlgorithm;
			return result;
		}

		public void ImportKey(PublicKeyInfo publicKey)
		{
			this.SetAlgorithm(publicKey.CreateAlgorithm());
		}

		public void ImportKey(PrivateKeyInfo privateKey)
		{
			this.SetAlgorithm(privateKey.CreateAlgorithm());
		}

		private void SetAlgorithm(AsymmetricAlgorithm value)
		{
			this.Dispose();
			this.algorithm = value;
			this.ownsAlgorithm = true;
		}

		private static HashAlgorithmName GetHashName(SignatureHashAlgorithm hash)
		{
			switch (hash)
			{
				case SignatureHashAlgorithm.Md5: return HashAlgorithmName.MD5;
				case SignatureHashAlgorithm.Sha1: return HashAlgorithmName.SHA1;
				case SignatureHashAlgorithm.Sha256: return HashAlgorithmName.SHA256;
				case SignatureHashAlgorithm.Sha384: return HashAlgorithmName.SHA384;
				case SignatureHashAlgorithm.Sha512: return HashAlgorithmName.SHA512;
			}
			throw new CryptographicException("Unsupported hash algorithm.");
		}

		public byte[] SignHash(byte[] hash, SignatureHashAlgorithm hashAlgorithm)
		{
			RSA rsa = this.algorithm as RSA;
			if (rsa != null)
			{
				return rsa.SignHash(hash, GetHashName(hashAlgorithm), RSASignaturePadding.Pkcs1);
			}
			return this.GetDsa().CreateSignature(hash, DSASignatureFormat.Rfc3279DerSequence);
		}

		public bool VerifyHash(byte[] hash, SignatureHashAlgorithm hashAlgorithm, byte[] signature)
		{
			RSA rsa = this.algorithm as RSA;
			if (rsa != null)
			{
				return rsa.VerifyHash(hash, signature, GetHashName(hashAlgorithm), RSASignaturePadding.Pkcs1);
			}
			return this.GetDsa().VerifySignature(hash, signature, DSASignatureFormat.Rfc3279DerSequence);
		}

		private DSA GetDsa()
		{
			DSA dsa = this.algorithm as DSA;
			if (dsa == null)
			{
				throw new InvalidOperationException("No key has been loaded.");
			}
			return dsa;
		}

		public void Dispose()
		{
			if (this.algorithm != null && this.ownsAlgorithm)
			{
				this.algorithm.Dispose();
			}
			this.algorithm = null;
		}
	}
}
