/*
 * Fills a TextContent from a body element, taking BodyType and IsTruncated from element or
 * attribute nodes and the body text from a Text node.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class BodyReader : ElementReader<TextContent>
	{
		public BodyReader (string name) : base (name)
		{
		}

		public static BodyReader GetOrCreate(string name)
		{
			BodyReader bodyReader = ElementObjectRegistry.FindElement<BodyReader>(name);
			if (bodyReader == null)
			{
				bodyReader = new BodyReader(name);
				ElementObjectRegistry.RegisterElement(bodyReader);
			}
			return bodyReader;
		}

		public override void ReadContent(XmlReader reader, TextContent body)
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
						if (!(localName == "BodyType"))
						{
							if (localName == "IsTruncated")
							{
								// ReadContentAsBoolean follows XML rules, so "true" or "1" gives
								// true; IsEmpty is set true whenever IsTruncated is read, whatever
								// its value.
								body.IsTruncated = reader.ReadContentAsBoolean();
								body.IsEmpty = true;
							}
						}
						else
						{
							// The raw BodyType string is converted by BodyTypeParser.ParseBodyType
							// before it is stored.
							string bodyType = reader.ReadContentAsString();
							body.BodyType = BodyTypeParser.ParseBodyType(bodyType);
						}
					}
				}
				// Text nodes are checked outside the element branch, so every text node the loop
				// visits overwrites Content and the last one remains.
				if (reader.NodeType == XmlNodeType.Text)
				{
					body.Content = reader.Value;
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
