/*
 * Reads a CopyItemOperation by handing each element or attribute node to a shared
 * ComparisonOperandReader, which fills the operation; this reader checks no names itself.
 * Instances are created once per element name and kept in ElementObjectRegistry.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class ItemBatchReader : ElementReader<CopyItemOperation> {
		private ComparisonOperandReader operandReader;
		public ItemBatchReader(string elementName) : base(elementName) {
			// Fetched once under a null name and used for every node this reader passes on.
			operandReader = ComparisonOperandReader.GetInstance(null);
		}
		public static ItemBatchReader GetCachedReader(string elementName) {
			ItemBatchReader reader = ElementObjectRegistry.FindElement<ItemBatchReader>(elementName);
			if (reader == null) {
				reader = new ItemBatchReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, CopyItemOperation operation) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					operandReader.ReadOperand(reader, operation);
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
		}
	}
}
