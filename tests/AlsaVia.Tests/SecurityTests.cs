#pragma warning disable SYSLIB0021 // SHA1Managed: Pkcs12KeyGenerator takes a HashAlgorithm type it can create
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.Security;
using Xunit;

namespace AlsaVia.Tests
{
	// Part 014 (security). No host: Debian's openssl command makes and checks the other side.
	public class SecurityTests
	{
		private static string Openssl(string arguments, string dir)
		{
			var info = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
			using var p = Process.Start(info);
			string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
			p.WaitForExit();
			Assert.True(p.ExitCode == 0, "openssl " + arguments + ": " + output);
			return output;
		}

		private static string TempDir()
		{
			return Directory.CreateTempSubdirectory("alsavia-sec").FullName;
		}

		private static DistinguishedName Name(string name)
		{
			return new DistinguishedName(new X500DistinguishedName(name).RawData);
		}

		[Fact]
		public void CertificationRequest_SignReadBack_OpensslVerifies()
		{
			using RSA rsa = RSA.Create(2048);
			DistinguishedName subject = Name("CN=alsavia.test, O=AlsaVia");
			var request = new SysCertificationRequest(subject, new PublicKeyInfo(rsa.ExportParameters(false)));
			request.Sign(rsa, SignatureHashAlgorithm.Sha256);
			byte[] der = request.Encode();

			var back = new SysCertificationRequest(der);
			Assert.True(back.Validate(subject));
			Assert.False(back.Validate(Name("CN=other.test")));
			Assert.Null(back.GetAlternativeHostnames());

			// The signature BIT STRING (03 82 01 01 00 + 256 bytes, last) in BER constructed form of two segments validates too.
			int at = der.Length - 261;
			byte[] ber = [.. der[..at], 0x23, 0x82, 0x01, 0x08, 0x03, 0x81, 0x81, 0x00, .. der[(at + 5)..(at + 133)], 0x03, 0x81, 0x81, 0x00, .. der[(at + 133)..]];
			int length = (der[2] << 8 | der[3]) + 7;
			ber[2] = (byte)(length >> 8);
			ber[3] = (byte)length;
			Assert.True(new SysCertificationRequest(ber).Validate(subject));

			string dir = TempDir();
			File.WriteAllBytes(Path.Combine(dir, "req.der"), der);
			string output = Openssl("req -inform DER -in req.der -verify -noout -subject", dir);
			Assert.Contains("verify OK", output);
			Assert.Contains("alsavia.test", output);
		}

		[Fact]
		public void CertificationRequest_HasVersion0()
		{
			using RSA rsa = RSA.Create(2048);
			var request = new SysCertificationRequest(Name("CN=version.test"), new PublicKeyInfo(rsa.ExportParameters(false)));
			request.Sign(rsa, SignatureHashAlgorithm.Sha256);
			string dir = TempDir();
			File.WriteAllBytes(Path.Combine(dir, "req.der"), request.Encode());
			Assert.Contains("Version: 1 (0x0)", Openssl("req -inform DER -in req.der -noout -text", dir));
		}

		[Fact]
		public void CertificationRequest_FromOpensslPem_ValidatesAndGivesHostnames()
		{
			string dir = TempDir();
			Openssl("req -new -newkey rsa:2048 -nodes -keyout key.pem -out req.pem -subj /CN=host.test -addext subjectAltName=DNS:a.test,DNS:b.test,IP:127.0.0.1", dir);
			var request = new SysCertificationRequest(File.ReadAllBytes(Path.Combine(dir, "req.pem")));
			Assert.True(request.Validate());
			Assert.Equal(new[] { "a.test", "b.test" }, request.GetAlternativeHostnames());

			// One byte of the signed request info changed: the signature no longer holds.
			byte[] der = request.Encode();
			int at = Array.IndexOf(der, (byte)'h', 20);
			der[at] = (byte)'x';
			Assert.False(new SysCertificationRequest(der).Validate());
		}

