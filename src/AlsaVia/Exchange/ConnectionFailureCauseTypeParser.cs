/*
 * Parses one of five exact names, "None", "UserBusy", "NoAnswer", "Unavailable" or "Other", into
 * ConnectionFailureCauseType. Each negated test hands its match to an else branch further down, so
 * the nesting reads inside out. Comparisons are ordinal, and anything unmatched, null included,
 * throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ConnectionFailureCauseTypeParser
    {
        public static ConnectionFailureCauseType ParseConnectionFailureCauseType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "None")
                {
                    return ConnectionFailureCauseType.None;
                }
                // Example: "NoAnswer" fails the "UserBusy" test, enters this block, matches in the
                // else of the next test and returns NoAnswer.
                if (!(text == "UserBusy"))
                {
                    if (!(text == "NoAnswer"))
                    {
                        if (!(text == "Unavailable"))
                        {
                            if (text == "Other")
                            {
                                return ConnectionFailureCauseType.Other;
                            }
                        }
                        else
                        {
                            return ConnectionFailureCauseType.Unavailable;
                        }
                    }
                    else
                    {
                        return ConnectionFailureCauseType.NoAnswer;
                    }
                }
                else
                {
                    return ConnectionFailureCauseType.UserBusy;
                }
            }
            // Reached for null, empty or unknown text such as "Busy".
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ConnectionFailureCauseType'.", value));
        }
    }
}
