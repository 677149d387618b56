/*
 * Maps the string "None" to PredictedMessageActionType.None. That is the only label in the switch,
 * so every other string, including null and empty, throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to PredictedMessageActionType enums
    internal class PredictedMessageActionParser
    {
        public PredictedMessageActionParser() { }

        public static PredictedMessageActionType ParsePredictedMessageAction(string value)
        {
            switch (value)
            {
                // Matching is case-sensitive, so "none" also throws.
                case "None":
                    return PredictedMessageActionType.None;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PredictedMessageActionType'.", value));
            }
        }
    }
}
