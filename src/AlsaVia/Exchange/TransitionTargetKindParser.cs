/*
 * Converts "Period" or "Group" to TransitionTargetKindType by exact, case-sensitive match in a
 * static method with no stored state.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to TransitionTargetKindType enums
    internal class TransitionTargetKindParser
    {
        public TransitionTargetKindParser() { }

        public static TransitionTargetKindType ParseTransitionTargetKind(string value)
        {
            switch (value)
            {
                case "Period":
                    return TransitionTargetKindType.Period;
                case "Group":
                    return TransitionTargetKindType.Group;
                default:
                    // Any other string, null included, throws InvalidOperationException with the
                    // input quoted in the message.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'TransitionTargetKindType'.", value));
            }
        }
    }
}
