/*
 * Writes an EmailPositionType as fixed text through XmlWriter.WriteValue at the writer's current
 * position, so the caller opens and closes the element or attribute around it. A value that
 * matches no case throws ArgumentOutOfRangeException before any text is written, which leaves the
 * writer untouched.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class EmailPositionWriter2
    {
        public EmailPositionWriter2()
        {
        }

        public static void WriteEmailPosition(XmlWriter writer, EmailPositionType value)
        {
            EmailPositionType current = value;
            switch (current)
            {
            // Default is listed first, yet it runs only when no case label matches, because C#
            // picks a switch branch by value and not by position.
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            case EmailPositionType.LatestReply:
                {
                    writer.WriteValue("LatestReply");
                    break;
                }
            case EmailPositionType.Other:
                {
                    writer.WriteValue("Other");
                    break;
                }
            case EmailPositionType.Subject:
                {
                    writer.WriteValue("Subject");
                    break;
                }
            case EmailPositionType.Signature:
                {
                    writer.WriteValue("Signature");
                    break;
                }
            }
        }
    }
}
