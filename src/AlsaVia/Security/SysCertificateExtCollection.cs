using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>Extensions ::= SEQUENCE OF Extension</summary>
	public class SysCertificateExtCollection : CryptographicCollection, IAsn1Component
	{
		public SysCertificateExtCollection()
			: base(Asn1Type.Sequence)
		{
		}

		public SysCertificateExtCollection(byte[] encoded)
			: this()
		{
			Asn1Encoder.Decode(this, encoded);
		}

		public SysCertificateExt this[int index]
		{
			get { return (SysCertificateExt)base[index]; }
		}

		IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int index)
		{
			SysCertificateExt extension = new SysCertificateExt();
			this.AddItem(extension);
			return extension;
		}
	}

	/// <summary>Extension ::= SEQUENCE { extnID OBJECT IDENTIFIER, critical BOOLEAN DEFAULT FALSE, extnValue OCTET STRING }</summary>
	public class SysCertificateExt : IAsn1Component
	{
		private Asn1ObjectIdentifier oid;

		private BooleanNode critical;

		private Asn1OctetString value;

		internal SysCertificateExt()
		{
		}

		public string Oid
		{
			get { return this.oid.Oid.Value; }
		}

		public bool Critical
		{
			get { return this.critical != null && this.critical.IsTrue(); }
		}

		public byte[] Value
		{
			get { return this.value.Content; }
		}

		void IAsn1Component.Start(Asn1Type type, bool constructed, int length)
		{
			Asn1Encoder.CheckType(Asn1Type.Sequence, type, constructed);
		}

		IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int index)
		{
			if (index == 0)
			{
				this.oid = new Asn1ObjectIdentifier();
				return this.oid;
			}
			if (type == Asn1Type.Boolean)
			{
				this.critical = new BooleanNode();
				return this.critical;
			}
			this.value = new Asn1OctetString();
			return this.value;
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
		}

		void IAsn1Component.Finish()
		{
			if (this.oid == null || this.value == null)
			{
				throw new CryptographicException("Invalid certificate extension.");
			}
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			if (this.critical == null)
			{
				writer.WriteSequence(this.oid, this.value);
				return;
			}
			writer.WriteSequence(this.oid, this.critical, this.value);
		}
	}
}
