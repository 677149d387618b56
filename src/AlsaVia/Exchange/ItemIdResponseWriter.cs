/*
 * Serializes a FileRequest as an item-id response. The nameless ResponseMessageSerializer2 writes
 * the common response content, and an ItemId element in the messages namespace follows when the
 * request has a File. The shared serializer is fetched once in the constructor; the ItemId writer
 * is fetched from the registry at the point of use.
 */
namespace AlsaVia.Exchange
{
    internal class ItemIdResponseWriter : ElementWriter<FileRequest>
    {
        private ResponseMessageSerializer2 responseMessageSerializer;
        private ItemIdWriter itemIdWriter;


        public ItemIdResponseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }


        public static ItemIdResponseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemIdResponseWriter writer = NamespacedObjectRegistry.FindObject<ItemIdResponseWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ItemIdResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, FileRequest request)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.responseMessageSerializer.WriteContent(xmlWriter, request);
            // When File is null the response holds only the common content.
            if (request.File != null)
            {
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.itemIdWriter.WriteXml(xmlWriter, request.File);
            }
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
