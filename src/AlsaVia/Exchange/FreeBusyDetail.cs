/*
 * Subject, location and organizer strings with five boolean markers; FreeBusyInterval.Detail holds
 * one.
 */
namespace AlsaVia.Exchange
{
    internal class FreeBusyDetail
    {
		public string Subject;
		public string Location;
		public string Organizer;
		public bool    IsAllDay;
		public bool    IsPrivate;
		public bool    IsMeeting;
		public bool    IsRecurring;
		public bool    IsCancelled;
    }
}
