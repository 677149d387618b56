/*
 * Serializes a FileUploadRequest as an item-data response. The nameless ResponseMessageSerializer2
 * writes the common response content, then an optional ItemId element carries the request's Owner,
 * then the Content bytes are written as a Data element. ItemId and Data are in the messages
 * namespace, and the ItemId writer is fetched only when an Owner is present.
 */
namespace AlsaVia.Exchange
{
    internal class ItemDataResponseWriter : ElementWriter<FileUploadRequest>
    {
        private ResponseMessageSerializer2 responseMessageSerializer;
        private ItemIdWriter itemIdWriter;


        public ItemDataResponseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
        }


        public static ItemDataResponseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ItemDataResponseWriter writer = NamespacedObjectRegistry.FindObject<ItemDataResponseWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ItemDataResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, FileUploadRequest request)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.responseMessageSerializer.WriteContent(xmlWriter, request);
            // ItemId is left out when Owner is null. Data is written after it whether or not Owner
            // is set.
            if (request.Owner != null)
            {
                this.itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.itemIdWriter.WriteXml(xmlWriter, request.Owner);
            }
            // The bytes go through ValueWriter.WriteBytes, which decides how they are encoded in
            // the XML.
            ValueWriter.WriteBytes(xmlWriter, request.Content, "Data", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
