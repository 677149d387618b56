/*
 * Wraps the ToFolderItemSerializer content for a SoftDeleteItemsRequest in an optional named
 * element, and caches instances in NamespacedObjectRegistry by namespace and element name.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class CopyItemSerializer : ElementWriter<SoftDeleteItemsRequest> {

    private ToFolderItemSerializer contentWriter = null;
    
    public CopyItemSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      // The content writer is created with a null element name, so it adds no element of its own
      // and the request's parts land directly inside this wrapper.
      this.contentWriter = ToFolderItemSerializer.Create(null, xmlNamespace);
    }  // Constructor.
    
    public static CopyItemSerializer Create(string elementName, string xmlNamespace) {
      CopyItemSerializer serializer = NamespacedObjectRegistry.FindObject<CopyItemSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new CopyItemSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, SoftDeleteItemsRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      // The content is written between the open and the close, so it sits inside the wrapper when
      // ElementName is set.
      this.contentWriter.WriteXml(writer, request);
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // CopyItemSerializer
  
  
}  // AlsaVia.Exchange
