/*
 * Fills a FolderNameIdentity from one element. Id content is stored as FolderName, and any other
 * node is passed to the UnknownElementReader that the constructor fetches under a null name.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemReferenceIdParser : ElementReader<FolderNameIdentity>
	{
		private UnknownElementReader unknownElementReader;

		public ItemReferenceIdParser(string elementName) : base(elementName)
		{
			this.unknownElementReader = UnknownElementReader.GetOrCreate(null);
		}

		public static ItemReferenceIdParser GetOrCreate(string elementName)
		{
			ItemReferenceIdParser parser = ElementObjectRegistry.FindElement<ItemReferenceIdParser>(elementName);
			if (parser == null)
			{
				parser = new ItemReferenceIdParser(elementName);
				ElementObjectRegistry.RegisterElement(parser);
			}
			return parser;
		}

		public override void ReadContent(XmlReader reader, FolderNameIdentity identity)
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
					if (localName == "Id")
					{
						// No conversion is applied here, whereas DistinguishedFolderIdParser sends
						// its Id through DistinguishedFolderIdNameParser.
						identity.FolderName = reader.ReadContentAsString();
					}
					else
					{
						// The identity argument is forwarded, but UnknownElementReader does not
						// write to it.
						this.unknownElementReader.ReadUnknownElement(reader, identity);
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
