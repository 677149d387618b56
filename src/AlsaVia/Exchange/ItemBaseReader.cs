/*
 * Item-side counterpart of FolderBaseReader. It passes each element or attribute node to
 * FieldRefParser.ReadFieldRef with the GroupingBase target. The item choice readers and
 * ItemPassthroughReader use it as their fallback, and its own instance is cached in
 * ElementObjectRegistry under its local name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemBaseReader : ElementReader <GroupingBase>
	{
		private FieldRefParser fieldRefParser;

		public ItemBaseReader (string localName) : base(localName)
		{
			// The parser is fetched once, under a null name, and reused for every node.
			this.fieldRefParser = FieldRefParser.GetOrCreate (null);
		}
		
		public static ItemBaseReader GetCachedItemBaseReader (string localName)
		{
			ItemBaseReader instance = ElementObjectRegistry.FindElement<ItemBaseReader>(localName);
			if (instance == null) {
				instance = new ItemBaseReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}
		
		public override void ReadContent (XmlReader xmlReader, GroupingBase target)
		{
			if (this.ReadUntilElement (xmlReader))
				this.AdvanceReader (xmlReader);
			do {
				if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
					this.fieldRefParser.ReadFieldRef (xmlReader, target);
				if (this.HasElementName)
					this.AdvanceReader (xmlReader);
			} while (this.CanReadElement (xmlReader));
		}
	}
}
