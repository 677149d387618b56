/*
 * Fills a PostalLocation from one element. The texts of Number and Type children are copied as
 * strings onto the target, and other children are ignored. AttributedPhoneNumberParser obtains it
 * through GetOrCreate for its Value children.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class PhoneNumberParser : ElementReader<PostalLocation>
	{
		public PhoneNumberParser(string elementName) : base(elementName)
		{
		}

		public static PhoneNumberParser GetOrCreate(string elementName)
		{
			PhoneNumberParser parser = ElementObjectRegistry.FindElement<PhoneNumberParser>(elementName);
			if (parser == null)
			{
				parser = new PhoneNumberParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, PostalLocation location)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					string localName = reader.LocalName;
					if (localName != null)
					{
						if (localName == "Number")
						{
							// IsEmptyElement guards the Read: a self-closing <Number/> leaves the
							// target unchanged, while <Number>42</Number> stores "42".
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								location.Label = value;
							}
						}
						else if (localName == "Type")
						{
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								location.Value = value;
							}
						}
					}
				}
				if (this.HasElementName)
				{
					this.AdvanceReader(reader);
				}
			}
			while (this.CanReadElement(reader));
		}
	}
}
