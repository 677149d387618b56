/*
 * Writes a GetEffectiveRightsRequest as an optional wrapper, the base content, an optional
 * ItemShape taken from ParentFolder, and an optional ItemIds list. Each item id is matched by
 * exact runtime type against four types and written by the writer for that element. Entries that
 * match none of the four add nothing. NamespacedObjectRegistry caches the serializer by namespace
 * and element name, and its writer fields are reassigned during each call.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class GetItemSerializer : ElementWriter<GetEffectiveRightsRequest> {

    private ExchangeElement2 baseWriter = null;
    private ItemResponseShapeWriter itemShapeWriter = null;
    private RecurringMasterItemIdWriter occurrenceItemIdWriter = null;
    private OccurrenceItemIdWriter recurringMasterItemIdWriter = null;
    private ItemRangesWriter itemIdRangesWriter = null;
    private ItemIdWriter itemIdWriter = null;
    
    public GetItemSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      // The null element name makes the base writer add its content inside this element, with no
      // start and end tags of its own.
      this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }  // Constructor.
    
    public static GetItemSerializer Create(string elementName, string xmlNamespace) {
      GetItemSerializer serializer = NamespacedObjectRegistry.FindObject<GetItemSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new GetItemSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, GetEffectiveRightsRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      this.baseWriter.WriteElement(writer, request);
      // When ParentFolder is null the ItemShape element is left out entirely; no empty element is
      // written.
      if (request.ParentFolder != null) {
        this.itemShapeWriter = ItemResponseShapeWriter.GetOrCreate("ItemShape", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.itemShapeWriter.WriteXml(writer, request.ParentFolder);
      }
      if (request.ItemIds != null) {
        // The container uses the literal prefix m. When ItemIds is set but empty, the output is
        // still an empty ItemIds element.
        writer.WriteStartElement("m", "ItemIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
        foreach (ItemIdentity itemId in request.ItemIds) {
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
          // EmailAddress entries go to the ItemId element. Because every check compares exact
          // types, one entry triggers at most one of the four branches.
          if (itemId.GetType() == typeof(EmailAddress)) {
            this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.itemIdWriter.WriteXml(writer, ((EmailAddress)itemId));
          }
        }
        writer.WriteEndElement();
      }
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // GetItemSerializer
  
  
}  // AlsaVia.Exchange
