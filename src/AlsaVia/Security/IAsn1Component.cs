namespace AlsaVia.Security
{
	/// <summary>
	/// A node of an ASN.1 structure. Asn1Encoder decodes into it (Start, then StartConstructed for
	/// each child of a constructed node or WriteContent with a primitive node's content, then
	/// Finish); Asn1Writer encodes it through WriteTo.
	/// </summary>
	internal interface IAsn1Component
	{
		/// <summary>index: the node's number in its parent, as StartConstructed was given it (0 at the top).</summary>
		void Start(Asn1Type type, bool constructed, int index);

		/// <summary>
		/// Returns the node that takes the child, or null to skip it. Universal children are
		/// numbered from 0 in order; a context-specific child [n] is given as 65536 + n.
		/// </summary>
		IAsn1Component StartConstructed(Asn1Type type, bool constructed, int index);

		void WriteContent(byte[] buffer, int offset, int count);

		void Finish();

		void WriteTo(Asn1Writer writer);
	}

	/// <summary>Universal ASN.1 tag numbers, and two values used only when checking types.</summary>
	internal enum Asn1Type
	{
		Boolean = 1,
		Integer = 2,
		BitString = 3,
		OctetString = 4,
		Null = 5,
		Oid = 6,
		Enumerated = 10,
		Utf8String = 12,
		Sequence = 16,
		Set = 17,
		PrintableString = 19,
		T61String = 20,
		IA5String = 22,
		UtcTime = 23,
		GeneralizedTime = 24,
		BmpString = 30,
		// A context-specific, application or private tag as the decoder reports it.
		Tagged = 0x100,
		// Any of the string types, for CheckType.
		AnyString = 0x101
	}
}
