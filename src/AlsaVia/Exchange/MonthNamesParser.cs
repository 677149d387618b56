/*
 * Converts an English month name to MonthNamesType by exact, case-sensitive match inside a
 * stateless static switch.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to MonthNamesType enums
    internal class MonthNamesParser
    {
        public MonthNamesParser() { }

        /// <summary>
        /// Input is not trimmed or case-folded, so callers must pass the full capitalised name,
        /// such as "March".
        /// </summary>
        public static MonthNamesType ParseMonthNames(string value)
        {
            switch (value)
            {
                // Abbreviations and numbers are not accepted: "Jan", "1" and "january" all skip
                // every case and throw.
                case "January":
                    return MonthNamesType.January;
                case "February":
                    return MonthNamesType.February;
                case "March":
                    return MonthNamesType.March;
                case "April":
                    return MonthNamesType.April;
                case "May":
                    return MonthNamesType.May;
                case "June":
                    return MonthNamesType.June;
                case "July":
                    return MonthNamesType.July;
                case "August":
                    return MonthNamesType.August;
                case "September":
                    return MonthNamesType.September;
                case "October":
                    return MonthNamesType.October;
                case "November":
                    return MonthNamesType.November;
                case "December":
                    return MonthNamesType.December;
                default:
                    // The thrown message quotes the input, so "Sept" produces "Could not parse
                    // string enum value 'Sept' ..." and shows which value failed.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'MonthNamesType'.", value));
            }
        }
    }
}
