/*
 * Wraps one name resolution as a display name and an email address, both copied once from the
 * attendee of a CalendarSlot and read-only afterwards.
 */
using AlsaVia.Exchange;

namespace AlsaVia.Net
{
    /// <summary>
    /// MS Exchange resolved name.
    /// </summary>
    public class MsExchangeResolvedName
    {
        string name;
        string emailAddress;

        /// <summary>
        /// Requires both resolution and its Attendee to be non-null; if either is null, a
        /// NullReferenceException is thrown.
        /// </summary>
        internal MsExchangeResolvedName(CalendarSlot resolution)
        {
            Name = resolution.Attendee.Name;
            EmailAddress = resolution.Attendee.Email;
        }

        /// <summary>
        /// Resolved name.
        /// </summary>
        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        /// <summary>
        /// Email address.
        /// </summary>
        public string EmailAddress
        {
            get { return emailAddress; }
            private set { emailAddress = value; }
        }
    }
}
