/*
 * Builds the query element for a FindItemsInFolderRequest. After the optional wrapper and the
 * shared base content, it writes Traversal, then ItemShape, a paging view, a grouping, a
 * Restriction, a SortOrder list, ParentFolderIds and a QueryString. Each of these parts is written
 * only when its request property is non-null. The view, grouping and folder-id parts pick their
 * writer from the exact runtime type of the value. The order of the blocks fixes the element order
 * in the XML. Child writers come from shared caches and are kept in fields of this serializer,
 * which the registry caches.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class FindItemSerializer : ElementWriter<FindItemsInFolderRequest> {

    private ExchangeElement2 baseWriter = null;
    private ItemResponseShapeWriter itemShapeWriter = null;
    private FractionSerializer fractionalViewWriter = null;
    private OffsetBasePointSerializer indexedViewWriter = null;
    private RenameFolderWriter contactsViewWriter = null;
    private CalendarViewWriter calendarViewWriter = null;
    private IndexedPagingWriter seekViewWriter = null;
    private GroupByAggregateWriter groupByWriter = null;
    private GroupByWriter distinguishedGroupByWriter = null;
    private RestrictionWriter restrictionWriter = null;
    private SortOrderWriter fieldOrderWriter = null;
    private DistinguishedFolderIdSerializer distinguishedFolderIdWriter = null;
    private ItemIdentitySerializer folderIdWriter = null;
    private SearchOptionsWriter queryStringWriter = null;
    
    public FindItemSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }  // Constructor.
    
    public static FindItemSerializer Create(string elementName, string xmlNamespace) {
      FindItemSerializer serializer = NamespacedObjectRegistry.FindObject<FindItemSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new FindItemSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, FindItemsInFolderRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      this.baseWriter.WriteElement(writer, request);
      // Traversal is written on every call, so it always comes before the optional elements.
      ValueWriter.WriteEnum(writer, request.Traversal , "Traversal", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      if (request.ParentFolder != null) {
        // The ItemShape element takes its content from ParentFolder. The ItemShape property feeds
        // the grouping block below.
        this.itemShapeWriter = ItemResponseShapeWriter.GetOrCreate("ItemShape", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.itemShapeWriter.WriteXml(writer, request.ParentFolder);
      }
      if (request.ItemParentFolder != null) {
        // At most one view element is written, because the five exact-type checks exclude each
        // other. A value of any other type, including a subclass, produces no view element.
        if (request.ItemParentFolder.GetType() == typeof(OffsetRange)) {
          this.fractionalViewWriter = FractionSerializer.Create("FractionalPageItemView", "http://schemas.microsoft.com/exchange/services/2006/messages");
          this.fractionalViewWriter.WriteXml(writer, ((OffsetRange)request.ItemParentFolder));
        }
        if (request.ItemParentFolder.GetType() == typeof(IndexRange)) {
          this.indexedViewWriter = OffsetBasePointSerializer.Create("IndexedPageItemView", "http://schemas.microsoft.com/exchange/services/2006/messages");
          this.indexedViewWriter.WriteXml(writer, ((IndexRange)request.ItemParentFolder));
        }
        if (request.ItemParentFolder.GetType() == typeof(TextRange)) {
          this.contactsViewWriter = RenameFolderWriter.GetOrCreate("ContactsView", "http://schemas.microsoft.com/exchange/services/2006/messages");
          this.contactsViewWriter.WriteXml(writer, ((TextRange)request.ItemParentFolder));
        }
        if (request.ItemParentFolder.GetType() == typeof(DateRange)) {
          this.calendarViewWriter = CalendarViewWriter.GetOrCreate("CalendarView", "http://schemas.microsoft.com/exchange/services/2006/messages");
          this.calendarViewWriter.WriteXml(writer, ((DateRange)request.ItemParentFolder));
        }
        if (request.ItemParentFolder.GetType() == typeof(IndexedRange)) {
          this.seekViewWriter = IndexedPagingWriter.GetOrCreate("SeekToConditionPageItemView", "http://schemas.microsoft.com/exchange/services/2006/messages");
          this.seekViewWriter.WriteXml(writer, ((IndexedRange)request.ItemParentFolder));
        }
      }
      if (request.ItemShape != null) {
        // The grouping writers are called through WriteContent rather than WriteXml.
        // AggregateGroupBy maps to GroupBy, StandardGroupBy maps to DistinguishedGroupBy, and any
        // other type writes nothing.
        if (request.ItemShape.GetType() == typeof(AggregateGroupBy)) {
          this.groupByWriter = GroupByAggregateWriter.GetOrCreate("GroupBy", "http://schemas.microsoft.com/exchange/services/2006/messages");
          this.groupByWriter.WriteContent(writer, ((AggregateGroupBy)request.ItemShape));
        }
        if (request.ItemShape.GetType() == typeof(StandardGroupBy)) {
          this.distinguishedGroupByWriter = GroupByWriter.GetOrCreate("DistinguishedGroupBy", "http://schemas.microsoft.com/exchange/services/2006/messages");
          this.distinguishedGroupByWriter.WriteContent(writer, ((StandardGroupBy)request.ItemShape));
        }
      }
      if (request.StartFolder != null) {
        this.restrictionWriter = RestrictionWriter.GetOrCreate("Restriction", "http://schemas.microsoft.com/exchange/services/2006/messages");
        // The Restriction element takes its content from StartFolder.
        this.restrictionWriter.WriteXml(writer, request.StartFolder);
      }
      if (request.SearchScope != null) {
        // The SortOrder container uses the literal prefix m rather than XmlNamespaceRegistry. It
        // is closed after the loop, so an empty SearchScope still yields an empty SortOrder
        // element.
        writer.WriteStartElement("m", "SortOrder", "http://schemas.microsoft.com/exchange/services/2006/messages");
        // Each SortOrder is written as a FieldOrder element in the enumeration order of
        // SearchScope. The writer is fetched again for every entry.
        foreach (SortOrder sortOrder in request.SearchScope) {
          this.fieldOrderWriter = SortOrderWriter.GetOrCreate("FieldOrder", "http://schemas.microsoft.com/exchange/services/2006/types");
          this.fieldOrderWriter.WriteContent(writer, sortOrder);
        }
        writer.WriteEndElement();
      }
      if (request.Items != null) {
        writer.WriteStartElement("m", "ParentFolderIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
        // DistinguishedFolderIdentity entries become DistinguishedFolderId and AliasEntry entries
        // become FolderId. Entries of other types are dropped, but the ParentFolderIds element is
        // still opened and closed.
        foreach (FolderIdentity folderId in request.Items) {
          if (folderId.GetType() == typeof(DistinguishedFolderIdentity)) {
            this.distinguishedFolderIdWriter = DistinguishedFolderIdSerializer.GetOrCreate("DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.distinguishedFolderIdWriter.WriteXml(writer, ((DistinguishedFolderIdentity)folderId));
          }
          if (folderId.GetType() == typeof(AliasEntry)) {
            this.folderIdWriter = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.folderIdWriter.WriteXml(writer, ((AliasEntry)folderId));
          }
        }
        writer.WriteEndElement();
      }
      if (request.Paging != null) {
        // QueryString is filled from Paging and is the last child before the wrapper closes.
        this.queryStringWriter = SearchOptionsWriter.GetOrCreate("QueryString", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.queryStringWriter.WriteContent(writer, request.Paging);
      }
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // FindItemSerializer
  
  
}  // AlsaVia.Exchange
