/*
 * Maps English day names and three grouping words to DayOfWeekType through one static, stateless
 * switch matched exactly and case-sensitively.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to DayOfWeekType enums
    internal class DayOfWeekParser
    {
        public DayOfWeekParser() { }

        public static DayOfWeekType ParseDayOfWeek(string value)
        {
            switch (value)
            {
                // Abbreviations like "Sun" or "Mon" are not accepted and throw.
                case "Sunday":
                    return DayOfWeekType.Sunday;
                case "Monday":
                    return DayOfWeekType.Monday;
                case "Tuesday":
                    return DayOfWeekType.Tuesday;
                case "Wednesday":
                    return DayOfWeekType.Wednesday;
                case "Thursday":
                    return DayOfWeekType.Thursday;
                case "Friday":
                    return DayOfWeekType.Friday;
                case "Saturday":
                    return DayOfWeekType.Saturday;
                // "Day", "Weekday" and "WeekendDay" each return their own single member, and no
                // expansion into separate day values happens here.
                case "Day":
                    return DayOfWeekType.Day;
                case "Weekday":
                    return DayOfWeekType.Weekday;
                case "WeekendDay":
                    return DayOfWeekType.WeekendDay;
                default:
                    // Null input reaches this branch too, giving empty quotes in the message.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'DayOfWeekType'.", value));
            }
        }
    }
}
