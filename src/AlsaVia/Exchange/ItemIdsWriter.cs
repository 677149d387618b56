/*
 * Serializes a GetUnreadCountRequest as the common request content followed by an ItemIds list,
 * with one ItemId element for each entry of Folders. Unlike the folder writers, it does no type
 * dispatch: every entry goes to the same ItemIdWriter, fetched from its registry inside the loop.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class ItemIdsWriter : ElementWriter<GetUnreadCountRequest> {
    private ExchangeElement2 baseWriter;
    private ItemIdWriter itemIdWriter;
    // Constructor.
    public ItemIdsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // A null element name makes the base writer write inline, inside this writer's element.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static ItemIdsWriter Create(string elementName, string xmlNamespace) {
    ItemIdsWriter instance = NamespacedObjectRegistry.FindObject<ItemIdsWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new ItemIdsWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, GetUnreadCountRequest request) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    // A null Folders omits ItemIds. An empty one writes the element with no children.
    if (request.Folders != null) {
    writer.WriteStartElement("m", "ItemIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
    foreach (EmailAddress itemId in request.Folders) {
    itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
    itemIdWriter.WriteXml(writer, itemId);
    }
    writer.WriteEndElement();
    }
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
