/*
 * Serializes a SuggestionDay as one meeting suggestion in the types namespace. Day is written as
 * MeetingTime, IsWorkingDay as IsWorkTime and Quality as SuggestionQuality, then an optional
 * AttendeeConflictDataArray follows. Each slot in that array goes to one of four attendee writers,
 * chosen by its exact runtime type, and all four are fetched with an empty name in the types
 * namespace.
 */
namespace AlsaVia.Exchange
{
    internal class SuggestionWriter : ElementWriter<SuggestionDay>
    {
        private AttendeeConflictCountsWriter conflictCountsWriter;
        private AttendeeNoDataWriter noDataWriter;
        private AttendeeUnavailableWriter unavailableWriter;
        private AttendeeBusyTypeWriter busyTypeWriter;


        public SuggestionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }


        public static SuggestionWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SuggestionWriter writer = NamespacedObjectRegistry.FindObject<SuggestionWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new SuggestionWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, SuggestionDay suggestion)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The three scalar values are written on every call, ahead of the array, whether or
            // not Slots is set.
            ValueWriter.WriteDateTime(xmlWriter, suggestion.Day, "MeetingTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBool(xmlWriter, suggestion.IsWorkingDay, "IsWorkTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteEnum(xmlWriter, suggestion.Quality, "SuggestionQuality", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (suggestion.Slots != null)
            {
                // A null Slots leaves out the array, and an empty Slots writes it with no
                // children.
                xmlWriter.WriteStartElement("t", "AttendeeConflictDataArray", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (FreeBusyEntry2 conflictData in suggestion.Slots)
                {
                    // A TimeSlotRange goes to AttendeeConflictCountsWriter, a FreeEntry to
                    // AttendeeNoDataWriter, a TentativeEntry to AttendeeUnavailableWriter and a
                    // BusyEntry to AttendeeBusyTypeWriter. A slot of any other type, including a
                    // subclass, adds nothing, and a null slot throws NullReferenceException on
                    // GetType.
                    if (conflictData.GetType() == typeof(TimeSlotRange))
                    {
                        // The four lookups pass the same namespace and empty name and differ only
                        // in the writer type requested.
                        this.conflictCountsWriter = AttendeeConflictCountsWriter.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.conflictCountsWriter.WriteXml(xmlWriter, (TimeSlotRange)conflictData);
                    }
                    if (conflictData.GetType() == typeof(FreeEntry))
                    {
                        this.noDataWriter = AttendeeNoDataWriter.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.noDataWriter.WriteXml(xmlWriter, (FreeEntry)conflictData);
                    }
                    if (conflictData.GetType() == typeof(TentativeEntry))
                    {
                        this.unavailableWriter = AttendeeUnavailableWriter.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.unavailableWriter.WriteXml(xmlWriter, (TentativeEntry)conflictData);
                    }
                    if (conflictData.GetType() == typeof(BusyEntry))
                    {
                        this.busyTypeWriter = AttendeeBusyTypeWriter.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.busyTypeWriter.WriteXml(xmlWriter, (BusyEntry)conflictData);
                    }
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
