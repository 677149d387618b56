using AlsaVia.Util.XML;
using System.Xml;
using AlsaVia.Util.Extensions;
namespace AlsaVia.Exchange
{
    /// <summary>
    /// Wraps the shared folder-update content in an optional element. It is used with a null name
    /// as the common part of the append, delete and set folder writers.
    /// </summary>
    internal class FolderUpdateWriter : ElementWriter<FilterBase2>
    {
        
        private FolderBaseWriter2 baseWriter;

        public FolderUpdateWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            baseWriter = FolderBaseWriter2.GetOrCreate(null, xmlNamespace);
        }

        /// <summary>
        /// Cached per "namespace/elementName". A null name is cached apart from any named instance.
        /// </summary>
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
            // The base writer writes all content. This class adds only the optional wrapper.
            baseWriter.Write(xmlWriter, update);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
