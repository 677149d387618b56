/*
 * Fills an AutoReplySettings object from a change-highlights element. ReadContent steps through
 * the child nodes, reads the text node that follows each recognised name, and converts it. The
 * three Has...Changed flags become booleans paired with their IsXSet markers, Start and End become
 * DateTime values with their markers, and Location is copied as a string. There is no default
 * branch, so elements with other names are passed over without being read. GetInstance caches one
 * reader per element name in ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
  internal class ChangeHighlightsReader : ElementReader<AutoReplySettings>
  {
    #region Static
    #region Methods
    public ChangeHighlightsReader(string elementName)
      : base(elementName)
    {
    }

    /// <summary>
    /// Returns the registered reader for this name, creating and registering a new one the first
    /// time the name is requested.
    /// </summary>
    public static ChangeHighlightsReader GetInstance(string elementName)
    {
      ChangeHighlightsReader instance = ElementObjectRegistry.FindElement<ChangeHighlightsReader>(elementName);
      
      if (instance == null)
      {
        instance = new ChangeHighlightsReader(elementName);
        ElementObjectRegistry.RegisterElement(instance);
      }

      return instance;
    }
    #endregion
    #endregion

    #region Override Methods
    public override void ReadContent(System.Xml.XmlReader reader, AutoReplySettings settings)
    {
      // If ReadUntilElement finds the element, move onto its first child so the switch sees
      // children rather than the wrapper.
      if (ReadUntilElement(reader))
      {
        AdvanceReader(reader);
      }
      do
      {
        // Attribute nodes pass this test as well, so a child can also be matched by an attribute
        // of the same name.
        if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
        {
          switch (reader.LocalName)
          {
            case "HasLocationChanged":
              // Empty element: nothing is read, IsSendReplyEnabled keeps its previous value and
              // IsSendReplySet is not touched. Convert.ToBoolean accepts "true" or "false" in any
              // letter case, so "True" gives true, but "1" throws FormatException.
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string hasLocationChanged = reader.Value;
                settings.IsSendReplyEnabled = System.Convert.ToBoolean(hasLocationChanged);
                settings.IsSendReplySet = true;
              }
              break;
            // Location text is copied unchanged into Message, and no set-marker is kept for it.
            case "Location":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string location = reader.Value;
                settings.Message = location;
              }
              break;
            case "HasStartTimeChanged":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string hasStartTimeChanged = reader.Value;
                settings.IsExternalEnabled = System.Convert.ToBoolean(hasStartTimeChanged);
                settings.IsExternalSet = true;
              }
              break;
            case "Start":
              // Start is parsed with the current culture by Convert.ToDateTime. Unparseable text
              // throws FormatException and ends ReadContent, leaving the fields set so far in
              // place.
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string start = reader.Value;
                settings.StartTime = System.Convert.ToDateTime(start);
                settings.IsStartSet = true;
              }
              break;
            case "HasEndTimeChanged":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string hasEndTimeChanged = reader.Value;
                settings.IsScheduleEnabled = System.Convert.ToBoolean(hasEndTimeChanged);
                settings.IsScheduleSet = true;
              }
              break;
            case "End":
              if (!(reader.IsEmptyElement))
              {
                reader.Read();

                string end = reader.Value;
                settings.EndTime = System.Convert.ToDateTime(end);
                settings.IsEndSet = true;
              }
              break;
          }
        }
        
        // After each node, advance when an element name is configured, and keep going while
        // CanReadElement allows.
        if (HasElementName)
          AdvanceReader(reader);
      }
      while (CanReadElement(reader));
    }
    #endregion
  }
}