		[Fact]
		public void SignedPublicKeyAndChallenge_FromOpenssl_Verifies()
		{
			string dir = TempDir();
			Openssl("genrsa -out key.pem 2048", dir);
			string spkac = Openssl("spkac -key key.pem -challenge hello -digest sha256", dir).Trim();
			byte[] der = Convert.FromBase64String(spkac.Substring(spkac.IndexOf('=') + 1));

			var signed = new SignedPublicKeyAndChallenge(der);
			Assert.True(signed.Validate("hello"));
			Assert.False(signed.Validate("Hello"));
			Assert.Equal(KeyAlgorithm.RSA, signed.PublicKey.GetKeyAlgorithm());
		}

		[Fact]
		public void Pkcs12KeyGenerator_DerivesAsRfc7292AppendixB()
		{
			// Known PKCS#12 (RFC 7292 appendix B) vectors: SHA-1, password "queeg", 1000 iterations.
			byte[] salt = Convert.FromHexString("05DEC959ACFF72F7");
			var key = new Pkcs12KeyGenerator(typeof(SHA1Managed), "queeg", salt, 1000, Pkcs12KeyGenerator.KeyMaterial);
			Assert.Equal("ED2034E36328830FF09DF1E1A07DD357185DAC0D4F9EB3D4", Convert.ToHexString(key.GetBytes(24)));
			var iv = new Pkcs12KeyGenerator(typeof(SHA1Managed), "queeg", salt, 1000, Pkcs12KeyGenerator.IVMaterial);
			Assert.Equal("11DEDAD7758D4860", Convert.ToHexString(iv.GetBytes(8)));

			// Taken in pieces across a block boundary, the bytes are the same.
			var pieces = new Pkcs12KeyGenerator(typeof(SHA1Managed), "smeg", Convert.FromHexString("0A58CF64530D823F"), 1, 1);
			Assert.Equal("8AAAE6297B6CB04642AB5B077851284EB7128F1A2A7FBCA3",
				Convert.ToHexString(pieces.GetBytes(7)) + Convert.ToHexString(pieces.GetBytes(17)));
		}

