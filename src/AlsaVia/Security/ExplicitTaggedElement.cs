using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>An explicitly tagged node: context tag [Tag] around the inner node's own encoding.</summary>
	internal class ExplicitTaggedElement : IAsn1Component
	{
		private readonly IAsn1Component component;

		private readonly int tag;

		public ExplicitTaggedElement(IAsn1Component component, int tag)
		{
			this.component = component;
			this.tag = tag;
		}

		void IAsn1Component.Start(Asn1Type type, bool constructed, int index)
		{
			if (!constructed)
			{
				throw new CryptographicException("Explicitly tagged node is not constructed.");
			}
		}

		IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int index)
		{
			// The one inner node; a null inner node skips the content.
			return this.component;
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
		}

		void IAsn1Component.Finish()
		{
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
			writer.WriteExplicit(this.tag, this.component);
		}
	}

	/// <summary>Takes a node that is not understood and keeps nothing of it; writes nothing.</summary>
	internal sealed class EmptyElement : IAsn1Component
	{
		public static readonly EmptyElement Instance = new EmptyElement();

		void IAsn1Component.Start(Asn1Type type, bool constructed, int index)
		{
		}

		IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int index)
		{
			return null;
		}

		void IAsn1Component.WriteContent(byte[] buffer, int offset, int count)
		{
		}

		void IAsn1Component.Finish()
		{
		}

		void IAsn1Component.WriteTo(Asn1Writer writer)
		{
		}
	}

	/// <summary>A UTCTime or GeneralizedTime value, kept as its content.</summary>
	internal class Asn1Time : Asn1Object
	{
		public override void Start(Asn1Type type, bool constructed, int index)
		{
			if (type != Asn1Type.UtcTime)
			{
				Asn1Encoder.CheckType(Asn1Type.GeneralizedTime, type, constructed);
			}
			base.Start(type, constructed, index);
		}
	}
}
