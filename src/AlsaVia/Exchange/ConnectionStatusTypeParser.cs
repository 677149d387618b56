/*
 * Reads "OK" or "Closed" into ConnectionStatusType using exact, case-sensitive equality; any other
 * value, null included, throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ConnectionStatusTypeParser
    {
        public static ConnectionStatusType ParseConnectionStatusType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "OK")
                {
                    return ConnectionStatusType.OK;
                }
                if (text == "Closed")
                {
                    return ConnectionStatusType.Closed;
                }
            }
            // Lower-case "ok" or "closed" also ends here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ConnectionStatusType'.", value));
        }
    }
}
