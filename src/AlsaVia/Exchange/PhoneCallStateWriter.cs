/*
 * Writes a PhoneCallStateType as XML text through XmlWriter.WriteValue. Each of the eight listed
 * members maps to a string equal to its name. Any other value throws ArgumentOutOfRangeException
 * and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class PhoneCallStateWriter
    {
        /// <summary>
        /// Emits only text at the writer's current position, so the caller must frame it in an
        /// element or attribute. The method keeps no state, so each call depends only on its
        /// arguments.
        /// </summary>
        public static void WritePhoneCallStateValue(XmlWriter writer, PhoneCallStateType value)
        {
            // Case order has no effect on the result, because each label is a distinct constant
            // and exactly one can match.
            switch (value)
            {
                case PhoneCallStateType.Idle:
                    writer.WriteValue("Idle");
                    return;
                case PhoneCallStateType.Connecting:
                    writer.WriteValue("Connecting");
                    return;
                case PhoneCallStateType.Alerted:
                    writer.WriteValue("Alerted");
                    return;
                case PhoneCallStateType.Connected:
                    writer.WriteValue("Connected");
                    return;
                case PhoneCallStateType.Disconnected:
                    writer.WriteValue("Disconnected");
                    return;
                case PhoneCallStateType.Incoming:
                    writer.WriteValue("Incoming");
                    return;
                case PhoneCallStateType.Transferring:
                    writer.WriteValue("Transferring");
                    return;
                case PhoneCallStateType.Forwarding:
                    writer.WriteValue("Forwarding");
                    return;
                default:
                    // Also catches integers cast to the enum that match no case; the message then
                    // shows the number.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
