/*
 * Builds and writes an ASN.1 BIT STRING, keeping the leading unused-bits count apart from the bit
 * bytes. A decoder calls Start, then WriteContent one or more times, then Finish. For a
 * constructed encoding, Start also creates the nested builder that StartConstructed hands back,
 * and that builder writes its segments into this node's buffer. For output, WriteTo puts the count
 * byte back in front of the contents, and EncodedLength predicts the size of that output including
 * its tag and length bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class BitStringNode : IAsn1Component
	{
		private byte[] contents;
		private int unusedBits;
		private MemoryStream buffer;
		private ConstructedBitStringBuilder builder;
		public BitStringNode()
		{
		}
		public BitStringNode(byte[] contents, int unusedBits)
		{
			this.contents = contents;
			this.unusedBits = unusedBits;
		}
		public byte[] Contents { get { return this.contents; } }
		public int UnusedBits { get { return this.unusedBits; } set {  this.unusedBits = value; } }
		public virtual void Start(Asn1Type type, bool constructed, int length)
		{
			this.buffer = new MemoryStream();
			if (constructed)
			{
				this.builder = new ConstructedBitStringBuilder(this);
			}
		}
		public virtual IAsn1Component StartConstructed(Asn1Type type, bool constructed, int length)
		{
			return this.builder;
		}
		public virtual void WriteContent(byte[] data, int offset, int count)
		{
			// Only the first non-empty chunk loses its leading byte, which is taken as the
			// unused-bits count; for example, chunks {03 AB} then {CD} give a count of 3 and
			// contents AB CD.
			if (count > 0 && this.buffer.Length == 0L)
			{
				this.unusedBits = (int)data[offset];
				offset++;
				count--;
			}
			this.buffer.Write(data, offset, count);
		}
		public virtual void Finish()
		{
			this.contents = this.buffer.ToArray();
			this.buffer = null;
		}
		public int EncodedLength
		{
			get
			{
				// The +1 is the count byte that WriteTo prepends; the rest adds one tag byte plus
				// the length field, so 200 content bytes make 201, encoded as 81 C9, for 204 in
				// all.
				int i = this.contents.Length + 1;
				if (i < 128)
				{
					return i + 2;
				}
				if (i < 256)
				{
					return i + 3;
				}
				if (i < 65536)
				{
					return i + 4;
				}
				if (i < 16777216)
				{
					return i + 5;
				}
				return i + 6;
			}
		}
		protected virtual void OnEncodeHeader(Asn1Writer writer, byte tag)
		{
		}
		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			byte[] i = new byte[this.contents.Length + 1];
			i[0] = (byte)this.unusedBits;
			this.contents.CopyTo(i, 1);
			writer.WritePrimitive(Asn1Type.BitString, i);
		}
		public byte[] GetEncoded()
		{
			return Asn1Writer.Encode(this);
		}
		private class ConstructedBitStringBuilder : IAsn1Component
		{
			private readonly BitStringNode owner;
			private MemoryStream buffer;
			public ConstructedBitStringBuilder(BitStringNode owner)
			{
				this.owner = owner;
			}
			public void Start(Asn1Type type, bool constructed, int length)
			{
				// Segments are accepted only while the owner's count is still zero, as the
				// parameterless constructor leaves it.
				if (this.owner.UnusedBits != 0)
				{
					throw new CryptographicException("Invalid constructed bit string.");
				}
				this.buffer = new MemoryStream();
			}
			public IAsn1Component StartConstructed(Asn1Type type, bool constructed, int length)
			{
				throw new CryptographicException("Constructed node encountered within constructed primitive node.");
			}
			public void WriteContent(byte[] data, int offset, int count)
			{
				this.buffer.Write(data, offset, count);
			}
			public void Finish()
			{
				// An empty constructed body has no count byte to read, so it is rejected.
				if (this.buffer.Length == 0L)
				{
					throw new CryptographicException("Invalid constructed bit string.");
				}
				byte[] i = this.buffer.GetBuffer();
				// Each segment starts with its count byte; the last segment's count is kept and
				// only the bit data after it is stored.
				this.owner.UnusedBits = (int)i[0];
				this.owner.buffer.Write(i, 1, (int)this.buffer.Length - 1);
			}
			void IAsn1Component.WriteTo(Asn1Writer writer)
			{
			}
		}
	}
}
