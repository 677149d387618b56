/*
 * Reads one meeting request element into a CalendarEventRecord by walking the XmlReader forward
 * and switching on each node's local name. Scalar text is converted in place with Convert or the
 * enum parsers, and most typed values also set a companion boolean so a caller can tell a value
 * that was read from one that was never present. Nested structures go to readers fetched from the
 * element registry by name, and each is handed a subtree reader so it stays inside its own
 * element. Repeated children such as attendees and occurrences are collected into arrays. Nodes
 * with no case go to the shared meeting message reader with the same record, so one record gathers
 * both these fields and the inherited message fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AlsaVia.Exchange
{
  /// <summary>
  /// Fills a CalendarEventRecord from a meeting request element. Scalar fields are read inline.
  /// Nested structures go to dedicated readers, and anything else goes to the shared meeting
  /// message reader.
  /// </summary>
  internal class MeetingRequestReader : ElementReader<CalendarEventRecord>
  {
    #region Static
    #region Variables
    /// <summary>
    /// Handles every node with no case of its own. In the shown code it is assigned only in the
    /// constructor, so it is the same instance for every call.
    /// </summary>
    private MeetingMessageReader meetingMessageReader;
    /// <summary>
    /// Each nested-reader field below is reassigned from the registry inside the case that uses it,
    /// just before it is used. So a field only holds whichever instance the last matching element
    /// fetched, and no case depends on a value left from an earlier element or call.
    /// </summary>
    private SingleRecipientReader singleRecipientReader;
    private AttendeeReader attendeeReader;
    private ItemsReader itemsReader;
    private RecurrenceReader recurrenceReader;
    private OccurrenceInfoReader occurrenceInfoReader;
    /// <summary>
    /// Registered under the DeletedOccurrence name and used only for DeletedOccurrence children,
    /// producing DeletedOccurrenceInfo values.
    /// </summary>
    private StartReader startReader;
    private TimeZoneReader timeZoneReader;
    private TimeZoneTransitionsReader timeZoneTransitionsReader;
    private DisplayInfoReader displayInfoReader;
    /// <summary>
    /// Unlike most nested readers here, this one is fetched with GetInstance rather than
    /// GetOrCreate, as is the attendee reader.
    /// </summary>
    private ChangeHighlightsReader changeHighlightsReader;
    #endregion
    #region Methods
    /// <summary>
    /// The name passed in is the same key GetInstance uses for the registry lookup, so each
    /// instance belongs to exactly one element name.
    /// </summary>
    public MeetingRequestReader(string elementName)
      : base(elementName)
    {
      // Fetched once per instance. The nested-type readers are looked up per element because
      // several cases need different element names.
      meetingMessageReader = MeetingMessageReader.GetOrCreate(null);
    }

    /// <summary>
    /// Lookup-or-create against the element registry, so repeated calls with one name share an
    /// instance.
    /// </summary>
    public static MeetingRequestReader GetInstance(string elementName)
    {
      // A null result means no reader of this type is registered under this name yet. That leads
      // to construction below.
      MeetingRequestReader instance = ElementObjectRegistry.FindElement<MeetingRequestReader>(elementName);
      
      if (instance == null)
      {
        instance = new MeetingRequestReader(elementName);
        // Registering straight after construction means the next GetInstance call with the same
        // name finds this object instead of building another.
        ElementObjectRegistry.RegisterElement(instance);
      }

      return instance;
    }
    #endregion
    #endregion

    #region Override Methods
    /// <summary>
    /// The record is filled in place and nothing is returned. Fields whose elements do not appear
    /// keep whatever values the caller's record already held.
    /// </summary>
    public override void ReadContent(System.Xml.XmlReader reader, CalendarEventRecord record)
    {
      // When ReadUntilElement returns true, one extra AdvanceReader call happens before the loop.
      // When it returns false, the loop starts on the node the reader is already on.
      if (ReadUntilElement(reader))
      {
        AdvanceReader(reader);
      }
      // Because this is a do-while, the current node is examined once even if CanReadElement would
      // already return false.
      do
      {
        // Only Element and Attribute nodes are dispatched. Text, whitespace and end tags skip the
        // switch and go straight to the advance step.
        if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
        {
          // Matching is on LocalName, so a namespace prefix on the element does not change which
          // case is chosen.
          switch (reader.LocalName)
          {
            case "MeetingRequestType":
              // Each scalar case skips empty elements, leaving both the value and its Is...Set
              // flag untouched. Presence must be read from the flag, not the value.
              if (!(reader.IsEmptyElement))
              {
                // Read steps from the start tag to its first child, so Value below is that child's
                // text and not the element's own value.
                reader.Read();

                string meetingRequestType = reader.Value;
                // Parsing is delegated, so unknown text is handled by the parser and not by this
                // loop.
                record.MeetingRequestType = MeetingRequestTypeParser.ParseMeetingRequestType(meetingRequestType);
                record.IsMeetingRequestTypeSet = true;
              }
              break;
            case "IntendedFreeBusyStatus":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string intendedFreeBusyStatus = reader.Value;
                // IntendedFreeBusyStatus and LegacyFreeBusyStatus both go through
                // ParseLegacyFreeBusy but land in different fields: LegacyFreeBusy here and
                // ReplyFreeBusy further down.
                record.LegacyFreeBusy = LegacyFreeBusyParser.ParseLegacyFreeBusy(intendedFreeBusyStatus);
                record.IsLegacyFreeBusySet = true;
              }
              break;
            case "Start":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string start = reader.Value;
                // Convert.ToDateTime parses with the current culture. A value that ends in Z comes
                // back converted to local time with Kind set to Local.
                record.StartTime = System.Convert.ToDateTime(start);
                record.IsStartSet = true;
              }
              break;
            case "End":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string end = reader.Value;
                // End is parsed on its own. Nothing in this loop compares it with Start, so either
                // can arrive without the other.
                record.EndTime = System.Convert.ToDateTime(end);
                record.IsEndSet = true;
              }
              break;
            case "OriginalStart":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string originalStart = reader.Value;
                // OriginalStart has its own flag, IsOriginalStartSet, separate from the Start and
                // End flags.
                record.OriginalStartTime = System.Convert.ToDateTime(originalStart);
                record.IsOriginalStartSet = true;
              }
              break;
            case "IsAllDayEvent":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string isAllDayEvent = reader.Value;
                // Convert.ToBoolean accepts only "True" or "False" in any case, with surrounding
                // white space allowed. Any other text throws FormatException.
                record.IsAllDay = System.Convert.ToBoolean(isAllDayEvent);
                record.IsRecurring2 = true;
              }
              break;
            case "LegacyFreeBusyStatus":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string legacyFreeBusyStatus = reader.Value;
                record.ReplyFreeBusy = LegacyFreeBusyParser.ParseLegacyFreeBusy(legacyFreeBusyStatus);
                record.IsReplyFreeBusySet = true;
              }
              break;
            case "Location":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string location = reader.Value;
                // The text is stored exactly as read, without trimming: Location goes into
                // Subject4 and When into Location5.
                record.Subject4 = location;
              }
              break;
            case "When":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string when = reader.Value;
                record.Location5 = when;
              }
              break;
            case "IsMeeting":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string isMeeting = reader.Value;
                record.IsMeeting2 = System.Convert.ToBoolean(isMeeting);
                record.IsCancelled2 = true;
              }
              break;
            case "IsCancelled":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string isCancelled = reader.Value;
                record.IsForward = System.Convert.ToBoolean(isCancelled);
                record.IsResponseRequested2 = true;
              }
              break;
            case "IsRecurring":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string isRecurring = reader.Value;
                record.IsOrganizerSet = System.Convert.ToBoolean(isRecurring);
                record.IsNewTimeAllowed = true;
              }
              break;
            case "MeetingRequestWasSent":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string meetingRequestWasSent = reader.Value;
                record.IsDelegated2 = System.Convert.ToBoolean(meetingRequestWasSent);
                record.IsConflicting = true;
              }
              break;
            case "CalendarItemType":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string calendarItemType = reader.Value;
                record.ItemType = CalendarItemTypeParser.ParseCalendarItemType(calendarItemType);
                record.IsItemTypeSet = true;
              }
              break;
            case "MyResponseType":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string myResponseType = reader.Value;
                record.ResponseType2 = ResponseTypeParser.ParseResponseType(myResponseType);
                record.IsResponseTypeSet = true;
              }
              break;
            case "Organizer":
              // The Organizer subtree yields a single recipient, stored in Body2.
              // SkipAttributesOfElement is then called on the outer reader with the element name.
              singleRecipientReader = SingleRecipientReader.GetOrCreate("Organizer");
              record.Body2 = singleRecipientReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "Organizer");
              break;
            case "RequiredAttendees":
              // The attendee list is read through a subtree reader confined to RequiredAttendees.
              // With no Attendee children the result is an empty array, not null.
              System.Xml.XmlReader requiredReader = reader.ReadSubtree();
              // A fresh list is built each time this case runs, so a second RequiredAttendees
              // element replaces the earlier array instead of adding to it.
              List<Attendee> requiredAttendees = new List<Attendee>();
              
              // Each Attendee child is parsed from its own subtree, and then the loop steps to the
              // next sibling. Non-Attendee children are skipped.
              while (HasMoreContent(requiredReader))
              {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                if (Enum.Equals(requiredReader.LocalName, "Attendee"))
                {
                  // The attendee reader is fetched once for each Attendee child, always under the
                  // shared Attendee name.
                  attendeeReader = AttendeeReader.GetInstance("Attendee");
                  // CreateAndRead on a nested subtree of the inner reader builds one Attendee, and
                  // items are appended in document order.
                  requiredAttendees.Add(attendeeReader.CreateAndRead(requiredReader.ReadSubtree()));
                  SkipAttributesOfElement(reader, "Attendee");
                }
                // This advances the inner subtree reader, not the outer one. HasMoreContent on
                // that same inner reader decides when the list is finished.
                AdvanceReader(requiredReader);
              }
              // An array is assigned even when the list is empty. A record whose element was
              // absent keeps its previous value.
              record.RequiredAttendees2 = requiredAttendees.ToArray();
              break;
            case "OptionalAttendees":
              System.Xml.XmlReader optionalReader = reader.ReadSubtree();
              List<Attendee> optionalAttendees = new List<Attendee>();
              
              while (HasMoreContent(optionalReader))
              {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                if (Enum.Equals(optionalReader.LocalName, "Attendee"))
                {
                  attendeeReader = AttendeeReader.GetInstance("Attendee");
                  optionalAttendees.Add(attendeeReader.CreateAndRead(optionalReader.ReadSubtree()));
                  SkipAttributesOfElement(reader, "Attendee");
                }
                AdvanceReader(optionalReader);
              }
              // Same collection steps as RequiredAttendees, with the resulting array stored in
              // OptionalAttendees2.
              record.OptionalAttendees2 = optionalAttendees.ToArray();
              break;
            // Resources are also read as Attendee children and stored in their own Resources
            // array.
            case "Resources":
              System.Xml.XmlReader resourcesReader = reader.ReadSubtree();
              List<Attendee> resources = new List<Attendee>();
              
              while (HasMoreContent(resourcesReader))
              {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                if (Enum.Equals(resourcesReader.LocalName, "Attendee"))
                {
                  attendeeReader = AttendeeReader.GetInstance("Attendee");
                  resources.Add(attendeeReader.CreateAndRead(resourcesReader.ReadSubtree()));
                  SkipAttributesOfElement(reader, "Attendee");
                }
                AdvanceReader(resourcesReader);
              }
              record.Resources = resources.ToArray();
              break;
            case "ConflictingMeetingCount":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string conflictingMeetingCount = reader.Value;
                // Convert.ToInt32 throws FormatException on non-numeric text and OverflowException
                // outside the Int32 range.
                record.Sequence = System.Convert.ToInt32(conflictingMeetingCount);
                // Convert.ToInt32 allows surrounding whitespace and a sign. For example, " 3 "
                // gives 3 and "-2" gives -2, but "3.0" throws.
                record.IsSequenceSet = true;
              }
              break;
            case "AdjacentMeetingCount":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string adjacentMeetingCount = reader.Value;
                // AdjacentMeetingCount goes into Duration with IsDurationSet, following the same
                // integer rules as the case above.
                record.Duration = System.Convert.ToInt32(adjacentMeetingCount);
                record.IsDurationSet = true;
              }
              break;
            case "ConflictingMeetings":
              // The same ItemsReader type serves both conflicting and adjacent meetings. The
              // element name passed in selects the registered instance.
              itemsReader = ItemsReader.GetOrCreate("ConflictingMeetings");
              // The ConflictingMeetings result is stored in Organizer4, and the AdjacentMeetings
              // result below is stored in Sender3.
              record.Organizer4 = itemsReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "ConflictingMeetings");
              break;
            case "AdjacentMeetings":
              itemsReader = ItemsReader.GetOrCreate("AdjacentMeetings");
              record.Sender3 = itemsReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "AdjacentMeetings");
              break;
            case "Duration":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string duration = reader.Value;
                // The Duration text is kept as a string in Uid and is never parsed, so any format
                // passes through unchanged.
                record.Uid = duration;
              }
              break;
            case "TimeZone":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string timeZone = reader.Value;
                // The TimeZone text is stored as a plain string in ChangeKey. It is not turned
                // into a time zone object.
                record.ChangeKey = timeZone;
              }
              break;
            case "AppointmentReplyTime":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string appointmentReplyTime = reader.Value;
                // AppointmentReplyTime is parsed the same way as Start and is flagged by
                // IsLastModifiedSet.
                record.LastModified = System.Convert.ToDateTime(appointmentReplyTime);
                record.IsLastModifiedSet = true;
              }
              break;
            case "AppointmentSequenceNumber":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string appointmentSequenceNumber = reader.Value;
                // The value is taken as parsed. For example, "-1" becomes -1, because no range is
                // enforced on the sequence number.
                record.Priority = System.Convert.ToInt32(appointmentSequenceNumber);
                record.IsPrioritySet = true;
              }
              break;
            case "AppointmentState":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string appointmentState = reader.Value;
                // AppointmentState is read as a plain integer into Importance2, not through an
                // enum parser.
                record.Importance2 = System.Convert.ToInt32(appointmentState);
                record.IsImportanceSet = true;
              }
              break;
            case "Recurrence":
              recurrenceReader = RecurrenceReader.GetOrCreate("Recurrence");
              // The same Recurrence handling appears in the appointment and proposal readers, and
              // here the result goes into Recipient.
              record.Recipient = recurrenceReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "Recurrence");
              break;
            case "FirstOccurrence":
              // First and last occurrence share the OccurrenceInfoReader type, keyed by element
              // name.
              occurrenceInfoReader = OccurrenceInfoReader.GetOrCreate("FirstOccurrence");
              record.Recurrence2 = occurrenceInfoReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "FirstOccurrence");
              break;
            case "LastOccurrence":
              occurrenceInfoReader = OccurrenceInfoReader.GetOrCreate("LastOccurrence");
              // The single LastOccurrence value goes into RecurrenceException, while the
              // ModifiedOccurrences list below goes into RecurrenceExceptions.
              record.RecurrenceException = occurrenceInfoReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "LastOccurrence");
              break;
            case "ModifiedOccurrences":
              // Modified occurrences are collected in document order. An element with no
              // Occurrence children yields an empty array.
              System.Xml.XmlReader modifiedReader = reader.ReadSubtree();
              List<OccurrenceInfo> modifiedOccurrences = new List<OccurrenceInfo>();
              
              while (HasMoreContent(modifiedReader))
              {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                if (Enum.Equals(modifiedReader.LocalName, "Occurrence"))
                {
                  // This instance is registered under Occurrence, separate from the
                  // FirstOccurrence and LastOccurrence instances of the same reader type.
                  occurrenceInfoReader = OccurrenceInfoReader.GetOrCreate("Occurrence");
                  modifiedOccurrences.Add(occurrenceInfoReader.CreateAndRead(modifiedReader.ReadSubtree()));
                  SkipAttributesOfElement(reader, "Occurrence");
                }
                AdvanceReader(modifiedReader);
              }
              record.RecurrenceExceptions = modifiedOccurrences.ToArray();
              break;
            case "DeletedOccurrences":
              System.Xml.XmlReader deletedReader = reader.ReadSubtree();
              List<DeletedOccurrenceInfo> deletedOccurrences = new List<DeletedOccurrenceInfo>();
              
              while (HasMoreContent(deletedReader))
              {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                if (Enum.Equals(deletedReader.LocalName, "DeletedOccurrence"))
                {
                  // Deleted occurrences use a start-only reader registered under the
                  // DeletedOccurrence name.
                  startReader = StartReader.GetOrCreate("DeletedOccurrence");
                  deletedOccurrences.Add(startReader.CreateAndRead(deletedReader.ReadSubtree()));
                  SkipAttributesOfElement(reader, "DeletedOccurrence");
                }
                AdvanceReader(deletedReader);
              }
              // Deleted occurrences end up in Reminders as an array of DeletedOccurrenceInfo. An
              // element with no DeletedOccurrence children gives an empty array.
              record.Reminders = deletedOccurrences.ToArray();
              break;
            case "MeetingTimeZone":
              // MeetingTimeZone uses TimeZoneReader, a different reader type from the transitions
              // reader used for StartTimeZone and EndTimeZone.
              timeZoneReader = TimeZoneReader.GetOrCreate("MeetingTimeZone");
              record.TimeZone = timeZoneReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "MeetingTimeZone");
              break;
            case "StartTimeZone":
              // Start and end time zones use one reader type, each registered under its own
              // element name.
              timeZoneTransitionsReader = TimeZoneTransitionsReader.GetOrCreate("StartTimeZone");
              record.StartRecurrence = timeZoneTransitionsReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "StartTimeZone");
              break;
            case "EndTimeZone":
              timeZoneTransitionsReader = TimeZoneTransitionsReader.GetOrCreate("EndTimeZone");
              record.EndRecurrence = timeZoneTransitionsReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "EndTimeZone");
              break;
            case "ConferenceType":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string conferenceType = reader.Value;
                // ConferenceType is read as an integer into Occurrences2, so non-numeric text
                // throws FormatException.
                record.Occurrences2 = System.Convert.ToInt32(conferenceType);
                record.IsOccurrencesSet = true;
              }
              break;
            case "AllowNewTimeProposal":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string allowNewTimeProposal = reader.Value;
                record.IsRecurringSet = System.Convert.ToBoolean(allowNewTimeProposal);
                record.IsEndDateSet = true;
              }
              break;
            case "IsOnlineMeeting":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string isOnlineMeeting = reader.Value;
                record.IsInstanceSet = System.Convert.ToBoolean(isOnlineMeeting);
                record.IsCreatedSet = true;
              }
              break;
            case "MeetingWorkspaceUrl":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string meetingWorkspaceUrl = reader.Value;
                // The URL text is stored unparsed in Categories2. NetShowUrl is handled the same
                // way into Notes.
                record.Categories2 = meetingWorkspaceUrl;
              }
              break;
            case "NetShowUrl":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string netShowUrl = reader.Value;
                record.Notes = netShowUrl;
              }
              break;
            case "EnhancedLocation":
              displayInfoReader = DisplayInfoReader.GetOrCreate("EnhancedLocation");
              record.Owner2 = displayInfoReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "EnhancedLocation");
              break;
            case "ChangeHighlights":
              // The change summary is read by its own reader into a separate settings object.
              changeHighlightsReader = ChangeHighlightsReader.GetInstance("ChangeHighlights");
              // ChangeHighlightsReader has no default branch, so unknown children inside
              // ChangeHighlights are dropped instead of reaching the meeting message reader. Its
              // result is stored in Rights.
              record.Rights = changeHighlightsReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "ChangeHighlights");
              break;
            case "StartWallClock":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string startWallClock = reader.Value;
                // The wall-clock times use the same Convert.ToDateTime rules as Start and End. The
                // start goes into CreatedTime and the end into CompletedTime.
                record.CreatedTime = System.Convert.ToDateTime(startWallClock);
                record.IsCreatedTimeSet = true;
              }
              break;
            case "EndWallClock":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string endWallClock = reader.Value;
                record.CompletedTime = System.Convert.ToDateTime(endWallClock);
                record.IsCompletedSet = true;
              }
              break;
            case "StartTimeZoneId":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string startTimeZoneId = reader.Value;
                // The time zone ids are stored as plain strings in ConferenceUrl and JoinUrl. They
                // are not looked up or checked here.
                record.ConferenceUrl = startTimeZoneId;
              }
              break;
            case "EndTimeZoneId":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string endTimeZoneId = reader.Value;
                record.JoinUrl = endTimeZoneId;
              }
              break;
            // Elements not listed here fall through with the same record so inherited message
            // fields are still filled.
            default:
              // The shared reader gets the outer reader at its current position and the same
              // record. This includes Attribute nodes that match no case.
              meetingMessageReader.ReadContent(reader, record);
              break;
          }
        }
        
        // AdvanceReader runs only when HasElementName is true. CanReadElement then decides whether
        // the loop handles another node.
        if (HasElementName)
          AdvanceReader(reader);
      }
      while (CanReadElement(reader));
    }
    #endregion
  }
}
