/*
 * Serializes a ContainsFilter2 update as an append-style folder field. The shared
 * FolderUpdateWriter first emits the common update content. The update's Value is then written as
 * one folder element, chosen by its exact runtime type. Instances are shared per namespace and
 * element name through NamespacedObjectRegistry, so one writer may serve many calls, and the
 * optional outer element is written only when an element name was given.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class AppendFolderUpdateWriter : ElementWriter<ContainsFilter2>
    {
        
        /// <summary>
        /// Built once in the constructor with a null element name, so its content goes straight
        /// into this writer's element with no wrapper of its own.
        /// </summary>
        private FolderUpdateWriter folderUpdateWriter;
        
        /// <summary>
        /// The folder writer fields are refetched from the registry on every matching write and
        /// hold only the one used last.
        /// </summary>
        private PermissionedFolderWrapperWriter permissionedFolderWrapperWriter;
        
        private PermissionedFolderWriter permissionedFolderWriter;
        
        private SearchFolderRequestWriter searchFolderRequestWriter;
        
        private CalendarFolderWriter calendarFolderWriter;
        
        private SharingFolderWriter sharingFolderWriter;

        public AppendFolderUpdateWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            folderUpdateWriter = FolderUpdateWriter.GetOrCreate(null, xmlNamespace);
        }

        public static AppendFolderUpdateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // The lookup key is namespace, slash, element name. With a null name, C# concatenation
            // leaves just the slash, so "ns" + ("/" + null) gives "ns/".
            AppendFolderUpdateWriter writer = NamespacedObjectRegistry.FindObject<AppendFolderUpdateWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new AppendFolderUpdateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, ContainsFilter2 update)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The common update content is written first, so it comes before the folder element
            // inside the wrapper.
            folderUpdateWriter.WriteXml(xmlWriter, update);
            if (update.Value != null)
            {
                // Matching is on exact type, so a subclass of a listed type falls through every
                // branch and no folder element is written. Because the listed types differ, at
                // most one branch runs.
                if (update.Value.GetType() == typeof(SearchFolder))
                {
                    permissionedFolderWrapperWriter = PermissionedFolderWrapperWriter.GetOrCreate("TasksFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    permissionedFolderWrapperWriter.WriteXml(xmlWriter, (SearchFolder)update.Value);
                }
                if (update.Value.GetType() == typeof(SearchFolderBase))
                {
                    permissionedFolderWriter = PermissionedFolderWriter.GetOrCreate("Folder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    permissionedFolderWriter.WriteXml(xmlWriter, (SearchFolderBase)update.Value);
                }
                if (update.Value.GetType() == typeof(SearchFolderQuery))
                {
                    searchFolderRequestWriter = SearchFolderRequestWriter.GetOrCreate("SearchFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                    searchFolderRequestWriter.WriteXml(xmlWriter, (SearchFolderQuery)update.Value);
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
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
