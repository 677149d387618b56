/*
 * Reads moved and copied events into an ExtendedExpressionPart, taking the old item, old folder
 * and old parent folder identifiers here and passing every other element, such as the new
 * identifiers and the timestamp, to ItemChangeEventReader. That reader in turn passes what it does
 * not know to WatermarkEventReader, so the three readers together cover the whole event.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class MovedEventReader : ElementReader<ExtendedExpressionPart> {
		private ItemChangeEventReader itemChangeEventReader;
		private ItemIdReader itemIdReader;
		private FolderIdParser folderIdParser;
		public MovedEventReader(string elementName) : base(elementName) {
			// The instance registered under a null name is used; it is called only for children
			// this reader does not match.
			itemChangeEventReader = ItemChangeEventReader.GetCachedReader(null);
		}
		public static MovedEventReader GetCachedReader(string elementName) {
			MovedEventReader reader = ElementObjectRegistry.FindElement<MovedEventReader>(elementName);
			if (reader == null) {
				reader = new MovedEventReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, ExtendedExpressionPart part) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					switch (localName) {
						case "OldItemId":
							itemIdReader = ItemIdReader.GetInstance("OldItemId");
							part.Argument = itemIdReader.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "OldItemId");
							break;
						// OldFolderId shares the Argument property with OldItemId, so the later of
						// the two elements is the one kept.
						case "OldFolderId":
							folderIdParser = FolderIdParser.GetOrCreate("OldFolderId");
							part.Argument = folderIdParser.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "OldFolderId");
							break;
						case "OldParentFolderId":
							folderIdParser = FolderIdParser.GetOrCreate("OldParentFolderId");
							part.Reference = folderIdParser.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "OldParentFolderId");
							break;
						default:
							itemChangeEventReader.ReadContent(reader, part);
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
