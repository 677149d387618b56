// Stands in, in the net48 build only, for the cryptography members of .NET (Core) that .NET
// Framework 4.8 lacks and the library calls: one-shot hashing, random bytes, PBKDF2, ECB/CBC
// one-shot transforms, PEM/PKCS#8/SubjectPublicKeyInfo key import (over BouncyCastle), DSA
// signature format, BigInteger byte conversions, certificate serial/key-identifier bytes and
// host name matching. Each does the real work with what .NET Framework has.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Numerics;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace System.Security.Cryptography
{
	/// <summary>The signature encodings of .NET (Core); .NET Framework's DSA signs as IEEE P1363 (r || s).</summary>
	internal enum DSASignatureFormat
	{
		IeeeP1363FixedFieldConcatenation,
		Rfc3279DerSequence
	}

	internal static class CryptographicOperations
	{
		public static bool FixedTimeEquals(ReadOnlySpan<byte> left, ReadOnlySpan<byte> right)
		{
			if (left.Length != right.Length)
				return false;
			int diff = 0;
			for (int i = 0; i < left.Length; i++)
				diff |= left[i] ^ right[i];
			return diff == 0;
		}
	}
}

// Extension containers stand in the global namespace, which every caller sees.
internal static class Net48Md5Extensions
{
	extension(MD5)
	{
		public static byte[] HashData(byte[] source)
		{
			using (MD5 md5 = MD5.Create())
				return md5.ComputeHash(source);
		}
	}
}

internal static class Net48CryptographyExtensions
{
	extension(RandomNumberGenerator)
	{
		public static byte[] GetBytes(int count)
		{
			byte[] data = new byte[count];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(data);
			return data;
		}

		public static void Fill(Span<byte> data)
		{
			RandomNumberGenerator.GetBytes(data.Length).CopyTo(data);
		}
	}

	extension(SHA256)
	{
		public static byte[] HashData(byte[] source)
		{
			using (SHA256 sha = SHA256.Create())
				return sha.ComputeHash(source);
		}
	}

