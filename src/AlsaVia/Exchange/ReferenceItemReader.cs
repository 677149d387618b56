/*
 * Reads ReferenceItemId into an entry's Sender2 through an ItemIdReader and forwards every other
 * element or attribute to a MessageReader fetched once at construction. It derives from
 * XmlElementObject and exposes ReadReferenceItem, which ItemDescriptorReader calls directly.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class ReferenceItemReader : XmlElementObject
	{
		private MessageReader messageReader;

		/// <summary>
		/// Looked up by the name ReferenceItemId on every match and kept here.
		/// </summary>
		private ItemIdReader itemIdReader;

		public ReferenceItemReader(string name) : base(name)
		{
			this.messageReader = MessageReader.GetOrCreate(null);
		}

		public static ReferenceItemReader GetOrCreate(string name)
		{
			ReferenceItemReader referenceItemReader = ElementObjectRegistry.FindElement<ReferenceItemReader>(name);
			if (referenceItemReader == null)
			{
				referenceItemReader = new ReferenceItemReader(name);
				ElementObjectRegistry.RegisterElement(referenceItemReader);
			}
			return referenceItemReader;
		}

		public void ReadReferenceItem(XmlReader reader, CalendarEntryBase entry)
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
					if (localName != null && localName == "ReferenceItemId")
					{
						this.itemIdReader = ItemIdReader.GetInstance("ReferenceItemId");
						// ReadSubtree limits the ItemIdReader to the ReferenceItemId element;
						// SkipAttributesOfElement then runs with that name on the outer reader.
						entry.Sender2 = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
						this.SkipAttributesOfElement(reader, "ReferenceItemId");
					}
					else
					{
						// The entry goes to MessageReader.ReadContent, which takes a
						// CalendarItemBase, so message-level names reach the message switch.
						this.messageReader.ReadContent(reader, entry);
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
