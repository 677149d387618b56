/*
 * Reads a time zone response into a BatchRequest: the TimeZoneDefinitions element is handed to
 * TimeZoneListReader, whose result becomes request.Batch, and every other child is passed to
 * ResponseMessageReader2. Readers come from the per-name cache.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class TimeZoneResponseReader : ElementReader<BatchRequest> {
		private ResponseMessageReader2 responseReader;
		private TimeZoneListReader timeZoneListReader;
		public TimeZoneResponseReader(string elementName) : base(elementName) {
			responseReader = ResponseMessageReader2.GetInstance(null);
		}
		public static TimeZoneResponseReader GetCachedReader(string elementName) {
			TimeZoneResponseReader reader = ElementObjectRegistry.FindElement<TimeZoneResponseReader>(elementName);
			if (reader == null) {
				reader = new TimeZoneResponseReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, BatchRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					switch (localName) {
						case "TimeZoneDefinitions":
							timeZoneListReader = TimeZoneListReader.GetCachedReader("TimeZoneDefinitions");
							// CreateAndRead gets a subtree reader confined to TimeZoneDefinitions,
							// so the list reader stops at that element's end; a second
							// TimeZoneDefinitions element replaces Batch.
							request.Batch = timeZoneListReader.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "TimeZoneDefinitions");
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
