/*
 * Maps a source name to LocationSourceType through a static switch with exact, case-sensitive
 * labels and no shared state.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to LocationSourceType enums
    internal class LocationSourceParser
    {
        public LocationSourceParser() { }

        public static LocationSourceType ParseLocationSource(string value)
        {
            switch (value)
            {
                // "None" must be passed as that word. An empty string or null does not map to None
                // and throws instead.
                case "None":
                    return LocationSourceType.None;
                case "LocationServices":
                    return LocationSourceType.LocationServices;
                // "LocationServices" and "PhonebookServices" must be spelt out in full; "Location"
                // or "Phonebook" matches no case.
                case "PhonebookServices":
                    return LocationSourceType.PhonebookServices;
                case "Device":
                    return LocationSourceType.Device;
                case "Contact":
                    return LocationSourceType.Contact;
                case "Resource":
                    return LocationSourceType.Resource;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'LocationSourceType'.", value));
            }
        }
    }
}
