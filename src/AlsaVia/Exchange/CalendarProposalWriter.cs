/*
 * Writes an ExpiringDeferredItemState as a calendar proposal, following the same sequence as the
 * event writer. It adds proposed start and end times before the enhanced location. The
 * CalendarItemWriter2 from the registry, created with a null element name, writes the item's
 * general children inline first. Each optional value is emitted only when its flag is set or its
 * object is non-null.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	class CalendarProposalWriter : ElementWriter<ExpiringDeferredItemState>
	{
		CalendarItemWriter2 calendarItemWriter;
		RecurrenceWriter recurrenceWriter;
		LocationDetailsWriter locationDetailsWriter;
		public CalendarProposalWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Built once per writer instance; every WriteContents call reuses it.
			calendarItemWriter = CalendarItemWriter2.GetOrCreate(null, xmlNamespace);
		}
		public static CalendarProposalWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			CalendarProposalWriter instance;
			instance = NamespacedObjectRegistry.FindObject<CalendarProposalWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new CalendarProposalWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteContents(XmlWriter writer, ExpiringDeferredItemState item)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			calendarItemWriter.WriteContents(writer, item);
			if (item.IsStartSet)
			{
				ValueWriter.WriteDateTime(writer, item.StartTime, "Start", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsEndSet)
			{
				ValueWriter.WriteDateTime(writer, item.EndTime, "End", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteNullableString(writer, item.Subject3, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (item.Recipient != null)
			{
				recurrenceWriter = RecurrenceWriter.Create("Recurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
				recurrenceWriter.WriteXml(writer, item.Recipient);
			}
			ValueWriter.WriteNullableString(writer, item.Location4, "CalendarItemType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// ReceivedTime and ExpiryTime are written as ProposedStart and ProposedEnd, each only
			// when its own flag is set. A set ReceivedTime with IsReceivedSet false produces no
			// element.
			if (item.IsReceivedSet)
			{
				ValueWriter.WriteDateTime(writer, item.ReceivedTime, "ProposedStart", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsExpirySet)
			{
				ValueWriter.WriteDateTime(writer, item.ExpiryTime, "ProposedEnd", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.Organizer3 != null)
			{
				locationDetailsWriter = LocationDetailsWriter.GetCached("EnhancedLocation", "http://schemas.microsoft.com/exchange/services/2006/types");
				locationDetailsWriter.WriteXml(writer, item.Organizer3);
			}
			// Closing is guarded exactly like the opening, so a writer created with a null name
			// emits only children into the caller's open element.
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
