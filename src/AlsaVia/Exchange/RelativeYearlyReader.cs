namespace AlsaVia.Exchange;

using System;
using System.Xml;

/// <summary>
/// Reads a 'RelativeYearlyRecurrenceType' object
/// </summary>
internal class RelativeYearlyReader : ElementReader<YearlyRelativePattern>
{
    /// <summary>
    /// Reader of the common pattern part
    /// </summary>
    private RecurrenceBaseReader recurrenceBaseReader;

    /// <summary>
    /// RelativeYearlyReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public RelativeYearlyReader(string tagName) : base(tagName)
    {
        // Reader of the common pattern part
        recurrenceBaseReader = RecurrenceBaseReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static RelativeYearlyReader GetOrCreate(string tagName)
    {
        // Shared per tag; holds the tag-less common-part reader.
        var instance = ElementObjectRegistry.FindElement<RelativeYearlyReader>(tagName);
        if (instance == null)
        {
            instance = new RelativeYearlyReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">RelativeYearlyRecurrenceType object</param>
    public override void ReadContent(XmlReader reader, YearlyRelativePattern pattern)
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
                            // The day text is stored as received, without parsing, unlike the
                            // relative monthly reader.
                            pattern.DayName = str2;
                        }

                        break;
                    }

                    case "DayOfWeekIndex":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str3 = reader.Value;
                            // DayOfWeekIndexParser converts the index text; an empty element
                            // leaves WeekIndex unchanged.
                            pattern.WeekIndex = DayOfWeekIndexParser.ParseDayOfWeekIndex(str3);
                        }

                        break;
                    }

                    case "Month":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str4 = reader.Value;
                            // Month goes through the same parser as the absolute yearly reader.
                            pattern.Month = MonthNamesParser.ParseMonthNames(str4);
                        }

                        break;
                    }

                    default:
                    {
                        // Other children, Interval included, are skipped and not stored.
                        recurrenceBaseReader.ReadBasePattern(reader, pattern);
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
