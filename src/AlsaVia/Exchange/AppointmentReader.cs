/*
 * Fills a DeferredItemState from an appointment element read through an XmlReader. ReadContent
 * walks the child nodes in order. Simple children (Start, End, Location, CalendarItemType) have
 * their text converted and stored on the state. Recurrence and EnhancedLocation are handed to
 * their own readers through a subtree reader. Any other element goes to a shared
 * MeetingMessageReader, which writes into the same state object, so one pass fills both
 * appointment and inherited message fields.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
  internal class AppointmentReader : ElementReader<DeferredItemState>
  {
    #region Static
    #region Variables
    /// <summary>
    /// Catches every element the switch does not name. It is fetched once in the constructor with a
    /// null element name and reused on each call.
    /// </summary>
    private MeetingMessageReader meetingMessageReader;
    /// <summary>
    /// Reassigned each time a Recurrence element is met, so it holds the reader fetched last.
    /// </summary>
    private RecurrenceReader recurrenceReader;
    private DisplayInfoReader displayInfoReader;
    #endregion
    #region Methods
    public AppointmentReader(string elementName)
      : base(elementName)
    {
      meetingMessageReader = MeetingMessageReader.GetOrCreate(null);
    }

    /// <summary>
    /// Lookup-or-create: returns the reader registered for this element name, or builds and
    /// registers one on first use so later calls with the same name share it.
    /// </summary>
    public static AppointmentReader GetInstance(string elementName)
    {
      AppointmentReader instance = ElementObjectRegistry.FindElement<AppointmentReader>(elementName);
      
      if (instance == null)
      {
        instance = new AppointmentReader(elementName);
        ElementObjectRegistry.RegisterElement(instance);
      }

      return instance;
    }
    #endregion
    #endregion

    #region Override Methods
    public override void ReadContent(System.Xml.XmlReader reader, DeferredItemState state)
    {
      // When the start element is found, step onto its first child before the loop examines nodes.
      if (ReadUntilElement(reader))
      {
        AdvanceReader(reader);
      }
      // The do-while examines the current node once before CanReadElement is checked.
      do
      {
        if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
        {
          switch (reader.LocalName)
          {
            case "Start":
              // An empty element has no text node, so it is skipped and IsStartSet stays false.
              // Convert.ToDateTime parses with the current culture and throws FormatException on
              // text it cannot read.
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
                state.Subject2 = location;
              }
              break;
            case "Recurrence":
              // The subtree keeps RecurrenceReader inside this element. Its result is stored in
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
                state.Location3 = calendarItemType;
              }
              break;
            case "EnhancedLocation":
              displayInfoReader = DisplayInfoReader.GetOrCreate("EnhancedLocation");
              state.Organizer2 = displayInfoReader.CreateAndRead(reader.ReadSubtree());
              SkipAttributesOfElement(reader, "EnhancedLocation");
              break;
            default:
              // Unmatched names go to the shared reader with the same state, so base fields are
              // filled here too.
              meetingMessageReader.ReadContent(reader, state);
              break;
          }
        }
        
        // Advance only when an element name is configured; otherwise the loop relies on the
        // reader's current position.
        if (HasElementName)
          AdvanceReader(reader);
      }
      while (CanReadElement(reader));
    }
    #endregion
  }
}
