/*
 * Maps eight call-state names, from "Idle" to "Forwarding", onto PhoneCallStateType using a string
 * switch. Comparison is ordinal, and unmatched input, null included, throws
 * InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class PhoneCallStateTypeParser
    {
        public static PhoneCallStateType ParsePhoneCallStateType(string value)
        {
            string text = value;
            string key = text;
            if (key != null)
            {
                // Labels are tested as whole strings, so "Connecting" and "Connected" cannot be
                // confused, and a state name in any other casing throws.
                switch (key)
                {
                    case "Idle":
                        return PhoneCallStateType.Idle;
                    case "Connecting":
                        return PhoneCallStateType.Connecting;
                    case "Alerted":
                        return PhoneCallStateType.Alerted;
                    case "Connected":
                        return PhoneCallStateType.Connected;
                    case "Disconnected":
                        return PhoneCallStateType.Disconnected;
                    case "Incoming":
                        return PhoneCallStateType.Incoming;
                    case "Transferring":
                        return PhoneCallStateType.Transferring;
                    case "Forwarding":
                        return PhoneCallStateType.Forwarding;
                }
            }
            // Example: "Ringing" matches no label and lands here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'PhoneCallStateType'.", value));
        }
    }
}
