/*
 * Writes a FilterSpec as one folder change. First comes the folder identifier, as FolderId or
 * DistinguishedFolderId depending on the exact type of Folder. Then comes an Updates list in which
 * each filter becomes a delete, append or set field element according to its exact type. A null
 * Folder skips the identifier, and a null Filters skips the Updates element entirely.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class FolderChangeWriter2 : ElementWriter<FilterSpec>
    {
        
        /// <summary>
        /// These child writer fields are set only during WriteXml and are replaced on each use; the
        /// constructor fetches none of them.
        /// </summary>
        private ItemIdentitySerializer itemIdentitySerializer;
        
        private DistinguishedFolderIdSerializer distinguishedFolderIdSerializer;
        
        private DeleteFolderUpdateWriter deleteFolderUpdateWriter;
        
        private AppendFolderUpdateWriter appendFolderUpdateWriter;
        
        private SetFolderUpdateWriter setFolderUpdateWriter;

        public FolderChangeWriter2(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
        }

        public static FolderChangeWriter2 GetOrCreate(string elementName, string xmlNamespace)
        {
            FolderChangeWriter2 writer = NamespacedObjectRegistry.FindObject<FolderChangeWriter2>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new FolderChangeWriter2(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, FilterSpec change)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // An identifier of any other exact type, including a subclass of the two listed,
            // writes nothing here.
            if (change.Folder != null)
            {
                if (change.Folder.GetType() == typeof(AliasEntry))
                {
                    itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    itemIdentitySerializer.WriteXml(xmlWriter, (AliasEntry)change.Folder);
                }
                if (change.Folder.GetType() == typeof(DistinguishedFolderIdentity))
                {
                    distinguishedFolderIdSerializer = DistinguishedFolderIdSerializer.GetOrCreate("DistinguishedFolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    distinguishedFolderIdSerializer.WriteXml(xmlWriter, (DistinguishedFolderIdentity)change.Folder);
                }
            }
            if (change.Filters != null)
            {
                // The Updates element uses the fixed "t" prefix rather than the registry lookup
                // used for the outer element. An empty Filters list still writes an empty Updates
                // element.
                xmlWriter.WriteStartElement("t", "Updates", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (FilterBase2 update in change.Filters)
                {
                    // Filters whose exact type is not one of these three are skipped silently, so
                    // Updates can hold fewer children than Filters has entries.
                    if (update.GetType() == typeof(ExistsFilter2))
                    {
                        deleteFolderUpdateWriter = DeleteFolderUpdateWriter.GetOrCreate("DeleteFolderField", "http://schemas.microsoft.com/exchange/services/2006/types");
                        deleteFolderUpdateWriter.WriteXml(xmlWriter, (ExistsFilter2)update);
                    }
                    if (update.GetType() == typeof(ContainsFilter2))
                    {
                        appendFolderUpdateWriter = AppendFolderUpdateWriter.GetOrCreate("AppendToFolderField", "http://schemas.microsoft.com/exchange/services/2006/types");
                        appendFolderUpdateWriter.WriteXml(xmlWriter, (ContainsFilter2)update);
                    }
                    if (update.GetType() == typeof(CompareFilter))
                    {
                        setFolderUpdateWriter = SetFolderUpdateWriter.GetOrCreate("SetFolderField", "http://schemas.microsoft.com/exchange/services/2006/types");
                        setFolderUpdateWriter.WriteXml(xmlWriter, (CompareFilter)update);
                    }
                }
                xmlWriter.WriteEndElement();
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
