/*
 * Pairs a MailboxAddress attendee with a ContactItem2 value; CalendarQuery.Slots holds an array of
 * these.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class CalendarSlot
    {
        public MailboxAddress                     Attendee;
        public ContactItem2 Availability;
    }
}