	extension(Rfc2898DeriveBytes)
	{
		public static byte[] Pbkdf2(string password, byte[] salt, int iterations, HashAlgorithmName hashAlgorithm, int outputLength)
		{
			using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, iterations, hashAlgorithm))
				return kdf.GetBytes(outputLength);
		}
	}

	public static void EncryptEcb(this SymmetricAlgorithm algorithm, ReadOnlySpan<byte> plaintext, Span<byte> destination, PaddingMode paddingMode)
	{
		Transform(algorithm, CipherMode.ECB, null, paddingMode, true, plaintext.ToArray()).CopyTo(destination);
	}

	public static void DecryptEcb(this SymmetricAlgorithm algorithm, ReadOnlySpan<byte> ciphertext, Span<byte> destination, PaddingMode paddingMode)
	{
		Transform(algorithm, CipherMode.ECB, null, paddingMode, false, ciphertext.ToArray()).CopyTo(destination);
	}

	public static byte[] EncryptCbc(this SymmetricAlgorithm algorithm, byte[] plaintext, byte[] iv, PaddingMode paddingMode)
	{
		return Transform(algorithm, CipherMode.CBC, iv, paddingMode, true, plaintext);
	}

	public static byte[] DecryptCbc(this SymmetricAlgorithm algorithm, byte[] ciphertext, byte[] iv, PaddingMode paddingMode)
	{
		return Transform(algorithm, CipherMode.CBC, iv, paddingMode, false, ciphertext);
	}

	// The one-shot methods leave the algorithm's Mode and Padding as they were.
	private static byte[] Transform(SymmetricAlgorithm algorithm, CipherMode mode, byte[] iv, PaddingMode padding, bool encrypt, byte[] data)
	{
		CipherMode oldMode = algorithm.Mode;
		PaddingMode oldPadding = algorithm.Padding;
		try
		{
			algorithm.Mode = mode;
			algorithm.Padding = padding;
			byte[] vector = iv ?? new byte[algorithm.BlockSize / 8];
			using (ICryptoTransform transform = encrypt ? algorithm.CreateEncryptor(algorithm.Key, vector) : algorithm.CreateDecryptor(algorithm.Key, vector))
				return transform.TransformFinalBlock(data, 0, data.Length);
		}
		finally
		{
			algorithm.Mode = oldMode;
			algorithm.Padding = oldPadding;
		}
	}

	// .NET Framework's DSA signs and verifies IEEE P1363 (r || s); the DER sequence is converted.
	public static byte[] CreateSignature(this DSA dsa, byte[] hash, DSASignatureFormat signatureFormat)
	{
		return ToFormat(dsa.CreateSignature(hash), signatureFormat);
	}

	public static bool VerifySignature(this DSA dsa, byte[] hash, byte[] signature, DSASignatureFormat signatureFormat)
	{
		return dsa.VerifySignature(hash, FromFormat(dsa, signature, signatureFormat));
	}

	public static byte[] SignData(this DSA dsa, byte[] data, HashAlgorithmName hashAlgorithm, DSASignatureFormat signatureFormat)
	{
		return ToFormat(dsa.SignData(data, hashAlgorithm), signatureFormat);
	}

	public static bool VerifyData(this DSA dsa, byte[] data, byte[] signature, HashAlgorithmName hashAlgorithm, DSASignatureFormat signatureFormat)
	{
		return dsa.VerifyData(data, FromFormat(dsa, signature, signatureFormat), hashAlgorithm);
	}

	private static byte[] ToFormat(byte[] p1363, DSASignatureFormat format)
	{
		if (format == DSASignatureFormat.IeeeP1363FixedFieldConcatenation)
			return p1363;
		int half = p1363.Length / 2;
		return new Org.BouncyCastle.Asn1.DerSequence(
			new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, p1363, 0, half)),
			new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, p1363, half, half))).GetDerEncoded();
	}

	private static byte[] FromFormat(DSA dsa, byte[] signature, DSASignatureFormat format)
	{
		if (format == DSASignatureFormat.IeeeP1363FixedFieldConcatenation)
			return signature;
		int half = dsa.ExportParameters(false).Q.Length;
		Org.BouncyCastle.Asn1.Asn1Sequence sequence = Org.BouncyCastle.Asn1.Asn1Sequence.GetInstance(signature);
		byte[] result = new byte[half * 2];
		for (int i = 0; i < 2; i++)
		{
			byte[] value = Org.BouncyCastle.Asn1.DerInteger.GetInstance(sequence[i]).Value.ToByteArrayUnsigned();
			if (value.Length > half)
				throw new CryptographicException("The signature does not fit the key.");
			Buffer.BlockCopy(value, 0, result, half * (i + 1) - value.Length, value.Length);
		}
		return result;
	}

	// PEM, PKCS#8 and SubjectPublicKeyInfo import: BouncyCastle reads the encodings, .NET keeps the key.
	public static void ImportFromPem(this AsymmetricAlgorithm key, string pem)
	{
		ImportFromEncryptedPem(key, pem, null);
	}

	public static void ImportFromEncryptedPem(this AsymmetricAlgorithm key, string pem, string password)
	{
		object read;
		try
		{
			using (System.IO.StringReader reader = new System.IO.StringReader(pem))
				read = new Org.BouncyCastle.OpenSsl.PemReader(reader, password == null ? null : new PemPassword(password)).ReadObject();
		}
		catch (Exception e) when (!(e is ArgumentException))
		{
			throw new CryptographicException(e.Message, e);
		}
		AsymmetricCipherKeyPair pair = read as AsymmetricCipherKeyPair;
		ImportParameters(key, pair != null ? pair.Private : read as AsymmetricKeyParameter);
	}

	public static void ImportPkcs8PrivateKey(this AsymmetricAlgorithm key, byte[] source, out int bytesRead)
	{
		ImportParameters(key, PrivateKeyFactory.CreateKey(source));
		bytesRead = source.Length;
	}

	public static void ImportSubjectPublicKeyInfo(this AsymmetricAlgorithm key, byte[] source, out int bytesRead)
	{
		ImportParameters(key, PublicKeyFactory.CreateKey(source));
		bytesRead = source.Length;
	}

	public static byte[] ExportRSAPublicKey(this RSA rsa)
	{
		RSAParameters p = rsa.ExportParameters(false);
		return new Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure(
			new Org.BouncyCastle.Math.BigInteger(1, p.Modulus), new Org.BouncyCastle.Math.BigInteger(1, p.Exponent)).GetDerEncoded();
	}

	public static void ImportRSAPublicKey(this RSA rsa, byte[] source, out int bytesRead)
	{
		Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure s = Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure.GetInstance(source);
		rsa.ImportParameters(new RSAParameters { Modulus = s.Modulus.ToByteArrayUnsigned(), Exponent = s.PublicExponent.ToByteArrayUnsigned() });
		bytesRead = source.Length;
	}

	// Refuses a key of the other algorithm with ArgumentException, as .NET does.
	private static void ImportParameters(AsymmetricAlgorithm key, AsymmetricKeyParameter parameters)
	{
		if (key is RSA && parameters is RsaKeyParameters)
		{
			((RSA)key).ImportParameters(parameters.IsPrivate
				? DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)parameters)
				: DotNetUtilities.ToRSAParameters((RsaKeyParameters)parameters));
		}
		else if (key is DSA && parameters is DsaKeyParameters)
		{
			DsaKeyParameters dsaKey = (DsaKeyParameters)parameters;
			DsaParameters g = dsaKey.Parameters;
			DSAParameters p = new DSAParameters { P = g.P.ToByteArrayUnsigned(), Q = g.Q.ToByteArrayUnsigned(), G = g.G.ToByteArrayUnsigned() };
			if (dsaKey is DsaPrivateKeyParameters)
			{
				DsaPrivateKeyParameters priv = (DsaPrivateKeyParameters)dsaKey;
				p.X = Pad(priv.X.ToByteArrayUnsigned(), p.Q.Length);
				p.Y = Pad(g.G.ModPow(priv.X, g.P).ToByteArrayUnsigned(), p.P.Length);
			}
			else
				p.Y = Pad(((DsaPublicKeyParameters)dsaKey).Y.ToByteArrayUnsigned(), p.P.Length);
			((DSA)key).ImportParameters(p);
		}
		else
			throw new ArgumentException("The key is not of the expected algorithm.");
	}

	private static byte[] Pad(byte[] value, int length)
	{
		if (value.Length >= length)
			return value;
		byte[] padded = new byte[length];
		Buffer.BlockCopy(value, 0, padded, length - value.Length, value.Length);
		return padded;
	}

	private sealed class PemPassword : Org.BouncyCastle.OpenSsl.IPasswordFinder
	{
		private readonly string password;
		public PemPassword(string password) { this.password = password; }
		public char[] GetPassword() { return password.ToCharArray(); }
	}
}

