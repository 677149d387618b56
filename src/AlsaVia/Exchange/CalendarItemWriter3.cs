/*
 * Serializes a calendar event record into one XML element: the shared item content is written
 * first through the CalendarItemWriter2 obtained in the constructor, then the calendar-specific
 * children follow in a fixed sequence. Value-type members are emitted only when a paired flag
 * property is true, object members only when non-null, and string members are handed to
 * ValueWriter unconditionally. Nested objects go to other ElementWriter subclasses, fetched from
 * their Create or GetCached factories at the point of use, each bound to a fixed child element
 * name in the same types namespace. Writers are looked up in NamespacedObjectRegistry by namespace
 * and element name before a new one is built.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class CalendarItemWriter3 : ElementWriter<CalendarEventRecord>
	{
		/// <summary>
		/// Writer for the base calendar-item content, set once in the constructor and the only
		/// field whose value carries over from one WriteContent call to the next.
		/// </summary>
		private CalendarItemWriter2 calendarItemWriter;

		/// <summary>
		/// This and the following writer fields only hold the writer most recently fetched in
		/// WriteContent; each is reassigned immediately before it is used, so an earlier value
		/// never affects the output.
		/// </summary>
		private SenderSerializer senderSerializer;

		private AttendeeWriter attendeeWriter;

		private ConversationItemsWriter conversationItemsWriter;

		private RecurrenceWriter recurrenceWriter;

		private CalendarOccurrenceWriter occurrenceWriter;

		private ItemStartWriter itemStartWriter;

		private TimeZoneDefinitionWriter timeZoneDefinitionWriter;

		private TimeZoneDefinitionDetailsWriter timeZoneDetailsWriter;

		private LocationDetailsWriter locationDetailsWriter;

		private ChangeHighlightsWriter changeHighlightsWriter;

		/// <summary>
		/// The base writer is requested with a null element name; in the writers shown here a null
		/// name skips the start and end tags, which, where the same convention holds, places the
		/// base fields directly inside this element instead of in a nested one.
		/// </summary>
		public CalendarItemWriter3(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.calendarItemWriter = CalendarItemWriter2.GetOrCreate(null, xmlNamespace);
		}

		/// <summary>
		/// Looks up the writer under the key namespace + "/" + elementName and builds and registers
		/// a new one only on a miss; for example ("Item", "ns") looks up "ns/Item", and a null
		/// elementName concatenates as an empty string, giving "ns/". Because a found instance is
		/// returned as is, callers that get the same instance share its fields.
		/// </summary>
		public static CalendarItemWriter3 Create(string elementName, string xmlNamespace)
		{
			CalendarItemWriter3 instance = NamespacedObjectRegistry.FindObject<CalendarItemWriter3>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new CalendarItemWriter3(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		/// <summary>
		/// Assumes record is non-null, since nearly every step dereferences it. Children are
		/// emitted in the order of the statements below, so moving a block changes the child order
		/// in the output.
		/// </summary>
		public override void WriteContent(XmlWriter writer, CalendarEventRecord record)
		{
			// With a null ElementName both this start tag and the end tag at the bottom are
			// skipped, so the children go straight into whatever element the caller has open; the
			// two checks must stay in step or the XML becomes unbalanced.
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			// The base item fields come before every calendar-specific child.
			this.calendarItemWriter.WriteContents(writer, record);
			// A false flag omits the element entirely rather than writing the member's default
			// value.
			if (record.IsMeetingRequestTypeSet)
			{
				ValueWriter.WriteEnum(writer, record.MeetingRequestType, "MeetingRequestType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsLegacyFreeBusySet)
			{
				ValueWriter.WriteEnum(writer, record.LegacyFreeBusy, "IntendedFreeBusyStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsStartSet)
			{
				ValueWriter.WriteDateTime(writer, record.StartTime, "Start", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsEndSet)
			{
				ValueWriter.WriteDateTime(writer, record.EndTime, "End", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsOriginalStartSet)
			{
				ValueWriter.WriteDateTime(writer, record.OriginalStartTime, "OriginalStart", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsRecurring2)
			{
				ValueWriter.WriteBoolean(writer, record.IsAllDay, "IsAllDayEvent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsReplyFreeBusySet)
			{
				ValueWriter.WriteEnum(writer, record.ReplyFreeBusy, "LegacyFreeBusyStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// String members are passed without a null check; whether a null string produces an
			// element is decided inside ValueWriter.
			ValueWriter.WriteString(writer, record.Subject4, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, record.Location5, "When", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (record.IsCancelled2)
			{
				ValueWriter.WriteBoolean(writer, record.IsMeeting2, "IsMeeting", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsResponseRequested2)
			{
				ValueWriter.WriteBoolean(writer, record.IsForward, "IsCancelled", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsNewTimeAllowed)
			{
				ValueWriter.WriteBoolean(writer, record.IsOrganizerSet, "IsRecurring", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsConflicting)
			{
				ValueWriter.WriteBoolean(writer, record.IsDelegated2, "MeetingRequestWasSent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsItemTypeSet)
			{
				ValueWriter.WriteEnum(writer, record.ItemType, "CalendarItemType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsResponseTypeSet)
			{
				ValueWriter.WriteEnum(writer, record.ResponseType2, "MyResponseType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// A nested object goes to a sub-writer bound to the child element name; a null member
			// writes nothing at all.
			if (record.Body2 != null)
			{
				this.senderSerializer = SenderSerializer.GetCached("Organizer", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.senderSerializer.WriteXml(writer, record.Body2);
			}
			// A non-null but empty collection still writes an empty RequiredAttendees wrapper,
			// because the start and end tags sit outside the loop. Wrappers use the literal prefix
			// "t", not the registry prefix lookup used for this writer's own element.
			if (record.RequiredAttendees2 != null)
			{
				writer.WriteStartElement("t", "RequiredAttendees", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (Attendee attendee in record.RequiredAttendees2)
				{
					// Create is repeated on every pass with the same key, so each attendee goes
					// through the registry lookup; the writer it yields is always bound to the
					// Attendee element name.
					this.attendeeWriter = AttendeeWriter.Create("Attendee", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.attendeeWriter.WriteXml(writer, attendee);
				}
				writer.WriteEndElement();
			}
			if (record.OptionalAttendees2 != null)
			{
				writer.WriteStartElement("t", "OptionalAttendees", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (Attendee optionalAttendee in record.OptionalAttendees2)
				{
					this.attendeeWriter = AttendeeWriter.Create("Attendee", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.attendeeWriter.WriteXml(writer, optionalAttendee);
				}
				writer.WriteEndElement();
			}
			// Resources reuse the attendee writer and the Attendee element name, so each resource
			// is serialized exactly like an attendee, only under a different wrapper.
			if (record.Resources != null)
			{
				writer.WriteStartElement("t", "Resources", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (Attendee resource in record.Resources)
				{
					this.attendeeWriter = AttendeeWriter.Create("Attendee", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.attendeeWriter.WriteXml(writer, resource);
				}
				writer.WriteEndElement();
			}
			if (record.IsSequenceSet)
			{
				ValueWriter.WriteInt32(writer, record.Sequence, "ConflictingMeetingCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsDurationSet)
			{
				ValueWriter.WriteInt32(writer, record.Duration, "AdjacentMeetingCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// One ConversationItemsWriter type serves two children here, told apart only by the
			// element name passed to GetCached.
			if (record.Organizer4 != null)
			{
				this.conversationItemsWriter = ConversationItemsWriter.GetCached("ConflictingMeetings", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.conversationItemsWriter.WriteXml(writer, record.Organizer4);
			}
			if (record.Sender3 != null)
			{
				this.conversationItemsWriter = ConversationItemsWriter.GetCached("AdjacentMeetings", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.conversationItemsWriter.WriteXml(writer, record.Sender3);
			}
			ValueWriter.WriteString(writer, record.Uid, "Duration", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, record.ChangeKey, "TimeZone", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (record.IsLastModifiedSet)
			{
				ValueWriter.WriteDateTime(writer, record.LastModified, "AppointmentReplyTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsPrioritySet)
			{
				ValueWriter.WriteInt32(writer, record.Priority, "AppointmentSequenceNumber", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsImportanceSet)
			{
				ValueWriter.WriteInt32(writer, record.Importance2, "AppointmentState", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// RecurrenceWriter is a different type from RecurrenceWriter2, which TaskItemWriter
			// uses for its recurrence.
			if (record.Recipient != null)
			{
				this.recurrenceWriter = RecurrenceWriter.Create("Recurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.recurrenceWriter.WriteXml(writer, record.Recipient);
			}
			// One CalendarOccurrenceWriter type serves the first, the last and each modified
			// occurrence; the element name passed to GetCached decides the tag.
			if (record.Recurrence2 != null)
			{
				this.occurrenceWriter = CalendarOccurrenceWriter.GetCached("FirstOccurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.occurrenceWriter.WriteXml(writer, record.Recurrence2);
			}
			if (record.RecurrenceException != null)
			{
				this.occurrenceWriter = CalendarOccurrenceWriter.GetCached("LastOccurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.occurrenceWriter.WriteXml(writer, record.RecurrenceException);
			}
			// Each entry becomes an Occurrence child of ModifiedOccurrences; an empty list yields
			// an empty wrapper.
			if (record.RecurrenceExceptions != null)
			{
				writer.WriteStartElement("t", "ModifiedOccurrences", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (OccurrenceInfo occurrence in record.RecurrenceExceptions)
				{
					this.occurrenceWriter = CalendarOccurrenceWriter.GetCached("Occurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.occurrenceWriter.WriteXml(writer, occurrence);
				}
				writer.WriteEndElement();
			}
			// Deleted entries are DeletedOccurrenceInfo values written by ItemStartWriter, not by
			// the occurrence writer above.
			if (record.Reminders != null)
			{
				writer.WriteStartElement("t", "DeletedOccurrences", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (DeletedOccurrenceInfo deletedOccurrence in record.Reminders)
				{
					this.itemStartWriter = ItemStartWriter.GetCached("DeletedOccurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.itemStartWriter.WriteXml(writer, deletedOccurrence);
				}
				writer.WriteEndElement();
			}
			// MeetingTimeZone uses the full definition writer, while the start and end zones below
			// share TimeZoneDefinitionDetailsWriter under different element names.
			if (record.TimeZone != null)
			{
				this.timeZoneDefinitionWriter = TimeZoneDefinitionWriter.GetCached("MeetingTimeZone", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.timeZoneDefinitionWriter.WriteXml(writer, record.TimeZone);
			}
			if (record.StartRecurrence != null)
			{
				this.timeZoneDetailsWriter = TimeZoneDefinitionDetailsWriter.GetCached("StartTimeZone", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.timeZoneDetailsWriter.WriteXml(writer, record.StartRecurrence);
			}
			if (record.EndRecurrence != null)
			{
				this.timeZoneDetailsWriter = TimeZoneDefinitionDetailsWriter.GetCached("EndTimeZone", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.timeZoneDetailsWriter.WriteXml(writer, record.EndRecurrence);
			}
			if (record.IsOccurrencesSet)
			{
				ValueWriter.WriteInt32(writer, record.Occurrences2, "ConferenceType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsEndDateSet)
			{
				ValueWriter.WriteBoolean(writer, record.IsRecurringSet, "AllowNewTimeProposal", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsCreatedSet)
			{
				ValueWriter.WriteBoolean(writer, record.IsInstanceSet, "IsOnlineMeeting", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(writer, record.Categories2, "MeetingWorkspaceUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, record.Notes, "NetShowUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (record.Owner2 != null)
			{
				this.locationDetailsWriter = LocationDetailsWriter.GetCached("EnhancedLocation", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.locationDetailsWriter.WriteXml(writer, record.Owner2);
			}
			// WriteContent is called directly here; because the writer was created with the
			// non-null name ChangeHighlights, it opens and closes that element itself.
			if (record.Rights != null)
			{
				this.changeHighlightsWriter = ChangeHighlightsWriter.Create("ChangeHighlights", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.changeHighlightsWriter.WriteContent(writer, record.Rights);
			}
			if (record.IsCreatedTimeSet)
			{
				ValueWriter.WriteDateTime(writer, record.CreatedTime, "StartWallClock", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (record.IsCompletedSet)
			{
				ValueWriter.WriteDateTime(writer, record.CompletedTime, "EndWallClock", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(writer, record.ConferenceUrl, "StartTimeZoneId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, record.JoinUrl, "EndTimeZoneId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Closes the element opened at the top, skipped under the same null-name condition.
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
