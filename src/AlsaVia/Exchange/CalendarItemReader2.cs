/*
 * Fills a CalendarItem2 from one calendar item element by switching on the local name of each
 * child element or attribute. Each case does one of three things: it converts a single text node,
 * it gives the element's subtree to a reader fetched from ElementObjectRegistry under that
 * element's name, or it gathers repeated children into an array. Any name not matched here goes to
 * an ItemInfoDeserializer created in the constructor, which fills the same item object. When a
 * name occurs twice, the later value replaces the earlier one, because every case assigns rather
 * than merges.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace AlsaVia.Exchange {
internal class CalendarItemReader2 : ElementReader<CalendarItem2> {
    /// <summary>
    /// Created once with a null element name and reused for every unmatched child, writing into the
    /// same calendar item that this reader fills.
    /// </summary>
    private ItemInfoDeserializer itemReader;
    /// <summary>
    /// These reader fields are reassigned from the pool each time their element is met. Each lookup
    /// passes that element's own name, so, for example, FirstOccurrence and LastOccurrence use
    /// separate OccurrenceInfoReader entries even though they share one field.
    /// </summary>
    private SingleRecipientReader recipientReader;
    private AttendeeReader attendeeReader;
    private ItemsReader itemsReader;
    private RecurrenceReader recurrenceReader;
    private OccurrenceInfoReader occurrenceReader;
    private StartReader startReader;
    private TimeZoneReader timeZoneReader;
    private TimeZoneTransitionsReader transitionsReader;
    private DisplayInfoReader displayInfoReader;
    private AccessPolicyReader accessPolicyReader;

    public CalendarItemReader2(string elementName) : base(elementName) {
        // Only the fallback reader is fetched eagerly. Every other reader is fetched inside its
        // case, so element types that never appear never create one.
        itemReader = ItemInfoDeserializer.GetInstance(null);
    }

    /// <summary>
    /// Asks the registry first and constructs and registers a new instance only when FindElement
    /// returns null. ItemTypeReader obtains this reader through this method under the name
    /// CalendarItem.
    /// </summary>
    public static CalendarItemReader2 GetInstance(string elementName) {
        CalendarItemReader2 instance = ElementObjectRegistry.FindElement<CalendarItemReader2>(elementName);
        if (instance == null) {
            instance = new CalendarItemReader2(elementName);
            ElementObjectRegistry.RegisterElement(instance);
        }
        return instance;
    }
    /// <summary>
    /// The reader is expected to sit at or before the calendar item element. The position after
    /// return is whatever the last AdvanceReader or delegated call left, and that is what
    /// CanReadElement last saw.
    /// </summary>
    public override void ReadContent(XmlReader reader, CalendarItem2 calendarItem) {
        // When ReadUntilElement reports true, one AdvanceReader call moves past the starting
        // point. The do-while then processes the current node at least once.
        if (ReadUntilElement(reader)) {
            AdvanceReader(reader);
        }
        do {
            // Attributes and elements share one switch, so an attribute carrying a listed name is
            // handled exactly like a child element with that name.
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                switch (reader.LocalName) {
                    case "UID":
                        // Every text case checks IsEmptyElement first. An element written as
                        // <UID/> has no text child, and calling Read on it would move to the next
                        // sibling and take that sibling's value instead.
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string uid = reader.Value;
                            // String fields copy the text node verbatim, with no trimming, so
                            // surrounding white space inside the element is kept.
                            calendarItem.Location6 = uid;
                        }
                        break;
                    case "RecurrenceId":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string recurrenceId = reader.Value;
                            // Date fields use Convert.ToDateTime with the current culture. A text
                            // carrying a UTC designator comes back converted to local time, and
                            // text that does not parse throws FormatException out of ReadContent,
                            // leaving the item partly filled.
                            calendarItem.Start = System.Convert.ToDateTime(recurrenceId);
                            calendarItem.HasStart = true;
                        }
                        break;
                    case "DateTimeStamp":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.End = System.Convert.ToDateTime(text);
                            // Each converted value is stored before its companion property is set
                            // to true. A conversion that throws therefore leaves that companion
                            // property unchanged.
                            calendarItem.HasEnd = true;
                        }
                        break;
                    case "Start":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.OriginalStart = System.Convert.ToDateTime(text);
                            calendarItem.HasOriginalStart = true;
                        }
                        break;
                    case "End":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.EndWallClock = System.Convert.ToDateTime(text);
                            calendarItem.HasEndWallClock = true;
                        }
                        break;
                    case "OriginalStart":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.StartWallClock = System.Convert.ToDateTime(text);
                            calendarItem.HasStartWallClock = true;
                        }
                        break;
                    case "IsAllDayEvent":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            // Convert.ToBoolean accepts only true or false, in any letter case and
                            // with surrounding white space. A text such as 1 throws
                            // FormatException.
                            calendarItem.IsAllDay = System.Convert.ToBoolean(text);
                            calendarItem.IsRecurringEvent = true;
                        }
                        break;
                    case "LegacyFreeBusyStatus":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            // Enum-like fields are mapped by their parser classes. The paired
                            // property is set to true only after the parse returns.
                            calendarItem.FreeBusyStatus = LegacyFreeBusyParser.ParseLegacyFreeBusy(text);
                            calendarItem.HasFreeBusyStatus = true;
                        }
                        break;
                    case "Location":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string location = reader.Value;
                            calendarItem.ClientIntent = location;
                        }
                        break;
                    case "When":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string when = reader.Value;
                            calendarItem.MeetingWorkspaceUrl = when;
                        }
                        break;
                    case "IsMeeting":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.IsMeetingRequest = System.Convert.ToBoolean(text);
                            calendarItem.IsResponseRequest = true;
                        }
                        break;
                    case "IsCancelled":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.IsCancellation = System.Convert.ToBoolean(text);
                            calendarItem.IsForwardable = true;
                        }
                        break;
                    case "IsRecurring":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.IsOnlineMeeting = System.Convert.ToBoolean(text);
                            calendarItem.HasAttendees = true;
                        }
                        break;
                    case "MeetingRequestWasSent":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.IsOrganizerSet = System.Convert.ToBoolean(text);
                            calendarItem.IsPrivate = true;
                        }
                        break;
                    case "IsResponseRequested":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.IsSensitive = System.Convert.ToBoolean(text);
                            calendarItem.IsUpdated = true;
                        }
                        break;
                    case "CalendarItemType":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.ItemType = CalendarItemTypeParser.ParseCalendarItemType(text);
                            calendarItem.HasItemType = true;
                        }
                        break;

                    case "MyResponseType":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.ResponseType = ResponseTypeParser.ParseResponseType(text);
                            calendarItem.HasResponseType = true;
                        }
                        break;

                    case "Organizer":
                        // Complex children are read by a pooled reader over ReadSubtree of the
                        // current element. That sub-reader cannot see siblings, and
                        // SkipAttributesOfElement is then called on the outer reader with the same
                        // element name.
                        recipientReader = SingleRecipientReader.GetOrCreate("Organizer");
                        calendarItem.StartTime = recipientReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "Organizer");
                        break;
                    case "RequiredAttendees":
                        // Collection elements get one subtree reader for the whole list. Each
                        // matching child then gets a nested subtree of its own, so every Attendee
                        // reader sees exactly one attendee.
                        XmlReader requiredReader = reader.ReadSubtree();
                        // The list exists before any child is read, so a list element with no
                        // Attendee children still yields an empty array rather than leaving the
                        // property as it was.
                        List<Attendee> requiredList = new List<Attendee>();
                        while (HasMoreContent(requiredReader)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                // Children with other names match no case and are only stepped
                                // past by the AdvanceReader call below.
                                switch (requiredReader.LocalName) {
                                    case "Attendee":
                                        attendeeReader = AttendeeReader.GetInstance("Attendee");
                                        requiredList.Add(attendeeReader.CreateAndRead(requiredReader.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "Attendee");
                                        break;
                                }
                            }
                            // The subtree reader is advanced on every pass, whether or not a child
                            // was read. This keeps HasMoreContent moving toward the end of the
                            // list element.
                            AdvanceReader(requiredReader);

                        }
                        // ToArray copies the list, so later changes to the list could not reach
                        // the item. A second list element of the same name replaces the array
                        // rather than appending to it.
                        calendarItem.Attendees = requiredList.ToArray();
                        break;
                    case "OptionalAttendees":
                        XmlReader optionalReader = reader.ReadSubtree();
                        List<Attendee> optionalList = new List<Attendee>();
                        while (HasMoreContent(optionalReader)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                switch (optionalReader.LocalName) {
                                    case "Attendee":
                                        attendeeReader = AttendeeReader.GetInstance("Attendee");
                                        optionalList.Add(attendeeReader.CreateAndRead(optionalReader.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "Attendee");
                                        break;
                                }
                            }
                            AdvanceReader(optionalReader);

                        }
                        calendarItem.RequiredAttendees = optionalList.ToArray();
                        break;
                    case "Resources":
                        XmlReader resourceReader = reader.ReadSubtree();
                        List<Attendee> resourceList = new List<Attendee>();
                        while (HasMoreContent(resourceReader)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                switch (resourceReader.LocalName) {
                                    case "Attendee":
                                        attendeeReader = AttendeeReader.GetInstance("Attendee");
                                        resourceList.Add(attendeeReader.CreateAndRead(resourceReader.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "Attendee");
                                        break;
                                }
                            }
                            AdvanceReader(resourceReader);

                        }
                        calendarItem.OptionalAttendees = resourceList.ToArray();
                        break;
                    case "ConflictingMeetingCount":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            // Count fields use Convert.ToInt32. Non-numeric text throws
                            // FormatException, and a value past the Int32 range, such as
                            // 2147483648, throws OverflowException.
                            calendarItem.Duration = System.Convert.ToInt32(text);
                            calendarItem.HasDuration = true;
                        }
                        break;
                    case "AdjacentMeetingCount":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.ReminderMinutes = System.Convert.ToInt32(text);
                            calendarItem.HasReminder = true;
                        }
                        break;
                    case "ConflictingMeetings":
                        // ConflictingMeetings and AdjacentMeetings share the itemsReader field but
                        // fetch it under different names, so each is read by its own pooled
                        // instance.
                        itemsReader = ItemsReader.GetOrCreate("ConflictingMeetings");
                        calendarItem.Options = itemsReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "ConflictingMeetings");
                        break;

                    case "AdjacentMeetings":
                        itemsReader = ItemsReader.GetOrCreate("AdjacentMeetings");
                        calendarItem.AlternateOptions = itemsReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "AdjacentMeetings");
                        break;

                    case "Duration":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string duration = reader.Value;
                            // Duration is kept as the raw text of the element; no TimeSpan or
                            // duration parsing happens here.
                            calendarItem.Subject5 = duration;
                        }
                        break;

                    case "TimeZone":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string timeZone = reader.Value;
                            calendarItem.Body3 = timeZone;
                        }
                        break;
                    case "AppointmentReplyTime":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.Created = System.Convert.ToDateTime(text);
                            calendarItem.HasCreated = true;
                        }
                        break;
                    case "AppointmentSequenceNumber":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            // Sequence and state numbers follow the same Int32 rules as the counts
                            // above, including FormatException for an empty text node.
                            calendarItem.Sequence = System.Convert.ToInt32(text);
                            calendarItem.HasSequence = true;
                        }
                        break;
                    case "AppointmentState":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.Version = System.Convert.ToInt32(text);
                            calendarItem.HasVersion = true;
                        }
                        break;
                    case "Recurrence":
                        // The whole Recurrence subtree goes to RecurrenceReader. The pattern
                        // inside it is not interpreted at this level.
                        recurrenceReader = RecurrenceReader.GetOrCreate("Recurrence");
                        calendarItem.Recurrence3 = recurrenceReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "Recurrence");
                        break;

                    case "FirstOccurrence":
                        occurrenceReader = OccurrenceInfoReader.GetOrCreate("FirstOccurrence");
                        calendarItem.FirstOccurrence = occurrenceReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "FirstOccurrence");
                        break;
                    case "LastOccurrence":
                        occurrenceReader = OccurrenceInfoReader.GetOrCreate("LastOccurrence");
                        calendarItem.LastOccurrence = occurrenceReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "LastOccurrence");
                        break;
                    case "ModifiedOccurrences":
                        // Same collection pattern as the attendee lists. Each Occurrence child
                        // becomes one OccurrenceInfo, in document order, so three Occurrence
                        // children give a three-element array.
                        XmlReader modifiedReader = reader.ReadSubtree();
                        List<OccurrenceInfo> modifiedList = new List<OccurrenceInfo>();
                        while (HasMoreContent(modifiedReader)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                switch (modifiedReader.LocalName) {
                                    case "Occurrence":
                                        occurrenceReader = OccurrenceInfoReader.GetOrCreate("Occurrence");
                                        modifiedList.Add(occurrenceReader.CreateAndRead(modifiedReader.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "Occurrence");
                                        break;
                                }
                            }
                            AdvanceReader(modifiedReader);

                        }
                        calendarItem.ModifiedOccurrences = modifiedList.ToArray();
                        break;
                    case "DeletedOccurrences":
                        XmlReader deletedReader = reader.ReadSubtree();
                        List<DeletedOccurrenceInfo> deletedList = new List<DeletedOccurrenceInfo>();
                        while (HasMoreContent(deletedReader)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                switch (deletedReader.LocalName) {
                                    case "DeletedOccurrence":
                                        // Each DeletedOccurrence child is read by a StartReader
                                        // pooled under the name DeletedOccurrence, producing one
                                        // DeletedOccurrenceInfo per child.
                                        startReader = StartReader.GetOrCreate("DeletedOccurrence");
                                        deletedList.Add(startReader.CreateAndRead(deletedReader.ReadSubtree()));
                                        SkipAttributesOfElement(reader, "DeletedOccurrence");
                                        break;
                                }
                            }
                            AdvanceReader(deletedReader);

                        }
                        calendarItem.DeletedOccurrences = deletedList.ToArray();
                        break;
                    case "MeetingTimeZone":
                        // MeetingTimeZone uses a TimeZoneReader, while StartTimeZone and
                        // EndTimeZone below both use TimeZoneTransitionsReader under their own
                        // names.
                        timeZoneReader = TimeZoneReader.GetOrCreate("MeetingTimeZone");
                        calendarItem.Meeting = timeZoneReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "MeetingTimeZone");
                        break;
                    case "StartTimeZone":
                        transitionsReader = TimeZoneTransitionsReader.GetOrCreate("StartTimeZone");
                        calendarItem.Timezone = transitionsReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "StartTimeZone");
                        break;
                    case "EndTimeZone":
                        transitionsReader = TimeZoneTransitionsReader.GetOrCreate("EndTimeZone");
                        calendarItem.AlternateTimezone = transitionsReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "EndTimeZone");
                        break;
                    case "ConferenceType":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            // Parsed as an integer, so a symbolic name in this element would throw
                            // FormatException rather than map to a value.
                            calendarItem.Priority = System.Convert.ToInt32(text);
                            calendarItem.HasPriority = true;
                        }
                        break;
                    case "AllowNewTimeProposal":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.IsTentative = System.Convert.ToBoolean(text);
                            calendarItem.IsAccepted = true;
                        }
                        break;
                    case "IsOnlineMeeting":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.IsDeclined = System.Convert.ToBoolean(text);
                            calendarItem.IsCounterProposed = true;
                        }
                        break;
                    case "MeetingWorkspaceUrl":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string meetingWorkspaceUrl = reader.Value;
                            calendarItem.ICalUid = meetingWorkspaceUrl;
                        }
                        break;
                    case "NetShowUrl":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string netShowUrl = reader.Value;
                            calendarItem.ResponseUrl = netShowUrl;
                        }
                        break;
                    case "EnhancedLocation":
                        displayInfoReader = DisplayInfoReader.GetOrCreate("EnhancedLocation");
                        calendarItem.Room = displayInfoReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "EnhancedLocation");
                        break;
                    case "StartWallClock":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.ProposedStart = System.Convert.ToDateTime(text);
                            calendarItem.HasProposedStart = true;
                        }
                        break;
                    case "EndWallClock":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.ProposedEnd = System.Convert.ToDateTime(text);
                            calendarItem.HasProposedEnd = true;
                        }
                        break;
                    case "StartTimeZoneId":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string startTimeZoneId = reader.Value;
                            calendarItem.ProposalComment = startTimeZoneId;
                        }
                        break;
                    case "EndTimeZoneId":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string endTimeZoneId = reader.Value;
                            calendarItem.JoinUrl = endTimeZoneId;
                        }
                        break;
                    case "IntendedFreeBusyStatus":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.LegacyFreeBusy = LegacyFreeBusyParser.ParseLegacyFreeBusy(text);
                            calendarItem.HasLegacyFreeBusy = true;
                        }
                        break;
                    case "JoinOnlineMeetingUrl":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string value = reader.Value;
                            calendarItem.ConferenceId = value;
                        }
                        break;
                    case "OnlineMeetingSettings":
                        accessPolicyReader = AccessPolicyReader.GetOrCreate("OnlineMeetingSettings");
                        // The settings subtree is read by an AccessPolicyReader pooled under
                        // OnlineMeetingSettings, and the result replaces any earlier value.
                        calendarItem.LobbySettings = accessPolicyReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "OnlineMeetingSettings");
                        break;
                    case "IsOrganizer":
                        if (!reader.IsEmptyElement) {
                            reader.Read();
                            string text = reader.Value;
                            calendarItem.IsLobbyEnabled = System.Convert.ToBoolean(text);
                            calendarItem.IsRecordingEnabled = true;
                        }
                        break;
                    // Any name not listed is passed to itemReader together with the same XmlReader
                    // and item. The loop then continues from wherever that call leaves the reader,
                    // so the fallback controls how far unmatched elements are consumed.
                    default:
                        itemReader.ReadContent(reader, calendarItem);
                        break;
                }
            }
            // The outer reader is advanced only when HasElementName is true. Otherwise the
            // position left by the case above is what CanReadElement tests next.
            if (HasElementName) {
                AdvanceReader(reader);
            }
        } while (CanReadElement(reader));
    }
}
}
