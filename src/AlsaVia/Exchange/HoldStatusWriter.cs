/*
 * Converts a HoldStatusType to one of five fixed strings and writes it with XmlWriter.WriteValue
 * at the writer's current position. The caller owns the surrounding element or attribute, since
 * this code emits only the value text. An unmatched value throws before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class HoldStatusWriter
    {
        public HoldStatusWriter()
        {
        }

        public static void WriteHoldStatus(XmlWriter writer, HoldStatusType value)
        {
            HoldStatusType current = value;
            switch (current)
            {
            default:
                {
                    // The message passes value through string.Format, so the thrown text carries
                    // the rejected value itself; this also shows which member lacks a case here if
                    // one is added to the enum.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            case HoldStatusType.NotOnHold:
                {
                    writer.WriteValue("NotOnHold");
                    break;
                }
            case HoldStatusType.Pending:
                {
                    writer.WriteValue("Pending");
                    break;
                }
            case HoldStatusType.OnHold:
                {
                    writer.WriteValue("OnHold");
                    break;
                }
            case HoldStatusType.PartialHold:
                {
                    writer.WriteValue("PartialHold");
                    break;
                }
            case HoldStatusType.Failed:
                {
                    writer.WriteValue("Failed");
                    break;
                }
            }
        }
    }
}
