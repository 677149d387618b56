/*
 * Writes one Create or Update folder change by inspecting the runtime type of holder.Permissions
 * and handing the object to the child writer for that type. Each child writer runs under its own
 * fixed element name: Folder, TasksFolder, CalendarFolder, ContactsFolder or SearchFolder.
 * FolderChangesWriter calls it once per change entry. Child writers are fetched through
 * GetOrCreate on every call and stored in the fields just before use.
 */
using System.Xml;
namespace AlsaVia.Exchange {
    internal class FolderChangeWriter : ElementWriter<FolderPermissionHolder> {
        private PermissionedFolderWriter permissionedFolderWriter;
        private PermissionedFolderWrapperWriter permissionedFolderWrapperWriter;
        private CalendarFolderWriter calendarFolderWriter;
        private SharingFolderWriter sharingFolderWriter;
        private SearchFolderRequestWriter searchFolderRequestWriter;
        public FolderChangeWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {

        }
        public static FolderChangeWriter GetOrCreate(string elementName, string xmlNamespace) {
            FolderChangeWriter writer = NamespacedObjectRegistry.FindObject<FolderChangeWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new FolderChangeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, FolderPermissionHolder holder) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null Permissions yields an empty wrapper element, or no output at all when the
            // element name is null.
            if ((holder.Permissions != null)) {
                // The comparisons use exact runtime types, so an instance of a subclass of any of
                // these types matches no branch and writes no content. Because each test names a
                // different type, at most one branch runs, even though the tests are not chained
                // with else.
                if ((holder.Permissions.GetType() == typeof(SearchFolderBase))) {
                    this.permissionedFolderWriter = PermissionedFolderWriter.GetOrCreate("Folder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.permissionedFolderWriter.WriteXml(writer, ((SearchFolderBase)(holder.Permissions)));
                }
                if ((holder.Permissions.GetType() == typeof(SearchFolder))) {
                    // A SearchFolder object is written under the TasksFolder element name; the
                    // mapping from type to element name comes from these literals, not from the
                    // type names.
                    this.permissionedFolderWrapperWriter = PermissionedFolderWrapperWriter.GetOrCreate("TasksFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.permissionedFolderWrapperWriter.WriteXml(writer, ((SearchFolder)(holder.Permissions)));
                }
                if ((holder.Permissions.GetType() == typeof(CalendarPermission))) {
                    this.calendarFolderWriter = CalendarFolderWriter.GetOrCreate("CalendarFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.calendarFolderWriter.WriteXml(writer, ((CalendarPermission)(holder.Permissions)));
                }
                if ((holder.Permissions.GetType() == typeof(PermissionFolder))) {
                    this.sharingFolderWriter = SharingFolderWriter.GetOrCreate("ContactsFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.sharingFolderWriter.WriteXml(writer, ((PermissionFolder)(holder.Permissions)));
                }
                if ((holder.Permissions.GetType() == typeof(SearchFolderQuery))) {
                    this.searchFolderRequestWriter = SearchFolderRequestWriter.GetOrCreate("SearchFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.searchFolderRequestWriter.WriteXml(writer, ((SearchFolderQuery)(holder.Permissions)));
                }
            }
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
