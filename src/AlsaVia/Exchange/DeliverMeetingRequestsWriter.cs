/*
 * Writes a DeliverMeetingRequestsType as XML text matching the member's name for its four listed
 * members. Any other value throws ArgumentOutOfRangeException.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class DeliverMeetingRequestsWriter
    {
        /// <summary>
        /// Emits only text at the current writer position; the caller must frame it in an element
        /// or attribute.
        /// </summary>
        public static void WriteDeliverMeetingRequestsValue(XmlWriter writer, DeliverMeetingRequestsType value)
        {
            switch (value)
            {
                case DeliverMeetingRequestsType.DelegatesOnly:
                    writer.WriteValue("DelegatesOnly");
                    return;
                case DeliverMeetingRequestsType.DelegatesAndMe:
                    writer.WriteValue("DelegatesAndMe");
                    return;
                case DeliverMeetingRequestsType.DelegatesAndSendInformationToMe:
                    writer.WriteValue("DelegatesAndSendInformationToMe");
                    return;
                case DeliverMeetingRequestsType.NoForward:
                    writer.WriteValue("NoForward");
                    return;
                default:
                    // Rejects any value without a case before writing, leaving the output
                    // unchanged.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
