/*
 * Fills a CopyItemsRequest from an XmlReader by walking the request's child elements in one loop.
 * The ArchiveSourceFolderId and ItemIds children are each parsed by a per-element reader, and any
 * other element goes to the shared base reader. GetInstance keeps one reader per element name in
 * ElementObjectRegistry, so callers asking for the same name share state.
 */
namespace AlsaVia.Exchange {
	using System;
	using System.Xml;
	using System.Collections.Generic;

	/// <summary>
	/// Reads a copy request: the archive source folder and the item ids, with other elements going
	/// to the shared base reader.
	/// </summary>
	internal class ArchiveItemRequestReader : ElementReader<CopyItemsRequest> {
		/// <summary>
		/// Fetched under a null name, so this is the common-element reader also used by the other
		/// request readers.
		/// </summary>
		private ReaderBase baseReader;

		private FolderTargetReader folderReader;
		private ItemIdReader itemIdReader;
		private RecurringMasterItemIdReader recurringMasterItemIdReader;
		private OccurrenceItemIdReader occurrenceItemIdReader;
		private ItemRangesReader itemRangesReader;

		public ArchiveItemRequestReader(String elementName) : base(elementName) {
			baseReader =  ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// A lookup miss creates the reader and registers it, so later calls with the same name
		/// return that registered instance.
		/// </summary>
		new public static ArchiveItemRequestReader GetInstance(String elementName) {
			ArchiveItemRequestReader instance =  ElementObjectRegistry.FindElement<ArchiveItemRequestReader>(elementName);
			if (instance == null) {
				instance =  new ArchiveItemRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		/// <summary>
		/// Fills the request in place; a repeated ArchiveSourceFolderId or ItemIds element
		/// overwrites what the earlier one stored.
		/// </summary>
		override public void ReadContent(XmlReader reader, CopyItemsRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					String localName = reader.LocalName;
					if (localName == "ArchiveSourceFolderId") {
						// The folder reader is fetched again on every match rather than once in
						// the constructor.
						folderReader =  FolderTargetReader.GetCached("ArchiveSourceFolderId");
						// The archive source folder is stored as DestinationFolder.
						request.DestinationFolder = folderReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "ArchiveSourceFolderId");
					} else if (localName == "ItemIds") {
						XmlReader idReader = reader.ReadSubtree();
						List<ItemIdentity> itemIds =  new List<ItemIdentity>();
						// Children are collected in document order, and unknown id element names
						// are dropped without error.
						while (HasMoreContent(idReader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								String idName = idReader.LocalName;
								if (idName == "ItemId") {
									itemIdReader =  ItemIdReader.GetInstance("ItemId");
									itemIds.Add(itemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "ItemId");
								} else if (idName == "OccurrenceItemId") {
									// OccurrenceItemId is read by a RecurringMasterItemIdReader
									// and RecurringMasterItemId by an OccurrenceItemIdReader, the
									// same pairing used in the other readers.
									recurringMasterItemIdReader =  RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
									itemIds.Add(recurringMasterItemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "OccurrenceItemId");
								} else if (idName == "RecurringMasterItemId") {
									occurrenceItemIdReader =  OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
									itemIds.Add(occurrenceItemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "RecurringMasterItemId");
								} else if (idName == "RecurringMasterItemIdRanges") {
									itemRangesReader =  ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
									itemIds.Add(itemRangesReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
								}
							}
							AdvanceReader(idReader);
						}
						// Replaces any earlier array, so two ItemIds elements do not merge their
						// ids.
						request.ItemIds = itemIds.ToArray();
					} else {
						// Every element name not matched above, known or not, ends up here, so the
						// base reader decides what unknown elements do.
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
