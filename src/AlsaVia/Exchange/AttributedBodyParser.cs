/*
 * Fills a FolderPermission from one element. A Value child goes through the registered BodyParser
 * and becomes Principal, and the texts of Attribution elements inside Attributions become Rights.
 * GetOrCreate reuses the instance that ElementObjectRegistry holds for the name and registers a
 * new one otherwise.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedBodyParser : ElementReader<FolderPermission>
	{
		private BodyParser bodyParser;

		public AttributedBodyParser(string elementName) : base(elementName)
		{
		}

		public static AttributedBodyParser GetOrCreate(string elementName)
		{
			AttributedBodyParser parser = ElementObjectRegistry.FindElement<AttributedBodyParser>(elementName);
			if (parser == null)
			{
				parser = new AttributedBodyParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, FolderPermission permission)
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
							this.bodyParser = BodyParser.GetOrCreate("Value");
							// ReadSubtree limits the nested parser to the Value element and its
							// descendants, so it cannot consume the siblings this loop still has
							// to see.
							permission.Principal = this.bodyParser.CreateAndRead(reader.ReadSubtree());
							this.SkipAttributesOfElement(reader, "Value");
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
											xmlReader.Read();
											string item = xmlReader.Value;
											list.Add(item);
										}
									}
								}
								this.AdvanceReader(xmlReader);
							}
							// The assignment replaces Rights, so an Attributions element with no
							// Attribution children yields an empty array.
							permission.Rights = list.ToArray();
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
