/*
 * Converts a CalendarPermissionLevelType into XML text and writes it with XmlWriter.WriteValue.
 * Each of the twelve listed members maps to a string spelled exactly like the member's own name.
 * Any other value throws ArgumentOutOfRangeException before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class CalendarPermissionLevelWriter
    {
        /// <summary>
        /// Writes text only at the writer's current position and opens or closes no element or
        /// attribute, so the caller must frame the call. When the value is rejected, the writer is
        /// left untouched.
        /// </summary>
        public static void WriteCalendarPermissionLevel(XmlWriter writer, CalendarPermissionLevelType value)
        {
            // Besides the ten strings that PermissionLevelWriter also writes, this switch accepts
            // FreeBusyTimeOnly and FreeBusyTimeAndSubjectAndLocation.
            switch (value)
            {
                case CalendarPermissionLevelType.None:
                    writer.WriteValue("None");
                    return;
                case CalendarPermissionLevelType.Owner:
                    writer.WriteValue("Owner");
                    return;
                case CalendarPermissionLevelType.PublishingEditor:
                    writer.WriteValue("PublishingEditor");
                    return;
                case CalendarPermissionLevelType.Editor:
                    writer.WriteValue("Editor");
                    return;
                case CalendarPermissionLevelType.PublishingAuthor:
                    writer.WriteValue("PublishingAuthor");
                    return;
                case CalendarPermissionLevelType.Author:
                    writer.WriteValue("Author");
                    return;
                case CalendarPermissionLevelType.NoneditingAuthor:
                    writer.WriteValue("NoneditingAuthor");
                    return;
                case CalendarPermissionLevelType.Reviewer:
                    writer.WriteValue("Reviewer");
                    return;
                case CalendarPermissionLevelType.Contributor:
                    writer.WriteValue("Contributor");
                    return;
                case CalendarPermissionLevelType.FreeBusyTimeOnly:
                    writer.WriteValue("FreeBusyTimeOnly");
                    return;
                case CalendarPermissionLevelType.FreeBusyTimeAndSubjectAndLocation:
                    writer.WriteValue("FreeBusyTimeAndSubjectAndLocation");
                    return;
                case CalendarPermissionLevelType.Custom:
                    writer.WriteValue("Custom");
                    return;
                default:
                    // Catches any member without a case and any integer cast to the enum. For
                    // example, (CalendarPermissionLevelType)99, if no member has that number,
                    // gives the message "Argument value '99' is out of range of valid values."
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
