/*
 * Holds the element rules shared by move and copy requests. It fills a DeleteItemsRequest from a
 * destination folder, a list of item ids and a ReturnNewItemIds flag, and passes every other
 * element to the shared ReaderBase. The copy and move readers obtain it through GetInstance(null)
 * and call ReadContent for each element they meet, so a change here affects both.
 */
namespace AlsaVia.Exchange {
	using System;
	using System.Xml;
	using System.Collections.Generic;

	internal class MoveCopyItemRequestReader : ElementReader<DeleteItemsRequest> {
		private ReaderBase baseReader;

		private FolderTargetReader folderReader;
		private RecurringMasterItemIdReader recurringMasterItemIdReader;
		private OccurrenceItemIdReader occurrenceItemIdReader;
		private ItemIdReader itemIdReader;
		private ItemRangesReader itemRangesReader;

		public MoveCopyItemRequestReader(String elementName) : base(elementName) {
			// The fallback ReaderBase is fetched once here and then used for every unmatched
			// element.
			baseReader =  ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// The registry lookup decides reuse: a new instance is built and registered only when none
		/// exists for the given name, including the null name the copy and move readers pass.
		/// </summary>
		new public static MoveCopyItemRequestReader GetInstance(String elementName) {
			MoveCopyItemRequestReader instance =  ElementObjectRegistry.FindElement<MoveCopyItemRequestReader>(elementName);
			if (instance == null) {
				instance =  new MoveCopyItemRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		/// <summary>
		/// As in the other readers, ReadContent first advances past the opening element when
		/// ReadUntilElement succeeds. The do-while then handles the current node at least once.
		/// </summary>
		override public void ReadContent(XmlReader reader, DeleteItemsRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					String localName = reader.LocalName;
					if (localName == "ToFolderId") {
						folderReader =  FolderTargetReader.GetCached("ToFolderId");
						// The folder read from ToFolderId is stored in ParentFolder, and a
						// repeated ToFolderId replaces it.
						request.ParentFolder = folderReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "ToFolderId");
					} else if (localName == "ItemIds") {
						XmlReader idReader = reader.ReadSubtree();
						List<ItemIdentity> itemIds =  new List<ItemIdentity>();
						// Recognised id elements are added in document order, each through its own
						// named reader. An unrecognised child adds nothing but is still advanced
						// past.
						while (HasMoreContent(idReader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								String idName = idReader.LocalName;
								if (idName == "OccurrenceItemId") {
									recurringMasterItemIdReader =  RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
									itemIds.Add(recurringMasterItemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "OccurrenceItemId");
								} else if (idName == "RecurringMasterItemId") {
									occurrenceItemIdReader =  OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
									itemIds.Add(occurrenceItemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "RecurringMasterItemId");
								} else if (idName == "ItemId") {
									itemIdReader =  ItemIdReader.GetInstance("ItemId");
									itemIds.Add(itemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "ItemId");
								} else if (idName == "RecurringMasterItemIdRanges") {
									itemRangesReader =  ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
									itemIds.Add(itemRangesReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
								}
							}
							AdvanceReader(idReader);
						}
						// The array replaces any earlier ItemIds value on the request.
						request.ItemIds = itemIds.ToArray();
					} else if (localName == "ReturnNewItemIds") {
						// For <ReturnNewItemIds>true</ReturnNewItemIds>, Read moves to the text
						// node, Convert.ToBoolean gives true, and SoftDelete is set to true as
						// well. An empty element sets neither property.
						if (!reader.IsEmptyElement) {
							reader.Read();
							String value = reader.Value;
							request.SuppressReadReceipts = Convert.ToBoolean(value);
							request.SoftDelete = true;
						}
					} else {
						baseReader.ReadCommonElement(reader, request);
					}
				}
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
		}
	}
}
