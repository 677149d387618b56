/*
 * Represents the handshake message that proves possession of a private key by carrying a
 * signature. On TLS12 and later, a two-byte signature/hash pair comes before the signature. The
 * sending constructor checks the algorithm pair against the protocol, and the parsing constructor
 * reads the pair back from the wire. ResolveAlgorithms turns the stored pair, or the protocol's
 * default when none was sent, into the hashing algorithm and signature hash used for the
 * signature.
 */
using System;

using AlsaVia.Security;
namespace AlsaVia.Net
{
	internal class CertificateVerifyMessage : TlsHandshakeMessage
	{
		/// <summary>
		/// This field and keyAlgorithm are set together, and only for TLS12 and later; when they
		/// are unset, Length and WriteTo leave out the two algorithm bytes.
		/// </summary>
		private SignatureHashAlgorithm? signatureHashAlgorithm;

		private KeyAlgorithm? keyAlgorithm;

		private byte[] signature;

		public CertificateVerifyMessage(SignatureHashAlgorithm signatureHashAlgorithm, KeyAlgorithm keyAlgorithm, byte[] signature, TlsProtocol protocol) : base(HandshakeType.CertificateVerify)
		{
			// TLS12 and later must name a single hash, so Md5Sha1 is refused. Before TLS12 the
			// pair is implied rather than sent: DSA keys must use Sha1 and all other keys Md5Sha1,
			// and any other combination throws.
			if (protocol >= TlsProtocol.Tls12)
			{
				if (signatureHashAlgorithm == SignatureHashAlgorithm.Md5Sha1)
				{
					throw new TlsException(AlertDescription.InternalError, "Unexpected algorithm.");
				}
				this.signatureHashAlgorithm = new SignatureHashAlgorithm?(signatureHashAlgorithm);
				this.keyAlgorithm = new KeyAlgorithm?(keyAlgorithm);
			}
			else if ((signatureHashAlgorithm != SignatureHashAlgorithm.Md5Sha1 && keyAlgorithm != KeyAlgorithm.Dsa) || (signatureHashAlgorithm != SignatureHashAlgorithm.Sha1 && keyAlgorithm == KeyAlgorithm.Dsa))
			{
				throw new TlsException(AlertDescription.InternalError, "Unexpected algorithm.");
			}
			this.signature = signature;
		}

		public CertificateVerifyMessage(byte[] data, int offset, int length, TlsProtocol protocol) : base(HandshakeType.CertificateVerify)
		{
			int position = offset + 4;
			if (protocol >= TlsProtocol.Tls12)
			{
				if (offset + length < position + 2)
				{
					throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "CertificateVerify"));
				}
				// This reads the two-byte algorithm pair into both nullable fields and moves
				// position past it.
				TlsHandshakeMessage.smethod_2(data, ref position, out this.signatureHashAlgorithm, out this.keyAlgorithm);
			}
			if (offset + length < position + 2)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "CertificateVerify"));
			}
			// The signature length is big-endian, and the signature bytes follow it.
			int size = (int)data[position] * 256 + (int)data[position + 1];
			position += 2;
			if (offset + length < position + size)
			{
				throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "CertificateVerify"));
			}
			this.signature = new byte[size];
			Array.Copy(data, position, this.signature, 0, size);
		}

		public override int Length
		{
			get
			{
				// The size is four header bytes, plus two length bytes, plus the signature.
				int size = this.signature.Length + 6;
				if (this.signatureHashAlgorithm.HasValue && this.keyAlgorithm.HasValue)
				{
					size += 2;
				}
				return size;
			}
		}

		public byte[] Signature
		{
			get
			{
				return this.signature;
			}
		}

		public override void WriteTo(byte[] buffer, int offset)
		{
			base.WriteTo(buffer, offset);
			offset += 4;
			if (this.signatureHashAlgorithm.HasValue && this.keyAlgorithm.HasValue)
			{
				TlsHandshakeMessage.smethod_3(this.signatureHashAlgorithm.Value, this.keyAlgorithm.Value, buffer, ref offset);
			}
			buffer[offset] = (byte)(this.signature.Length >> 8 & 255);
			buffer[offset + 1] = (byte)(this.signature.Length & 255);
			// The signature is written directly after its two-byte length.
			this.signature.CopyTo(buffer, offset + 2);
		}

		public void ResolveAlgorithms(KeyAlgorithm keyAlgorithm, out HashingAlgorithmId hashingAlgorithmId, out SignatureHashAlgorithm signatureHashAlgorithm)
		{
			// DSA allows only Sha1; when no pair was received, the value counts as Sha1, so
			// messages from before TLS12 pass this check.
			if (keyAlgorithm == KeyAlgorithm.Dsa)
			{
				if (this.signatureHashAlgorithm.GetValueOrDefault(SignatureHashAlgorithm.Sha1) != SignatureHashAlgorithm.Sha1)
				{
					throw new TlsException(AlertDescription.InternalError, "Unexpected algorithm.");
				}
				hashingAlgorithmId = HashingAlgorithmId.Sha1;
				signatureHashAlgorithm = SignatureHashAlgorithm.Sha1;
			}
			else
			{
				// Other keys default to Md5Sha1 when no pair was sent, and the hashing algorithm
				// id is derived from the chosen value.
				signatureHashAlgorithm = this.signatureHashAlgorithm.GetValueOrDefault(SignatureHashAlgorithm.Md5Sha1);
				hashingAlgorithmId = TlsHandshakeMessage.smethod_1(signatureHashAlgorithm);
			}
		}
	}
}
