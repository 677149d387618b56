/*
 * Serializes a DeleteFolderPathRequest. It writes the common request content, a DeleteType from
 * DisposalType, and a FolderIds list in which each identity is written as DistinguishedFolderId or
 * FolderId according to its exact runtime type. The serializers are taken from their registries as
 * each entry is written and are kept in fields.
 */
namespace AlsaVia.Exchange {
    using System.Xml;

    internal class EmptyFolderWriter : ElementWriter<DeleteFolderPathRequest> {
    private ExchangeElement2 baseWriter;
    private DistinguishedFolderIdSerializer distinguishedFolderIdWriter;
    private ItemIdentitySerializer folderIdWriter;
    // Constructor.
    public EmptyFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // The base writer has no element name, so its content goes straight into this writer's
    // element.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static EmptyFolderWriter Create(string elementName, string xmlNamespace) {
    EmptyFolderWriter instance = NamespacedObjectRegistry.FindObject<EmptyFolderWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new EmptyFolderWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, DeleteFolderPathRequest request) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    // DeleteType is always written, before FolderIds. No DeleteSubFolders value is written here.
    ValueWriter.WriteEnum(writer, request.DisposalType, "DeleteType", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
    if (request.Folders != null) {
    writer.WriteStartElement("m", "FolderIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
    // When Folders is null the FolderIds element is left out. When it is empty, FolderIds is
    // written empty.
    foreach (FolderIdentity folderId in request.Folders) {
    // Exact type equality decides the branch. An entry of any other type, including a subclass,
    // writes nothing. Checking the distinguished type first does not change the output, since only
    // one branch can match.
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
