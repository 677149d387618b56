/*
 * Serializes a FreeEntry as an attendee no-data element. The element carries only the shared
 * attendee content from a nameless ExchangeElement, and it is wrapped only when ElementName is not
 * null. GetOrCreate reuses a registered writer for the same namespace and name, or builds and
 * registers a new one.
 */
namespace AlsaVia.Exchange
{
    internal class AttendeeNoDataWriter : ElementWriter<FreeEntry>
    {
        private ExchangeElement attendeeBaseWriter;


        public AttendeeNoDataWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            this.attendeeBaseWriter = ExchangeElement.GetOrCreate(null, xmlNamespace);
        }


        public static AttendeeNoDataWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            AttendeeNoDataWriter writer = NamespacedObjectRegistry.FindObject<AttendeeNoDataWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new AttendeeNoDataWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, FreeEntry conflictData)
        {

            // With a null ElementName nothing is opened here, so the base content goes into
            // whatever element the caller has open.
            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.attendeeBaseWriter.WriteXml(xmlWriter, conflictData);
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
