/*
 * Serializes a GetFolderPermissionsRequest as the common request content followed by an Items
 * list, with one Item element for each entry of Permissions. Every entry uses the same
 * CreateItemSerializer, fetched inside the loop. The list keeps the order of the collection.
 */
namespace AlsaVia.Exchange {
    using System.IO;
    using System.Xml;

    internal class ItemsWriter : ElementWriter<GetFolderPermissionsRequest> {
    private ExchangeElement2 baseWriter;
    private CreateItemSerializer itemWriter;
    // Constructor.
    public ItemsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // The base writer gets no element name, so its content sits directly inside this writer's
    // element.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static ItemsWriter Create(string elementName, string xmlNamespace) {
    ItemsWriter instance = NamespacedObjectRegistry.FindObject<ItemsWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new ItemsWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, GetFolderPermissionsRequest request) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    // When Permissions is null the Items element is left out. When it is empty, Items is written
    // with no children.
    if (request.Permissions != null) {
    writer.WriteStartElement("m", "Items", "http://schemas.microsoft.com/exchange/services/2006/messages");
    foreach (CreateActionRequest item in request.Permissions) {
    itemWriter = CreateItemSerializer.Create("Item", "http://schemas.microsoft.com/exchange/services/2006/types");
    itemWriter.WriteXml(writer, item);
    }
    writer.WriteEndElement();
    }
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
