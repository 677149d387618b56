/*
 * Reads "Beginning" or "End" into IndexBasePointType by exact equality, and throws
 * InvalidOperationException for anything else, including null.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class IndexBasePointTypeParser
    {
        public static IndexBasePointType ParseIndexBasePointType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Beginning")
                {
                    return IndexBasePointType.Beginning;
                }
                if (text == "End")
                {
                    return IndexBasePointType.End;
                }
            }
            // Abbreviations like "Begin", or other casing such as "end", land here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'IndexBasePointType'.", value));
        }
    }
}
