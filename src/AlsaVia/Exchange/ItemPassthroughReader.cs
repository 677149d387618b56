/*
 * Reads an element into an EmptyGrouping with no cases of its own: every element or attribute node
 * goes straight to the ItemBaseReader with the same target. Its instance is cached in
 * ElementObjectRegistry under its local name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemPassthroughReader : ElementReader <EmptyGrouping>
	{
		private ItemBaseReader itemBaseReader;

		public ItemPassthroughReader (string localName) : base(localName)
		{
			// The base reader is looked up under a null name, the same way the item choice readers
			// do it.
			this.itemBaseReader = ItemBaseReader.GetCachedItemBaseReader (null);
		}
		
		public static ItemPassthroughReader GetCachedItemPassthroughReader (string localName)
		{
			ItemPassthroughReader instance = ElementObjectRegistry.FindElement<ItemPassthroughReader>(localName);
			if (instance == null) {
				instance = new ItemPassthroughReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, EmptyGrouping target)
		{
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
					this.itemBaseReader.ReadContent (xmlReader, target);
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
