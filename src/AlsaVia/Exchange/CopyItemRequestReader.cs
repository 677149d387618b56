/*
 * Reads a copy request by handing each element or attribute node it meets to the shared
 * MoveCopyItemRequestReader. Copy and move requests therefore go through one set of element rules.
 * GetInstance keeps one registered instance per element name.
 */
namespace AlsaVia.Exchange {
	using System;
	using System.Xml;

	internal class CopyItemRequestReader : ElementReader<SoftDeleteItemsRequest> {
		private MoveCopyItemRequestReader moveCopyReader;

		public CopyItemRequestReader(String elementName) : base(elementName) {
			// GetInstance(null) returns the registry's reader for a null name and creates and
			// registers one only when none is found. Every CopyItemRequestReader built after that
			// reuses the same MoveCopyItemRequestReader.
			moveCopyReader =  MoveCopyItemRequestReader.GetInstance(null);
		}

		new public static CopyItemRequestReader GetInstance(String elementName) {
			CopyItemRequestReader instance =  ElementObjectRegistry.FindElement<CopyItemRequestReader>(elementName);
			if (instance == null) {
				instance =  new CopyItemRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		override public void ReadContent(XmlReader reader, SoftDeleteItemsRequest request) {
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
