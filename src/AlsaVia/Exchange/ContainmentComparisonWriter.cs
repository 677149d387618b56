/*
 * Writes a ContainmentComparisonType as XML text through XmlWriter.WriteValue. Each of the eight
 * listed members becomes a string identical to its name. Any other value throws
 * ArgumentOutOfRangeException without writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ContainmentComparisonWriter
    {
        /// <summary>
        /// Emits only the text; it does not open or close any element or attribute, so the caller
        /// must have the target open first.
        /// </summary>
        public static void WriteContainmentComparisonValue(XmlWriter writer, ContainmentComparisonType value)
        {
            // Each combination, such as LooseAndIgnoreCase, has its own case and its own fixed
            // string, so the text is never assembled from parts.
            switch (value)
            {
                case ContainmentComparisonType.Exact:
                    writer.WriteValue("Exact");
                    return;
                case ContainmentComparisonType.IgnoreCase:
                    writer.WriteValue("IgnoreCase");
                    return;
                case ContainmentComparisonType.IgnoreNonSpacingCharacters:
                    writer.WriteValue("IgnoreNonSpacingCharacters");
                    return;
                case ContainmentComparisonType.Loose:
                    writer.WriteValue("Loose");
                    return;
                case ContainmentComparisonType.IgnoreCaseAndNonSpacingCharacters:
                    writer.WriteValue("IgnoreCaseAndNonSpacingCharacters");
                    return;
                case ContainmentComparisonType.LooseAndIgnoreCase:
                    writer.WriteValue("LooseAndIgnoreCase");
                    return;
                case ContainmentComparisonType.LooseAndIgnoreNonSpace:
                    writer.WriteValue("LooseAndIgnoreNonSpace");
                    return;
                case ContainmentComparisonType.LooseAndIgnoreCaseAndIgnoreNonSpace:
                    writer.WriteValue("LooseAndIgnoreCaseAndIgnoreNonSpace");
                    return;
                default:
                    // Any value that equals none of the eight case labels ends up here, including
                    // a bitwise combination of members that matches no single case.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
