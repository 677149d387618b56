/*
 * Writes the body shared by the copy and move writers. It emits the common request content, an
 * optional ToFolderId from FolderId, and an optional FolderIds list from Items, where each
 * identity is written by the serializer that matches its exact runtime type. The copy and move
 * writers create it with a null element name, so its content fills their own elements. Child
 * serializers are fetched from their registries during writing.
 */
namespace AlsaVia.Exchange {
    using System.IO;
    using System.Xml;

    internal class MoveCopyFolderWriter : ElementWriter<EmptyFolderRequestBase> {
    private ExchangeElement2 baseWriter;
    private TargetFolderIdWriter toFolderIdWriter;
    private ItemIdentitySerializer folderIdWriter;
    private DistinguishedFolderIdSerializer distinguishedFolderIdWriter;
    // Constructor.
    public MoveCopyFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // A null element name keeps the base writer from adding a wrapper of its own.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static MoveCopyFolderWriter Create(string elementName, string xmlNamespace) {
    MoveCopyFolderWriter instance = NamespacedObjectRegistry.FindObject<MoveCopyFolderWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new MoveCopyFolderWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, EmptyFolderRequestBase request) {
    if (ElementName != null) {
    // When created with a null ElementName, as the copy and move writers do, this writer opens and
    // closes no element of its own.
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    // FolderId is written under the name ToFolderId. It comes before FolderIds because output
    // order follows call order.
    if (request.FolderId != null) {
    toFolderIdWriter = TargetFolderIdWriter.Create("ToFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
    toFolderIdWriter.WriteXml(writer, request.FolderId);
    }
    // A null Items omits FolderIds. An empty one writes an empty FolderIds element.
    if (request.Items != null) {
    writer.WriteStartElement("m", "FolderIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
    foreach (FolderIdentity folderId in request.Items) {
    // An identity that is exactly AliasEntry becomes FolderId, and one that is exactly
    // DistinguishedFolderIdentity becomes DistinguishedFolderId. Any other type, including a
    // subclass, writes nothing.
    if (folderId.GetType() == typeof(AliasEntry)) {
    folderIdWriter = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
    folderIdWriter.WriteXml(writer, (AliasEntry) folderId);
    }
    if (folderId.GetType() == typeof(DistinguishedFolderIdentity)) {
    distinguishedFolderIdWriter = DistinguishedFolderIdSerializer.GetOrCreate("DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
    distinguishedFolderIdWriter.WriteXml(writer, (DistinguishedFolderIdentity) folderId);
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
