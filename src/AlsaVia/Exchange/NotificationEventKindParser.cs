/*
 * Maps eight exact event names, from "CopiedEvent" to "StatusEvent", onto the ItemsChoiceType
 * members of the same names using a string switch; other input or null throws
 * InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class NotificationEventKindParser
    {
        public static ItemsChoiceType ParseNotificationEventKind(string value)
        {
            string text = value;
            string key = text;
            if (key != null)
            {
                // Unlike ParseNotificationEventTypeType, this switch accepts "StatusEvent"; names
                // without the "Event" suffix, such as "Copied", match nothing.
                switch (key)
                {
                    case "CopiedEvent":
                        return ItemsChoiceType.CopiedEvent;
                    case "CreatedEvent":
                        return ItemsChoiceType.CreatedEvent;
                    case "DeletedEvent":
                        return ItemsChoiceType.DeletedEvent;
                    case "FreeBusyChangedEvent":
                        return ItemsChoiceType.FreeBusyChangedEvent;
                    case "ModifiedEvent":
                        return ItemsChoiceType.ModifiedEvent;
                    case "MovedEvent":
                        return ItemsChoiceType.MovedEvent;
                    case "NewMailEvent":
                        return ItemsChoiceType.NewMailEvent;
                    case "StatusEvent":
                        return ItemsChoiceType.StatusEvent;
                }
            }
            // The message names ItemsChoiceType, the type that is returned.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ItemsChoiceType'.", value));
        }
    }
}
