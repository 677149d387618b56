/*
 * Fills a DeleteCalendarItemsRequest from XML by matching each top-level element's local name. An
 * ItemIds subtree becomes an array of item identities. DeleteType, SendMeetingCancellations and
 * AffectedTaskOccurrences are read as text and passed to their type parsers, and
 * SuppressReadReceipts is read as a boolean. Any unmatched element goes to the shared ReaderBase.
 * Three of the branches also set a second request flag to true whenever their element is present,
 * whatever its value.
 */
namespace AlsaVia.Exchange {
	using System;
	using System.Xml;
	using System.Collections.Generic;

	internal class DeleteItemRequestReader : ElementReader<DeleteCalendarItemsRequest> {
		private ReaderBase baseReader;

		private RecurringMasterItemIdReader recurringMasterItemIdReader;
		private ItemIdReader itemIdReader;
		private OccurrenceItemIdReader occurrenceItemIdReader;
		private ItemRangesReader itemRangesReader;

		/// <summary>
		/// The fallback ReaderBase comes from GetOrCreate(null) once per instance and serves every
		/// unmatched element.
		/// </summary>
		public DeleteItemRequestReader(String elementName) : base(elementName) {
			baseReader =  ReaderBase.GetOrCreate(null);
		}

		new public static DeleteItemRequestReader GetInstance(String elementName) {
			DeleteItemRequestReader instance =  ElementObjectRegistry.FindElement<DeleteItemRequestReader>(elementName);
			if (instance == null) {
				instance =  new DeleteItemRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		/// <summary>
		/// When ReadUntilElement reports success, the reader is advanced once before the loop. The
		/// do-while then handles the current node at least once before CanReadElement is checked.
		/// </summary>
		override public void ReadContent(XmlReader reader, DeleteCalendarItemsRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					String localName = reader.LocalName;
					if (localName == "ItemIds") {
						XmlReader idReader = reader.ReadSubtree();
						List<ItemIdentity> itemIds =  new List<ItemIdentity>();
						// Recognised id elements are added in document order, and each kind uses
						// its own named child reader. Any other child name contributes nothing but
						// is still advanced past.
						while (HasMoreContent(idReader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								String idName = idReader.LocalName;
								if (idName == "OccurrenceItemId") {
									recurringMasterItemIdReader =  RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
									itemIds.Add(recurringMasterItemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "OccurrenceItemId");
								} else if (idName == "ItemId") {
									itemIdReader =  ItemIdReader.GetInstance("ItemId");
									itemIds.Add(itemIdReader.CreateAndRead(idReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "ItemId");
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
						// Assigning here replaces any earlier array, so if ItemIds appears twice
						// only the second list is kept.
						request.ItemIds = itemIds.ToArray();
					} else if (localName == "DeleteType") {
						String deleteType = reader.ReadContentAsString();
						request.DisposalType = DisposalTypeParser.ParseDisposalType(deleteType);
					} else if (localName == "SendMeetingCancellations") {
						String cancellations = reader.ReadContentAsString();
						request.SendCancellations = CalendarItemCreateOrDeleteOperationTypeParser.Parse(cancellations);
						// SuppressReadReceipts is set to true whenever this element appears,
						// regardless of the parsed cancellation value.
						request.SuppressReadReceipts = true;
					} else if (localName == "AffectedTaskOccurrences") {
						String occurrences = reader.ReadContentAsString();
						request.AffectedOccurrences = AffectedTaskOccurrencesTypeParser.Parse(occurrences);
						// IncludeOccurrences likewise becomes true for any AffectedTaskOccurrences
						// element.
						request.IncludeOccurrences = true;
					} else if (localName == "SuppressReadReceipts") {
						// The boolean read from the SuppressReadReceipts element is stored in
						// SaveCopy, and ShowDialog is set to true alongside it. The content
						// follows xs:boolean rules, so "1" counts as true.
						request.SaveCopy = reader.ReadContentAsBoolean();
						request.ShowDialog = true;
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
