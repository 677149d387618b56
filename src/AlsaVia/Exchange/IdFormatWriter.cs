/*
 * Writes an IdFormatType as XML text spelled like the member for the six listed members. Any other
 * value throws ArgumentOutOfRangeException without writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class IdFormatWriter
    {
        /// <summary>
        /// Writes only the format's name as text, not an identifier. The caller must open and close
        /// the surrounding element or attribute.
        /// </summary>
        public static void WriteIdFormatValue(XmlWriter writer, IdFormatType value)
        {
            switch (value)
            {
                case IdFormatType.EwsLegacyId:
                    writer.WriteValue("EwsLegacyId");
                    return;
                case IdFormatType.EwsId:
                    writer.WriteValue("EwsId");
                    return;
                case IdFormatType.EntryId:
                    writer.WriteValue("EntryId");
                    return;
                case IdFormatType.HexEntryId:
                    writer.WriteValue("HexEntryId");
                    return;
                case IdFormatType.StoreId:
                    writer.WriteValue("StoreId");
                    return;
                case IdFormatType.OwaId:
                    writer.WriteValue("OwaId");
                    return;
                default:
                    // For an integer cast to the enum that matches no case, the message shows the
                    // number instead of a name.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
