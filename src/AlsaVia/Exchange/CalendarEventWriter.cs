/*
 * Writes a DeferredItemState into an XmlWriter as a calendar event. A shared CalendarItemWriter2,
 * created with no element name, first emits the general calendar item children inline. This writer
 * then appends start, end, two string values, recurrence and enhanced location. Sub-writers come
 * from registry lookups keyed by namespace and element name, and child elements appear in the
 * order the calls are made.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	class CalendarEventWriter : ElementWriter<DeferredItemState>
	{
		CalendarItemWriter2 calendarItemWriter;
		RecurrenceWriter recurrenceWriter;
		LocationDetailsWriter locationDetailsWriter;
		public CalendarEventWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Passing a null element name makes the item writer skip its own wrapper, so its
			// children land directly inside this element.
			calendarItemWriter = CalendarItemWriter2.GetOrCreate(null, xmlNamespace);
		}
		public static CalendarEventWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			CalendarEventWriter instance;
			// The key is the namespace, a slash and the element name. When elementName is null, C#
			// concatenates it as an empty string, so the key is the namespace plus a trailing
			// slash.
			instance = NamespacedObjectRegistry.FindObject<CalendarEventWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new CalendarEventWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteContents(XmlWriter writer, DeferredItemState item)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The item is handed to a writer typed for ContactGroupItem, so the shared calendar
			// item children come before any event-specific element.
			calendarItemWriter.WriteContents(writer, item);
			if (item.IsStartSet)
			{
				ValueWriter.WriteDateTime(writer, item.StartTime, "Start", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsEndSet)
			{
				ValueWriter.WriteDateTime(writer, item.EndTime, "End", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteNullableString(writer, item.Subject2, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (item.Recipient != null)
			{
				recurrenceWriter = RecurrenceWriter.Create("Recurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
				recurrenceWriter.WriteXml(writer, item.Recipient);
			}
			ValueWriter.WriteNullableString(writer, item.Location3, "CalendarItemType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (item.Organizer2 != null)
			{
				locationDetailsWriter = LocationDetailsWriter.GetCached("EnhancedLocation", "http://schemas.microsoft.com/exchange/services/2006/types");
				locationDetailsWriter.WriteXml(writer, item.Organizer2);
			}
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
