/*
 * Converts a string to CalendarItemTypeType through a static, stateless switch that accepts only
 * the four listed spellings, matched exactly.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to CalendarItemTypeType enums
    internal class CalendarItemTypeParser
    {
        public CalendarItemTypeParser() { }

        public static CalendarItemTypeType ParseCalendarItemType(string value)
        {
            // Matching is ordinal and case-sensitive with no trimming, so "single" or "Single "
            // reaches the default branch.
            switch (value)
            {
                case "Single":
                    return CalendarItemTypeType.Single;
                case "Occurrence":
                    return CalendarItemTypeType.Occurrence;
                case "Exception":
                    return CalendarItemTypeType.Exception;
                case "RecurringMaster":
                    return CalendarItemTypeType.RecurringMaster;
                default:
                    // Null also falls through to here, and its message shows empty quotes.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'CalendarItemTypeType'.", value));
            }
        }
    }
}
