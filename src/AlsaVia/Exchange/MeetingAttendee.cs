/*
 * Links an AttendeeName to an attendee type plus required and organizer switches that start false.
 */
namespace AlsaVia.Exchange
{
    internal class MeetingAttendee
    {
        public AttendeeName    Mailbox;
        public MeetingAttendeeType AttendeeType;
		public bool                                 IsRequired;
		public bool																			IsOrganizer;
    }
}
