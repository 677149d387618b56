/*
 * Serializes a TentativeEntry as an attendee-unavailable element. The element holds only the
 * shared attendee content from a nameless ExchangeElement, inside an optional wrapper. GetOrCreate
 * looks the writer up by namespace and name, and creates and registers it if none is found.
 */
namespace AlsaVia.Exchange
{
    internal class AttendeeUnavailableWriter : ElementWriter<TentativeEntry>
    {
        private ExchangeElement attendeeBaseWriter;


        public AttendeeUnavailableWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.attendeeBaseWriter = ExchangeElement.GetOrCreate(null, xmlNamespace);
        }


        public static AttendeeUnavailableWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            AttendeeUnavailableWriter writer = NamespacedObjectRegistry.FindObject<AttendeeUnavailableWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new AttendeeUnavailableWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, TentativeEntry conflictData)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The base writer is built once in the constructor with a null name, so this call adds
            // content rather than a nested element.
            this.attendeeBaseWriter.WriteXml(xmlWriter, conflictData);
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
