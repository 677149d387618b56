/*
 * Serializes a FindFolderRequest as a sequence of optional parts. The common content comes first,
 * then Traversal, FolderShape from Paging, a page view chosen from ParentFolder, a Restriction
 * from StartFolder, and finally ParentFolderIds from FolderShape. Each part is skipped when its
 * source property is null, except Traversal, which is always written. Child serializers are
 * fetched from their registries while writing and are kept in fields.
 */
namespace AlsaVia.Exchange {
    using System.IO;
    using System.Xml;

    internal class FindFolderWriter : ElementWriter<FindFolderRequest> {
    private ExchangeElement2 baseWriter;
    private ItemShapeSerializer folderShapeWriter;
    private FractionSerializer fractionalPageWriter;
    private OffsetBasePointSerializer indexedPageWriter;
    private RestrictionWriter restrictionWriter;
    private ItemIdentitySerializer folderIdWriter;
    private DistinguishedFolderIdSerializer distinguishedFolderIdWriter;
    // Constructor.
    public FindFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // With a null element name, the base writer writes its content into this writer's element
    // instead of wrapping it.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static FindFolderWriter Create(string elementName, string xmlNamespace) {
    FindFolderWriter instance = NamespacedObjectRegistry.FindObject<FindFolderWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new FindFolderWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, FindFolderRequest request) {
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    // Traversal is written on every call, directly after the base content. The later parts follow
    // in the order of these calls.
    ValueWriter.WriteEnum(writer, request.Traversal, "Traversal", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
    // The Paging property is written as the FolderShape element.
    if (request.Paging != null) {
    folderShapeWriter = ItemShapeSerializer.Create("FolderShape", "http://schemas.microsoft.com/exchange/services/2006/messages");
    folderShapeWriter.WriteXml(writer, request.Paging);
    }
    // ParentFolder chooses the page view by its exact type. An OffsetRange gives
    // FractionalPageFolderView and an IndexRange gives IndexedPageFolderView. Any other type,
    // including a derived one, writes no view.
    if (request.ParentFolder != null) {
    if (request.ParentFolder.GetType() == typeof(OffsetRange)) {
    fractionalPageWriter = FractionSerializer.Create("FractionalPageFolderView", "http://schemas.microsoft.com/exchange/services/2006/messages");
    fractionalPageWriter.WriteXml(writer, (OffsetRange) request.ParentFolder);
    }
    if (request.ParentFolder.GetType() == typeof(IndexRange)) {
    indexedPageWriter = OffsetBasePointSerializer.Create("IndexedPageFolderView", "http://schemas.microsoft.com/exchange/services/2006/messages");
    indexedPageWriter.WriteXml(writer, (IndexRange) request.ParentFolder);
    }
    }
    // StartFolder, when present, is written as the Restriction element.
    if (request.StartFolder != null) {
    restrictionWriter = RestrictionWriter.GetOrCreate("Restriction", "http://schemas.microsoft.com/exchange/services/2006/messages");
    restrictionWriter.WriteXml(writer, request.StartFolder);
    }
    // FolderShape supplies the ParentFolderIds list. If it is null the element is omitted. If it
    // is empty the element is written with no children.
    if (request.FolderShape != null) {
    writer.WriteStartElement("m", "ParentFolderIds", "http://schemas.microsoft.com/exchange/services/2006/messages");
    foreach (FolderIdentity folderId in request.FolderShape) {
    // Only an exact AliasEntry or DistinguishedFolderIdentity is written. Other identity types
    // produce nothing.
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
