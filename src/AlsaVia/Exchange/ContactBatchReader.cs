/*
 * Reads a GetItemResponse by passing every element or attribute node it meets to a shared
 * ExpressionListReader, which fills the response; this reader matches no names of its own.
 * Instances are cached per element name through ElementObjectRegistry, so one instance serves
 * every lookup under that name.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class ContactBatchReader : ElementReader<GetItemResponse> {
		private ExpressionListReader expressionListReader;
		public ContactBatchReader(string elementName) : base(elementName) {
			// Fetched once under a null name and reused for every node this reader passes on.
			expressionListReader = ExpressionListReader.GetInstance(null);
		}
		public static ContactBatchReader GetCachedReader(string elementName) {
			ContactBatchReader reader = ElementObjectRegistry.FindElement<ContactBatchReader>(elementName);
			if (reader == null) {
				reader = new ContactBatchReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, GetItemResponse response) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					expressionListReader.ReadExpressions(reader, response);
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
		}
	}
}
