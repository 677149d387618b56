/*
 * Writes DistinguishedUserType.Default or Anonymous as XML text spelled like the member. Any other
 * value throws ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class DistinguishedUserWriter
    {
        public static void WriteDistinguishedUserValue(XmlWriter writer, DistinguishedUserType value)
        {
            switch (value)
            {
                case DistinguishedUserType.Default:
                    writer.WriteValue("Default");
                    return;
                case DistinguishedUserType.Anonymous:
                    writer.WriteValue("Anonymous");
                    return;
                default:
                    // For an integer cast to the enum that matches no case, the message shows its
                    // number.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
