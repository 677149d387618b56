/*
 * Reads paging details into a SyncStateResponse: DLExpansion is parsed as a nested object, five
 * elements are read as typed values, and all other children are delegated to
 * ResponseMessageReader2. Each typed value is paired with a boolean that is set to true right
 * after the value is read.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class PagingInfoReader : ElementReader<SyncStateResponse> {
		private ResponseMessageReader2 responseReader;
		private PagingInfoReader2 pagingInfoReader;
		public PagingInfoReader(string elementName) : base(elementName) {
			responseReader = ResponseMessageReader2.GetInstance(null);
		}
		public static PagingInfoReader GetCachedReader(string elementName) {
			PagingInfoReader reader = ElementObjectRegistry.FindElement<PagingInfoReader>(elementName);
			if (reader == null) {
				reader = new PagingInfoReader(elementName);
				ElementObjectRegistry.RegisterElement(reader);
			}
			return reader;
		}
		public override void ReadContent(XmlReader reader, SyncStateResponse response) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					string localName = reader.LocalName;
					switch (localName) {
						case "DLExpansion":
							// Create is called on each match, and the field keeps the last
							// instance used.
							pagingInfoReader = PagingInfoReader2.Create("DLExpansion");
							response.Options = pagingInfoReader.CreateAndRead(reader.ReadSubtree());
							SkipAttributesOfElement(reader, "DLExpansion");
							break;
						// Each flag is assigned only after ReadContentAsInt or
						// ReadContentAsBoolean returns, so a value that fails to convert leaves
						// its flag unchanged and the exception reaches the caller.
						case "IndexedPagingOffset":
							response.PageSize = reader.ReadContentAsInt();
							response.IncludeDeleted = true;
							break;
						case "NumeratorOffset":
							response.Offset = reader.ReadContentAsInt();
							response.IncludeHidden = true;
							break;
						case "AbsoluteDenominator":
							response.Depth = reader.ReadContentAsInt();
							response.Recursive = true;
							break;
						case "IncludesLastItemInRange":
							response.Flat = reader.ReadContentAsBoolean();
							response.Compact = true;
							break;
						case "TotalItemsInView":
							response.Version = reader.ReadContentAsInt();
							response.Enabled = true;
							break;
						default:
							responseReader.ReadContent(reader, response);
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
