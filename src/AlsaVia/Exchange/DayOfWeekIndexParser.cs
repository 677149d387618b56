/*
 * Converts an ordinal word to DayOfWeekIndexType by exact match in a stateless static switch.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to DayOfWeekIndexType enums
    internal class DayOfWeekIndexParser
    {
        public DayOfWeekIndexParser() { }

        public static DayOfWeekIndexType ParseDayOfWeekIndex(string value)
        {
            // Only the words First through Fourth and Last are recognised. "Fifth", digits such as
            // "1", and lowercase spellings all fall to the default branch and throw.
            switch (value)
            {
                case "First":
                    return DayOfWeekIndexType.First;
                case "Second":
                    return DayOfWeekIndexType.Second;
                case "Third":
                    return DayOfWeekIndexType.Third;
                case "Fourth":
                    return DayOfWeekIndexType.Fourth;
                case "Last":
                    return DayOfWeekIndexType.Last;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'DayOfWeekIndexType'.", value));
            }
        }
    }
}
