/*
 * Fills a PlaceList from one element. A Value child is parsed by the registered
 * PhysicalAddressParser into a PlaceDetails stored as Place, and the Attribution strings under
 * Attributions become Values. Elements with other names are passed over, and the loop moves the
 * reader on through AdvanceReader only when HasElementName is set.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedPhysicalAddressParser : ElementReader<PlaceList>
	{
		private PhysicalAddressParser physicalAddressParser;

		public AttributedPhysicalAddressParser(string elementName) : base(elementName)
		{
		}

		/// <summary>
		/// Looks the parser up by type and name in ElementObjectRegistry, and builds and registers
		/// a new one only when the lookup returns null.
		/// </summary>
		public static AttributedPhysicalAddressParser GetOrCreate(string elementName)
		{
			AttributedPhysicalAddressParser parser = ElementObjectRegistry.FindElement<AttributedPhysicalAddressParser>(elementName);
			if (parser == null)
			{
				parser = new AttributedPhysicalAddressParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, PlaceList placeList)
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
							this.physicalAddressParser = PhysicalAddressParser.GetOrCreate("Value");
							placeList.Place = this.physicalAddressParser.CreateAndRead(reader.ReadSubtree());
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
							// An empty Attributions element leaves Values as a zero-length array
							// rather than null.
							placeList.Values = list.ToArray();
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
