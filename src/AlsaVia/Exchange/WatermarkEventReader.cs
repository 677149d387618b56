/*
 * Reads the Watermark element of an event into ExpressionPart.Text and ignores all other nodes. It
 * ends the delegation chain used by ItemChangeEventReader, so each event that reaches it gets its
 * watermark set here.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class WatermarkEventReader : ElementReader<ExpressionPart> {
		public WatermarkEventReader(string elementName) : base(elementName) { }
		public static WatermarkEventReader GetCachedReader(string elementName) {
			WatermarkEventReader reader = ElementObjectRegistry.FindElement<WatermarkEventReader>(elementName);
			if (reader == null) {
				reader = new WatermarkEventReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, ExpressionPart part) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string value;
					switch (localName) {
						case "Watermark":
							// An empty Watermark leaves Text unchanged.
							if (!reader.IsEmptyElement) {
								reader.Read();
								value = reader.Value;
								part.Text = value;
							}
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
