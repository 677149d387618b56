/*
 * Reads an ArchiveItemOperation by handing each element or attribute node to a shared
 * ComparisonOperandReader, which does the real filling; no element names are checked here.
 * GetCachedReader returns the registered instance for a name, creating and registering it on first
 * use.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class FolderBatchReader : ElementReader<ArchiveItemOperation> {
		private ComparisonOperandReader operandReader;
		public FolderBatchReader(string elementName) : base(elementName) {
			// Fetched once under a null name and reused for every node this reader passes on.
			operandReader = ComparisonOperandReader.GetInstance(null);
		}
		public static FolderBatchReader GetCachedReader(string elementName) {
			FolderBatchReader reader = ElementObjectRegistry.FindElement<FolderBatchReader>(elementName);
			if (reader == null) {
				reader = new FolderBatchReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, ArchiveItemOperation operation) {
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
