namespace AlsaVia.Exchange;

using System;
using System.Xml;

/// <summary>
/// Reads an 'AbsoluteYearlyRecurrenceType' object
/// </summary>
internal class AbsoluteYearlyReader : ElementReader<MonthlyPattern>
{
    /// <summary>
    /// Reader of the common pattern part
    /// </summary>
    private RecurrenceBaseReader recurrenceBaseReader;

    /// <summary>
    /// AbsoluteYearlyReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public AbsoluteYearlyReader(string tagName) : base(tagName)
    {
        // Reader of the common pattern part
        recurrenceBaseReader = RecurrenceBaseReader.GetOrCreate(null);
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static AbsoluteYearlyReader GetOrCreate(string tagName)
    {
        // Shared per tag; holds the tag-less common-part reader.
        var instance = ElementObjectRegistry.FindElement<AbsoluteYearlyReader>(tagName);
        if (instance == null)
        {
            instance = new AbsoluteYearlyReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="pattern">AbsoluteYearlyRecurrenceType object</param>
    public override void ReadContent(XmlReader reader, MonthlyPattern pattern)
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
                    // DayOfMonth and Month are read here; any other child goes to the common-part
                    // reader, which stores nothing, so an Interval child is not kept for this
                    // pattern.
                    case "DayOfMonth":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str2 = reader.Value;
                            // Text that is not an integer throws FormatException; an empty element
                            // keeps the previous value.
                            pattern.DayOfMonth = Convert.ToInt32(str2);
                        }

                        break;
                    }

                    case "Month":
                    {
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            var str3 = reader.Value;
                            // The month text is converted by MonthNamesParser; an empty element
                            // leaves Month unchanged.
                            pattern.Month = MonthNamesParser.ParseMonthNames(str3);
                        }

                        break;
                    }

                    default:
                    {
                        // Unknown children are skipped without error.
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
