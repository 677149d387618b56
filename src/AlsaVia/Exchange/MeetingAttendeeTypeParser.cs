/*
 * Converts "Organizer", "Required", "Optional", "Room" or "Resource" into MeetingAttendeeType
 * using ordinal equality; any other value, including null, throws InvalidOperationException. Each
 * name after "Organizer" returns from the else branch of its own negated test.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class MeetingAttendeeTypeParser
    {
        public static MeetingAttendeeType ParseMeetingAttendeeType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Organizer")
                {
                    return MeetingAttendeeType.Organizer;
                }
                if (!(text == "Required"))
                {
                    if (!(text == "Optional"))
                    {
                        // "Room" and "Resource" share a first letter but are compared whole, so
                        // "Resource" fails this test and is caught by the innermost one.
                        if (!(text == "Room"))
                        {
                            if (text == "Resource")
                            {
                                return MeetingAttendeeType.Resource;
                            }
                        }
                        else
                        {
                            return MeetingAttendeeType.Room;
                        }
                    }
                    else
                    {
                        return MeetingAttendeeType.Optional;
                    }
                }
                else
                {
                    return MeetingAttendeeType.Required;
                }
            }
            // Example: "Attendee" throws here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'MeetingAttendeeType'.", value));
        }
    }
}
