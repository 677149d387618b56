/*
 * Puts an optional named wrapper around the ToFolderItemSerializer content for a
 * HardDeleteItemsRequest. Instances are shared through NamespacedObjectRegistry under the key
 * namespace plus slash plus element name.
 */
using System.Xml;


namespace AlsaVia.Exchange {
  class MoveItemSerializer : ElementWriter<HardDeleteItemsRequest> {

    private ToFolderItemSerializer contentWriter = null;
    
    public MoveItemSerializer(string elementName, string xmlNamespace)
      : base(elementName, xmlNamespace) {
      this.contentWriter = ToFolderItemSerializer.Create(null, xmlNamespace);
    }  // Constructor.
    
    public static MoveItemSerializer Create(string elementName, string xmlNamespace) {
      MoveItemSerializer serializer = NamespacedObjectRegistry.FindObject<MoveItemSerializer>((xmlNamespace + "/") + elementName);
      if (serializer == null) {
        serializer = new MoveItemSerializer(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(serializer);
      }
      return serializer;
    }
    
    public override void WriteXml(XmlWriter writer, HardDeleteItemsRequest request) {
      if (this.ElementName != null) {
        writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
      }
      // The steps run as open, delegate, close, so the delegated content sits inside the wrapper.
      // With a null ElementName the content is written straight into the caller's current element.
      this.contentWriter.WriteXml(writer, request);
      if (this.ElementName != null) {
        writer.WriteEndElement();
      }
    }
    

  }  // MoveItemSerializer
  
  
}  // AlsaVia.Exchange
