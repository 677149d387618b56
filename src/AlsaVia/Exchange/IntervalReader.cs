namespace AlsaVia.Exchange;

using System;
using System.Xml;

/// <summary>
/// Reads the 'Interval' of a recurrence pattern
/// </summary>
internal class IntervalReader : XmlElementObject
{
    /// <summary>
    /// Reader of the common pattern part
    /// </summary>
    private RecurrenceBaseReader recurrenceBaseReader;

    /// <summary>
    /// IntervalReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public IntervalReader(string tagName) : base(tagName)
    {
        // Reader of the common pattern part
        recurrenceBaseReader = RecurrenceBaseReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static IntervalReader GetOrCreate(string tagName)
    {
        // Created with a null tag, so HasElementName leaves advancing to the calling reader.
        var instance = ElementObjectRegistry.FindElement<IntervalReader>(tagName);
        if (instance == null)
        {
            instance = new IntervalReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">Interval pattern object</param>
    public void ReadIntervalPattern(XmlReader reader, IntervalPattern pattern)
    {
        // Entered on the current node of the caller's loop, not on a wrapper of its own.
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            var str = reader.LocalName;
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                if (str == "Interval")
                {
                    // An empty Interval element keeps the value already on the pattern.
                    if (!reader.IsEmptyElement)
                    {
                        // Steps onto the text node; the value comes from there, not from the
                        // element.
                        reader.Read();
                        var str2 = reader.Value;
                        // Convert.ToInt32 throws FormatException on non-numeric text and
                        // OverflowException beyond Int32 range, which aborts the whole read.
                        pattern.Interval = Convert.ToInt32(str2);
                    }
                }
                else
                {
                    // Any other child is passed to the common-part reader, which skips it.
                    recurrenceBaseReader.ReadBasePattern(reader, pattern);
                }
            }

            if (HasElementName)
            {
                AdvanceReader(reader);
            }
        }
        while (CanReadElement(reader));
    }
}
