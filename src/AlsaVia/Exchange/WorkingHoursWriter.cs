/*
 * Serializes a TimeZoneDefinition as working hours in the types namespace. Rules go to a TimeZone
 * element through TimeZoneSerializer, then Zones become a WorkingPeriodArray with one
 * WorkingPeriodWriter entry per ZoneOffset. Both parts are optional and appear in that order,
 * inside a wrapper that is opened only for a non-null ElementName.
 */
namespace AlsaVia.Exchange
{
    internal class WorkingHoursWriter : ElementWriter<TimeZoneDefinition>
    {
        private TimeZoneSerializer timeZoneSerializer;
        private WorkingPeriodWriter workingPeriodWriter;


        public WorkingHoursWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }


        public static WorkingHoursWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            WorkingHoursWriter writer = NamespacedObjectRegistry.FindObject<WorkingHoursWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new WorkingHoursWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, TimeZoneDefinition workingHours)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // When Rules is null no TimeZone element is written, and the periods, if any, follow
            // immediately.
            if (workingHours.Rules != null)
            {
                this.timeZoneSerializer = TimeZoneSerializer.GetOrCreate("TimeZone", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.timeZoneSerializer.WriteXml(xmlWriter, workingHours.Rules);
            }
            if (workingHours.Zones != null)
            {
                xmlWriter.WriteStartElement("t", "WorkingPeriodArray", "http://schemas.microsoft.com/exchange/services/2006/types");
                // The period writer is fetched again for each entry with an empty name. An empty
                // Zones list still writes an empty WorkingPeriodArray.
                foreach (ZoneOffset period in workingHours.Zones)
                {
                    this.workingPeriodWriter = WorkingPeriodWriter.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.workingPeriodWriter.WriteXml(xmlWriter, period);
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
