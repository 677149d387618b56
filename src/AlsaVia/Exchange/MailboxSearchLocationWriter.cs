/*
 * Writes a MailboxSearchLocationType as PrimaryOnly, ArchiveOnly or All through
 * XmlWriter.WriteValue at the current position; any other value throws ArgumentOutOfRangeException
 * without writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class MailboxSearchLocationWriter
    {
        public MailboxSearchLocationWriter()
        {
        }

        public static void WriteMailboxSearchLocation(XmlWriter writer, MailboxSearchLocationType value)
        {
            MailboxSearchLocationType current = value;
            switch (current)
            {
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            case MailboxSearchLocationType.PrimaryOnly:
                {
                    writer.WriteValue("PrimaryOnly");
                    break;
                }
            case MailboxSearchLocationType.ArchiveOnly:
                {
                    writer.WriteValue("ArchiveOnly");
                    break;
                }
            // All is its own value with its own literal, so it is written as "All" and not as the
            // two single-location strings together.
            case MailboxSearchLocationType.All:
                {
                    writer.WriteValue("All");
                    break;
                }
            }
        }
    }
}
