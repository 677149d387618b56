/*
 * Reads the folder payload of a Create or Update change into a FolderPermissionHolder. The child
 * element's name picks one of five readers: Folder, TasksFolder, CalendarFolder, ContactsFolder or
 * SearchFolder. The object that reader builds from the element's subtree is stored in Permissions.
 * Unrecognised child elements are passed over.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    using AlsaVia.Exchange;

    /// <summary>
    /// Converts XML nodes to class objects. Backing code for web services.
    /// </summary>
    internal class FolderPayloadReader : ElementReader<FolderPermissionHolder>
    {
        /// <summary>
        /// Each field is reassigned from its GetOrCreate call whenever its element is met, so it
        /// holds only the reader most recently used.
        /// </summary>
        private FolderPermissionReader folderReader;
        private FolderInfoReader tasksFolderReader;
        private CalendarFolderReader calendarFolderReader;
        private SharingInfoReader contactsFolderReader;
        private SearchFolderReader searchFolderReader;

        public FolderPayloadReader(string elementName) :
            base(elementName)
        {
        }

        public static FolderPayloadReader GetOrCreate(string elementName)
        {
            FolderPayloadReader reader = ElementObjectRegistry.FindElement<FolderPayloadReader>(elementName);
            if (reader == null)
            {
                reader = new FolderPayloadReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        /// <summary>
        /// Every case writes the same Permissions property, so if several folder elements appear,
        /// the last one read is kept. If none appears, Permissions is left as it was.
        /// </summary>
        public override void ReadContent(XmlReader xmlReader, FolderPermissionHolder holder)
        {
            // If ReadUntilElement returns true, one more AdvanceReader call happens before the
            // loop. The loop body runs at least once even when no child matches.
            if (ReadUntilElement(xmlReader))
            {
                AdvanceReader(xmlReader);
            }
            do
            {
                if (xmlReader.NodeType == XmlNodeType.Element || xmlReader.NodeType == XmlNodeType.Attribute)
                {
                    switch (xmlReader.LocalName)
                    {
                        case "Folder":
                            folderReader = FolderPermissionReader.GetOrCreate("Folder");
                            holder.Permissions = folderReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "Folder");
                            break;
                        case "TasksFolder":
                            tasksFolderReader = FolderInfoReader.GetOrCreate("TasksFolder");
                            holder.Permissions = tasksFolderReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "TasksFolder");
                            break;
                        case "CalendarFolder":
                            calendarFolderReader = CalendarFolderReader.GetOrCreate("CalendarFolder");
                            // CalendarFolderReader fills a CalendarPermission. It handles sharing
                            // rights and permission sets itself and reads the general folder
                            // fields through FolderBaseReader2.
                            holder.Permissions = calendarFolderReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "CalendarFolder");
                            break;
                        case "ContactsFolder":
                            contactsFolderReader = SharingInfoReader.GetOrCreate("ContactsFolder");
                            holder.Permissions = contactsFolderReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "ContactsFolder");
                            break;
                        case "SearchFolder":
                            searchFolderReader = SearchFolderReader.GetOrCreate("SearchFolder");
                            holder.Permissions = searchFolderReader.CreateAndRead(xmlReader.ReadSubtree());
                            SkipAttributesOfElement(xmlReader, "SearchFolder");
                            break;
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(xmlReader);
                }
            }
            while (CanReadElement(xmlReader));
        }
    }
}
