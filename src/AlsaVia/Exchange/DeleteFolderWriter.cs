/*
 * Serializes a DeleteFolderRequest. It writes the common request content, then DeleteType and
 * DeleteSubFolders, then a FolderIds list in which each identity is written as FolderId or
 * DistinguishedFolderId according to its exact runtime type. The serializers are fetched from
 * their registries inside the loop and kept in fields.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class DeleteFolderWriter : ElementWriter<DeleteFolderRequest> {
    private ExchangeElement2 baseWriter;
    private ItemIdentitySerializer folderIdWriter;
    private DistinguishedFolderIdSerializer distinguishedFolderIdWriter;
    // Constructor.
    public DeleteFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // A null element name lets the base writer emit its content inline, inside this writer's
    // element.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static DeleteFolderWriter Create(string elementName, string xmlNamespace) {
    DeleteFolderWriter instance = NamespacedObjectRegistry.FindObject<DeleteFolderWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new DeleteFolderWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, DeleteFolderRequest request) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    // DeleteType and DeleteSubFolders are written on every call, even when Folders is null. They
    // come from DisposalType and RecursiveDelete and precede FolderIds in the output.
    ValueWriter.WriteEnum(writer, request.DisposalType, "DeleteType", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
    ValueWriter.WriteBoolean(writer, request.RecursiveDelete, "DeleteSubFolders", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
    // A null Folders omits FolderIds. An empty one writes the element with no children.
    if (request.Folders != null) {
    writer.WriteStartElement("m", "FolderIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
    foreach (FolderIdentity folderId in request.Folders) {
    // An identity whose exact type is neither AliasEntry nor DistinguishedFolderIdentity is
    // skipped without output. The identities that match keep their list order.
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
