/*
 * Reads the ObjectName child of an occurrence into OccurrenceId and passes any other element or
 * attribute to a ReferenceItemReader, one link in the reader chain that ObjectItemReader calls
 * into.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class ItemDescriptorReader : XmlElementObject
	{
		private ReferenceItemReader referenceItemReader;

		public ItemDescriptorReader(string name) : base(name)
		{
			this.referenceItemReader = ReferenceItemReader.GetOrCreate(null);
		}

		public static ItemDescriptorReader GetOrCreate(string name)
		{
			ItemDescriptorReader itemDescriptorReader = ElementObjectRegistry.FindElement<ItemDescriptorReader>(name);
			if (itemDescriptorReader == null)
			{
				itemDescriptorReader = new ItemDescriptorReader(name);
				ElementObjectRegistry.RegisterElement(itemDescriptorReader);
			}
			return itemDescriptorReader;
		}

		/// <summary>
		/// Not an override, as this class derives from XmlElementObject; ObjectItemReader calls it
		/// directly at the current reader position.
		/// </summary>
		public void ReadItemDescriptor(XmlReader reader, OccurrenceBase occurrence)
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
					// ObjectName is the only name handled here; every other name continues down
					// the chain with the same occurrence.
					if (localName != null && localName == "ObjectName")
					{
						occurrence.OccurrenceId = reader.ReadContentAsString();
					}
					else
					{
						this.referenceItemReader.ReadReferenceItem(reader, occurrence);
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
