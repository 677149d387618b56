/*
 * Reads an element that wraps a Mailbox child, such as Sender or From, into a TimePoint's Mailbox
 * property by passing the Mailbox subtree to an EmailAddressParser; other names are ignored.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class SingleRecipientReader : ElementReader<TimePoint>
	{
		private EmailAddressParser addressParser;

		public SingleRecipientReader (string name) : base (name)
		{
		}

		public static SingleRecipientReader GetOrCreate(string name)
		{
			SingleRecipientReader singleRecipientReader = ElementObjectRegistry.FindElement<SingleRecipientReader>(name);
			if (singleRecipientReader == null)
			{
				singleRecipientReader = new SingleRecipientReader(name);
				ElementObjectRegistry.RegisterElement(singleRecipientReader);
			}
			return singleRecipientReader;
		}

		public override void ReadContent(XmlReader reader, TimePoint recipient)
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
					if (localName != null && localName == "Mailbox")
					{
						// The parser is looked up under the name Mailbox on every match rather
						// than at construction.
						this.addressParser = EmailAddressParser.GetOrCreate("Mailbox");
						// With more than one Mailbox child, each match overwrites Mailbox and the
						// last one is kept.
						recipient.Mailbox = this.addressParser.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "Mailbox");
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
