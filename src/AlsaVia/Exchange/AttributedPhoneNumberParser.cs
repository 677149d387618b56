/*
 * Fills an AddressList from one element. A Value child is handed to the registered
 * PhoneNumberParser, whose PostalLocation result is stored as Location, and the Attribution texts
 * found under Attributions are gathered into Values. GetOrCreate returns the parser registered in
 * ElementObjectRegistry for a name, and creates and registers one when none is found.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedPhoneNumberParser : ElementReader<AddressList>
	{
		private PhoneNumberParser phoneNumberParser;

		public AttributedPhoneNumberParser(string elementName) : base(elementName)
		{
		}

		public static AttributedPhoneNumberParser GetOrCreate(string elementName)
		{
			AttributedPhoneNumberParser parser = ElementObjectRegistry.FindElement<AttributedPhoneNumberParser>(elementName);
			if (parser == null)
			{
				parser = new AttributedPhoneNumberParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, AddressList addressList)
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
							this.phoneNumberParser = PhoneNumberParser.GetOrCreate("Value");
							addressList.Location = this.phoneNumberParser.CreateAndRead(reader.ReadSubtree());
							// After the subtree has been read, SkipAttributesOfElement runs on the
							// outer reader with the same element name, before the loop decides
							// whether to advance.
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
							// Values is overwritten with a fresh array each time an Attributions
							// element is read, so only the last one survives.
							addressList.Values = list.ToArray();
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
