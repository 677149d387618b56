/*
 * Serializes a SuggestionWeek as one suggestion-day result in the types namespace. WeekStart is
 * written as Date and Quality as DayQuality. An optional SuggestionArray follows with one
 * SuggestionWriter entry per item in Days, so this writer sits between the suggestions response
 * and the individual suggestions.
 */
namespace AlsaVia.Exchange
{
    internal class SuggestionDayWriter : ElementWriter<SuggestionWeek>
    {
        private SuggestionWriter suggestionWriter;


        public SuggestionDayWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }


        public static SuggestionDayWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            SuggestionDayWriter writer = NamespacedObjectRegistry.FindObject<SuggestionDayWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new SuggestionDayWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }


        public override void WriteXml(System.Xml.XmlWriter xmlWriter, SuggestionWeek dayResult)
        {

            if (base.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // Date and DayQuality are written on every call, before the array.
            ValueWriter.WriteDateTime(xmlWriter, dayResult.WeekStart, "Date", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteEnum(xmlWriter, dayResult.Quality, "DayQuality", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (dayResult.Days != null)
            {
                xmlWriter.WriteStartElement("t", "SuggestionArray", "http://schemas.microsoft.com/exchange/services/2006/types");
                // The suggestion writer is looked up again for every item, always with an empty
                // name in the types namespace. A null Days leaves out SuggestionArray entirely,
                // while an empty Days writes it with no children.
                foreach (SuggestionDay suggestion in dayResult.Days)
                {
                    this.suggestionWriter = SuggestionWriter.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.suggestionWriter.WriteXml(xmlWriter, suggestion);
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
