/*
 * Serializes a SuggestionsResponse as the suggestions part of a reply. It writes an optional
 * ResponseMessage, then an optional m:SuggestionDayResultArray in the messages namespace with one
 * day result per entry in Weeks. Each result goes to SuggestionDayWriter, which passes suggestions
 * on to SuggestionWriter, and SuggestionWriter passes slots on to the attendee writers. This
 * writer is the top of that chain.
 */
namespace AlsaVia.Exchange
{
    internal class SuggestionsResponseWriter : ElementWriter<SuggestionsResponse>
    {
        private ResponseMessageSerializer2 responseMessageSerializer;
        private SuggestionDayWriter suggestionDayWriter;


        public SuggestionsResponseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }


        public static SuggestionsResponseWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SuggestionsResponseWriter writer = NamespacedObjectRegistry.FindObject<SuggestionsResponseWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new SuggestionsResponseWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, SuggestionsResponse response)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            if (response.Response != null)
            {
                // The response serializer is fetched only when Response is non-null, under the
                // name ResponseMessage in the messages namespace, and is then asked for its
                // content.
                this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate("ResponseMessage", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.responseMessageSerializer.WriteContent(xmlWriter, response.Response);
            }
            if (response.Weeks != null)
            {
                xmlWriter.WriteStartElement("m", "SuggestionDayResultArray", "http://schemas.microsoft.com/exchange/services/2006/messages");
                // The array wrapper is in the messages namespace, but each day result is written
                // through a writer in the types namespace. A null Weeks leaves out the array, and
                // an empty Weeks writes it with no children.
                foreach (SuggestionWeek dayResult in response.Weeks)
                {
                    this.suggestionDayWriter = SuggestionDayWriter.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.suggestionDayWriter.WriteXml(xmlWriter, dayResult);
                }
                xmlWriter.WriteEndElement();
            }
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
