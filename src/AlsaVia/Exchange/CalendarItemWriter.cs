/*
 * Serializes a CalendarItem2 into calendar item XML. The generic item fields come first, written
 * by an ItemWriter that has no wrapper, and the calendar-specific children follow in a fixed
 * order. Most booleans, enums, ints and dates are written only when their guard flag is set; the
 * strings have no guard here. Nested structures are passed to per-element writers, fetched by
 * element name just before use: organizer, attendee lists, recurrence, occurrences, time zones,
 * location and meeting settings.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class CalendarItemWriter : ElementWriter<CalendarItem2>
	{
		public CalendarItemWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Creating the base writer with a null element name means its fields go straight into
			// this writer's element rather than into a nested one.
			AppointmentElementBase = ItemWriter.Create(null, xmlNamespace);
		}

		public static CalendarItemWriter Create(string elementName, string xmlNamespace)
		{
			CalendarItemWriter writer = NamespacedObjectRegistry.FindObject<CalendarItemWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new CalendarItemWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, CalendarItem2 item)
		{
			if (ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			// The XmlWriter emits children in call order, so the base item fields must be written
			// before every calendar field below.
			AppointmentElementBase.WriteXml(xmlWriter, item);
			// Each value goes to the element named in its call, whatever the property is called.
			// Location6 is written as UID, and the date block maps Start to RecurrenceId, End to
			// DateTimeStamp, OriginalStart to Start, EndWallClock to End and StartWallClock to
			// OriginalStart.
			ValueWriter.WriteString(xmlWriter, item.Location6, "UID", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (item.HasStart)
			{
				ValueWriter.WriteDateTime(xmlWriter, item.Start, "RecurrenceId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasEnd)
			{
				ValueWriter.WriteDateTime(xmlWriter, item.End, "DateTimeStamp", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasOriginalStart)
			{
				ValueWriter.WriteDateTime(xmlWriter, item.OriginalStart, "Start", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasEndWallClock)
			{
				ValueWriter.WriteDateTime(xmlWriter, item.EndWallClock, "End", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasStartWallClock)
			{
				ValueWriter.WriteDateTime(xmlWriter, item.StartWallClock, "OriginalStart", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// Each boolean from here on is guarded by a different flag than the value it writes.
			// For example, IsRecurringEvent decides whether IsAllDay goes out as IsAllDayEvent.
			// The later pairs work the same way: IsResponseRequest guards IsMeetingRequest, for
			// instance.
			if (item.IsRecurringEvent)
			{
				ValueWriter.WriteBool(xmlWriter, item.IsAllDay, "IsAllDayEvent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasFreeBusyStatus)
			{
				ValueWriter.WriteEnum(xmlWriter, item.FreeBusyStatus, "LegacyFreeBusyStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// ClientIntent and MeetingWorkspaceUrl are written as Location and When with no guard,
			// so how a null string is handled rests with ValueWriter.WriteString.
			ValueWriter.WriteString(xmlWriter, item.ClientIntent, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, item.MeetingWorkspaceUrl, "When", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (item.IsResponseRequest)
			{
				ValueWriter.WriteBool(xmlWriter, item.IsMeetingRequest, "IsMeeting", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsForwardable)
			{
				ValueWriter.WriteBool(xmlWriter, item.IsCancellation, "IsCancelled", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasAttendees)
			{
				ValueWriter.WriteBool(xmlWriter, item.IsOnlineMeeting, "IsRecurring", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsPrivate)
			{
				ValueWriter.WriteBool(xmlWriter, item.IsOrganizerSet, "MeetingRequestWasSent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsUpdated)
			{
				ValueWriter.WriteBool(xmlWriter, item.IsSensitive, "IsResponseRequested", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasItemType)
			{
				ValueWriter.WriteEnum(xmlWriter, item.ItemType, "CalendarItemType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasResponseType)
			{
				ValueWriter.WriteEnum(xmlWriter, item.ResponseType, "MyResponseType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// StartTime is the object passed to the Organizer writer. When StartTime is null, the
			// Organizer element is omitted.
			if (item.StartTime != null)
			{
				attendee = SenderSerializer.GetCached("Organizer", "http://schemas.microsoft.com/exchange/services/2006/types");
				attendee.WriteXml(xmlWriter, item.StartTime);
			}
			// Each list gets a wrapper with the fixed prefix t and one Attendee child per entry. A
			// null list omits the wrapper, while an empty list produces an empty wrapper.
			// Attendees feeds RequiredAttendees, RequiredAttendees feeds OptionalAttendees, and
			// OptionalAttendees feeds Resources.
			if (item.Attendees != null)
			{
				xmlWriter.WriteStartElement("t", "RequiredAttendees", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (Attendee requiredAttendee in item.Attendees)
				{
					element = AttendeeWriter.Create("Attendee", "http://schemas.microsoft.com/exchange/services/2006/types");
					element.WriteXml(xmlWriter, requiredAttendee);
				}
				xmlWriter.WriteEndElement();
			}
			if (item.RequiredAttendees != null)
			{
				xmlWriter.WriteStartElement("t", "OptionalAttendees", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (Attendee optionalAttendee in item.RequiredAttendees)
				{
					element = AttendeeWriter.Create("Attendee", "http://schemas.microsoft.com/exchange/services/2006/types");
					element.WriteXml(xmlWriter, optionalAttendee);
				}
				xmlWriter.WriteEndElement();
			}
			if (item.OptionalAttendees != null)
			{
				xmlWriter.WriteStartElement("t", "Resources", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (Attendee resource in item.OptionalAttendees)
				{
					element = AttendeeWriter.Create("Attendee", "http://schemas.microsoft.com/exchange/services/2006/types");
					element.WriteXml(xmlWriter, resource);
				}
				xmlWriter.WriteEndElement();
			}
			// Duration and ReminderMinutes are the ints written as ConflictingMeetingCount and
			// AdjacentMeetingCount, each behind its own Has flag.
			if (item.HasDuration)
			{
				ValueWriter.WriteInt(xmlWriter, item.Duration, "ConflictingMeetingCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasReminder)
			{
				ValueWriter.WriteInt(xmlWriter, item.ReminderMinutes, "AdjacentMeetingCount", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// Options and AlternateOptions share one ConversationItemsWriter field. It is fetched
			// under ConflictingMeetings and AdjacentMeetings respectively.
			if (item.Options != null)
			{
				attendees = ConversationItemsWriter.GetCached("ConflictingMeetings", "http://schemas.microsoft.com/exchange/services/2006/types");
				attendees.WriteXml(xmlWriter, item.Options);
			}
			if (item.AlternateOptions != null)
			{
				attendees = ConversationItemsWriter.GetCached("AdjacentMeetings", "http://schemas.microsoft.com/exchange/services/2006/types");
				attendees.WriteXml(xmlWriter, item.AlternateOptions);
			}
			// Subject5 and Body3 are written without a guard, as the Duration and TimeZone
			// strings.
			ValueWriter.WriteString(xmlWriter, item.Subject5, "Duration", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, item.Body3, "TimeZone", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Created, Sequence and Version are written as AppointmentReplyTime,
			// AppointmentSequenceNumber and AppointmentState. Each is gated by its own Has flag.
			if (item.HasCreated)
			{
				ValueWriter.WriteDateTime(xmlWriter, item.Created, "AppointmentReplyTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasSequence)
			{
				ValueWriter.WriteInt(xmlWriter, item.Sequence, "AppointmentSequenceNumber", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasVersion)
			{
				ValueWriter.WriteInt(xmlWriter, item.Version, "AppointmentState", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// RecurrenceWriter picks the pattern and range elements from the runtime types of
			// Recurrence3's parts.
			if (item.Recurrence3 != null)
			{
				recurrenceElementBase = RecurrenceWriter.Create("Recurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
				recurrenceElementBase.WriteXml(xmlWriter, item.Recurrence3);
			}
			// FirstOccurrence, LastOccurrence and each ModifiedOccurrences entry all go through
			// CalendarOccurrenceWriter. The only difference between them is the element name.
			if (item.FirstOccurrence != null)
			{
				occurrenceWriter = CalendarOccurrenceWriter.GetCached("FirstOccurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
				occurrenceWriter.WriteXml(xmlWriter, item.FirstOccurrence);
			}
			if (item.LastOccurrence != null)
			{
				occurrenceWriter = CalendarOccurrenceWriter.GetCached("LastOccurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
				occurrenceWriter.WriteXml(xmlWriter, item.LastOccurrence);
			}
			if (item.ModifiedOccurrences != null)
			{
				xmlWriter.WriteStartElement("t", "ModifiedOccurrences", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (OccurrenceInfo occurrence in item.ModifiedOccurrences)
				{
					occurrenceWriter = CalendarOccurrenceWriter.GetCached("Occurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					occurrenceWriter.WriteXml(xmlWriter, occurrence);
				}
				xmlWriter.WriteEndElement();
			}
			// Deleted occurrences use ItemStartWriter rather than the occurrence writer. Their
			// DeletedOccurrences wrapper also uses the fixed prefix t, and an empty list still
			// produces the wrapper.
			if (item.DeletedOccurrences != null)
			{
				xmlWriter.WriteStartElement("t", "DeletedOccurrences", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (DeletedOccurrenceInfo deletedOccurrence in item.DeletedOccurrences)
				{
					deletedOccurrenceWriter = ItemStartWriter.GetCached("DeletedOccurrence", "http://schemas.microsoft.com/exchange/services/2006/types");
					deletedOccurrenceWriter.WriteXml(xmlWriter, deletedOccurrence);
				}
				xmlWriter.WriteEndElement();
			}
			// Meeting uses the full TimeZoneDefinitionWriter as MeetingTimeZone. Timezone and
			// AlternateTimezone use the details writer, as StartTimeZone and EndTimeZone.
			if (item.Meeting != null)
			{
				meetingTimeZoneWriter = TimeZoneDefinitionWriter.GetCached("MeetingTimeZone", "http://schemas.microsoft.com/exchange/services/2006/types");
				meetingTimeZoneWriter.WriteXml(xmlWriter, item.Meeting);
			}
			if (item.Timezone != null)
			{
				timeZoneWriter = TimeZoneDefinitionDetailsWriter.GetCached("StartTimeZone", "http://schemas.microsoft.com/exchange/services/2006/types");
				timeZoneWriter.WriteXml(xmlWriter, item.Timezone);
			}
			if (item.AlternateTimezone != null)
			{
				timeZoneWriter = TimeZoneDefinitionDetailsWriter.GetCached("EndTimeZone", "http://schemas.microsoft.com/exchange/services/2006/types");
				timeZoneWriter.WriteXml(xmlWriter, item.AlternateTimezone);
			}
			// Priority becomes ConferenceType. IsAccepted guards IsTentative, written as
			// AllowNewTimeProposal, and IsCounterProposed guards IsDeclined, written as
			// IsOnlineMeeting.
			if (item.HasPriority)
			{
				ValueWriter.WriteInt(xmlWriter, item.Priority, "ConferenceType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsAccepted)
			{
				ValueWriter.WriteBool(xmlWriter, item.IsTentative, "AllowNewTimeProposal", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.IsCounterProposed)
			{
				ValueWriter.WriteBool(xmlWriter, item.IsDeclined, "IsOnlineMeeting", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// ICalUid and ResponseUrl are written without a guard, as MeetingWorkspaceUrl and
			// NetShowUrl.
			ValueWriter.WriteString(xmlWriter, item.ICalUid, "MeetingWorkspaceUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, item.ResponseUrl, "NetShowUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// Room is written as EnhancedLocation through LocationDetailsWriter.
			if (item.Room != null)
			{
				locationWriter = LocationDetailsWriter.GetCached("EnhancedLocation", "http://schemas.microsoft.com/exchange/services/2006/types");
				locationWriter.WriteXml(xmlWriter, item.Room);
			}
			// ProposedStart and ProposedEnd become StartWallClock and EndWallClock. The
			// EndWallClock and StartWallClock properties were already written earlier, as End and
			// OriginalStart.
			if (item.HasProposedStart)
			{
				ValueWriter.WriteDateTime(xmlWriter, item.ProposedStart, "StartWallClock", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (item.HasProposedEnd)
			{
				ValueWriter.WriteDateTime(xmlWriter, item.ProposedEnd, "EndWallClock", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// ProposalComment, JoinUrl and ConferenceId are strings with no guard, written as
			// StartTimeZoneId, EndTimeZoneId and JoinOnlineMeetingUrl.
			ValueWriter.WriteString(xmlWriter, item.ProposalComment, "StartTimeZoneId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(xmlWriter, item.JoinUrl, "EndTimeZoneId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (item.HasLegacyFreeBusy)
			{
				ValueWriter.WriteEnum(xmlWriter, item.LegacyFreeBusy, "IntendedFreeBusyStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			ValueWriter.WriteString(xmlWriter, item.ConferenceId, "JoinOnlineMeetingUrl", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// LobbySettings is written as OnlineMeetingSettings.
			if (item.LobbySettings != null)
			{
				meetingSettingsWriter = MeetingSettingsWriter.GetCached("OnlineMeetingSettings", "http://schemas.microsoft.com/exchange/services/2006/types");
				meetingSettingsWriter.WriteXml(xmlWriter, item.LobbySettings);
			}
			// IsRecordingEnabled guards IsLobbyEnabled, which is the last child and is written as
			// IsOrganizer.
			if (item.IsRecordingEnabled)
			{
				ValueWriter.WriteBool(xmlWriter, item.IsLobbyEnabled, "IsOrganizer", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// The end tag is written only when a start tag was, which keeps the nesting balanced
			// when the writer has no element name.
			if (ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Set once in the constructor and not reassigned during WriteXml.
		/// </summary>
		private ItemWriter AppointmentElementBase;

		/// <summary>
		/// This field and those below are scratch slots. WriteXml fetches each writer again right
		/// before using it, so the stored values carry nothing from one call to the next.
		/// </summary>
		private SenderSerializer attendee;

		private AttendeeWriter element;

		private ConversationItemsWriter attendees;

		private RecurrenceWriter recurrenceElementBase;

		private CalendarOccurrenceWriter occurrenceWriter;

		private ItemStartWriter deletedOccurrenceWriter;

		private TimeZoneDefinitionWriter meetingTimeZoneWriter;

		private TimeZoneDefinitionDetailsWriter timeZoneWriter;

		private LocationDetailsWriter locationWriter;

		private MeetingSettingsWriter meetingSettingsWriter;
	}
}
