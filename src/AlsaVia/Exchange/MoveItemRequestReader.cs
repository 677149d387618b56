/*
 * Reads a move request the same way the copy reader does. Each element or attribute node is handed
 * to the shared MoveCopyItemRequestReader, which fills in the folder, item ids and flags.
 */
namespace AlsaVia.Exchange {
	using System;
	using System.Xml;

	internal class MoveItemRequestReader : ElementReader<HardDeleteItemsRequest> {
		private MoveCopyItemRequestReader moveCopyReader;

		public MoveItemRequestReader(String elementName) : base(elementName) {
			// GetInstance(null) returns the registry's reader for a null name and creates and
			// registers one only when none exists. Move and copy readers therefore end up sharing
			// one MoveCopyItemRequestReader.
			moveCopyReader =  MoveCopyItemRequestReader.GetInstance(null);
		}

		new public static MoveItemRequestReader GetInstance(String elementName) {
			MoveItemRequestReader instance =  ElementObjectRegistry.FindElement<MoveItemRequestReader>(elementName);
			if (instance == null) {
				instance =  new MoveItemRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		override public void ReadContent(XmlReader reader, HardDeleteItemsRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					moveCopyReader.ReadContent(reader, request);
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
		}
	}
}
