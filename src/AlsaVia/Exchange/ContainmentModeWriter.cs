/*
 * Writes a ContainmentModeType as XML text equal to the member's name for the five listed members.
 * Any other value throws ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ContainmentModeWriter
    {
        /// <summary>
        /// Emits text only at the writer's current position; the caller must open and close the
        /// surrounding element or attribute.
        /// </summary>
        public static void WriteContainmentModeValue(XmlWriter writer, ContainmentModeType value)
        {
            switch (value)
            {
                case ContainmentModeType.FullString:
                    writer.WriteValue("FullString");
                    return;
                case ContainmentModeType.Prefixed:
                    writer.WriteValue("Prefixed");
                    return;
                case ContainmentModeType.Substring:
                    writer.WriteValue("Substring");
                    return;
                case ContainmentModeType.PrefixOnWords:
                    writer.WriteValue("PrefixOnWords");
                    return;
                case ContainmentModeType.ExactPhrase:
                    writer.WriteValue("ExactPhrase");
                    return;
                default:
                    // Also reached by integers cast to the enum that match no case; the message
                    // then shows the number.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
