/*
 * Fills a MoveItemsRequest from XML by matching each top-level element or attribute node on its
 * local name. An ItemIds subtree becomes an array of item identities, SavedItemFolderId and
 * SaveItemToFolder are set directly, and any other name goes to the shared ReaderBase. Child
 * readers are fetched by element name through their static getters at the point of use. The fields
 * holding them only remember the reader used last.
 */
namespace AlsaVia.Exchange {
	using System;
	using System.Xml;
	using System.Collections.Generic;

	internal class CreateItemRequestReader : ElementReader<MoveItemsRequest> {
		private ReaderBase baseReader;

		private OccurrenceItemIdReader occurrenceItemIdReader;
		private ItemRangesReader itemRangesReader;
		private ItemIdReader itemIdReader;
		private RecurringMasterItemIdReader recurringMasterItemIdReader;
		private FolderTargetReader folderReader;

		/// <summary>
		/// The fallback reader is fetched once here and then used for every element that no branch
		/// below matches.
		/// </summary>
		public CreateItemRequestReader(String elementName) : base(elementName) {
			baseReader =  ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// The registry is looked up by name first, and a new reader is registered only when that
		/// lookup returns null, so one name maps to one instance.
		/// </summary>
		new public static CreateItemRequestReader GetInstance(String elementName) {
			CreateItemRequestReader instance =  ElementObjectRegistry.FindElement<CreateItemRequestReader>(elementName);
			if (instance == null) {
				instance =  new CreateItemRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		override public void ReadContent(XmlReader reader, MoveItemsRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					String localName = reader.LocalName;
					if (localName == "ItemIds") {
						// The subtree reader covers ItemIds and its descendants, and each
						// recognised id element is read from its own nested subtree. An
						// unrecognised child name adds nothing to the list but is still stepped
						// over by AdvanceReader.
						XmlReader idReader = reader.ReadSubtree();
						List<ItemIdentity> itemIds =  new List<ItemIdentity>();
						while (HasMoreContent(idReader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								String idName = idReader.LocalName;
								if (idName == "RecurringMasterItemId") {
									occurrenceItemIdReader =  OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
									itemIds.Add(occurrenceItemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "RecurringMasterItemId");
								} else if (idName == "RecurringMasterItemIdRanges") {
									itemRangesReader =  ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
									itemIds.Add(itemRangesReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
								} else if (idName == "ItemId") {
									itemIdReader =  ItemIdReader.GetInstance("ItemId");
									itemIds.Add(itemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "ItemId");
								} else if (idName == "OccurrenceItemId") {
									recurringMasterItemIdReader =  RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
									itemIds.Add(recurringMasterItemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "OccurrenceItemId");
								}
							}
							AdvanceReader(idReader);
						}
						// Ids keep document order. A later ItemIds element replaces this array
						// rather than adding to it.
						request.ItemIds = itemIds.ToArray();
					} else if (localName == "SavedItemFolderId") {
						folderReader =  FolderTargetReader.GetCached("SavedItemFolderId");
						request.DestinationFolder = folderReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "SavedItemFolderId");
					} else if (localName == "SaveItemToFolder") {
						// The content is read with xs:boolean rules, so "1" and "0" are accepted
						// as well as "true" and "false".
						request.ReturnNewIds = reader.ReadContentAsBoolean();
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
