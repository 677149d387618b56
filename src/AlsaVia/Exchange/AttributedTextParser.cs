/*
 * Fills a NameList from one element. The text of a Value child is stored directly as Name, with no
 * nested parser, and the texts of Attribution elements under Attributions are collected into
 * Values. GetOrCreate hands out the instance registered for a name in ElementObjectRegistry and
 * creates one when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedTextParser : ElementReader<NameList>
	{
		public AttributedTextParser(string elementName) : base(elementName)
		{
		}

		public static AttributedTextParser GetOrCreate(string elementName)
		{
			AttributedTextParser parser = ElementObjectRegistry.FindElement<AttributedTextParser>(elementName);
			if (parser == null)
			{
				parser = new AttributedTextParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, NameList nameList)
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
						if (localName == "Value")
						{
							// A self-closing <Value/> has no child node to read, so Name keeps
							// whatever it held; <Value>abc</Value> sets it to "abc".
							if (!reader.IsEmptyElement)
							{
								reader.Read();
								string value = reader.Value;
								nameList.Name = value;
							}
						}
						else if (localName == "Attributions")
						{
							XmlReader xmlReader = reader.ReadSubtree();
							List<string> list = new List<string>();
							while (this.HasMoreContent(xmlReader))
							{
								if (reader.NodeType == XmlNodeType.Element)
								{
									string localName2 = xmlReader.LocalName;
									if (localName2 != null)
									{
										if (localName2 == "Attribution")
										{
											// Read steps onto the Attribution element's first
											// child, and that child's Value is the text that gets
											// added.
											xmlReader.Read();
											string item = xmlReader.Value;
											list.Add(item);
										}
									}
								}
								this.AdvanceReader(xmlReader);
							}
							nameList.Values = list.ToArray();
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
