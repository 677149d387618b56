/*
 * Writes the content shared by every folder update by delegating it to
 * FieldOrderElement.WriteFieldOrder. The delete, append and set update writers each embed this
 * writer with a null element name, so this content goes straight into their own element.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class FolderUpdateWriter : ElementWriter<FilterBase2>
    {
        
        private FieldOrderElement baseWriter;

        public FolderUpdateWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            // Also obtained with a null name, so WriteFieldOrder writes bare content and this
            // writer's optional element is the only wrapper.
            baseWriter = FieldOrderElement.GetOrCreate(null, xmlNamespace);
        }

        public static FolderUpdateWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            FolderUpdateWriter writer = NamespacedObjectRegistry.FindObject<FolderUpdateWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new FolderUpdateWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, FilterBase2 update)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            baseWriter.WriteFieldOrder(xmlWriter, update);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
