/*
 * Reads an OccurrenceItem by passing every element or attribute it reaches to an
 * ItemDescriptorReader; it handles no element names itself and only forwards them down the reader
 * chain.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;

namespace AlsaVia.Exchange
{
	internal class ObjectItemReader : ElementReader<OccurrenceItem>
	{
		private ItemDescriptorReader itemDescriptorReader;

		public ObjectItemReader (string name) : base (name)
		{
			// The ItemDescriptorReader is fetched once at construction with a null name.
			this.itemDescriptorReader = ItemDescriptorReader.GetOrCreate(null);
		}

		public static ObjectItemReader GetOrCreate(string name)
		{
			ObjectItemReader objectItemReader = ElementObjectRegistry.FindElement<ObjectItemReader>(name);
			if (objectItemReader == null)
			{
				objectItemReader = new ObjectItemReader(name);
				ElementObjectRegistry.RegisterElement(objectItemReader);
			}
			return objectItemReader;
		}

		public override void ReadContent(XmlReader reader, OccurrenceItem occurrence)
		{
			if (this.ReadUntilElement(reader))
			{
				this.AdvanceReader(reader);
			}
			do
			{
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
				{
					// ReadItemDescriptor handles ObjectName itself and forwards the rest to
					// ReferenceItemReader.
					this.itemDescriptorReader.ReadItemDescriptor(reader, occurrence);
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
