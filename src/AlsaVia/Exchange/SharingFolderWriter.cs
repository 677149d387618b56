/*
 * Writes a PermissionFolder. Common folder content goes through FolderBaseWriter first. The
 * SharingEffectiveRights enum follows when ReadAccess is flagged as set, then a PermissionSet
 * element when Levels is present. The structure mirrors PermissionedFolderWriter, with these two
 * optional fields after the shared folder content.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class SharingFolderWriter : ElementWriter<PermissionFolder>
    {
        FolderBaseWriter baseWriter;
        PermissionSetWriter2 permissionSetWriter;
        public SharingFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The null element name makes FolderBaseWriter write the folder fields inline in this
            // element.
            baseWriter = FolderBaseWriter.GetOrCreate(null, xmlNamespace);
        }

        public static SharingFolderWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SharingFolderWriter instance = NamespacedObjectRegistry.FindObject<SharingFolderWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new SharingFolderWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, PermissionFolder folder)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            baseWriter.WriteFolder(xmlWriter, folder);
            if (folder.IsReadAccessSet)
            {
                ValueWriter.WriteEnum(xmlWriter, folder.ReadAccess, "SharingEffectiveRights", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // A null Levels value writes no PermissionSet element. A non-null one goes through the
            // same cached PermissionSetWriter2 that search folders use, so both folder kinds share
            // one permission layout.
            if (folder.Levels != null)
            {
                permissionSetWriter = PermissionSetWriter2.GetOrCreate("PermissionSet", "http://schemas.microsoft.com/exchange/services/2006/types");
                permissionSetWriter.WriteXml(xmlWriter, folder.Levels);
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
