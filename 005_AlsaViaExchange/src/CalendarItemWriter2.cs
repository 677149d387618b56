using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes the meeting fields shared by calendar items. CalendarEventWriter and
	/// CalendarProposalWriter both call it with a null element name, so its fields are written
	/// inside their elements.
	/// </summary>
	class CalendarItemWriter2 : ElementWriter<ContactGroupItem>
	{
		MessageWriter messageWriter;
		ItemIdWriter itemIdWriter;
		public CalendarItemWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// The message fields are written first and without a wrapper element, because the
			// message writer gets a null element name.
			messageWriter = MessageWriter.Create(null, xmlNamespace);
		}
		/// <summary>
		/// Cached per "namespace/elementName". A null name forms a key ending in "/", so every
		/// caller that passes a null name shares that one instance.
		/// </summary>
		public static CalendarItemWriter2 GetOrCreate(string elementName, string xmlNamespace)
		{
			CalendarItemWriter2 instance;
			instance = NamespacedObjectRegistry.FindObject<CalendarItemWriter2>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new CalendarItemWriter2(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteContents(XmlWriter writer, ContactGroupItem item)
		{
			if (ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// Message fields must come before the calendar-specific children.
			messageWriter.WriteXml(writer, item);
			if (item.Owner != null)
			{
				itemIdWriter = ItemIdWriter.GetOrCreate("AssociatedCalendarItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdWriter.WriteXml(writer, item.Owner);
			}
			// Each boolean child below is gated by a separate flag property. A false flag leaves
			// the element out rather than writing false.
			if (item.IsCollapsed)
			{
				ValueWriter.method_4(writer, item.IsPublic, "IsDelegated", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsPinned)
			{
				ValueWriter.method_4(writer, item.IsExpanded, "IsOutOfDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsReadOnly)
			{
				ValueWriter.method_4(writer, item.IsShared, "HasBeenProcessed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// ResponseType and the two dates that follow are written only when their Has flags are
			// set.
			if (item.HasResponseType)
			{
				ValueWriter.method_8(writer, item.ResponseType, "ResponseType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.method_6(writer, item.GroupName, "UID", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (item.HasCreated)
			{
				ValueWriter.method_5(writer, item.Created, "RecurrenceId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasModified)
			{
				ValueWriter.method_5(writer, item.Modified2, "DateTimeStamp", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsHiddenGroup)
			{
				ValueWriter.method_4(writer, item.IsSystem, "IsOrganizer", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
