/*
 * Writes ReminderGroupType.Calendar or Task as XML text spelled like the member. Any other value
 * throws ArgumentOutOfRangeException before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ReminderGroupWriter
    {
        public static void WriteReminderGroupValue(XmlWriter writer, ReminderGroupType value)
        {
            switch (value)
            {
                case ReminderGroupType.Calendar:
                    writer.WriteValue("Calendar");
                    return;
                case ReminderGroupType.Task:
                    writer.WriteValue("Task");
                    return;
                default:
                    // For a cast value that names no member, the message shows its number.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
