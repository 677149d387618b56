/*
 * Writes a DeleteCalendarItemsRequest: an optional wrapper, the base content, a DeleteType enum
 * that is always written, three flag-gated elements, then an ItemIds list. Each item id is sent by
 * its exact runtime type to one of four element writers. The writer is fetched for each entry and
 * stored in a field of this serializer, which NamespacedObjectRegistry shares.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class DeleteItemSerializer : ElementWriter<DeleteCalendarItemsRequest> {

    private ExchangeElement2 baseWriter = null;
    private RecurringMasterItemIdWriter occurrenceItemIdWriter = null;
    private ItemIdWriter itemIdWriter = null;
    private OccurrenceItemIdWriter recurringMasterItemIdWriter = null;
    private ItemRangesWriter itemIdRangesWriter = null;
    
    public DeleteItemSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }  // Constructor.
    
    public static DeleteItemSerializer Create(string elementName, string xmlNamespace) {
      DeleteItemSerializer serializer = NamespacedObjectRegistry.FindObject<DeleteItemSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new DeleteItemSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, DeleteCalendarItemsRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      this.baseWriter.WriteElement(writer, request);
      // DeleteType is the only value written on every call, so DisposalType is serialized even
      // when it holds its default.
      ValueWriter.WriteEnum(writer, request.DisposalType , "DeleteType", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      // Each of the next three elements is gated by its own boolean. SuppressReadReceipts gates
      // SendMeetingCancellations, IncludeOccurrences gates AffectedTaskOccurrences, and ShowDialog
      // gates the SuppressReadReceipts element, which carries SaveCopy.
      if (request.SuppressReadReceipts) {
        ValueWriter.WriteEnum(writer, request.SendCancellations , "SendMeetingCancellations", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      }
      if (request.IncludeOccurrences) {
        ValueWriter.WriteEnum(writer, request.AffectedOccurrences , "AffectedTaskOccurrences", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      }
      if (request.ShowDialog) {
        ValueWriter.WriteBoolean(writer, request.SaveCopy , "SuppressReadReceipts", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      }
      if (request.ItemIds != null) {
        writer.WriteStartElement("m", "ItemIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
        // The branches compare exact types, so each entry matches at most one of them and produces
        // at most one element. An entry of any other type, including a subclass, is skipped
        // without output.
        foreach (ItemIdentity itemId in request.ItemIds) {
          if (itemId.GetType() == typeof(AttachmentReference)) {
            this.occurrenceItemIdWriter = RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.occurrenceItemIdWriter.WriteXml(writer, ((AttachmentReference)itemId));
          }
          if (itemId.GetType() == typeof(EmailAddress)) {
            this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.itemIdWriter.WriteXml(writer, ((EmailAddress)itemId));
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
        // Closes ItemIds. The element is still written, empty, when ItemIds is non-null but holds
        // no entries.
        writer.WriteEndElement();
      }
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // DeleteItemSerializer
  
  
}  // AlsaVia.Exchange
