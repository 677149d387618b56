/*
 * Serializes a MarkAsReadRequest as a folder-creation body. It writes an optional wrapper, the
 * common request content, a ParentFolderId taken from FolderId, and a Folders list built from
 * ItemIds. Each list entry is routed by its exact runtime type to one of five folder writers.
 * Child writers come from their registries during writing and stay in fields, which end up holding
 * whichever writer ran last.
 */
namespace AlsaVia.Exchange {
    using System.IO;
    using System.Xml;

    internal class CreateFolderWriter : ElementWriter<MarkAsReadRequest> {
    private ExchangeElement2 baseWriter;
    private TargetFolderIdWriter parentFolderIdWriter;
    private PermissionedFolderWriter folderWriter;
    private SharingFolderWriter contactsFolderWriter;
    private CalendarFolderWriter calendarFolderWriter;
    private SearchFolderRequestWriter searchFolderWriter;
    private PermissionedFolderWrapperWriter tasksFolderWriter;
    // Constructor.
    public CreateFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // With a null element name, the base content lands directly inside this writer's element.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static CreateFolderWriter Create(string elementName, string xmlNamespace) {
    CreateFolderWriter instance = NamespacedObjectRegistry.FindObject<CreateFolderWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new CreateFolderWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, MarkAsReadRequest request) {
    // When ElementName is null, no wrapper is opened here and none is closed at the end, so the
    // output sits inside whatever element the caller has open.
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    if (request.FolderId != null) {
    // FolderId is written under the name ParentFolderId. It comes before the Folders list because
    // XmlWriter emits children in call order.
    parentFolderIdWriter = TargetFolderIdWriter.Create("ParentFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
    parentFolderIdWriter.WriteXml(writer, request.FolderId);
    }
    if (request.ItemIds != null) {
    // A null ItemIds collection omits Folders altogether. An empty collection writes an empty
    // Folders element.
    writer.WriteStartElement("m", "Folders", "http://schemas.microsoft.com/exchange/services/2006/messages");
    foreach (FolderPermissionBase folder in request.ItemIds) {
    // Matching uses exact type equality, so an entry whose type is none of these five, or is
    // derived from one of them, produces no output. The branch order does not change the output,
    // because at most one branch can match.
    if (folder.GetType() == typeof(SearchFolderBase)) {
    folderWriter = PermissionedFolderWriter.GetOrCreate("Folder", "http://schemas.microsoft.com/exchange/services/2006/types");
    folderWriter.WriteXml(writer, (SearchFolderBase) folder);
    }
    if (folder.GetType() == typeof(PermissionFolder)) {
    contactsFolderWriter = SharingFolderWriter.GetOrCreate("ContactsFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
    contactsFolderWriter.WriteXml(writer, (PermissionFolder) folder);
    }
    if (folder.GetType() == typeof(CalendarPermission)) {
    calendarFolderWriter = CalendarFolderWriter.GetOrCreate("CalendarFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
    calendarFolderWriter.WriteXml(writer, (CalendarPermission) folder);
    }
    if (folder.GetType() == typeof(SearchFolderQuery)) {
    searchFolderWriter = SearchFolderRequestWriter.GetOrCreate("SearchFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
    searchFolderWriter.WriteXml(writer, (SearchFolderQuery) folder);
    }
    if (folder.GetType() == typeof(SearchFolder)) {
    tasksFolderWriter = PermissionedFolderWrapperWriter.GetOrCreate("TasksFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
    tasksFolderWriter.WriteXml(writer, (SearchFolder) folder);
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
