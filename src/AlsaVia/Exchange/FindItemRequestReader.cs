/*
 * Fills a FindItemsInFolderRequest from XML with one switch over each top-level element's local
 * name. Most cases fetch a named child reader, read the element's subtree into one request
 * property, then skip that element's attributes. SortOrder and ParentFolderIds instead gather
 * several children into arrays, Traversal is parsed from text, and unmatched names fall through to
 * the shared ReaderBase. Several cases write the same property, so when alternatives appear
 * together the later element in the document decides the value.
 */
namespace AlsaVia.Exchange {
	using System;
	using System.Xml;
	using System.Collections.Generic;

	internal class FindItemRequestReader : ElementReader<FindItemsInFolderRequest> {
		private ReaderBase baseReader;

		/// <summary>
		/// Each child-reader field is reassigned whenever its element is matched and is used only
		/// right after that assignment. Between elements it just holds the reader fetched last.
		/// </summary>
		private BodyResponseShapeReader itemShapeReader;
		private FractionReader fractionalPageReader;
		private OffsetReader indexedPageReader;
		private RenameFolderReader contactsViewReader;
		private DateRangeReader2 calendarViewReader;
		private ConditionBasePointReader seekToConditionReader;
		private GroupByParser groupByReader;
		private StandardGroupByParser distinguishedGroupByReader;
		private RestrictionReader restrictionReader;
		private FieldOrderParser fieldOrderReader;
		private DistinguishedFolderIdParser distinguishedFolderIdReader;
		private FolderIdParser folderIdReader;
		private SearchOptionsParser queryStringReader;

		public FindItemRequestReader(String elementName) : base(elementName) {
			// The shared fallback reader is fetched once, at construction, and receives every name
			// the switch does not list.
			baseReader =  ReaderBase.GetOrCreate(null);
		}

		/// <summary>
		/// Lookup by name comes first. A new reader is created and registered only when the
		/// registry returns null, so repeated calls with one name share one instance.
		/// </summary>
		new public static FindItemRequestReader GetInstance(String elementName) {
			FindItemRequestReader instance =  ElementObjectRegistry.FindElement<FindItemRequestReader>(elementName);
			if (instance == null) {
				instance =  new FindItemRequestReader(elementName);
				ElementObjectRegistry.RegisterElement(instance);
			}
			return instance;
		}

		override public void ReadContent(XmlReader reader, FindItemsInFolderRequest request) {
			if (ReadUntilElement(reader)) {
				AdvanceReader(reader);
			}
			do {
				if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
					switch (reader.LocalName) {
						case "ItemShape":
						itemShapeReader =  BodyResponseShapeReader.GetCachedBodyResponseShapeReader("ItemShape");
						request.ParentFolder = itemShapeReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "ItemShape");
						break;

						// All five view cases write ItemParentFolder. For example, an
						// IndexedPageItemView followed by a CalendarView leaves the request
						// holding the CalendarView result, because the second assignment
						// overwrites the first.
						case "FractionalPageItemView":
						fractionalPageReader =  FractionReader.GetOrCreate("FractionalPageItemView");
						request.ItemParentFolder = fractionalPageReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "FractionalPageItemView");
						break;

						case "IndexedPageItemView":
						indexedPageReader =  OffsetReader.GetOrCreate("IndexedPageItemView");
						request.ItemParentFolder = indexedPageReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "IndexedPageItemView");
						break;

						case "ContactsView":
						contactsViewReader =  RenameFolderReader.GetCachedRenameFolderReader("ContactsView");
						request.ItemParentFolder = contactsViewReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "ContactsView");
						break;

						case "CalendarView":
						calendarViewReader =  DateRangeReader2.GetOrCreate("CalendarView");
						request.ItemParentFolder = calendarViewReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "CalendarView");
						break;

						case "SeekToConditionPageItemView":
						seekToConditionReader =  ConditionBasePointReader.GetOrCreate("SeekToConditionPageItemView");
						request.ItemParentFolder = seekToConditionReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "SeekToConditionPageItemView");
						break;

						// GroupBy and DistinguishedGroupBy both write ItemShape, so whichever of
						// them comes last in the document is kept.
						case "GroupBy":
						groupByReader =  GroupByParser.GetOrCreate("GroupBy");
						request.ItemShape = groupByReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "GroupBy");
						break;

						case "DistinguishedGroupBy":
						distinguishedGroupByReader =  StandardGroupByParser.GetOrCreate("DistinguishedGroupBy");
						request.ItemShape = distinguishedGroupByReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "DistinguishedGroupBy");
						break;

						// The Restriction subtree is read as a whole by its own reader, and the
						// result is stored in StartFolder.
						case "Restriction":
						restrictionReader =  RestrictionReader.GetOrCreate("Restriction");
						request.StartFolder = restrictionReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "Restriction");
						break;

						case "SortOrder":
						// Only FieldOrder children are read. Each becomes one SortOrder in
						// document order, and the finished array goes to SearchScope, replacing
						// any earlier one.
						XmlReader sortReader = reader.ReadSubtree();
						List<SortOrder> sortOrders =  new List<SortOrder>();
						while (HasMoreContent(sortReader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								String fieldName = sortReader.LocalName;
								if (fieldName == "FieldOrder") {
									fieldOrderReader =  FieldOrderParser.GetOrCreate("FieldOrder");
									sortOrders.Add(fieldOrderReader.CreateAndRead(sortReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "FieldOrder");
								}
							}
							AdvanceReader(sortReader);
						}
						request.SearchScope = sortOrders.ToArray();
						break;

						case "ParentFolderIds":
						// DistinguishedFolderId and FolderId children are mixed into one list in
						// the order they appear. Other child names are advanced past without
						// adding anything.
						XmlReader folderReader = reader.ReadSubtree();
						List<FolderIdentity> folderIds =  new List<FolderIdentity>();
						while (HasMoreContent(folderReader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								String folderElementName = folderReader.LocalName;
								if (folderElementName == "DistinguishedFolderId") {
									distinguishedFolderIdReader =  DistinguishedFolderIdParser.GetOrCreate("DistinguishedFolderId");
									folderIds.Add(distinguishedFolderIdReader.CreateAndRead(folderReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "DistinguishedFolderId");
								} else if (folderElementName == "FolderId") {
									folderIdReader =  FolderIdParser.GetOrCreate("FolderId");
									folderIds.Add(folderIdReader.CreateAndRead(folderReader.ReadSubtree()));
									SkipAttributesOfElement(reader, "FolderId");
								}
							}
							AdvanceReader(folderReader);
						}
						// The folder identities are stored in Items as a fresh array. A second
						// ParentFolderIds element overwrites rather than extends it.
						request.Items = folderIds.ToArray();
						break;

						case "QueryString":
						queryStringReader =  SearchOptionsParser.GetOrCreate("QueryString");
						request.Paging = queryStringReader.CreateAndRead(reader.ReadSubtree());
						SkipAttributesOfElement(reader, "QueryString");
						break;

						case "Traversal":
						// Traversal is read as text and converted by ItemQueryTraversalTypeParser
						// before being stored.
						String traversal = reader.ReadContentAsString();
						request.Traversal = ItemQueryTraversalTypeParser.Parse(traversal);
						break;

						default:
						// Any name not listed above is handed to ReadCommonElement together with
						// the request, so shared elements are handled in one place.
						baseReader.ReadCommonElement(reader, request);
						break;
					}
				}
				// The outer reader is advanced after each element only when this reader has an
				// element name. The loop then continues for as long as CanReadElement allows.
				if (HasElementName) {
					AdvanceReader(reader);
				}
			} while (CanReadElement(reader));
		}
	}
}
