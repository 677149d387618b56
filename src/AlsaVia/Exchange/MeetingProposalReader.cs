/*
 * Fills an ExpiringDeferredItemState from a meeting-proposal element. ReadContent walks the child
 * nodes and stores Start, End, Location and CalendarItemType the same way an appointment is read.
 * It also parses ProposedStart and ProposedEnd into ReceivedTime and ExpiryTime, each with its own
 * set-marker. Recurrence and EnhancedLocation are read by dedicated readers over a subtree. Every
 * other element is passed to a shared MeetingMessageReader with the same state, so inherited
 * message fields are filled in one pass.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
  internal class MeetingProposalReader : ElementReader<ExpiringDeferredItemState>
  {
    #region Static
    #region Variables
    /// <summary>
    /// Fallback for unmatched elements. It is fetched once in the constructor with a null name and
    /// reused on every call.
    /// </summary>
    private MeetingMessageReader meetingMessageReader;
    private RecurrenceReader recurrenceReader;
    /// <summary>
    /// Reassigned on each EnhancedLocation element, so it holds the last reader fetched.
    /// </summary>
    private DisplayInfoReader displayInfoReader;
    #endregion
    #region Methods
    public MeetingProposalReader(string elementName)
      : base(elementName)
    {
      meetingMessageReader = MeetingMessageReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the reader already registered under this element name, or creates and registers one
    /// so later calls share it.
    /// </summary>
    public static MeetingProposalReader GetInstance(string elementName)
    {
      MeetingProposalReader instance = ElementObjectRegistry.FindElement<MeetingProposalReader>(elementName);
      
      if (instance == null)
      {
        instance = new MeetingProposalReader(elementName);
        ElementObjectRegistry.RegisterElement(instance);
      }

      return instance;
    }
    #endregion
    #endregion

    #region Override Methods
    public override void ReadContent(System.Xml.XmlReader reader, ExpiringDeferredItemState state)
    {
      // When the wrapper element is found, step to its first child before the loop starts.
      if (ReadUntilElement(reader))
      {
        AdvanceReader(reader);
      }
      // The body runs once before CanReadElement is tested, so the current node is always
      // examined.
      do
      {
        if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
        {
          switch (reader.LocalName)
          {
            case "Start":
              // Empty elements are skipped, leaving IsStartSet false. Non-empty text is parsed
              // with the current culture and throws FormatException if unreadable.
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string start = reader.Value;
                state.StartTime = System.Convert.ToDateTime(start);
                state.IsStartSet = true;
              }
              break;
            case "End":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string end = reader.Value;
                state.EndTime = System.Convert.ToDateTime(end);
                state.IsEndSet = true;
              }
              break;
            case "Location":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string location = reader.Value;
                state.Subject3 = location;
              }
              break;
            case "Recurrence":
              // The subtree limits RecurrenceReader to this element. Its result is stored in
              // Recipient, and SkipAttributesOfElement then moves past the element.
              recurrenceReader = RecurrenceReader.GetOrCreate("Recurrence");
              state.Recipient = recurrenceReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "Recurrence");
              break;
            case "CalendarItemType":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string calendarItemType = reader.Value;
                state.Location4 = calendarItemType;
              }
              break;
            case "ProposedStart":
              // ProposedStart is stored in ReceivedTime, with IsReceivedSet marking that a value
              // was read.
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string proposedStart = reader.Value;
                state.ReceivedTime = System.Convert.ToDateTime(proposedStart);
                state.IsReceivedSet = true;
              }
              break;
            case "ProposedEnd":
              // ProposedEnd is stored in ExpiryTime and sets IsExpirySet. An empty element leaves
              // both unchanged.
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string proposedEnd = reader.Value;
                state.ExpiryTime = System.Convert.ToDateTime(proposedEnd);
                state.IsExpirySet = true;
              }
              break;
            case "EnhancedLocation":
              displayInfoReader = DisplayInfoReader.GetOrCreate("EnhancedLocation");
              state.Organizer3 = displayInfoReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "EnhancedLocation");
              break;
            default:
              // Unmatched names go to the shared reader with the same state, so base fields land
              // on this object.
              meetingMessageReader.ReadContent(reader, state);
              break;
          }
        }
        
        // Advance only when an element name is configured, and loop while CanReadElement allows.
        if (HasElementName)
          AdvanceReader(reader);
      }
      while (CanReadElement(reader));
    }
    #endregion
  }
}
