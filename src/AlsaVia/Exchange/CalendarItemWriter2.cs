/*
 * Writes the calendar item part of a ContactGroupItem as XML children. The event and proposal
 * writers use it inline, building it with a null element name. It first delegates to a
 * MessageWriter, also built without a name. It then adds an optional associated item id, a run of
 * flag-guarded booleans, an enum, a string and two timestamps, in call order.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	class CalendarItemWriter2 : ElementWriter<ContactGroupItem>
	{
		MessageWriter messageWriter;
		ItemIdWriter itemIdWriter;
		public CalendarItemWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			messageWriter = MessageWriter.Create(null, xmlNamespace);
		}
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
			messageWriter.WriteXml(writer, item);
			// The associated id writer is fetched only when Owner is non-null and stored in the
			// field, replacing whatever a previous call left there.
			if (item.Owner != null)
			{
				itemIdWriter = ItemIdWriter.GetOrCreate("AssociatedCalendarItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
				itemIdWriter.WriteXml(writer, item.Owner);
			}
			// Each boolean below is written only when the flag in its if holds. The flag and the
			// written value are separate properties, so setting the value alone emits nothing.
			if (item.IsCollapsed)
			{
				ValueWriter.WriteBoolean(writer, item.IsPublic, "IsDelegated", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsPinned)
			{
				ValueWriter.WriteBoolean(writer, item.IsExpanded, "IsOutOfDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsReadOnly)
			{
				ValueWriter.WriteBoolean(writer, item.IsShared, "HasBeenProcessed", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasResponseType)
			{
				ValueWriter.WriteEnum(writer, item.ResponseType, "ResponseType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteNullableString(writer, item.GroupName, "UID", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (item.HasCreated)
			{
				ValueWriter.WriteDateTime(writer, item.Created, "RecurrenceId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasModified)
			{
				ValueWriter.WriteDateTime(writer, item.Modified2, "DateTimeStamp", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsHiddenGroup)
			{
				ValueWriter.WriteBoolean(writer, item.IsSystem, "IsOrganizer", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// This guard matches the opening one, so start and end stay paired. With a null name,
			// as the calendar writers use, neither is written.
			if (ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
