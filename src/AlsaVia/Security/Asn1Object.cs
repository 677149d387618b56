/*
 * Holds one ASN.1 node as a type plus raw content bytes. A subclass constructor can set these
 * directly, or a decoder can call Start, then WriteContent for each chunk, then Finish. Start
 * opens the MemoryStream that WriteContent appends to, and Finish turns it into Content, so
 * Content reflects decoded data only after Finish. For a constructed encoding of a primitive type,
 * the PrimitiveSink forwards nested chunks into the same buffer and throws on deeper nesting.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal abstract class Asn1Object : IAsn1Component
	{
		private class PrimitiveSink : IAsn1Component
		{
			private readonly Asn1Object owner;

			public PrimitiveSink(Asn1Object owner)
			{
				this.owner = owner;
			}

			public void Start(Asn1Type type, bool constructed, int length)
			{
			}

			public IAsn1Component StartConstructed(Asn1Type type, bool constructed, int length)
			{
				throw new CryptographicException("Constructed node encountered within constructed primitive node.");
			}

			public void WriteContent(byte[] buffer, int offset, int count)
			{
				this.owner.WriteContent(buffer, offset, count);
			}

			public void Finish()
			{
			}

			void IAsn1Component.WriteTo(Asn1Writer writer)
			{
			}
		}

		private Asn1Type type;

		private byte[] content;

		private MemoryStream buffer;

		private PrimitiveSink sink;

		public Asn1Type Type
		{
			get
			{
				return type;
			}
		}

		public byte[] Content
		{
			get
			{
				return content;
			}
		}

		protected Asn1Object()
		{
		}

		protected Asn1Object(Asn1Type type, byte[] content)
		{
			this.type = type;
			this.content = content;
		}

		public virtual void Start(Asn1Type type, bool constructed, int length)
		{
			this.type = type;
			this.buffer = new MemoryStream();
			if (constructed)
			{
				this.sink = new PrimitiveSink(this);
			}
		}

		public virtual IAsn1Component StartConstructed(Asn1Type type, bool constructed, int length)
		{
			// Null unless Start was called with constructed true, since only that path creates the
			// sink.
			return sink;
		}

		public virtual void WriteContent(byte[] data, int offset, int count)
		{
			buffer.Write(data, offset, count);
		}

		public virtual void Finish()
		{
			this.content = this.buffer.ToArray();
			this.buffer = null;
		}

		public int EncodedLength
		{
			get
			{
				// Tag byte plus length header plus content: 300 content bytes need 0x82 and two
				// length bytes, giving 300 + 4 = 304.
				int num = this.content.Length;
				if (num < 128)
				{
					return num + 2;
				}
				if (num < 256)
				{
					return num + 3;
				}
				if (num < 65536)
				{
					return num + 4;
				}
				if (num < 16777216)
				{
					return num + 5;
				}
				return num + 6;
			}
		}

		protected virtual void EncodeTag(Asn1Writer writer, byte tag)
		{
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			writer.WritePrimitive(this.type, this.content);
		}

		public byte[] GetEncoded()
		{
			return Asn1Writer.Encode(this);
		}
	}
}
