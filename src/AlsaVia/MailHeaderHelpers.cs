/*
 * Helpers for mail headers: checking that a header name holds only printable ASCII, and reading a
 * message's receipt time from its Received header.
 */
using System;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia
{
    internal class MailHeaderHelpers
    {
        internal static bool ValidateHeaderName(string name, bool throwOnError)
        {
            bool valid = true;
            for (int i = 0; i < name.Length; i++)
            {
                // Rejects space, control characters, DEL and anything outside ASCII; an empty name
                // passes because the loop never runs.
                if (name[i] <= ' ' || name[i] >= 127)
                {
                    valid = false;
                    break;
                }
            }
            if (valid)
            {
                return true;
            }
            if (throwOnError)
            {
                throw new ArgumentException("Header name contains invalid characters.", name);
            }
            return false;
        }

        internal static MailDateTime GetReceivedDateTime(MimeHeaderCollection headers)
        {
            MailDateTime received = null;
            string raw = headers.GetRaw("received");
            if (raw != null)
            {
                // A Received header carries its timestamp after the last semicolon, so only that
                // tail is parsed.
                int separator = raw.LastIndexOf(';');
                if (separator >= 0)
                {
                    raw = raw.Substring(separator + 1);
                }
                try
                {
                    // Parsing the tail as a date header reuses the date parser; any parse failure
                    // is swallowed and leaves received null.
                    MimeHeader header = new MimeHeader("date", raw);
                    received = header.Value as MailDateTime;
                }
                catch
                {
                }
            }
            if (received != null)
            {
                DateTime universal = received.UniversalTime;
                // Dates more than ten years beyond the current local year give null; a date
                // exactly ten years ahead still passes.
                if (universal.Year <= DateTime.Now.Year + 10)
                {
                    return received;
                }
            }
            return null;
        }
    }
}
