/*
 * Writes the body shared by DeleteItemsRequest-typed requests: the base content, an optional
 * ToFolderId, an ItemIds list and an optional ReturnNewItemIds flag. CopyItemSerializer and
 * MoveItemSerializer create it with a null element name. In that case no wrapper is written and
 * the body goes straight into their elements. Item ids are sent by exact runtime type to four
 * element writers fetched from caches.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class ToFolderItemSerializer : ElementWriter<DeleteItemsRequest> {

    private ExchangeElement2 baseWriter = null;
    private TargetFolderIdWriter folderIdWriter = null;
    private RecurringMasterItemIdWriter occurrenceItemIdWriter = null;
    private OccurrenceItemIdWriter recurringMasterItemIdWriter = null;
    private ItemIdWriter itemIdWriter = null;
    private ItemRangesWriter itemIdRangesWriter = null;
    
    public ToFolderItemSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      // The base writer also gets a null name, so two levels of unnamed writers nest inside the
      // caller's element without adding extra elements.
      this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }  // Constructor.
    
    public static ToFolderItemSerializer Create(string elementName, string xmlNamespace) {
      // With a null element name the lookup key is the namespace followed by a slash, for example
      // "ns/".
      ToFolderItemSerializer serializer = NamespacedObjectRegistry.FindObject<ToFolderItemSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new ToFolderItemSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, DeleteItemsRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      this.baseWriter.WriteElement(writer, request);
      if (request.ParentFolder != null) {
        this.folderIdWriter = TargetFolderIdWriter.Create("ToFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.folderIdWriter.WriteXml(writer, request.ParentFolder);
      }
      if (request.ItemIds != null) {
        writer.WriteStartElement("m", "ItemIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
        // Each entry matches at most one branch, because the checks compare exact types. A
        // subclass or any other ItemIdentity type writes nothing inside ItemIds.
        foreach (ItemIdentity itemId in request.ItemIds) {
          if (itemId.GetType() == typeof(AttachmentReference)) {
            this.occurrenceItemIdWriter = RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.occurrenceItemIdWriter.WriteXml(writer, ((AttachmentReference)itemId));
          }
          if (itemId.GetType() == typeof(ItemReference)) {
            this.recurringMasterItemIdWriter = OccurrenceItemIdWriter.GetOrCreate("RecurringMasterItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.recurringMasterItemIdWriter.WriteXml(writer, ((ItemReference)itemId));
          }
          if (itemId.GetType() == typeof(EmailAddress)) {
            this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.itemIdWriter.WriteXml(writer, ((EmailAddress)itemId));
          }
          if (itemId.GetType() == typeof(ContactAddressBook)) {
            this.itemIdRangesWriter = ItemRangesWriter.GetOrCreate("RecurringMasterItemIdRanges", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.itemIdRangesWriter.WriteXml(writer, ((ContactAddressBook)itemId));
          }
        }
        writer.WriteEndElement();
      }
      // ReturnNewItemIds is written from SuppressReadReceipts, and only when SoftDelete is true.
      // This call passes WriteOptions.Default2 rather than NameOnly.
      if (request.SoftDelete) {
        ValueWriter.WriteBoolean(writer, request.SuppressReadReceipts , "ReturnNewItemIds", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
      }
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // ToFolderItemSerializer
  
  
}  // AlsaVia.Exchange
