/*
 * Writes a CalendarPermissionSet as an optional wrapper holding up to two list elements.
 * CalendarPermissions gets one CalendarPermission child per entry, and UnknownEntries gets one
 * UnknownEntry string per name. CalendarFolderWriter calls it for a folder's Levels.
 */
using System.Xml;
namespace AlsaVia.Exchange {
    internal class PermissionSetWriter : ElementWriter<CalendarPermissionSet> {
        private CalendarPermissionWriter calendarPermissionWriter;
        public PermissionSetWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {

        }
        public static PermissionSetWriter GetOrCreate(string elementName, string xmlNamespace) {
            PermissionSetWriter writer = NamespacedObjectRegistry.FindObject<PermissionSetWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new PermissionSetWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, CalendarPermissionSet permissionSet) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null list leaves out its container element, while an empty non-null list writes
            // the container with no children.
            if ((permissionSet.Permissions != null)) {
                // The container is opened with a fixed "t" prefix, not with a prefix looked up
                // from XmlNamespaceRegistry as the wrapper element is.
                writer.WriteStartElement("t", "CalendarPermissions", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (CalendarPermissionEntry permission in permissionSet.Permissions) {
                    // The child writer is looked up inside the loop, once per permission, with the
                    // same name and namespace every time.
                    this.calendarPermissionWriter = CalendarPermissionWriter.GetOrCreate("CalendarPermission", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.calendarPermissionWriter.WriteXml(writer, permission);
                }
                writer.WriteEndElement();
            }
            if ((permissionSet.Names != null)) {
                writer.WriteStartElement("t", "UnknownEntries", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (string entry in permissionSet.Names) {
                    this.ValueWriter.WriteString(writer, entry, "UnknownEntry", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
                }
                writer.WriteEndElement();
            }
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
