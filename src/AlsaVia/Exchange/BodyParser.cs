/*
 * Fills a PermissionPrincipal from one element. BodyType text is converted by
 * BodyTypeParser.ParseBodyType, Value text is stored as Name, and other children are passed over.
 * AttributedBodyParser obtains this parser through GetOrCreate for its Value children.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class BodyParser : ElementReader<PermissionPrincipal>
	{
		public BodyParser(string elementName) : base(elementName)
		{
		}

		public static BodyParser GetOrCreate(string elementName)
		{
			BodyParser parser = ElementObjectRegistry.FindElement<BodyParser>(elementName);
			if (parser == null)
			{
				parser = new BodyParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, PermissionPrincipal principal)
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
						if (localName == "BodyType")
						{
							if (!reader.IsEmptyElement)
							{
								// Read moves to the child node; for <BodyType></BodyType> that
								// node is the end tag, whose Value is the empty string, and that
								// empty string is what ParseBodyType receives.
								reader.Read();
								string bodyType = reader.Value;
								principal.BodyType = BodyTypeParser.ParseBodyType(bodyType);
							}
						}
						else if (localName == "Value")
						{
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								principal.Name = value;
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
