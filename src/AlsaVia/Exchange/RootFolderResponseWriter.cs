/*
 * Serializes a BulkRequest as a root-folder response. The nameless ResponseMessageSerializer2
 * writes the common response content, and RootFolderWriter adds a RootFolder element when the
 * request carries Options. The shared serializer is fetched once in the constructor; the
 * root-folder writer is fetched from the registry on each write that needs it.
 */
namespace AlsaVia.Exchange
{
    internal class RootFolderResponseWriter : ElementWriter<BulkRequest>
    {
        private ResponseMessageSerializer2 responseMessageSerializer;
        private RootFolderWriter rootFolderWriter;


        public RootFolderResponseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }


        public static RootFolderResponseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RootFolderResponseWriter writer = NamespacedObjectRegistry.FindObject<RootFolderResponseWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new RootFolderResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, BulkRequest request)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.responseMessageSerializer.WriteContent(xmlWriter, request);
            // Null Options leaves out the RootFolder element, so the response carries only the
            // common content.
            if (request.Options != null)
            {
                // RootFolder is looked up in the messages namespace, while RootFolderWriter writes
                // its own children in the types namespace.
                this.rootFolderWriter = RootFolderWriter.GetOrCreate("RootFolder", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.rootFolderWriter.WriteXml(xmlWriter, request.Options);
            }
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
