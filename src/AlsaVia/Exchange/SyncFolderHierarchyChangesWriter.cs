/*
 * Serializes a GetFolderRequest as the common request content followed by a FolderChanges list,
 * with one FolderChange element for each FilterSpec in FolderIds, written in collection order.
 * Every entry uses the same FolderChangeWriter2, fetched from its registry inside the loop. The
 * last one fetched stays in a field.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class SyncFolderHierarchyChangesWriter : ElementWriter<GetFolderRequest> {
    private ExchangeElement2 baseWriter;
    private FolderChangeWriter2 folderChangeWriter;
    // Constructor.
    public SyncFolderHierarchyChangesWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // With a null element name, the base writer writes into this writer's element rather than
    // adding its own.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static SyncFolderHierarchyChangesWriter Create(string elementName, string xmlNamespace) {
    SyncFolderHierarchyChangesWriter instance = NamespacedObjectRegistry.FindObject<SyncFolderHierarchyChangesWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new SyncFolderHierarchyChangesWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, GetFolderRequest request) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    // A null FolderIds leaves out FolderChanges. An empty one writes the element with no children.
    if (request.FolderIds != null) {
    writer.WriteStartElement("m", "FolderChanges", "http://schemas.microsoft.com/exchange/services/2006/messages");
    foreach (FilterSpec change in request.FolderIds) {
    folderChangeWriter = FolderChangeWriter2.GetOrCreate("FolderChange", "http://schemas.microsoft.com/exchange/services/2006/types");
    folderChangeWriter.WriteXml(writer, change);
    }
    writer.WriteEndElement();
    }
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
