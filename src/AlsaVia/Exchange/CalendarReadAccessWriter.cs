/*
 * Writes a CalendarPermissionReadAccessType as XML text matching the member's name for its four
 * listed members. Any other value throws ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class CalendarReadAccessWriter
    {
        public static void WriteCalendarReadAccessValue(XmlWriter writer, CalendarPermissionReadAccessType value)
        {
            // This switch adds TimeOnly and TimeAndSubjectAndLocation to the None and FullDetails
            // that PermissionReadAccessWriter also accepts.
            switch (value)
            {
                case CalendarPermissionReadAccessType.None:
                    writer.WriteValue("None");
                    return;
                case CalendarPermissionReadAccessType.TimeOnly:
                    writer.WriteValue("TimeOnly");
                    return;
                case CalendarPermissionReadAccessType.TimeAndSubjectAndLocation:
                    writer.WriteValue("TimeAndSubjectAndLocation");
                    return;
                case CalendarPermissionReadAccessType.FullDetails:
                    writer.WriteValue("FullDetails");
                    return;
                default:
                    // For a defined member the message shows its name; for an undefined cast value
                    // it shows the number.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
