/*
 * Serializes BulkOptions as a root-folder element. It first writes up to five paging values, each
 * gated by its own boolean flag. Then it writes an optional t:Folders list whose entries are sent,
 * by exact runtime type, to five folder writers. Each flag and the value it gates are separate
 * members, so a value is written only when its flag is true, whatever the value is.
 */
namespace AlsaVia.Exchange
{
    internal class RootFolderWriter : ElementWriter<BulkOptions>
    {
        private PermissionedFolderWrapperWriter permissionedFolderWrapperWriter;
        private CalendarFolderWriter calendarFolderWriter;
        private SharingFolderWriter sharingFolderWriter;
        private PermissionedFolderWriter permissionedFolderWriter;
        private SearchFolderRequestWriter searchFolderRequestWriter;


        public RootFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }


        public static RootFolderWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RootFolderWriter writer = NamespacedObjectRegistry.FindObject<RootFolderWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new RootFolderWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, BulkOptions options)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Each flag selects one member to write: Continue writes BatchSize as
            // IndexedPagingOffset, Notify writes Retries as NumeratorOffset, Overwrite writes
            // Timeout as AbsoluteDenominator, DryRun writes Validate as IncludesLastItemInRange
            // and Log writes Parallelism as TotalItemsInView. For example, Continue true with
            // BatchSize 50 and every other flag false writes a single IndexedPagingOffset of 50.
            if (options.Continue)
            {
                // These paging values use WriteOptions.NameOnly, where the other writers here pass
                // Default2. The effect of that option is decided by ValueWriter.
                ValueWriter.WriteInt(xmlWriter, options.BatchSize, "IndexedPagingOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (options.Notify)
            {
                ValueWriter.WriteInt(xmlWriter, options.Retries, "NumeratorOffset", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (options.Overwrite)
            {
                ValueWriter.WriteInt(xmlWriter, options.Timeout, "AbsoluteDenominator", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // DryRun gates a boolean value, unlike the four integer values around it.
            if (options.DryRun)
            {
                ValueWriter.WriteBool(xmlWriter, options.Validate, "IncludesLastItemInRange", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (options.Log)
            {
                ValueWriter.WriteInt(xmlWriter, options.Parallelism, "TotalItemsInView", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (options.Targets != null)
            {
                // This Folders list is in the types namespace with prefix t. A null Targets leaves
                // it out, and an empty Targets gives an empty Folders element.
                xmlWriter.WriteStartElement("t", "Folders", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (FolderPermissionBase folder in options.Targets)
                {
                    // Exact type equality means that subclasses and other types write nothing, and
                    // each entry matches at most one test. Output order therefore follows the
                    // order of Targets, not the order of these tests.
                    if (folder.GetType() == typeof(SearchFolder))
                    {
                        this.permissionedFolderWrapperWriter = PermissionedFolderWrapperWriter.GetOrCreate("TasksFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.permissionedFolderWrapperWriter.WriteXml(xmlWriter, (SearchFolder)folder);
                    }
                    if (folder.GetType() == typeof(CalendarPermission))
                    {
                        this.calendarFolderWriter = CalendarFolderWriter.GetOrCreate("CalendarFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.calendarFolderWriter.WriteXml(xmlWriter, (CalendarPermission)folder);
                    }
                    if (folder.GetType() == typeof(PermissionFolder))
                    {
                        this.sharingFolderWriter = SharingFolderWriter.GetOrCreate("ContactsFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.sharingFolderWriter.WriteXml(xmlWriter, (PermissionFolder)folder);
                    }
                    if (folder.GetType() == typeof(SearchFolderBase))
                    {
                        this.permissionedFolderWriter = PermissionedFolderWriter.GetOrCreate("Folder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.permissionedFolderWriter.WriteXml(xmlWriter, (SearchFolderBase)folder);
                    }
                    if (folder.GetType() == typeof(SearchFolderQuery))
                    {
                        this.searchFolderRequestWriter = SearchFolderRequestWriter.GetOrCreate("SearchFolder", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.searchFolderRequestWriter.WriteXml(xmlWriter, (SearchFolderQuery)folder);
                    }
                }
                xmlWriter.WriteEndElement();
            }
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
