/*
 * Converts a delegation state label to TaskDelegateStateType via an exact, case-sensitive switch
 * in a static method that keeps no state.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to TaskDelegateStateType enums
    internal class TaskDelegateStateParser
    {
        public TaskDelegateStateParser() { }

        public static TaskDelegateStateType ParseTaskDelegateState(string value)
        {
            switch (value)
            {
                // "NoMatch" is an ordinary label. Input that matches no case throws below rather
                // than returning NoMatch.
                case "NoMatch":
                    return TaskDelegateStateType.NoMatch;
                case "OwnNew":
                    return TaskDelegateStateType.OwnNew;
                case "Owned":
                    return TaskDelegateStateType.Owned;
                case "Accepted":
                    return TaskDelegateStateType.Accepted;
                case "Declined":
                    return TaskDelegateStateType.Declined;
                // "Max" is parsed like the other labels and returns Max.
                case "Max":
                    return TaskDelegateStateType.Max;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'TaskDelegateStateType'.", value));
            }
        }
    }
}
