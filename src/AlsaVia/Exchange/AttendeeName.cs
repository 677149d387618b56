/*
 * Three strings naming an attendee, each null until set; MeetingAttendee.Mailbox holds one.
 */
namespace AlsaVia.Exchange
{
    internal class AttendeeName
    {
		public string DisplayName;
		public string EmailAddress;
		public string RoutingType;
    }
}
