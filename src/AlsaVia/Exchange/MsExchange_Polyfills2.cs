/*
 * Declares serializable value holders derived from ExchangeObjectBase, with no methods. Optional
 * ints are paired with Is...Set flags, and some classes carry raw XmlAttribute arrays next to
 * their value.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// An int cannot be null, so each value is paired with an Is...Set flag; nothing here sets the
	/// flag automatically, so callers must set both.
	/// </summary>
	internal class SerializedOptions : ExchangeObjectBase
	{
		public int Width;

		public bool IsWidthSet;

		public int Height;

		public bool IsHeightSet;

		public int Depth;

		public bool IsDepthSet;

		public int Count;

		public bool IsCountSet;

		public string Label;
	}

	internal class SerializedElementWithAttributes : ExchangeObjectBase
	{
		public TimezoneDefinition Value;

		public XmlAttribute[] Attributes;
	}

	internal class SerializedWrapperWithAttributes : ExchangeObjectBase
	{
		public ErrorPayload Error;

		public XmlAttribute[] Attributes;
	}

	internal class SerializedVersionedElement : ExchangeObjectBase
	{
		/// <summary>
		/// Starts at Exchange2013_SP1 instead of the enum's first member.
		/// </summary>
		public ExchangeVersionType Version = ExchangeVersionType.Exchange2013_SP1;

		public XmlAttribute[] Attributes;
	}

	/// <summary>
	/// Names and Values are parallel arrays; no check keeps their lengths equal.
	/// </summary>
	internal class SerializedStringPair : ExchangeObjectBase
	{
		public string[] Names;

		public string[] Values;
	}

	internal class SerializedStringList : ExchangeObjectBase
	{
		public string[] Items;
	}
}
