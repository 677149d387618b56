/*
 * Parses six exact view names, "None", "MergedOnly", "FreeBusy", "FreeBusyMerged", "Detailed" and
 * "DetailedMerged", into FreeBusyViewType. Each match after "None" comes back from the else branch
 * of a negated equality test, nested one per name. Anything unmatched, null included, throws
 * InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class FreeBusyViewTypeParser
    {
        public static FreeBusyViewType ParseFreeBusyViewType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "None")
                {
                    return FreeBusyViewType.None;
                }
                if (!(text == "MergedOnly"))
                {
                    // "FreeBusy" and "FreeBusyMerged" are compared as whole strings, so the
                    // shorter name never captures the longer one; "FreeBusyMerged" fails this test
                    // and returns at the next else.
                    if (!(text == "FreeBusy"))
                    {
                        if (!(text == "FreeBusyMerged"))
                        {
                            if (!(text == "Detailed"))
                            {
                                if (text == "DetailedMerged")
                                {
                                    return FreeBusyViewType.DetailedMerged;
                                }
                            }
                            else
                            {
                                return FreeBusyViewType.Detailed;
                            }
                        }
                        else
                        {
                            return FreeBusyViewType.FreeBusyMerged;
                        }
                    }
                    else
                    {
                        return FreeBusyViewType.FreeBusy;
                    }
                }
                else
                {
                    return FreeBusyViewType.MergedOnly;
                }
            }
            // Example: "Merged" passes no test and throws.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'FreeBusyViewType'.", value));
        }
    }
}
