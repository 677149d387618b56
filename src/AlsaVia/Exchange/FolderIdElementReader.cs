/*
 * Reads an element into an ItemHolder, recognising only a FolderId child: that subtree is parsed
 * by FolderIdParser and stored in holder.Message, and other nodes are passed over. The reader is
 * cached per element name, and its parser field is reassigned each time a FolderId is met.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class FolderIdElementReader : ElementReader<ItemHolder> {
		private FolderIdParser folderIdParser;
		public FolderIdElementReader(string elementName) : base(elementName) { }
		public static FolderIdElementReader GetCachedReader(string elementName) {
			FolderIdElementReader reader = ElementObjectRegistry.FindElement<FolderIdElementReader>(elementName);
			if (reader == null) {
				reader = new FolderIdElementReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, ItemHolder holder) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					switch (localName) {
						case "FolderId":
							// The parser is fetched on each match, so the field holds whichever
							// parser was last used; a second FolderId replaces the earlier
							// Message.
							folderIdParser = FolderIdParser.GetOrCreate("FolderId");
							holder.Message = folderIdParser.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "FolderId");
							break;
					}
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
		}
	}
}
