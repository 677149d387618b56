/*
 * Fills a MailboxAddress from one element by matching child names. Name, EmailAddress, RoutingType
 * and OriginalDisplayName texts are stored as strings, MailboxType is converted by
 * MailboxTypeParser, and an ItemId child is parsed into Owner by the registered ItemIdReader. Any
 * other name goes to GenericElementParser, which the constructor fetches once under a null name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class EmailAddressParser : ElementReader<MailboxAddress>
	{
		private GenericElementParser baseParser;

		private ItemIdReader itemIdReader;

		public EmailAddressParser(string elementName) : base(elementName)
		{
			this.baseParser = GenericElementParser.GetOrCreate(null);
		}

		public static EmailAddressParser GetOrCreate(string elementName)
		{
			EmailAddressParser parser = ElementObjectRegistry.FindElement<EmailAddressParser>(elementName);
			if (parser == null)
			{
				parser = new EmailAddressParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, MailboxAddress address)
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
					// A null LocalName matches no case and falls through to default.
					switch (localName)
					{
					case "Name":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string name = reader.Value;
							address.Name = name;
						}
						break;
					case "EmailAddress":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string email = reader.Value;
							address.Email = email;
						}
						break;
					case "RoutingType":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string routingType = reader.Value;
							address.RoutingType = routingType;
						}
						break;
					case "MailboxType":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string mailboxType = reader.Value;
							address.MailboxType = MailboxTypeParser.ParseMailboxType(mailboxType);
							// IsResolved is set only when MailboxType has a child node, so
							// <MailboxType/> leaves both properties unchanged.
							address.IsResolved = true;
						}
						break;
					case "ItemId":
						// ItemIdReader is obtained through GetInstance rather than GetOrCreate,
						// keyed by the fixed name "ItemId".
						this.itemIdReader = ItemIdReader.GetInstance("ItemId");
						address.Owner = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "ItemId");
						break;
					case "OriginalDisplayName":
						if (!reader.IsEmptyElement)
						{
							reader.Read();
							string displayName = reader.Value;
							address.DisplayName = displayName;
						}
						break;
					default:
						// GenericElementParser only advances the reader and never writes to
						// address, so unknown children leave no trace on the result.
						this.baseParser.ReadContent(reader, address);
						break;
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
