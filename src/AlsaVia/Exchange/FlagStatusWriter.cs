/*
 * Maps a FlagStatusType to the text NotFlagged, Flagged or Complete and writes it as the current
 * element or attribute value through XmlWriter.WriteValue; any other value throws instead of
 * writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class FlagStatusWriter
    {
        public FlagStatusWriter()
        {
        }

        public static void WriteFlagStatus(XmlWriter writer, FlagStatusType value)
        {
            FlagStatusType current = value;
            switch (current)
            {
            // If writer is null, an unmatched value still throws ArgumentOutOfRangeException here,
            // while a matched one fails at the WriteValue call.
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            case FlagStatusType.NotFlagged:
                {
                    writer.WriteValue("NotFlagged");
                    break;
                }
            case FlagStatusType.Flagged:
                {
                    writer.WriteValue("Flagged");
                    break;
                }
            case FlagStatusType.Complete:
                {
                    writer.WriteValue("Complete");
                    break;
                }
            }
        }
    }
}
