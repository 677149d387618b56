/*
 * Serializes a CopyItemsRequest to XML as an optional wrapper element, the shared base content, an
 * ArchiveSourceFolderId element when DestinationFolder is set, and an ItemIds list. Each ItemIds
 * entry is sent by its exact runtime type to the writer for one element. Create caches instances
 * in NamespacedObjectRegistry by namespace and element name, so callers share one serializer, and
 * its writer fields are reassigned during every WriteXml call.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class ArchiveItemSerializer : ElementWriter<CopyItemsRequest> {

    private ExchangeElement2 baseWriter = null;
    private TargetFolderIdWriter folderIdWriter = null;
    private ItemIdWriter itemIdWriter = null;
    private RecurringMasterItemIdWriter occurrenceItemIdWriter = null;
    private OccurrenceItemIdWriter recurringMasterItemIdWriter = null;
    private ItemRangesWriter itemIdRangesWriter = null;
    
    public ArchiveItemSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      // The base writer is fetched with a null element name, so it writes its content straight
      // into this serializer's element and opens no element of its own.
      this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }  // Constructor.
    
    public static ArchiveItemSerializer Create(string elementName, string xmlNamespace) {
      // The lookup key joins namespace and element name with a slash, so "ns" and "Archive" give
      // "ns/Archive", and a null element name gives "ns/".
      ArchiveItemSerializer serializer = NamespacedObjectRegistry.FindObject<ArchiveItemSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new ArchiveItemSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, CopyItemsRequest request) {
      if (this.ElementName != null) {
        // With a null ElementName no wrapper is opened, and the matching check at the end skips
        // the close, so start and end elements stay balanced.
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      this.baseWriter.WriteElement(writer, request);
      if (request.DestinationFolder != null) {
        this.folderIdWriter = TargetFolderIdWriter.Create("ArchiveSourceFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.folderIdWriter.WriteXml(writer, request.DestinationFolder);
      }
      if (request.ItemIds != null) {
        writer.WriteStartElement("m", "ItemIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
        // Entries are matched with exact GetType comparisons, so an entry whose type is a subclass
        // of a listed type matches no branch and writes nothing. An empty list still yields an
        // empty ItemIds element.
        foreach (ItemIdentity itemId in request.ItemIds) {
          if (itemId.GetType() == typeof(EmailAddress)) {
            this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.itemIdWriter.WriteXml(writer, ((EmailAddress)itemId));
          }
          if (itemId.GetType() == typeof(AttachmentReference)) {
            this.occurrenceItemIdWriter = RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.occurrenceItemIdWriter.WriteXml(writer, ((AttachmentReference)itemId));
          }
          if (itemId.GetType() == typeof(ItemReference)) {
            this.recurringMasterItemIdWriter = OccurrenceItemIdWriter.GetOrCreate("RecurringMasterItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.recurringMasterItemIdWriter.WriteXml(writer, ((ItemReference)itemId));
          }
          if (itemId.GetType() == typeof(ContactAddressBook)) {
            this.itemIdRangesWriter = ItemRangesWriter.GetOrCreate("RecurringMasterItemIdRanges", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.itemIdRangesWriter.WriteXml(writer, ((ContactAddressBook)itemId));
          }
        }
        writer.WriteEndElement();
      }
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // ArchiveItemSerializer
  
  
}  // AlsaVia.Exchange
