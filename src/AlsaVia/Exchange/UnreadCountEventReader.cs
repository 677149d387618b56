/*
 * Reads a modified event into a CountedExpressionPart: UnreadCount is handled here, and every
 * other element is passed to ItemChangeEventReader, which covers the ids, the timestamp and,
 * through WatermarkEventReader, the watermark.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class UnreadCountEventReader : ElementReader<CountedExpressionPart> {
		private ItemChangeEventReader itemChangeEventReader;
		public UnreadCountEventReader(string elementName) : base(elementName) {
			itemChangeEventReader = ItemChangeEventReader.GetCachedReader(null);
		}
		public static UnreadCountEventReader GetCachedReader(string elementName) {
			UnreadCountEventReader reader = ElementObjectRegistry.FindElement<UnreadCountEventReader>(elementName);
			if (reader == null) {
				reader = new UnreadCountEventReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, CountedExpressionPart part) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string value;
					switch (localName) {
						// Convert.ToInt32 throws FormatException or OverflowException on bad text,
						// and IsPartial then stays as it was; for the text 7, Count becomes 7 and
						// IsPartial true.
						case "UnreadCount":
							if (!reader.IsEmptyElement) {
								reader.Read();
								value = reader.Value;
								part.Count = System.Convert.ToInt32(value);
								part.IsPartial = true;
							}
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
