/*
 * Reads a subscription reply into a KeyValueRequest, storing the SubscriptionId text as Key and
 * the Watermark text as Value; other elements fall through to ResponseMessageReader2 for the
 * common response fields. The reader is cached per element name.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class SubscriptionInfoReader : ElementReader<KeyValueRequest> {
		private ResponseMessageReader2 responseReader;
		public SubscriptionInfoReader(string elementName) : base(elementName) {
			responseReader = ResponseMessageReader2.GetInstance(null);
		}
		public static SubscriptionInfoReader GetCachedReader(string elementName) {
			SubscriptionInfoReader reader = ElementObjectRegistry.FindElement<SubscriptionInfoReader>(elementName);
			if (reader == null) {
				reader = new SubscriptionInfoReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, KeyValueRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					string value;
					switch (localName) {
						case "SubscriptionId":
							// An empty element is skipped without reading, so Key keeps its
							// previous value; otherwise the reader steps onto the text node and
							// takes its Value.
							if (!reader.IsEmptyElement) {
								reader.Read();
								value = reader.Value;
								request.Key = value;
							}
							break;
						case "Watermark":
							if (!reader.IsEmptyElement) {
								reader.Read();
								value = reader.Value;
								request.Value = value;
							}
							break;
						default:
							responseReader.ReadContent(reader, request);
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
