/*
 * Writes a CalendarPermission as XML: the shared folder fields through the folder base writer, an
 * optional SharingEffectiveRights enum, then a nested PermissionSet element when Levels is
 * present. The wrapper element is emitted only when the writer has an element name, so the same
 * writer can also produce bare content inside a parent element.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using AlsaVia.Exchange;
namespace AlsaVia.Exchange {
    internal class CalendarFolderWriter : ElementWriter<CalendarPermission> {
        private FolderBaseWriter folderBaseWriter;
        /// <summary>
        /// Not set in the constructor; WriteXml assigns it on each call that has Levels, so it
        /// stays null until then.
        /// </summary>
        private PermissionSetWriter permissionSetWriter;
        public CalendarFolderWriter(string elementName, string xmlNamespace) : 
                base(elementName, xmlNamespace) {
            this.folderBaseWriter = FolderBaseWriter.GetOrCreate(null, xmlNamespace);
        }
        public static CalendarFolderWriter GetOrCreate(string elementName, string xmlNamespace) {
            CalendarFolderWriter writer = NamespacedObjectRegistry.FindObject<CalendarFolderWriter>((xmlNamespace + ("/" + elementName)));
            if ((writer == null)) {
                writer = new CalendarFolderWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter writer, CalendarPermission folder) {
            if ((this.ElementName != null)) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.folderBaseWriter.WriteFolder(writer, folder);
            // IsReadAccessSet decides whether ReadAccess is written; the enum value itself is
            // never checked.
            if (folder.IsReadAccessSet) {
                this.ValueWriter.WriteEnum(writer, ((Enum)(folder.ReadAccess)), "SharingEffectiveRights", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if ((folder.Levels != null)) {
                // The child writer is fetched with a fixed element name and the fixed types
                // namespace, not with this writer's own namespace.
                this.permissionSetWriter = PermissionSetWriter.GetOrCreate("PermissionSet", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.permissionSetWriter.WriteXml(writer, folder.Levels);
            }
            if ((this.ElementName != null)) {
                writer.WriteEndElement();
            }
        }
    }
}
