/*
 * Writes a CreateItemRequest in a fixed order: optional wrapper, base content, two optional enum
 * elements, an optional SavedItemFolderId and an optional Items block. Each optional part is
 * written only when a boolean flag on the request is true or a property is non-null. The child
 * writers are fetched from shared caches keyed by element name and namespace.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class CreateItemSerializer2 : ElementWriter<CreateItemRequest> {

    private ExchangeElement2 baseWriter = null;
    private TargetFolderIdWriter folderIdWriter = null;
    private ConversationItemsWriter itemsWriter = null;
    
    public CreateItemSerializer2(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }  // Constructor.
    
    public static CreateItemSerializer2 Create(string elementName, string xmlNamespace) {
      CreateItemSerializer2 serializer = NamespacedObjectRegistry.FindObject<CreateItemSerializer2>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new CreateItemSerializer2(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, CreateItemRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      this.baseWriter.WriteElement(writer, request);
      // MessageDisposition is written only when SuppressReadReceipts is true, and
      // SendMeetingInvitations only when ShowDialog is true. Otherwise the value is left out of
      // the XML, not written with a default.
      if (request.SuppressReadReceipts) {
        ValueWriter.WriteEnum(writer, request.MessageDisposition , "MessageDisposition", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      }
      if (request.ShowDialog) {
        ValueWriter.WriteEnum(writer, request.SendInvitations , "SendMeetingInvitations", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      }
      if (request.SavedItemFolder != null) {
        this.folderIdWriter = TargetFolderIdWriter.Create("SavedItemFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.folderIdWriter.WriteXml(writer, request.SavedItemFolder);
      }
      if (request.Items != null) {
        // Items is fetched through GetCached rather than Create or GetOrCreate, and the whole
        // Items collection is handed to that writer in one call.
        this.itemsWriter = ConversationItemsWriter.GetCached("Items", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.itemsWriter.WriteXml(writer, request.Items);
      }
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // CreateItemSerializer2
  
  
}  // AlsaVia.Exchange
