/*
 * Fills a GroupList from one element. A Value child is parsed by the registered EmailAddressParser
 * into a MailboxAddress stored as Owner, and the texts of Attribution elements under Attributions
 * become Values. Instances come from GetOrCreate and ElementObjectRegistry, and ReadContent
 * advances the reader itself until CanReadElement stops the loop.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class AttributedEmailAddressParser : ElementReader<GroupList>
	{
		private EmailAddressParser emailAddressParser;

		public AttributedEmailAddressParser(string elementName) : base(elementName)
		{
		}

		public static AttributedEmailAddressParser GetOrCreate(string elementName)
		{
			AttributedEmailAddressParser parser = ElementObjectRegistry.FindElement<AttributedEmailAddressParser>(elementName);
			if (parser == null)
			{
				parser = new AttributedEmailAddressParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, GroupList groupList)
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
							// The lookup key is the fixed name "Value", independent of the name
							// this parser was created with.
							this.emailAddressParser = EmailAddressParser.GetOrCreate("Value");
							groupList.Owner = this.emailAddressParser.CreateAndRead(reader.ReadSubtree());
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
											// Read moves from the Attribution start tag to its
											// child node; for <Attribution>x</Attribution> that is
											// the text node, so Value is "x".
											xmlReader.Read();
											string item = xmlReader.Value;
											list.Add(item);
										}
									}
								}
								this.AdvanceReader(xmlReader);
							}
							groupList.Values = list.ToArray();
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
