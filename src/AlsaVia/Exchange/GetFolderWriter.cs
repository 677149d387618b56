/*
 * Serializes a FindFolderPathRequest: the common request content, an optional FolderShape taken
 * from Paging, and an optional FolderIds list taken from FolderShape. Each identity in the list is
 * written as DistinguishedFolderId or FolderId according to its exact runtime type. Child
 * serializers are fetched from their registries during writing and stored in fields.
 */
namespace AlsaVia.Exchange {
    using System.IO;
    using System.Xml;

    internal class GetFolderWriter : ElementWriter<FindFolderPathRequest> {
    private ExchangeElement2 baseWriter;
    private ItemShapeSerializer folderShapeWriter;
    private DistinguishedFolderIdSerializer distinguishedFolderIdWriter;
    private ItemIdentitySerializer folderIdWriter;
    // Constructor.
    public GetFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // The base writer is created with a null element name, so its output is placed directly inside
    // this writer's element.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static GetFolderWriter Create(string elementName, string xmlNamespace) {
    GetFolderWriter instance = NamespacedObjectRegistry.FindObject<GetFolderWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new GetFolderWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, FindFolderPathRequest request) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    // FolderShape is written from Paging before the FolderIds list, since output order follows
    // call order.
    if (request.Paging != null) {
    folderShapeWriter = ItemShapeSerializer.Create("FolderShape", "http://schemas.microsoft.com/exchange/services/2006/messages");
    folderShapeWriter.WriteXml(writer, request.Paging);
    }
    // A null FolderShape leaves out FolderIds. An empty one writes an empty FolderIds element.
    if (request.FolderShape != null) {
    writer.WriteStartElement("m", "FolderIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
    foreach (FolderIdentity folderId in request.FolderShape) {
    // Exact type equality picks the serializer. An identity of any other type, including a derived
    // one, is written as nothing.
    if (folderId.GetType() == typeof(DistinguishedFolderIdentity)) {
    distinguishedFolderIdWriter = DistinguishedFolderIdSerializer.GetOrCreate("DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
    distinguishedFolderIdWriter.WriteXml(writer, (DistinguishedFolderIdentity) folderId);
    }
    if (folderId.GetType() == typeof(AliasEntry)) {
    folderIdWriter = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
    folderIdWriter.WriteXml(writer, (AliasEntry) folderId);
    }
    }
    writer.WriteEndElement();
    }
    if (ElementName != null) {
    writer.WriteEndElement();
    }
    }
    }
}
