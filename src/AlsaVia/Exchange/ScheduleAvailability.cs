/*
 * AvailabilityBase variant holding one InboxRule, shaped like CalendarAvailability.
 */
namespace AlsaVia.Exchange
{
    internal class ScheduleAvailability : AvailabilityBase
    {
		public InboxRule Schedule;
    }
}
