/*
 * Maps the eight exact names of ContainmentComparisonType, from "Exact" to
 * "LooseAndIgnoreCaseAndIgnoreNonSpace", onto that enum through a string switch. Every label
 * spells its member name character for character, and any other input, including null or different
 * casing, throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ContainmentComparisonTypeParser
    {
        public static ContainmentComparisonType ParseContainmentComparisonType(string value)
        {
            string text = value;
            string key = text;
            // A null value skips the switch and goes straight to the throw.
            if (key != null)
            {
                // Combined names such as "LooseAndIgnoreCase" are separate labels; the switch
                // neither splits nor combines parts, so "IgnoreCase,Loose" throws.
                switch (key)
                {
                    case "Exact":
                        return ContainmentComparisonType.Exact;
                    case "IgnoreCase":
                        return ContainmentComparisonType.IgnoreCase;
                    case "IgnoreNonSpacingCharacters":
                        return ContainmentComparisonType.IgnoreNonSpacingCharacters;
                    case "Loose":
                        return ContainmentComparisonType.Loose;
                    case "IgnoreCaseAndNonSpacingCharacters":
                        return ContainmentComparisonType.IgnoreCaseAndNonSpacingCharacters;
                    case "LooseAndIgnoreCase":
                        return ContainmentComparisonType.LooseAndIgnoreCase;
                    case "LooseAndIgnoreNonSpace":
                        return ContainmentComparisonType.LooseAndIgnoreNonSpace;
                    case "LooseAndIgnoreCaseAndIgnoreNonSpace":
                        return ContainmentComparisonType.LooseAndIgnoreCaseAndIgnoreNonSpace;
                }
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ContainmentComparisonType'.", value));
        }
    }
}
