/*
 * Abstract, empty root for CalendarAvailability, NoteAvailability and ScheduleAvailability; it
 * cannot be created directly.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal abstract class AvailabilityBase
    {
    }
}
