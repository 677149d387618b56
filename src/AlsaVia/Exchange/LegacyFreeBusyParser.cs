/*
 * Maps a free/busy status string to LegacyFreeBusyType with an exact, case-sensitive switch. The
 * class stores nothing between calls.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to LegacyFreeBusyType enums
    internal class LegacyFreeBusyParser
    {
        public LegacyFreeBusyParser() { }

        public static LegacyFreeBusyType ParseLegacyFreeBusy(string value)
        {
            switch (value)
            {
                case "Free":
                    return LegacyFreeBusyType.Free;
                case "Tentative":
                    return LegacyFreeBusyType.Tentative;
                case "Busy":
                    return LegacyFreeBusyType.Busy;
                // The label is all capitals, so "Oof" or "oof" throws.
                case "OOF":
                    return LegacyFreeBusyType.OOF;
                case "WorkingElsewhere":
                    return LegacyFreeBusyType.WorkingElsewhere;
                // "NoData" is an ordinary label, not a fallback; missing or unknown input still
                // throws below.
                case "NoData":
                    return LegacyFreeBusyType.NoData;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'LegacyFreeBusyType'.", value));
            }
        }
    }
}
