/*
 * Writes an UpdateItemsRequest in a fixed order: optional wrapper, base content, an ItemId from
 * ItemChanges, an Updates list, an Attachments list and a MakeItemImmutable flag. Updates entries
 * (GroupingBase) and attachment entries (AttachmentBase) are each sent by exact runtime type to
 * the writer for one element. Values of unlisted types are skipped. Child writers come from shared
 * caches keyed by element name and namespace, and the serializer itself is shared through
 * NamespacedObjectRegistry.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class ItemUpdateSerializer : ElementWriter<UpdateItemsRequest> {

    private ExchangeElement2 baseWriter = null;
    private ItemIdWriter itemIdWriter = null;
    private ItemWrapperWriter appendFieldWriter = null;
    private ItemUpdateWriter deleteFieldWriter = null;
    private ItemChangeWriter3 setFieldWriter = null;
    private ItemAttachmentSerializer itemAttachmentWriter = null;
    private ContactPhotoAttachmentSerializer fileAttachmentWriter = null;
    
    public ItemUpdateSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      this.baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }  // Constructor.
    
    public static ItemUpdateSerializer Create(string elementName, string xmlNamespace) {
      ItemUpdateSerializer serializer = NamespacedObjectRegistry.FindObject<ItemUpdateSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new ItemUpdateSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, UpdateItemsRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      this.baseWriter.WriteElement(writer, request);
      if (request.ItemChanges != null) {
        // Here ItemId is requested in the messages namespace. The item-id lists in the sibling
        // serializers request ItemId in the types namespace.
        this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/messages");
        this.itemIdWriter.WriteXml(writer, request.ItemChanges);
      }
      if (request.ItemIds != null) {
        writer.WriteStartElement("m", "Updates", "http://schemas.microsoft.com/exchange/services/2006/messages");
        // FieldGrouping maps to AppendToItemField, EmptyGrouping to DeleteItemField and
        // RangeGrouping to SetItemField. The output keeps the enumeration order of the ItemIds
        // collection.
        foreach (GroupingBase update in request.ItemIds) {
          if (update.GetType() == typeof(FieldGrouping)) {
            this.appendFieldWriter = ItemWrapperWriter.GetOrCreate("AppendToItemField", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.appendFieldWriter.WriteXml(writer, ((FieldGrouping)update));
          }
          if (update.GetType() == typeof(EmptyGrouping)) {
            this.deleteFieldWriter = ItemUpdateWriter.GetOrCreate("DeleteItemField", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.deleteFieldWriter.WriteXml(writer, ((EmptyGrouping)update));
          }
          if (update.GetType() == typeof(RangeGrouping)) {
            this.setFieldWriter = ItemChangeWriter3.GetOrCreate("SetItemField", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.setFieldWriter.WriteXml(writer, ((RangeGrouping)update));
          }
        }
        writer.WriteEndElement();
      }
      if (request.ItemShape != null) {
        writer.WriteStartElement("m", "Attachments", "http://schemas.microsoft.com/exchange/services/2006/messages");
        // The attachment entries come from ItemShape. ItemAttachment and FileAttachment are the
        // only types handled, and both writers are obtained with GetCached.
        foreach (AttachmentBase attachment in request.ItemShape) {
          if (attachment.GetType() == typeof(ItemAttachment)) {
            this.itemAttachmentWriter = ItemAttachmentSerializer.GetCached("ItemAttachment", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.itemAttachmentWriter.WriteXml(writer, ((ItemAttachment)attachment));
          }
          if (attachment.GetType() == typeof(FileAttachment)) {
            this.fileAttachmentWriter = ContactPhotoAttachmentSerializer.GetCached("FileAttachment", "http://schemas.microsoft.com/exchange/services/2006/types");
            this.fileAttachmentWriter.WriteXml(writer, ((FileAttachment)attachment));
          }
        }
        writer.WriteEndElement();
      }
      if (request.SuppressReadReceipts) {
        // MakeItemImmutable carries ConflictCheck and is written only when SuppressReadReceipts is
        // true. It uses WriteOptions.Default2, while most flag elements in these serializers use
        // NameOnly.
        ValueWriter.WriteBoolean(writer, request.ConflictCheck , "MakeItemImmutable", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
      }
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // ItemUpdateSerializer
  
  
}  // AlsaVia.Exchange
