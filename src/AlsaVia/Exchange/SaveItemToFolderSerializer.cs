/*
 * Writes a MoveItemsRequest: an optional wrapper, the base content, a SaveItemToFolder boolean
 * that is always written, an ItemIds list and an optional SavedItemFolderId. Item ids are sent by
 * exact runtime type to four writers. The folder element comes after the list, whereas
 * ToFolderItemSerializer and ArchiveItemSerializer write their folder before ItemIds. Instances
 * are shared through NamespacedObjectRegistry, so the writer fields hold whatever the last call
 * fetched.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class SaveItemToFolderSerializer : ElementWriter<MoveItemsRequest> {

    private ExchangeElement2 baseWriter = null;
    private OccurrenceItemIdWriter recurringMasterItemIdWriter = null;
    private ItemRangesWriter itemIdRangesWriter = null;
    private ItemIdWriter itemIdWriter = null;
    private RecurringMasterItemIdWriter occurrenceItemIdWriter = null;
    private TargetFolderIdWriter folderIdWriter = null;
    
    public SaveItemToFolderSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }  // Constructor.
    
    public static SaveItemToFolderSerializer Create(string elementName, string xmlNamespace) {
      SaveItemToFolderSerializer serializer = NamespacedObjectRegistry.FindObject<SaveItemToFolderSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new SaveItemToFolderSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, MoveItemsRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      this.baseWriter.WriteElement(writer, request);
      // SaveItemToFolder is written from ReturnNewIds on every call with no flag guard, so a false
      // value still produces an element.
      ValueWriter.WriteBoolean(writer, request.ReturnNewIds , "SaveItemToFolder", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      if (request.ItemIds != null) {
        writer.WriteStartElement("m", "ItemIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
        // The branches are listed in a different order than in the other serializers, but each
        // check compares exact types, so the output for a given entry is unchanged. Entries of
        // other types write nothing.
        foreach (ItemIdentity itemId in request.ItemIds) {
          if (itemId.GetType() == typeof(ItemReference)) {
            this.recurringMasterItemIdWriter = OccurrenceItemIdWriter.GetOrCreate("RecurringMasterItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.recurringMasterItemIdWriter.WriteXml(writer, ((ItemReference)itemId));
          }
          if (itemId.GetType() == typeof(ContactAddressBook)) {
            this.itemIdRangesWriter = ItemRangesWriter.GetOrCreate("RecurringMasterItemIdRanges", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.itemIdRangesWriter.WriteXml(writer, ((ContactAddressBook)itemId));
          }
          if (itemId.GetType() == typeof(EmailAddress)) {
            this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.itemIdWriter.WriteXml(writer, ((EmailAddress)itemId));
          }
          if (itemId.GetType() == typeof(AttachmentReference)) {
            this.occurrenceItemIdWriter = RecurringMasterItemIdWriter.GetOrCreate("OccurrenceItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.occurrenceItemIdWriter.WriteXml(writer, ((AttachmentReference)itemId));
          }
        }
        writer.WriteEndElement();
      }
      if (request.DestinationFolder != null) {
        // The folder writer is obtained through Create under the name SavedItemFolderId and given
        // DestinationFolder. Nothing is written when DestinationFolder is null.
        this.folderIdWriter = TargetFolderIdWriter.Create("SavedItemFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.folderIdWriter.WriteXml(writer, request.DestinationFolder);
      }
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // SaveItemToFolderSerializer
  
  
}  // AlsaVia.Exchange
