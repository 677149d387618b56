/*
 * Reads a conversation sync element into RawContent. A ConversationId child becomes Owner through
 * the ItemIdReader registered under that name, and SyncState text is Base64-decoded into the
 * Content byte array. Other child names are passed over by the ElementReader loop.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ConversationSyncReader : ElementReader<RawContent>
	{
		private ItemIdReader itemIdReader;

		public ConversationSyncReader(string name) : base(name)
		{
		}

		public static ConversationSyncReader GetOrCreate(string name)
		{
			ConversationSyncReader instance = ElementObjectRegistry.FindElement<ConversationSyncReader>(name);
			if (instance == null)
			{
				instance = new ConversationSyncReader(name);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		public override void ReadContent(XmlReader xmlReader, RawContent content)
		{
			if (base.ReadUntilElement(xmlReader))
			{
				base.AdvanceReader(xmlReader);
			}
			do
			{
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
				{
					string localName = xmlReader.LocalName;
					if (!(localName == "ConversationId"))
					{
						// The IsEmptyElement test matters because Read on <SyncState/> would move
						// to the next node and decode its value instead. An empty element leaves
						// Content unchanged.
						if (localName == "SyncState" && !xmlReader.IsEmptyElement)
						{
							xmlReader.Read();
							string value = xmlReader.Value;
							// Convert.FromBase64String throws FormatException on malformed text,
							// such as "abc", whose length is not a multiple of four.
							content.Content = Convert.FromBase64String(value);
						}
					}
					else
					{
						this.itemIdReader = ItemIdReader.GetInstance("ConversationId");
						content.Owner = this.itemIdReader.CreateAndRead(xmlReader.ReadSubtree());
						base.SkipAttributesOfElement(xmlReader, "ConversationId");
					}
				}
				if (base.HasElementName)
				{
					base.AdvanceReader(xmlReader);
				}
			}
			while (base.CanReadElement(xmlReader));
		}
	}
}