internal static class Net48BigIntegerExtensions
{
	public static byte[] ToByteArray(this BigInteger value, bool isUnsigned, bool isBigEndian)
	{
		if (isUnsigned && value.Sign < 0)
			throw new OverflowException("Negative values do not have an unsigned representation.");
		byte[] bytes = value.ToByteArray();
		int length = bytes.Length;
		if (isUnsigned && length > 1 && bytes[length - 1] == 0)
			length--;
		byte[] result = new byte[length];
		Array.Copy(bytes, result, length);
		if (isBigEndian)
			Array.Reverse(result);
		return result;
	}

	public static int GetByteCount(this BigInteger value, bool isUnsigned)
	{
		return value.ToByteArray(isUnsigned, false).Length;
	}

	public static long GetBitLength(this BigInteger value)
	{
		byte[] bytes = (value.Sign < 0 ? -value - 1 : value).ToByteArray(true, true);
		if (bytes.Length == 1 && bytes[0] == 0)
			return 0;
		int bits = 0;
		for (int b = bytes[0]; b != 0; b >>= 1)
			bits++;
		return (bytes.Length - 1) * 8L + bits;
	}
}

internal static class Net48CertificateExtensions
{
	extension(X509Certificate certificate)
	{
		/// <summary>The serial number as in the certificate (big-endian).</summary>
		public ReadOnlyMemory<byte> SerialNumberBytes
		{
			get
			{
				byte[] serial = certificate.GetSerialNumber();
				Array.Reverse(serial);
				return serial;
			}
		}
	}

	extension(X509SubjectKeyIdentifierExtension extension)
	{
		public ReadOnlyMemory<byte> SubjectKeyIdentifierBytes
		{
			get
			{
				string hex = extension.SubjectKeyIdentifier;
				byte[] bytes = new byte[hex.Length / 2];
				for (int i = 0; i < bytes.Length; i++)
					bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
				return bytes;
			}
		}
	}

	/// <summary>RFC 6125 matching: the DNS names of the subject alternative names, else the
	/// common name; a wildcard stands for one whole left-most label.</summary>
	public static bool MatchesHostname(this X509Certificate2 certificate, string hostname)
	{
		List<string> names = new List<string>();
		foreach (X509Extension extension in certificate.Extensions)
		{
			if (extension.Oid.Value != "2.5.29.17")
				continue;
			System.Formats.Asn1.AsnReader sequence = new System.Formats.Asn1.AsnReader(extension.RawData, System.Formats.Asn1.AsnEncodingRules.DER).ReadSequence();
			System.Formats.Asn1.Asn1Tag dnsName = new System.Formats.Asn1.Asn1Tag(System.Formats.Asn1.TagClass.ContextSpecific, 2);
			while (sequence.HasData)
			{
				if (sequence.PeekTag().HasSameClassAndValue(dnsName))
					names.Add(sequence.ReadCharacterString(System.Formats.Asn1.UniversalTagNumber.IA5String, dnsName));
				else
					sequence.ReadEncodedValue();
			}
		}
		if (names.Count == 0)
			names.Add(certificate.GetNameInfo(X509NameType.SimpleName, false));
		string host = hostname.TrimEnd('.');
		foreach (string name in names)
		{
			if (string.IsNullOrEmpty(name))
				continue;
			if (string.Equals(name, host, StringComparison.OrdinalIgnoreCase))
				return true;
			int dot = host.IndexOf('.');
			if (name.StartsWith("*.", StringComparison.Ordinal) && dot > 0 && string.Equals(name.Substring(1), host.Substring(dot), StringComparison.OrdinalIgnoreCase))
				return true;
		}
		return false;
	}
}
