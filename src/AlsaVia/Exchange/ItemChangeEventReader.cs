/*
 * Reads an item or folder change event into a TypedExpressionPart: TimeStamp, ItemId, FolderId and
 * ParentFolderId are handled here, and any other element is delegated to a WatermarkEventReader,
 * which fills in the watermark. The same instance is reused for several event element names
 * through the cache, and MovedEventReader and UnreadCountEventReader in turn pass their unmatched
 * elements to it.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class ItemChangeEventReader : ElementReader<TypedExpressionPart> {
		private WatermarkEventReader watermarkEventReader;
		private ItemIdReader itemIdReader;
		private FolderIdParser folderIdParser;
		public ItemChangeEventReader(string elementName) : base(elementName) {
			watermarkEventReader = WatermarkEventReader.GetCachedReader(null);
		}
		public static ItemChangeEventReader GetCachedReader(string elementName) {
			ItemChangeEventReader reader = ElementObjectRegistry.FindElement<ItemChangeEventReader>(elementName);
			if (reader == null) {
				reader = new ItemChangeEventReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, TypedExpressionPart part) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string value;
					switch (localName) {
						// An empty element leaves Timestamp untouched; otherwise the reader steps
						// onto the text node, and Convert.ToDateTime throws FormatException on
						// text it cannot parse.
						case "TimeStamp":
							if (!reader.IsEmptyElement) {
								reader.Read();
								value = reader.Value;
								part.Timestamp = System.Convert.ToDateTime(value);
							}
							break;
						case "ItemId":
							itemIdReader = ItemIdReader.GetInstance("ItemId");
							part.Operand = itemIdReader.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "ItemId");
							break;
						// FolderId writes the same Operand property as ItemId, so when both appear
						// the later element's value is kept.
						case "FolderId":
							folderIdParser = FolderIdParser.GetOrCreate("FolderId");
							part.Operand = folderIdParser.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "FolderId");
							break;
						case "ParentFolderId":
							folderIdParser = FolderIdParser.GetOrCreate("ParentFolderId");
							part.Source = folderIdParser.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "ParentFolderId");
							break;
						default:
							watermarkEventReader.ReadContent(reader, part);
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
