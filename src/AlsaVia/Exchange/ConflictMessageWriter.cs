/*
 * Serializes a GroupMemberRemoveRequest as a response message. The nameless ItemResponseWriter2
 * writes the common response content, and a ConflictResults element follows when the request
 * carries Options. The item response writer is fetched once in the constructor; the results writer
 * is fetched on each write that needs it.
 */
namespace AlsaVia.Exchange
{
    internal class ConflictMessageWriter : ElementWriter<GroupMemberRemoveRequest>
    {
        private ItemResponseWriter2 itemResponseWriter;
        private ConflictResultsWriter conflictResultsWriter;


        public ConflictMessageWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.itemResponseWriter = ItemResponseWriter2.GetOrCreate(null, xmlNamespace);
        }


        public static ConflictMessageWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            ConflictMessageWriter writer = NamespacedObjectRegistry.FindObject<ConflictMessageWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new ConflictMessageWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, GroupMemberRemoveRequest request)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.itemResponseWriter.WriteXml(xmlWriter, request);
            // With null Options the message ends after the common content, and no ConflictResults
            // element appears.
            if (request.Options != null)
            {
                // This lookup uses the messages namespace and the name ConflictResults. The field
                // only holds the last writer fetched.
                this.conflictResultsWriter = ConflictResultsWriter.GetOrCreate("ConflictResults", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.conflictResultsWriter.WriteXml(xmlWriter, request.Options);
            }
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
