/*
 * AvailabilityBase variant holding one InboxRule in its Calendar field; ScheduleAvailability has
 * the same shape.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class CalendarAvailability : AvailabilityBase
    {
        public InboxRule Calendar;
    }
}
