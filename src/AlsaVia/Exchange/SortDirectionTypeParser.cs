/*
 * Reads "Ascending" or "Descending" into SortDirectionType by exact equality, and throws
 * InvalidOperationException for anything else, including null.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class SortDirectionTypeParser
    {
        public static SortDirectionType ParseSortDirectionType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Ascending")
                {
                    return SortDirectionType.Ascending;
                }
                if (text == "Descending")
                {
                    return SortDirectionType.Descending;
                }
            }
            // Short forms such as "Asc" or "desc" are not accepted and end here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SortDirectionType'.", value));
        }
    }
}
