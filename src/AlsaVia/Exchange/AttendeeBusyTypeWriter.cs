/*
 * Serializes a BusyEntry as an attendee XML element: an optional wrapper element, then the shared
 * attendee fields from a base writer, then a BusyType value. GetOrCreate caches writers per
 * namespace and element name.
 */
namespace AlsaVia.Exchange
{
    /// <summary>
    /// Writes an attendee entry with its BusyType.
    /// </summary>
    internal class AttendeeBusyTypeWriter : ElementWriter<BusyEntry>
    {
        private ExchangeElement attendeeBaseWriter;


        public AttendeeBusyTypeWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The null name makes the base writer emit only content inside this element.
            this.attendeeBaseWriter = ExchangeElement.GetOrCreate(null, xmlNamespace);
        }


        public static AttendeeBusyTypeWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // The lookup key joins namespace and name, so namespace "ns" with name "Attendee"
            // gives "ns/Attendee".
            AttendeeBusyTypeWriter writer = NamespacedObjectRegistry.FindObject<AttendeeBusyTypeWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new AttendeeBusyTypeWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, BusyEntry conflictData)
        {

            // A null element name skips the wrapper, so the fields go into whatever element the
            // caller has open. The matching check at the end keeps the start and end tags paired.
            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Base attendee fields come first and BusyType last.
            this.attendeeBaseWriter.WriteXml(xmlWriter, conflictData);
            // BusyType comes from Status and is written in the fixed types namespace, not in this
            // writer's XmlNamespace.
            ValueWriter.WriteEnum(xmlWriter, conflictData.Status, "BusyType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
