/*
 * Serializes a TimeSlotRange as an attendee conflict-count element. It writes an optional wrapper
 * named by ElementName, then the shared attendee content from a nameless ExchangeElement, then
 * four integer children in the types namespace. Instances come from GetOrCreate, which reuses a
 * writer that NamespacedObjectRegistry already holds.
 */
namespace AlsaVia.Exchange
{
    internal class AttendeeConflictCountsWriter : ElementWriter<TimeSlotRange>
    {
        private ExchangeElement attendeeBaseWriter;


        public AttendeeConflictCountsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
            // The base writer is created with a null name, so it opens no element of its own and
            // its output lands inside this writer's wrapper.
            this.attendeeBaseWriter = ExchangeElement.GetOrCreate(null, xmlNamespace);
        }


        public static AttendeeConflictCountsWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // The lookup key is the namespace and the name joined by a slash. A null name
            // concatenates as empty, so the key becomes the namespace followed by a slash.
            AttendeeConflictCountsWriter writer = NamespacedObjectRegistry.FindObject<AttendeeConflictCountsWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new AttendeeConflictCountsWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, TimeSlotRange conflictData)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.attendeeBaseWriter.WriteXml(xmlWriter, conflictData);
            // The counts come from StartHour, StartMinute, EndHour and EndMinute, in that order.
            // For example, a range with StartHour 5 writes NumberOfMembers 5.
            ValueWriter.WriteInt(xmlWriter, conflictData.StartHour, "NumberOfMembers", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteInt(xmlWriter, conflictData.StartMinute, "NumberOfMembersAvailable", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteInt(xmlWriter, conflictData.EndHour, "NumberOfMembersWithConflict", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteInt(xmlWriter, conflictData.EndMinute, "NumberOfMembersWithNoData", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
