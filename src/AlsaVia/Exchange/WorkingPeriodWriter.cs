/*
 * Serializes a ZoneOffset as one working period in the types namespace. ZoneName is written as
 * DayOfWeek, BiasMinutes as StartTimeInMinutes and DaylightBias as EndTimeInMinutes, wrapped only
 * when ElementName is not null.
 */
namespace AlsaVia.Exchange
{
    internal class WorkingPeriodWriter : ElementWriter<ZoneOffset>
    {

        public WorkingPeriodWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }


        public static WorkingPeriodWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            WorkingPeriodWriter writer = NamespacedObjectRegistry.FindObject<WorkingPeriodWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new WorkingPeriodWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, ZoneOffset period)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // ZoneName is written as a string, so the DayOfWeek text is whatever the caller stored
            // in it.
            ValueWriter.WriteString(xmlWriter, period.ZoneName, "DayOfWeek", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Both minute values are passed through unchanged. For BiasMinutes 480 and
            // DaylightBias 1020, the period runs from 480 to 1020, and nothing here compares the
            // two.
            ValueWriter.WriteInt(xmlWriter, period.BiasMinutes, "StartTimeInMinutes", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteInt(xmlWriter, period.DaylightBias, "EndTimeInMinutes", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }


    }
}
