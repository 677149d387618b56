/*
 * Handles the client key exchange message that carries a premaster secret encrypted with a public
 * key. The sending side creates a 48-byte secret, then encrypts and wraps it. The receiving side
 * parses the encrypted bytes, unwraps them and decrypts them back. Whether the encrypted value has
 * a two-byte length prefix depends on the version argument: 768 means no prefix, and any other
 * value adds one. On the sending side, Encrypt or the three-argument constructor must run before
 * Length or WriteTo, because until then encryptedSecret is null.
 */
using System;

using AlsaVia.Helpers;
using AlsaVia.Security;
namespace AlsaVia.Net
{
	internal class ClientKeyExchangeMessage : TlsHandshakeMessage
	{
		private byte[] preMasterSecret;

		private byte[] encryptedSecret;

		private int version;

		public ClientKeyExchangeMessage(byte[] data, int offset, int length) : base(HandshakeType.ClientKeyExchange)
		{
			// Everything after the four-byte header is kept as it is; UnwrapSecret checks the
			// length prefix later.
			this.encryptedSecret = new byte[length - 4];
			Array.Copy(data, offset + 4, this.encryptedSecret, 0, length - 4);
		}

		public ClientKeyExchangeMessage(int version) : base(HandshakeType.ClientKeyExchange)
		{
			this.version = version;
			// The first two bytes carry the version, high byte first, and the other 46 bytes are
			// random.
			this.preMasterSecret = new byte[48];
			RandomGenerator.smethod_1(this.preMasterSecret, 2, 46);
			this.preMasterSecret[0] = (byte)(version >> 8 & 255);
			this.preMasterSecret[1] = (byte)(version & 255);
		}

		public ClientKeyExchangeMessage(int version, byte[] encryptedSecret, byte[] preMasterSecret) : base(HandshakeType.ClientKeyExchange)
		{
			this.SetEncryptedSecret(version, encryptedSecret);
			this.preMasterSecret = preMasterSecret;
		}

		public override int Length
		{
			get
			{
				return this.encryptedSecret.Length + 4;
			}
		}

		public override void WriteTo(byte[] buffer, int offset)
		{
			base.WriteTo(buffer, offset);
			this.encryptedSecret.CopyTo(buffer, offset + 4);
		}

		public int Version
		{
			get
			{
				// The version is read back from the first two bytes of the secret; for example,
				// bytes 03 01 give 3*256+1 = 769.
				return ((int)this.preMasterSecret[0] << 8) + (int)this.preMasterSecret[1];
			}
		}

		public byte[] GetEncodedSecret()
		{
			// This always unwraps as if the version were 769, so the length prefix must be present
			// and is stripped.
			return this.UnwrapSecret(769);
		}

		public byte[] PreMasterSecret
		{
			get
			{
				return this.preMasterSecret;
			}
		}

		private void SetEncryptedSecret(int version, byte[] encrypted)
		{
			if (version == 768)
			{
				this.encryptedSecret = encrypted;
				return;
			}
			// This adds a big-endian length prefix; for example, 256 encrypted bytes are preceded
			// by 01 00.
			this.encryptedSecret = new byte[encrypted.Length + 2];
			this.encryptedSecret[0] = (byte)(encrypted.Length >> 8);
			this.encryptedSecret[1] = (byte)(encrypted.Length & 255);
			encrypted.CopyTo(this.encryptedSecret, 2);
		}

		public void Encrypt(int version, AsymmetricKeyAlgorithm keyAlgorithm)
		{
			byte[] encrypted = keyAlgorithm.Encrypt(this.preMasterSecret);
			this.SetEncryptedSecret(version, encrypted);
		}

		public byte[] UnwrapSecret(int version)
		{
			if (version == 768)
			{
				return this.encryptedSecret;
			}
			// The prefix must match the remaining length exactly; fewer than three bytes cannot
			// hold a prefix plus any data.
			if (this.encryptedSecret.Length < 3 || (int)this.encryptedSecret[0] * 256 + (int)this.encryptedSecret[1] + 2 != this.encryptedSecret.Length)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ClientKeyExchange"));
			}
			byte[] array = new byte[this.encryptedSecret.Length - 2];
			Array.Copy(this.encryptedSecret, 2, array, 0, array.Length);
			return array;
		}

		public void Decrypt(int version, AsymmetricKeyAlgorithm keyAlgorithm)
		{
			byte[] encryptedData = this.UnwrapSecret(version);
			this.preMasterSecret = keyAlgorithm.Decrypt(encryptedData);
		}

		public void DecryptWithCertificate(int version, SysCertificate certificate)
		{
			byte[] encryptedData = this.UnwrapSecret(version);
			// The unwrapping is the same as in Decrypt, but the certificate's key performs the
			// decryption.
			this.preMasterSecret = certificate.Decrypt(encryptedData, true);
		}
	}
}
