using System.Xml;

namespace AlsaVia.Exchange;

/// <summary>
/// Reads a 'RelativeMonthlyRecurrenceType' object
/// </summary>
internal class RelativeMonthlyReader : ElementReader<WeekdayPattern>
{
    /// <summary>
    /// Interval reader
    /// </summary>
    private IntervalReader intervalReader;

    /// <summary>
    /// RelativeMonthlyReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public RelativeMonthlyReader(string tagName) : base(tagName)
    {
        // Interval reader
        intervalReader = IntervalReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static RelativeMonthlyReader GetOrCreate(string tagName)
    {
        // Shared per tag; holds the tag-less interval reader.
        var instance = ElementObjectRegistry.FindElement<RelativeMonthlyReader>(tagName);
        if (instance == null)
        {
            instance = new RelativeMonthlyReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">RelativeMonthlyRecurrenceType object</param>
    public override void ReadContent(XmlReader reader, WeekdayPattern pattern)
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
                switch (str)
                {
                    case "DaysOfWeek":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str2 = reader.Value;
                            // Unlike the weekly and yearly readers, the day is parsed here by
                            // DayOfWeekParser instead of kept as text.
                            pattern.DayOfWeek = DayOfWeekParser.ParseDayOfWeek(str2);
                        }

                        break;
                    }

                    case "DayOfWeekIndex":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str3 = reader.Value;
                            // Empty elements leave DayOfWeek and WeekIndex unchanged.
                            pattern.WeekIndex = DayOfWeekIndexParser.ParseDayOfWeekIndex(str3);
                        }

                        break;
                    }

                    default:
                    {
                        // Interval and unknown children go to the interval reader.
                        intervalReader.ReadIntervalPattern(reader, pattern);
                        break;
                    }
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
