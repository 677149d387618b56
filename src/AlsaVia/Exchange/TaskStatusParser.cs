/*
 * Maps a status label to TaskStatusType through a stateless static switch with exact,
 * case-sensitive matching.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to TaskStatusType enums
    internal class TaskStatusParser
    {
        public TaskStatusParser() { }

        public static TaskStatusType ParseTaskStatus(string value)
        {
            switch (value)
            {
                // Labels are single compound words, so "Not Started" or "notstarted" falls to the
                // default branch and throws.
                case "NotStarted":
                    return TaskStatusType.NotStarted;
                case "InProgress":
                    return TaskStatusType.InProgress;
                // The label is "Completed"; "Complete" does not match here.
                case "Completed":
                    return TaskStatusType.Completed;
                case "WaitingOnOthers":
                    return TaskStatusType.WaitingOnOthers;
                case "Deferred":
                    return TaskStatusType.Deferred;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'TaskStatusType'.", value));
            }
        }
    }
}
