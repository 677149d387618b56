/*
 * Base reader for folder filter elements. It hands each element or attribute node to
 * FieldRefParser.ReadFieldRef together with the FilterBase2 target. The typed folder field readers
 * reach it through their fallback path, and its own instance is cached per local name in
 * ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class FolderBaseReader : ElementReader <FilterBase2>
	{
		private FieldRefParser fieldRefParser;

		public FolderBaseReader (string localName) : base(localName)
		{
			// The parser is looked up once, under a null name, and kept for as long as this reader
			// exists.
			this.fieldRefParser = FieldRefParser.GetOrCreate (null);
		}
		
		public static FolderBaseReader GetCachedFolderBaseReader (string localName)
		{
			FolderBaseReader instance = ElementObjectRegistry.FindElement<FolderBaseReader>(localName);
			if (instance == null) {
				instance = new FolderBaseReader (localName);
				ElementObjectRegistry.RegisterElement (instance);
			}
			return instance;
		}

		public override void ReadContent (XmlReader xmlReader, FilterBase2 target)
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
