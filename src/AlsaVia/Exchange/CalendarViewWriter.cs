/*
 * Writes a DateRange as a calendar view. The shared PagedViewElement emits the common paging
 * content, then StartDate and EndDate follow in that order. All of it sits inside an outer element
 * that appears only when an element name is set.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class CalendarViewWriter : ElementWriter<DateRange>
    {
        
        private PagedViewElement commonWriter;

        public CalendarViewWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            // Obtained with a null element name, so the paging content lands directly in this
            // element rather than in a nested one.
            commonWriter = PagedViewElement.GetOrCreate(null, xmlNamespace);
        }

        public static CalendarViewWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            CalendarViewWriter writer = NamespacedObjectRegistry.FindObject<CalendarViewWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new CalendarViewWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, DateRange range)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            commonWriter.WriteXml(xmlWriter, range);
            // Start is written before End, and the child order follows these two calls.
            ValueWriter.WriteDateTime(xmlWriter, range.Start, "StartDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteDateTime(xmlWriter, range.End, "EndDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
