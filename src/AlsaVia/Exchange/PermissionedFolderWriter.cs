/*
 * Writes a SearchFolderBase. Common folder content goes through FolderBaseWriter first. A
 * PermissionSet element follows when permissions are present, and then an integer element when
 * Depth is flagged as set. Other writers reuse this one with a null element name to emit these
 * fields inside their own elements.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class PermissionedFolderWriter : ElementWriter<SearchFolderBase>
    {
        FolderBaseWriter baseWriter;
        PermissionSetWriter2 permissionSetWriter;
        public PermissionedFolderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The null element name lets FolderBaseWriter write the shared folder fields directly
            // into this element.
            baseWriter = FolderBaseWriter.GetOrCreate(null, xmlNamespace);
        }

        public static PermissionedFolderWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            PermissionedFolderWriter instance = NamespacedObjectRegistry.FindObject<PermissionedFolderWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new PermissionedFolderWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, SearchFolderBase folder)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            baseWriter.WriteFolder(xmlWriter, folder);
            // A null Permissions value skips the PermissionSet element entirely. The cached
            // PermissionSetWriter2 is looked up only when it is needed.
            if (folder.Permissions != null)
            {
                permissionSetWriter = PermissionSetWriter2.GetOrCreate("PermissionSet", "http://schemas.microsoft.com/exchange/services/2006/types");
                permissionSetWriter.WriteXml(xmlWriter, folder.Permissions);
            }
            if (folder.IsDepthSet)
            {
                ValueWriter.WriteInt32(xmlWriter, folder.Depth, "UnreadCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // The end element matches the start written only when ElementName is non-null.
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
