namespace AlsaVia.Security
{
	/// <summary>
	/// An implicitly tagged node: context tag [Tag] in place of the inner node's own identifier,
	/// which is decoded as the given universal type.
	/// </summary>
	internal class Asn1Tagged : IAsn1Component
	{
		private readonly IAsn1Component component;

		private readonly int tag;

		private readonly Asn1Type type;

		public Asn1Tagged(IAsn1Component component, int tag, Asn1Type type)
		{
			this.component = component;
			this.tag = tag;
			this.type = type;
		}

		public IAsn1Component Component
		{
			get { return this.component; }
		}

		public int Tag
		{
			get { return this.tag; }
		}

		void IAsn1Component.Start(Asn1Type type, bool constructed, int length)
		{
			this.component.Start(this.type, constructed, length);
		}

		IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int index)
		{
			return this.component.StartConstructed(type, constructed, index);
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
			this.component.WriteContent(buffer, offset, count);
		}

		void IAsn1Component.Finish()
		{
			this.component.Finish();
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			writer.WriteImplicit(this.tag, this.component);
		}
	}
}
