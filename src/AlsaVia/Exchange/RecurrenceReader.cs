/*
 * Fills a RecurrenceInfo from a recurrence element by sending each child, chosen by its local
 * name, to a dedicated reader. Six names produce the pattern and three produce the range, so the
 * result holds at most one of each, and a later pattern or range element replaces an earlier one.
 * Each child reader is fetched through its GetOrCreate with a fixed tag, kept in a field and given
 * a subtree reader, so it sees only that child. Names outside the nine cases are ignored.
 */
namespace AlsaVia.Exchange;

using System;
using System.Xml;

/// <summary>
/// Reads a 'RecurrenceType' object
/// </summary>
internal class RecurrenceReader : ElementReader<RecurrenceInfo>
{
    /// <summary>
    /// RelativeMonthlyRecurrence reader
    /// </summary>
    private RelativeMonthlyReader relativeMonthlyReader;

    /// <summary>
    /// AbsoluteMonthlyRecurrence reader
    /// </summary>
    private AbsoluteMonthlyReader absoluteMonthlyReader;

    /// <summary>
    /// WeeklyRecurrence reader
    /// </summary>
    private WeeklyReader weeklyReader;

    /// <summary>
    /// AbsoluteYearlyRecurrence reader
    /// </summary>
    private AbsoluteYearlyReader absoluteYearlyReader;

    /// <summary>
    /// DailyRecurrence reader
    /// </summary>
    private DailyReader dailyReader;

    /// <summary>
    /// RelativeYearlyRecurrence reader
    /// </summary>
    private RelativeYearlyReader relativeYearlyReader;

    /// <summary>
    /// NumberedRecurrence reader
    /// </summary>
    private NumberedReader numberedReader;

    /// <summary>
    /// EndDateRecurrence reader
    /// </summary>
    private EndDateReader endDateReader;

    /// <summary>
    /// NoEndRecurrence reader
    /// </summary>
    private NoEndReader noEndReader;

    /// <summary>
    /// RecurrenceReader class constructor
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    public RecurrenceReader(string tagName) : base(tagName)
    {
        // NOP
    }

    /// <summary>
    /// Returns the registered reader for the tag, creating it when missing
    /// </summary>
    /// <param name="tagName">Tag from XML</param>
    /// <returns>Registered reader</returns>
    public static RecurrenceReader GetOrCreate(string tagName)
    {
        // Returns the registered reader for this tag if there is one, otherwise creates one and
        // registers it, so repeated calls with the same tag share one instance.
        var instance = ElementObjectRegistry.FindElement<RecurrenceReader>(tagName);
        if (instance == null)
        {
            instance = new RecurrenceReader(tagName);
            ElementObjectRegistry.RegisterElement(instance);
        }

        return instance;
    }

    /// <summary>
    /// Reads the object from the XML
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="recurrence">RecurrenceType object</param>
    public override void ReadContent(XmlReader reader, RecurrenceInfo recurrence)
    {
        if (ReadUntilElement(reader))
        {
            AdvanceReader(reader);
        }

        do
        {
            // The name is captured before the node-type test and is used only when that test
            // passes.
            var str = reader.LocalName;
            // Only element or attribute nodes are dispatched; every other node kind goes straight
            // to the advance step.
            if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
            {
                switch (str)
                {
                    case "RelativeMonthlyRecurrence":
                    {
                        // RelativeMonthlyRecurrence object
                        relativeMonthlyReader = RelativeMonthlyReader.GetOrCreate("RelativeMonthlyRecurrence");
                        // ReadSubtree yields a reader bounded by this child element, so the nested
                        // reader cannot run past it; the object it returns replaces any pattern
                        // set earlier in this loop.
                        recurrence.Pattern = relativeMonthlyReader.CreateAndRead(reader.ReadSubtree());
                        // Comes after the nested read and uses the same name the case matched;
                        // every case makes these two calls in this order.
                        SkipAttributesOfElement(reader, "RelativeMonthlyRecurrence");
                        break;
                    }

                    case "AbsoluteMonthlyRecurrence":
                    {
                        // AbsoluteMonthlyRecurrence object
                        absoluteMonthlyReader = AbsoluteMonthlyReader.GetOrCreate("AbsoluteMonthlyRecurrence");
                        recurrence.Pattern = absoluteMonthlyReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "AbsoluteMonthlyRecurrence");
                        break;
                    }

                    case "WeeklyRecurrence":
                    {
                        // WeeklyRecurrence object
                        weeklyReader = WeeklyReader.GetOrCreate("WeeklyRecurrence");
                        // The weekly reader stores DaysOfWeek and FirstDayOfWeek as raw strings
                        // without parsing them and passes every other child to the interval
                        // reader.
                        recurrence.Pattern = weeklyReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "WeeklyRecurrence");
                        break;
                    }

                    case "AbsoluteYearlyRecurrence":
                    {
                        // AbsoluteYearlyRecurrence object
                        absoluteYearlyReader = AbsoluteYearlyReader.GetOrCreate("AbsoluteYearlyRecurrence");
                        // The absolute yearly reader parses DayOfMonth with Convert.ToInt32 and
                        // Month through MonthNamesParser, so a non-numeric day throws.
                        recurrence.Pattern = absoluteYearlyReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "AbsoluteYearlyRecurrence");
                        break;
                    }

                    case "DailyRecurrence":
                    {
                        // DailyRecurrence object
                        dailyReader = DailyReader.GetOrCreate("DailyRecurrence");
                        // The daily reader reads no fields of its own and passes every child
                        // element to the interval reader.
                        recurrence.Pattern = dailyReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "DailyRecurrence");
                        break;
                    }

                    case "RelativeYearlyRecurrence":
                    {
                        // RelativeYearlyRecurrence object
                        relativeYearlyReader = RelativeYearlyReader.GetOrCreate("RelativeYearlyRecurrence");
                        // The relative yearly reader keeps DaysOfWeek as a raw string but parses
                        // DayOfWeekIndex and Month through their parsers.
                        recurrence.Pattern = relativeYearlyReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "RelativeYearlyRecurrence");
                        break;
                    }

                    case "NumberedRecurrence":
                    {
                        // NumberedRecurrence object
                        numberedReader = NumberedReader.GetOrCreate("NumberedRecurrence");
                        // This case and the two after it fill Range instead of Pattern, each
                        // replacing any range read before it.
                        recurrence.Range = numberedReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "NumberedRecurrence");
                        break;
                    }

                    case "EndDateRecurrence":
                    {
                        // EndDateRecurrence object
                        endDateReader = EndDateReader.GetOrCreate("EndDateRecurrence");
                        // The end date reader leaves EndDate unset when the element text is blank
                        // or whitespace, so the range then keeps its default value.
                        recurrence.Range = endDateReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "EndDateRecurrence");
                        break;
                    }

                    case "NoEndRecurrence":
                    {
                        // NoEndRecurrence object
                        noEndReader = NoEndReader.GetOrCreate("NoEndRecurrence");
                        // The no-end reader passes each child to the shared start date reader, so
                        // this range gets a start date and no end date or occurrence count.
                        recurrence.Range = noEndReader.CreateAndRead(reader.ReadSubtree());
                        SkipAttributesOfElement(reader, "NoEndRecurrence");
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
