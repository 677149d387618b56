/*
 * Maps seven event names, "CopiedEvent" through "FreeBusyChangedEvent", onto
 * NotificationEventTypeType using a string switch. Matching is exact and case-sensitive, and
 * anything else throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class NotificationEventTypeTypeParser
    {
        public static NotificationEventTypeType ParseNotificationEventTypeType(string value)
        {
            string text = value;
            string key = text;
            if (key != null)
            {
                // There is no "StatusEvent" label, so that name throws here even though
                // ParseNotificationEventKind accepts it; label order has no effect on which member
                // is returned.
                switch (key)
                {
                    case "CopiedEvent":
                        return NotificationEventTypeType.CopiedEvent;
                    case "CreatedEvent":
                        return NotificationEventTypeType.CreatedEvent;
                    case "DeletedEvent":
                        return NotificationEventTypeType.DeletedEvent;
                    case "ModifiedEvent":
                        return NotificationEventTypeType.ModifiedEvent;
                    case "MovedEvent":
                        return NotificationEventTypeType.MovedEvent;
                    case "NewMailEvent":
                        return NotificationEventTypeType.NewMailEvent;
                    case "FreeBusyChangedEvent":
                        return NotificationEventTypeType.FreeBusyChangedEvent;
                }
            }
            // Null reaches here without entering the switch.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'NotificationEventTypeType'.", value));
        }
    }
}
