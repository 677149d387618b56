namespace AlsaVia.Exchange;

using System;
using System.Xml;

/// <summary>
/// Reads an 'AbsoluteMonthlyRecurrenceType' object
/// </summary>
internal class AbsoluteMonthlyReader : ElementReader<DailyPattern>
{
    /// <summary>
    /// Interval reader
    /// </summary>
    private IntervalReader intervalReader;

    /// <summary>
    /// AbsoluteMonthlyReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public AbsoluteMonthlyReader(string tagName) : base(tagName)
    {
        // Interval reader
        intervalReader = IntervalReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static AbsoluteMonthlyReader GetOrCreate(string tagName)
    {
        // Shared instance for the tag; its IntervalReader is the single tag-less one.
        var instance = ElementObjectRegistry.FindElement<AbsoluteMonthlyReader>(tagName);
        if (instance == null)
        {
            instance = new AbsoluteMonthlyReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">AbsoluteMonthlyRecurrenceType object</param>
    public override void ReadContent(XmlReader reader, DailyPattern pattern)
    {
        // Moves onto the first child of the pattern element before the scan.
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            var str = reader.LocalName;
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                // DayOfMonth is stored in DaysInterval on the target object.
                if (str == "DayOfMonth")
                {
                    if (!reader.IsEmptyElement)
                    {
                        // The value is the text node after the start tag, so the element must not
                        // be empty.
                        reader.Read();
                        var str2 = reader.Value;
                        // Non-numeric text throws FormatException and stops the read.
                        pattern.DaysInterval = Convert.ToInt32(str2);
                    }
                }
                else
                {
                    // Every other child, including Interval, goes to the interval reader.
                    intervalReader.ReadIntervalPattern(reader, pattern);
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
