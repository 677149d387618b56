/*
 * Writes PermissionReadAccessType.None or FullDetails as XML text spelled like the member. Any
 * other value throws ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class PermissionReadAccessWriter
    {
        public static void WritePermissionReadAccessValue(XmlWriter writer, PermissionReadAccessType value)
        {
            // Only two levels are accepted here, while CalendarReadAccessWriter also accepts two
            // time-based ones for its own enum.
            switch (value)
            {
                case PermissionReadAccessType.None:
                    writer.WriteValue("None");
                    return;
                case PermissionReadAccessType.FullDetails:
                    writer.WriteValue("FullDetails");
                    return;
                default:
                    // The throw comes before any write, so the output is left unchanged.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
