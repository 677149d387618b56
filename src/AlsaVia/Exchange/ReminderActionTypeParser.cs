/*
 * Converts "Dismiss" or "Snooze" into ReminderActionType by exact comparison, and throws
 * InvalidOperationException for any other value, including null.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ReminderActionTypeParser
    {
        public static ReminderActionType ParseReminderActionType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Dismiss")
                {
                    return ReminderActionType.Dismiss;
                }
                if (text == "Snooze")
                {
                    return ReminderActionType.Snooze;
                }
            }
            // Example: "snooze" in lower case throws here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ReminderActionType'.", value));
        }
    }
}
