/*
 * Writes a SearchFolder by placing the output of PermissionedFolderWriter inside this writer's own
 * element. It adds no content of its own and only supplies the element name under which the folder
 * fields appear.
 */
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
    class PermissionedFolderWrapperWriter : ElementWriter<SearchFolder>
    {
        PermissionedFolderWriter baseWriter;
        public PermissionedFolderWrapperWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The base writer is registered with a null element name, so it writes the folder
            // fields with no wrapper. The only surrounding element is this one.
            baseWriter = PermissionedFolderWriter.GetOrCreate(null, xmlNamespace);
        }

        public static PermissionedFolderWrapperWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            PermissionedFolderWrapperWriter instance = NamespacedObjectRegistry.FindObject<PermissionedFolderWrapperWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new PermissionedFolderWrapperWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }
        
        public override void WriteXml(XmlWriter xmlWriter, SearchFolder folder)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // If this writer's own ElementName is also null, the folder fields go straight into
            // whatever element the caller has open.
            baseWriter.WriteXml(xmlWriter, folder);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
