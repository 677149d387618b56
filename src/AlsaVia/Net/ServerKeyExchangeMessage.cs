/*
 * Builds, signs, parses, serializes and verifies the server key exchange message, which carries
 * three length-prefixed values and an optional signature. In the Diffie-Hellman form these are the
 * prime, generator and public value. In the RSA-parameter form the same fields hold the modulus,
 * the exponent and, in place of the public value, the signature itself. HashParameters feeds the
 * two randoms and the prefixed values into a hash, and both the signing constructors and
 * VerifySignature rely on it producing the same bytes. On TLS12 and later, an explicit
 * signature/hash pair goes before the signature.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using AlsaVia.Security;
namespace AlsaVia.Net
{
	internal class ServerKeyExchangeMessage : TlsHandshakeMessage
	{
		/// <summary>
		/// The RSA-parameter form reuses prime, generator and publicValue for the modulus, the
		/// exponent and the signature.
		/// </summary>
		private byte[] prime;

		private byte[] generator;

		private byte[] publicValue;

		private byte[] signature;

		/// <summary>
		/// This is set only on TLS12 and later; when it is absent, Length and WriteTo skip the two
		/// algorithm bytes.
		/// </summary>
		private SignatureHashAlgorithm? signatureHashAlgorithm;

		private KeyAlgorithm? keyAlgorithm;

		public ServerKeyExchangeMessage(DiffieHellmanParameters parameters) : base(HandshakeType.ServerKeyExchange)
		{
			this.prime = parameters.P;
			this.generator = parameters.G;
			this.publicValue = parameters.Y;
		}

		public ServerKeyExchangeMessage(SysCertificate certificate, DiffieHellmanParameters parameters, byte[] clientRandom, byte[] serverRandom, TlsProtocol protocol) : this(parameters)
		{
			// RSA certificates sign with Sha256 on TLS12 and later, and with the combined Md5Sha1
			// hash before that.
			if (certificate.KeyAlgorithm == KeyAlgorithm.Rsa)
			{
				SignatureHashAlgorithm signatureHashAlgorithm;
				HashingAlgorithmId hashingAlgorithmId;
				if (protocol >= TlsProtocol.Tls12)
				{
					this.keyAlgorithm = new KeyAlgorithm?(KeyAlgorithm.Rsa);
					this.signatureHashAlgorithm = new SignatureHashAlgorithm?(SignatureHashAlgorithm.Sha256);
					signatureHashAlgorithm = SignatureHashAlgorithm.Sha256;
					hashingAlgorithmId = HashingAlgorithmId.Sha256;
				}
				else
				{
					signatureHashAlgorithm = SignatureHashAlgorithm.Md5Sha1;
					hashingAlgorithmId = HashingAlgorithmId.Md5Sha1;
				}
				CombinedHashTransform transform = new CombinedHashTransform(hashingAlgorithmId, false, false);
				this.HashParameters(transform, clientRandom, serverRandom);
				this.signature = certificate.SignHash(transform.method_0(hashingAlgorithmId), signatureHashAlgorithm, true);
				return;
			}
			// Any certificate that is not RSA is treated as DSA and signs with Sha1; the algorithm
			// pair is written only on TLS12 and later.
			if (protocol >= TlsProtocol.Tls12)
			{
				this.keyAlgorithm = new KeyAlgorithm?(KeyAlgorithm.Dsa);
				this.signatureHashAlgorithm = new SignatureHashAlgorithm?(SignatureHashAlgorithm.Sha1);
			}
			IHashTransform hashTransform = new HashingAlgorithm(HashingAlgorithmId.Sha1).CreateTransform();
			this.HashParameters(hashTransform, clientRandom, serverRandom);
			byte[] rawSignature = certificate.SignHash(hashTransform.GetHash(), SignatureHashAlgorithm.Sha1, true);
			// The raw signature is re-encoded into the DSA wire form before it is stored.
			this.signature = CryptoHelper.EncodeSignature(rawSignature, KeyAlgorithm.Dsa);
		}

		public ServerKeyExchangeMessage(SysCertificate certificate, RSAParameters rsaParameters, byte[] clientRandom, byte[] serverRandom, TlsProtocol protocol) : base(HandshakeType.ServerKeyExchange)
		{
			// The RSA-parameter form is accepted only below Tls11.
			if (protocol >= TlsProtocol.Tls11)
			{
				throw new TlsException(AlertDescription.InternalError, "Unsupported cipher suite.");
			}
			this.prime = rsaParameters.Modulus;
			this.generator = rsaParameters.Exponent;
			// publicValue is still null here, so HashParameters hashes only the modulus and
			// exponent, and the resulting signature is then stored in publicValue.
			IHashTransform hashTransform = new CombinedHashTransform(HashingAlgorithmId.Md5Sha1, false, false);
			this.HashParameters(hashTransform, clientRandom, serverRandom);
			this.publicValue = certificate.SignHash(hashTransform.GetHash(), SignatureHashAlgorithm.Md5Sha1, true);
		}

		public ServerKeyExchangeMessage(byte[] data, int offset, int length, TlsProtocol protocol) : base(HandshakeType.ServerKeyExchange)
		{
			// This skips the four-byte header; each of the three values is a two-byte big-endian
			// length followed by that many bytes.
			int position = offset + 4;
			if (offset + length < position + 2)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
			}
			int size = (int)data[position] * 256 + (int)data[position + 1];
			if (offset + length < position + 2 + size)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
			}
			this.prime = new byte[size];
			Array.Copy(data, position + 2, this.prime, 0, size);
			position += 2 + size;
			if (offset + length < position + 2)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
			}
			size = (int)data[position] * 256 + (int)data[position + 1];
			if (offset + length < position + 2 + size)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
			}
			this.generator = new byte[size];
			Array.Copy(data, position + 2, this.generator, 0, size);
			position += 2 + size;
			if (offset + length < position + 2)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
			}
			size = (int)data[position] * 256 + (int)data[position + 1];
			if (offset + length < position + 2 + size)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
			}
			this.publicValue = new byte[size];
			Array.Copy(data, position + 2, this.publicValue, 0, size);
			position += 2 + size;
			// A message that ends after the three values has no separate signature, and signature
			// stays null; the RSA-parameter form is written this way.
			if (offset + length < position + 2)
			{
				return;
			}
			// On TLS12 and later the algorithm pair comes first, and there must still be room
			// after it for the signature length.
			if (protocol >= TlsProtocol.Tls12)
			{
				TlsHandshakeMessage.smethod_2(data, ref position, out this.signatureHashAlgorithm, out this.keyAlgorithm);
				if (offset + length < position + 2)
				{
					throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
				}
			}
			size = (int)data[position] * 256 + (int)data[position + 1];
			if (offset + length < position + 2 + size)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
			}
			this.signature = new byte[size];
			Array.Copy(data, position + 2, this.signature, 0, size);
		}

		public override int Length
		{
			get
			{
				// The size is four header bytes plus three values, each with its two-byte prefix.
				int size = 4 + (2 + this.prime.Length);
				size += 2 + this.generator.Length;
				size += 2 + this.publicValue.Length;
				if (this.signatureHashAlgorithm.HasValue || this.keyAlgorithm.HasValue)
				{
					size += 2;
				}
				if (this.signature != null)
				{
					size += 2 + this.signature.Length;
				}
				return size;
			}
		}

		public override void WriteTo(byte[] buffer, int offset)
		{
			base.WriteTo(buffer, offset);
			offset += 4;
			buffer[offset] = (byte)(this.prime.Length >> 8 & 255);
			buffer[offset + 1] = (byte)(this.prime.Length & 255);
			this.prime.CopyTo(buffer, offset + 2);
			offset += this.prime.Length + 2;
			buffer[offset] = (byte)(this.generator.Length >> 8 & 255);
			buffer[offset + 1] = (byte)(this.generator.Length & 255);
			this.generator.CopyTo(buffer, offset + 2);
			offset += this.generator.Length + 2;
			buffer[offset] = (byte)(this.publicValue.Length >> 8 & 255);
			buffer[offset + 1] = (byte)(this.publicValue.Length & 255);
			this.publicValue.CopyTo(buffer, offset + 2);
			offset += this.publicValue.Length + 2;
			if (this.signatureHashAlgorithm.HasValue || this.keyAlgorithm.HasValue)
			{
				TlsHandshakeMessage.smethod_3(this.signatureHashAlgorithm.Value, this.keyAlgorithm.Value, buffer, ref offset);
			}
			if (this.signature != null)
			{
				buffer[offset] = (byte)(this.signature.Length >> 8 & 255);
				buffer[offset + 1] = (byte)(this.signature.Length & 255);
				this.signature.CopyTo(buffer, offset + 2);
				offset += this.signature.Length + 2;
			}
		}

		private void HashParameters(IHashTransform hashTransform, byte[] clientRandom, byte[] serverRandom)
		{
			// The whole input is hashed in a single Process call; GetBuffer can be longer than the
			// written data, so memoryStream.Length bounds the count.
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(clientRandom, 0, clientRandom.Length);
			memoryStream.Write(serverRandom, 0, serverRandom.Length);
			memoryStream.WriteByte((byte)(this.prime.Length >> 8));
			memoryStream.WriteByte((byte)(this.prime.Length & 255));
			memoryStream.Write(this.prime, 0, this.prime.Length);
			memoryStream.WriteByte((byte)(this.generator.Length >> 8));
			memoryStream.WriteByte((byte)(this.generator.Length & 255));
			memoryStream.Write(this.generator, 0, this.generator.Length);
			// A null publicValue is left out entirely, prefix included, so the RSA-parameter form
			// hashes only the randoms, modulus and exponent.
			if (this.publicValue != null)
			{
				memoryStream.WriteByte((byte)(this.publicValue.Length >> 8));
				memoryStream.WriteByte((byte)(this.publicValue.Length & 255));
				memoryStream.Write(this.publicValue, 0, this.publicValue.Length);
			}
			hashTransform.Process(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
			memoryStream.Close();
		}

		public bool VerifySignature(SysCertificate certificate, byte[] clientRandom, byte[] serverRandom)
		{
			KeyAlgorithm keyAlgorithm = certificate.KeyAlgorithm;
			// An algorithm pair received on the wire must name the same key type as the
			// certificate.
			if (this.keyAlgorithm.HasValue && keyAlgorithm != this.keyAlgorithm.Value)
			{
				throw new TlsException(AlertDescription.InternalError, "Unexpected algorithm.");
			}
			if (keyAlgorithm == KeyAlgorithm.Rsa)
			{
				byte[] signatureData;
				// Without a separate signature field, the RSA-parameter form's signature is taken
				// from publicValue.
				if (this.signature != null)
				{
					signatureData = this.signature;
				}
				else
				{
					signatureData = this.publicValue;
				}
				// When no pair was sent, this falls back to Md5Sha1.
				SignatureHashAlgorithm signatureHashAlgorithm = this.signatureHashAlgorithm.GetValueOrDefault(SignatureHashAlgorithm.Md5Sha1);
				HashingAlgorithmId hashingAlgorithmId;
				switch (signatureHashAlgorithm)
				{
				case SignatureHashAlgorithm.Sha1:
					hashingAlgorithmId = HashingAlgorithmId.Sha1;
					break;
				case SignatureHashAlgorithm.Md5Sha1:
					hashingAlgorithmId = HashingAlgorithmId.Md5Sha1;
					break;
				case SignatureHashAlgorithm.Sha256:
					hashingAlgorithmId = HashingAlgorithmId.Sha256;
					break;
				case SignatureHashAlgorithm.Sha384:
					hashingAlgorithmId = HashingAlgorithmId.Sha384;
					break;
				case SignatureHashAlgorithm.Sha512:
					hashingAlgorithmId = HashingAlgorithmId.Sha512;
					break;
				default:
					throw new TlsException(AlertDescription.InternalError, "Unsupported algorithm.");
				}
				CombinedHashTransform transform = new CombinedHashTransform(hashingAlgorithmId, false, false);
				// The RSA key variant was signed before publicValue held the signature, so it is left
				// out of the hash.
				byte[] storedPublicValue = this.publicValue;
				if (this.signature == null)
				{
					this.publicValue = null;
				}
				// The finally block restores publicValue even if hashing throws, so the message
				// keeps its parsed contents.
				try
				{
					this.HashParameters(transform, clientRandom, serverRandom);
				}
				finally
				{
					this.publicValue = storedPublicValue;
				}
				return certificate.VerifyHash(transform.method_0(hashingAlgorithmId), signatureHashAlgorithm, signatureData);
			}
			// Every DSA signature arrives in the separate signature field, so a missing one is a
			// decode error.
			if (this.signature == null)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
			}
			byte[] decodedSignature;
			try
			{
				// This converts the DSA wire encoding back to the raw form that VerifyHash checks;
				// malformed input becomes a decode alert.
				decodedSignature = CryptoHelper.DecodeSignature(this.signature, KeyAlgorithm.Dsa);
			}
			catch (CryptographicException ex)
			{
				throw new TlsException(AlertLevel.Fatal, AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"), ex);
			}
			// DSA accepts only Sha1, whether or not a pair was sent.
			if (this.signatureHashAlgorithm.HasValue && this.signatureHashAlgorithm.Value != SignatureHashAlgorithm.Sha1)
			{
				throw new TlsException(AlertDescription.InternalError, "Unsupported algorithm.");
			}
			IHashTransform hashTransform = new HashingAlgorithm(HashingAlgorithmId.Sha1).CreateTransform();
			this.HashParameters(hashTransform, clientRandom, serverRandom);
			return certificate.VerifyHash(hashTransform.GetHash(), SignatureHashAlgorithm.Sha1, decodedSignature);
		}

		public DiffieHellmanParameters GetParameters()
		{
			return new DiffieHellmanParameters
			{
				P = this.prime,
				G = this.generator,
				Y = this.publicValue
			};
		}

		/// <summary>
		/// The exponent comes from the generator field, matching how the RSA-parameter form stores
		/// it.
		/// </summary>
		public RSAParameters GetRsaParameters()
		{
			return new RSAParameters
			{
				Modulus = this.prime,
				Exponent = this.generator
			};
		}
	}
}
