/*
 * Maps each of the five listed ConnectionFailureCauseType members to XML text spelled like the
 * member, written with XmlWriter.WriteValue. Any other value raises ArgumentOutOfRangeException.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ConnectionFailureCauseWriter
    {
        public static void WriteConnectionFailureCauseValue(XmlWriter writer, ConnectionFailureCauseType value)
        {
            switch (value)
            {
                // None is an ordinary value that writes the text "None". It is not treated as
                // "nothing to write" and still produces output.
                case ConnectionFailureCauseType.None:
                    writer.WriteValue("None");
                    return;
                case ConnectionFailureCauseType.UserBusy:
                    writer.WriteValue("UserBusy");
                    return;
                case ConnectionFailureCauseType.NoAnswer:
                    writer.WriteValue("NoAnswer");
                    return;
                case ConnectionFailureCauseType.Unavailable:
                    writer.WriteValue("Unavailable");
                    return;
                case ConnectionFailureCauseType.Other:
                    writer.WriteValue("Other");
                    return;
                default:
                    // The throw happens before the writer is touched, so a rejected value leaves
                    // the output exactly as it was.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