		private static X509Certificate2 Issue(string name, X509Certificate2 issuer, RSA key, bool ca, int days)
		{
			var request = new CertificateRequest(name, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			request.CertificateExtensions.Add(new X509BasicConstraintsExtension(ca, false, 0, true));
			request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
			DateTimeOffset now = DateTimeOffset.UtcNow;
			if (issuer == null)
				return request.CreateSelfSigned(now.AddDays(-10), now.AddDays(days));
			return request.Create(issuer, now.AddDays(days < 0 ? -5 : -1), now.AddDays(days), Guid.NewGuid().ToByteArray()[..8]).CopyWithPrivateKey(key);
		}

		[Fact]
		public void CertificateSearch_FindsIssuerChainInStore_AndValidates()
		{
			using RSA k1 = RSA.Create(2048), k2 = RSA.Create(2048), k3 = RSA.Create(2048);
			X509Certificate2 root = Issue("CN=AlsaVia Test Root", null, k1, true, 30);
			X509Certificate2 inter = Issue("CN=AlsaVia Test CA", root, k2, true, 20);
			X509Certificate2 leaf = Issue("CN=leaf.test", inter, k3, false, 10);
			var store = new SysCertificateStore();
			foreach (X509Certificate2 c in new[] { leaf, root, inter })
				store.Add(new SysCertificate(c.RawData));

			var byIssuer = new SubjectIdentifier(Name(inter.Subject), leaf.SerialNumberBytes.ToArray());
			SysCertificateChain chain = SysCertificateSearch.Default.Find(byIssuer, store);
			Assert.Equal(3, chain.Count);
			Assert.Equal(inter.Subject, chain[1].GetSubject().ToString());
			Assert.Equal(root.Subject, chain[2].GetSubject().ToString());

			byte[] ski = new SysCertificate(leaf.RawData).GetSubjectKeyIdentifier();
			Assert.Equal(3, SysCertificateSearch.CreateFinder(chain).Find(new SubjectIdentifier(ski), null).Count);

			// Signatures and times hold; only the test root is not trusted by this machine.
			SysCertValidationResult result = chain.Validate();
			Assert.False(result.Valid);
			Assert.Equal(SysCertValidationStatus.UntrustedRoot, result.Status);
		}

		[Fact]
		public void CertificateSearch_UnknownSerialAndExpiredCertificate()
		{
			using RSA k1 = RSA.Create(2048), k2 = RSA.Create(2048);
			X509Certificate2 root = Issue("CN=AlsaVia Test Root", null, k1, true, 30);
			X509Certificate2 expired = Issue("CN=old.test", root, k2, false, -2);
			var store = new SysCertificateStore();
			store.Add(new SysCertificate(root.RawData));
			store.Add(new SysCertificate(expired.RawData));

			Assert.Null(SysCertificateSearch.Default.Find(new SubjectIdentifier(Name(root.Subject), new byte[] { 1, 2, 3 }), store));
			SysCertificateChain chain = SysCertificateSearch.Default.Find(new SubjectIdentifier(Name(root.Subject), expired.SerialNumberBytes.ToArray()), store);
			Assert.True(chain.Validate().Status.HasFlag(SysCertValidationStatus.TimeNotValid));
		}

		[Fact]
		public void EnvelopedData_EncryptDecrypt_OpensslReadsIt()
		{
			using RSA key = RSA.Create(2048);
			X509Certificate2 cert = Issue("CN=recipient.test", null, key, false, 30);
			string dir = TempDir();
			File.WriteAllText(Path.Combine(dir, "cert.pem"), cert.ExportCertificatePem());
			File.WriteAllText(Path.Combine(dir, "key.pem"), key.ExportPkcs8PrivateKeyPem());
			byte[] content = System.Text.Encoding.UTF8.GetBytes("enveloped for recipient.test");

			var envelope = new EnvelopedData(new EnvelopedContentInfo(content));
			envelope.Recipients.Add(new KeyTransRecipientInfo(new SysCertificate(cert)));
			File.WriteAllBytes(Path.Combine(dir, "env.der"), envelope.Encode());
			Openssl("cms -decrypt -inform DER -in env.der -recip cert.pem -inkey key.pem -out plain.bin", dir);
			Assert.Equal(content, File.ReadAllBytes(Path.Combine(dir, "plain.bin")));

			var store = new SysCertificateStore();
			store.Add(new SysCertificate(cert));
			var back = new EnvelopedData(File.ReadAllBytes(Path.Combine(dir, "env.der")));
			back.Decrypt(store);
			Assert.Equal(content, back.ContentInfo.Content);

			// What openssl encrypts (3DES; streamed: BER with indefinite lengths and segmented content) the library decrypts too.
			Openssl("cms -encrypt -binary -des3 -stream -outform DER -in plain.bin -out ossl.der cert.pem", dir);
			var fromOpenssl = new EnvelopedData(File.ReadAllBytes(Path.Combine(dir, "ossl.der")));
			fromOpenssl.Decrypt(store);
			Assert.Equal(content, fromOpenssl.ContentInfo.Content);

			// Without the recipient's certificate and key nothing decrypts.
			Assert.ThrowsAny<CryptographicException>(() => new EnvelopedData(File.ReadAllBytes(Path.Combine(dir, "ossl.der"))).Decrypt(new SysCertificateStore()));
		}

		[Theory]
		[InlineData("3082")]                 // length bytes missing
		[InlineData("300A020101")]           // length longer than the data
		[InlineData("3003020101FF")]         // data after the end
		[InlineData("3003310100")]           // a SET where the request info SEQUENCE stands
		[InlineData("30800201010000")]       // indefinite form closed too early for the parts
		public void MalformedDer_EndsInCryptographicException(string hex)
		{
			Assert.ThrowsAny<CryptographicException>(() => new SysCertificationRequest(Convert.FromHexString(hex)));
			Assert.ThrowsAny<CryptographicException>(() => new SignedPublicKeyAndChallenge(Convert.FromHexString(hex)));
			Assert.ThrowsAny<CryptographicException>(() => new EnvelopedData(Convert.FromHexString(hex)));
		}
	}
}
