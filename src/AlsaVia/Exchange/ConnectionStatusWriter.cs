/*
 * Writes ConnectionStatusType.OK or Closed as the XML text "OK" or "Closed". Every other value
 * throws ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ConnectionStatusWriter
    {
        public static void WriteConnectionStatusValue(XmlWriter writer, ConnectionStatusType value)
        {
            switch (value)
            {
                case ConnectionStatusType.OK:
                    writer.WriteValue("OK");
                    return;
                case ConnectionStatusType.Closed:
                    writer.WriteValue("Closed");
                    return;
                default:
                    // The message shows the value's member name, or its number when it names no
                    // member.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
