/*
 * Writes an ExistsFilter2 update as a delete-style folder field. Unlike the append and set
 * writers, it adds no value element. Its whole content is what the shared FolderUpdateWriter
 * writes, wrapped in an element named by ElementName when one is set.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DeleteFolderUpdateWriter : ElementWriter<ExistsFilter2>
    {
        
        private FolderUpdateWriter folderUpdateWriter;

        public DeleteFolderUpdateWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            folderUpdateWriter = FolderUpdateWriter.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Returns the registry's instance for this namespace and name. On the first request it
        /// creates and registers one, so later calls with the same pair reuse it.
        /// </summary>
        public static DeleteFolderUpdateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            DeleteFolderUpdateWriter writer = NamespacedObjectRegistry.FindObject<DeleteFolderUpdateWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new DeleteFolderUpdateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, ExistsFilter2 update)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            folderUpdateWriter.WriteXml(xmlWriter, update);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
