/*
 * Writes an UpdateItemRequest: an optional wrapper, the base content, a ConflictResolution value
 * that is always written, three flag-gated values, an optional SavedItemFolderId from
 * ParentFolder, and an ItemChanges list. Each ItemChange is written by ItemChangeWriter2 through
 * WriteContent, in the enumeration order of ItemChanges.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class UpdateItemSerializer : ElementWriter<UpdateItemRequest> {

    private ExchangeElement2 baseWriter = null;
    private TargetFolderIdWriter folderIdWriter = null;
    private ItemChangeWriter2 itemChangeWriter = null;
    
    public UpdateItemSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }  // Constructor.
    
    public static UpdateItemSerializer Create(string elementName, string xmlNamespace) {
      UpdateItemSerializer serializer = NamespacedObjectRegistry.FindObject<UpdateItemSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new UpdateItemSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, UpdateItemRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      this.baseWriter.WriteElement(writer, request);
      // ConflictResolution is the only value written without a condition, so it always comes right
      // after the base content.
      ValueWriter.WriteEnum(writer, request.ConflictResolution , "ConflictResolution", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      // Each gate reads a different property than the value it writes. SuppressReadReceipts guards
      // MessageDisposition, SaveCopy guards SendMeetingInvitationsOrCancellations, and AutoResolve
      // guards the SuppressReadReceipts element, which carries ShowDialog.
      if (request.SuppressReadReceipts) {
        ValueWriter.WriteEnum(writer, request.MessageDisposition , "MessageDisposition", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      }
      if (request.SaveCopy) {
        ValueWriter.WriteEnum(writer, request.SendUpdates , "SendMeetingInvitationsOrCancellations", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      }
      if (request.AutoResolve) {
        ValueWriter.WriteBoolean(writer, request.ShowDialog , "SuppressReadReceipts", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
      }
      if (request.ParentFolder != null) {
        // The folder element is written only when ParentFolder is non-null; a null ParentFolder
        // produces no empty element.
        this.folderIdWriter = TargetFolderIdWriter.Create("SavedItemFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.folderIdWriter.WriteXml(writer, request.ParentFolder);
      }
      if (request.ItemChanges != null) {
        // ItemChanges is opened with the literal m prefix and closed after the loop, so an empty
        // collection still produces an empty ItemChanges element.
        writer.WriteStartElement("m", "ItemChanges", "http://schemas.microsoft.com/exchange/services/2006/messages");
        foreach (GroupingSpec itemChange in request.ItemChanges) {
          this.itemChangeWriter = ItemChangeWriter2.GetOrCreate("ItemChange", "http://schemas.microsoft.com/exchange/services/2006/types");
          this.itemChangeWriter.WriteContent(writer, itemChange);
        }
        writer.WriteEndElement();
      }
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // UpdateItemSerializer
  
  
}  // AlsaVia.Exchange
