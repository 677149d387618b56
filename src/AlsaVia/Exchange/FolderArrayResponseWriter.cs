/*
 * Serializes a TargetListRequest as a folder-array response. The nameless
 * ResponseMessageSerializer2 writes the common response content, followed by an m:Folders list in
 * the messages namespace with one child per target. Each target is sent, by its exact runtime
 * type, to one of five folder writers, and each of those is fetched from the registry by its
 * element name in the types namespace. The list is written only when Targets is non-null, and its
 * items are handled in list order.
 */
namespace AlsaVia.Exchange
{
    internal class FolderArrayResponseWriter : ElementWriter<TargetListRequest>
    {
        private ResponseMessageSerializer2 responseMessageSerializer;
        private PermissionedFolderWriter permissionedFolderWriter;
        private SearchFolderRequestWriter searchFolderRequestWriter;
        private PermissionedFolderWrapperWriter permissionedFolderWrapperWriter;
        private SharingFolderWriter sharingFolderWriter;
        private CalendarFolderWriter calendarFolderWriter;


        public FolderArrayResponseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }


        public static FolderArrayResponseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            FolderArrayResponseWriter writer = NamespacedObjectRegistry.FindObject<FolderArrayResponseWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new FolderArrayResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, TargetListRequest request)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The common response content comes first, ahead of the Folders list.
            this.responseMessageSerializer.WriteContent(xmlWriter, request);
            if (request.Targets != null)
            {
                // A non-null but empty Targets still produces an empty Folders element. A null
                // entry in the list throws NullReferenceException when GetType is called on it.
                xmlWriter.WriteStartElement("m", "Folders", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (FolderPermissionBase folder in request.Targets)
                {
                    // These tests use exact type equality, so an entry whose type is a subclass of
                    // one of these, or any other type, writes no child at all. One runtime type
                    // matches at most one test, so each entry yields at most one element.
                    if (folder.GetType() == typeof(SearchFolderBase))
                    {
                        // SearchFolderBase is written as Folder, SearchFolderQuery as
                        // SearchFolder, SearchFolder as TasksFolder, PermissionFolder as
                        // ContactsFolder and CalendarPermission as CalendarFolder.
                        this.permissionedFolderWriter = PermissionedFolderWriter.GetOrCreate("Folder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.permissionedFolderWriter.WriteXml(xmlWriter, (SearchFolderBase)folder);
                    }
                    if (folder.GetType() == typeof(SearchFolderQuery))
                    {
                        this.searchFolderRequestWriter = SearchFolderRequestWriter.GetOrCreate("SearchFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.searchFolderRequestWriter.WriteXml(xmlWriter, (SearchFolderQuery)folder);
                    }
                    if (folder.GetType() == typeof(SearchFolder))
                    {
                        this.permissionedFolderWrapperWriter = PermissionedFolderWrapperWriter.GetOrCreate("TasksFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.permissionedFolderWrapperWriter.WriteXml(xmlWriter, (SearchFolder)folder);
                    }
                    if (folder.GetType() == typeof(PermissionFolder))
                    {
                        this.sharingFolderWriter = SharingFolderWriter.GetOrCreate("ContactsFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.sharingFolderWriter.WriteXml(xmlWriter, (PermissionFolder)folder);
                    }
                    if (folder.GetType() == typeof(CalendarPermission))
                    {
                        this.calendarFolderWriter = CalendarFolderWriter.GetOrCreate("CalendarFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.calendarFolderWriter.WriteXml(xmlWriter, (CalendarPermission)folder);
                    }
                }
                // This closes the Folders element before the optional outer wrapper is closed
                // below.
                xmlWriter.WriteEndElement();
            }
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
