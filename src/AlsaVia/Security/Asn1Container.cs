using System;
using System.IO;

namespace AlsaVia.Security
{
	/// <summary>
	/// Keeps one node's whole encoding (identifier, length and content) as it was read, or as it
	/// is given, and writes it back unchanged.
	/// </summary>
	internal class Asn1Container : IAsn1Component, IComparable<Asn1Container>
	{
		private byte[] content;

		private MemoryStream buffer;

		public Asn1Container()
		{
		}

		public Asn1Container(byte[] encoded)
		{
			this.content = encoded;
		}

		public byte[] Content
		{
			get { return this.content; }
		}

		public virtual void Start(Asn1Type type, bool constructed, int length)
		{
			this.buffer = new MemoryStream();
		}

		public virtual IAsn1Component StartConstructed(Asn1Type type, bool constructed, int index)
		{
			return null;
		}

		public virtual void WriteContent(byte[] data, int offset, int count)
		{
			this.buffer.Write(data, offset, count);
		}

		public virtual void Finish()
		{
			this.content = this.buffer.ToArray();
			this.buffer = null;
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			writer.WriteEncoded(this.content);
		}

		/// <summary>The order of DER SET OF: byte by byte, a shorter prefix first.</summary>
		public int CompareTo(Asn1Container other)
		{
			int n = Math.Min(this.content.Length, other.content.Length);
			for (int i = 0; i < n; i++)
			{
				if (this.content[i] != other.content[i])
				{
					return this.content[i] - other.content[i];
				}
			}
			return this.content.Length - other.content.Length;
		}
	}
}
