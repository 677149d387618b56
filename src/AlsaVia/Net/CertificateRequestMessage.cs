/*
 * Builds, parses and serializes the handshake message in which a server asks the client for a
 * certificate. The message carries accepted certificate type codes, an optional list of two-byte
 * signature algorithm codes, and a list of acceptable issuer names. One constructor fills fixed
 * values for sending. The other reads the wire layout that follows a four-byte header and throws
 * if any field would run past offset + length. Length gives the exact byte count that Encode
 * writes, including the four-byte header that the base Encode fills.
 */
using System;
using System.Collections;

using AlsaVia.Security;
namespace AlsaVia.Net
{
	internal class CertificateRequestMessage : TlsHandshakeMessage
	{
		/// <summary>
		/// These are one-byte codes written after a one-byte count, so there can be at most 255 of
		/// them.
		/// </summary>
		private byte[] certificateTypes;

		/// <summary>
		/// This is null below TLS12, and then Length and Encode leave out the whole block,
		/// including its length prefix.
		/// </summary>
		private ushort[] signatureAlgorithms;

		private DistinguishedName[] certificateAuthorities;

		public DistinguishedName[] CertificateAuthorities
		{
			get
			{
				return this.certificateAuthorities;
			}
		}

		public CertificateRequestMessage(DistinguishedName[] certificateAuthorities, TlsProtocol protocol) : base(HandshakeType.Reserved13)
		{
			this.certificateAuthorities = certificateAuthorities;
			// These fixed certificate type codes are sent in every outgoing request built by this
			// constructor.
			this.certificateTypes = new byte[]
			{
				1,
				2
			};
			// Only TLS12 and later carry the signature algorithm list; earlier protocols leave the
			// field null.
			if (protocol >= TlsProtocol.TLS12)
			{
				this.signatureAlgorithms = new ushort[]
				{
					257,
					513,
					1025,
					1281,
					1537,
					514
				};
			}
		}

		public CertificateRequestMessage(byte[] data, int offset, int length, TlsProtocol protocol) : base(HandshakeType.Reserved13)
		{
			// This skips the four-byte handshake header; offset + length marks the end of the
			// readable data.
			int position = offset + 4;
			if (offset + length < position + 1)
			{
				throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "CertificateRequest"));
			}
			// The certificate type count is a single byte, so 0 to 255 codes follow.
			int size = (int)data[position];
			position++;
			if (offset + length < position + size)
			{
				throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "CertificateRequest"));
			}
			this.certificateTypes = new byte[size];
			Array.Copy(data, position, this.certificateTypes, 0, size);
			position += size;
			if (protocol >= TlsProtocol.TLS12)
			{
				if (offset + length < position + 2)
				{
					throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "CertificateRequest"));
				}
				// This is a big-endian byte length; for example, bytes 00 0C give 12 bytes, which
				// hold six two-byte codes.
				size = (int)data[position] * 256 + (int)data[position + 1];
				position += 2;
				// An odd byte count cannot hold whole two-byte codes, so it is rejected along with
				// an overrun.
				if (offset + length < position + size || (size & 1) != 0)
				{
					throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "CertificateRequest"));
				}
				size /= 2;
				this.signatureAlgorithms = new ushort[size];
				for (int i = 0; i < size; i++)
				{
					this.signatureAlgorithms[i] = (ushort)((int)data[position] * 256 + (int)data[position + 1]);
					position += 2;
				}
			}
			if (offset + length < position + 2)
			{
				throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "CertificateRequest"));
			}
			// This is the total byte length of the name list; the loop consumes entries until
			// position reaches end.
			size = (int)data[position] * 256 + (int)data[position + 1];
			position += 2;
			int end = position + size;
			ArrayList names = new ArrayList();
			while (position < end)
			{
				if (offset + length < position + 2)
				{
					throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "CertificateRequest"));
				}
				// Each name has its own two-byte length prefix; a zero-length entry still moves
				// position forward by two.
				size = (int)data[position] * 256 + (int)data[position + 1];
				if (offset + length < position + 2 + size)
				{
					throw new TlsException(AlertDescription.Aead50, string.Format("Invalid {0} message.", "CertificateRequest"));
				}
				byte[] encoded = new byte[size];
				Array.Copy(data, position + 2, encoded, 0, size);
				DistinguishedName value = new DistinguishedName(encoded);
				names.Add(value);
				position += 2 + size;
			}
			// An empty name list gives an empty array, not null.
			this.certificateAuthorities = (DistinguishedName[])names.ToArray(typeof(DistinguishedName));
		}

		public override int Length
		{
			get
			{
				// The count is four header bytes, plus one count byte, plus the type codes.
				int size = 4 + (1 + this.certificateTypes.Length);
				if (this.signatureAlgorithms != null)
				{
					size += 2 + this.signatureAlgorithms.Length * 2;
				}
				// This adds the name list's two-byte prefix, which is counted even when there are
				// no names.
				size += 2;
				for (int i = 0; i < this.certificateAuthorities.Length; i++)
				{
					// Each name is counted with its own two-byte length prefix, matching what
					// Encode emits.
					size += this.certificateAuthorities[i].ToArray().Length + 2;
				}
				return size;
			}
		}

		public override void Encode(byte[] buffer, int offset)
		{
			base.Encode(buffer, offset);
			offset += 4;
			buffer[offset] = (byte)this.certificateTypes.Length;
			offset++;
			this.certificateTypes.CopyTo(buffer, offset);
			offset += this.certificateTypes.Length;
			if (this.signatureAlgorithms != null)
			{
				// The prefix holds the byte count, which is twice the number of codes.
				int size = this.signatureAlgorithms.Length * 2;
				buffer[offset] = (byte)(size >> 8 & 255);
				buffer[offset + 1] = (byte)(size & 255);
				offset += 2;
				for (int i = 0; i < this.signatureAlgorithms.Length; i++)
				{
					buffer[offset] = (byte)(this.signatureAlgorithms[i] >> 8);
					buffer[offset + 1] = (byte)(this.signatureAlgorithms[i] & 255);
					offset += 2;
				}
			}
			// This reserves room for the name list's length prefix; it is filled in after the
			// names are written, because the total is only known then.
			offset += 2;
			int start = offset;
			for (int i = 0; i < this.certificateAuthorities.Length; i++)
			{
				byte[] array = this.certificateAuthorities[i].ToArray();
				buffer[offset] = (byte)(array.Length >> 8 & 255);
				buffer[offset + 1] = (byte)(array.Length & 255);
				offset += 2;
				array.CopyTo(buffer, offset);
				offset += array.Length;
			}
			// offset now holds the number of bytes written for the names; for example, names of 20
			// and 30 bytes give 2+20+2+30 = 54.
			offset -= start;
			buffer[start - 2] = (byte)(offset >> 8 & 255);
			buffer[start - 1] = (byte)(offset & 255);
		}
	}
}
