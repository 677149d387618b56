/*
 * Writes a CompareFilter update as a set-style folder field. It emits shared update content from
 * FolderUpdateWriter, then the update's Value as one folder element picked by exact runtime type,
 * inside an optional outer element. It handles the same five value types and element names as the
 * append writer, testing them in a different order. That order has no effect, because exact types
 * can match at most one branch.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class SetFolderUpdateWriter : ElementWriter<CompareFilter>
    {
        
        /// <summary>
        /// Built once per instance with a null element name, so the common content goes straight
        /// into this writer's element.
        /// </summary>
        private FolderUpdateWriter folderUpdateWriter;
        
        /// <summary>
        /// Refetched from the registry whenever a matching value is written, and stays null until
        /// then.
        /// </summary>
        private PermissionedFolderWriter permissionedFolderWriter;
        
        private PermissionedFolderWrapperWriter permissionedFolderWrapperWriter;
        
        private CalendarFolderWriter calendarFolderWriter;
        
        private SharingFolderWriter sharingFolderWriter;
        
        private SearchFolderRequestWriter searchFolderRequestWriter;

        public SetFolderUpdateWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            folderUpdateWriter = FolderUpdateWriter.GetOrCreate(null, xmlNamespace);
        }

        public static SetFolderUpdateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // FindObject is tried first, so a writer registered earlier for this namespace and
            // name is returned without a new one being built. Only the first request constructs
            // and registers one.
            SetFolderUpdateWriter writer = NamespacedObjectRegistry.FindObject<SetFolderUpdateWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new SetFolderUpdateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, CompareFilter update)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            folderUpdateWriter.WriteXml(xmlWriter, update);
            // A null Value writes only the common update content. A Value of an unlisted exact
            // type, including a subclass of a listed one, writes only the same content.
            if (update.Value != null)
            {
                if (update.Value.GetType() == typeof(SearchFolderBase))
                {
                    permissionedFolderWriter = PermissionedFolderWriter.GetOrCreate("Folder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    permissionedFolderWriter.WriteXml(xmlWriter, (SearchFolderBase)update.Value);
                }
                if (update.Value.GetType() == typeof(SearchFolder))
                {
                    permissionedFolderWrapperWriter = PermissionedFolderWrapperWriter.GetOrCreate("TasksFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    permissionedFolderWrapperWriter.WriteXml(xmlWriter, (SearchFolder)update.Value);
                }
                if (update.Value.GetType() == typeof(CalendarPermission))
                {
                    calendarFolderWriter = CalendarFolderWriter.GetOrCreate("CalendarFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    calendarFolderWriter.WriteXml(xmlWriter, (CalendarPermission)update.Value);
                }
                if (update.Value.GetType() == typeof(PermissionFolder))
                {
                    sharingFolderWriter = SharingFolderWriter.GetOrCreate("ContactsFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    sharingFolderWriter.WriteXml(xmlWriter, (PermissionFolder)update.Value);
                }
                if (update.Value.GetType() == typeof(SearchFolderQuery))
                {
                    searchFolderRequestWriter = SearchFolderRequestWriter.GetOrCreate("SearchFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    searchFolderRequestWriter.WriteXml(xmlWriter, (SearchFolderQuery)update.Value);
                }
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
