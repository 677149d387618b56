/*
 * Serializes a CreateFolderPathRequest in a fixed order: an optional wrapper element, the common
 * request content, an optional ParentFolderId, and then a RelativeFolderPath list. Each entry in
 * that list goes to the writer that matches its exact runtime type. Child writers are fetched from
 * their registries while writing and are stored in fields, so each field holds the writer that was
 * used last.
 */
namespace AlsaVia.Exchange {
    using System.IO;
    using System.Xml;

    internal class CreateFolderPathWriter : ElementWriter<CreateFolderPathRequest> {
    private ExchangeElement2 baseWriter;
    private TargetFolderIdWriter parentFolderIdWriter;
    private CalendarFolderWriter calendarFolderWriter;
    private PermissionedFolderWriter folderWriter;
    private PermissionedFolderWrapperWriter tasksFolderWriter;
    private SharingFolderWriter contactsFolderWriter;
    private SearchFolderRequestWriter searchFolderWriter;
    // Constructor.
    public CreateFolderPathWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
    // The base writer is given a null element name, so it writes its content straight into this
    // writer's element instead of opening one of its own.
    baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
    }
    // Methods.
    public static CreateFolderPathWriter Create(string elementName, string xmlNamespace) {
    // The cache key joins the namespace and the element name with a slash. For namespace "ns" and
    // name "X" the key is "ns/X", so a later call with the same pair returns the registered
    // instance.
    CreateFolderPathWriter instance = NamespacedObjectRegistry.FindObject<CreateFolderPathWriter>(xmlNamespace + "/" + elementName);
    if (instance == null) {
    instance = new CreateFolderPathWriter(elementName, xmlNamespace);
    NamespacedObjectRegistry.RegisterObject(instance);
    }
    return instance;
    }
    public override void WriteXml(XmlWriter writer, CreateFolderPathRequest request) {
    // A null ElementName means the caller has already opened the enclosing element, so both this
    // start and the matching end below are skipped.
    if (ElementName != null) {
    writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
    }
    baseWriter.WriteElement(writer, request);
    if (request.ParentFolder != null) {
    parentFolderIdWriter = TargetFolderIdWriter.Create("ParentFolderId", "http://schemas.microsoft.com/exchange/services/2006/messages");
    parentFolderIdWriter.WriteXml(writer, request.ParentFolder);
    }
    if (request.FolderPath != null) {
    // A null FolderPath leaves out RelativeFolderPath entirely. An empty one writes the element
    // with no children.
    writer.WriteStartElement("m", "RelativeFolderPath", "http://schemas.microsoft.com/exchange/services/2006/messages");
    foreach (FolderPermissionBase folder in request.FolderPath) {
    // Types are compared for exact equality, so an entry of any other type, including a derived
    // one, matches no branch and writes nothing. Since the five types differ, at most one branch
    // runs per entry, and list order is kept.
    if (folder.GetType() == typeof(CalendarPermission)) {
    calendarFolderWriter = CalendarFolderWriter.GetOrCreate("CalendarFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
    calendarFolderWriter.WriteXml(writer, (CalendarPermission) folder);
    }
    if (folder.GetType() == typeof(SearchFolderBase)) {
    folderWriter = PermissionedFolderWriter.GetOrCreate("Folder", "http://schemas.microsoft.com/exchange/services/2006/types");
    folderWriter.WriteXml(writer, (SearchFolderBase) folder);
    }
    if (folder.GetType() == typeof(SearchFolder)) {
    tasksFolderWriter = PermissionedFolderWrapperWriter.GetOrCreate("TasksFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
    tasksFolderWriter.WriteXml(writer, (SearchFolder) folder);
    }
    if (folder.GetType() == typeof(PermissionFolder)) {
    contactsFolderWriter = SharingFolderWriter.GetOrCreate("ContactsFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
    contactsFolderWriter.WriteXml(writer, (PermissionFolder) folder);
    }
    if (folder.GetType() == typeof(SearchFolderQuery)) {
    searchFolderWriter = SearchFolderRequestWriter.GetOrCreate("SearchFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
    searchFolderWriter.WriteXml(writer, (SearchFolderQuery) folder);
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
