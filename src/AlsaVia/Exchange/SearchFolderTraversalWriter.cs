/*
 * Writes SearchFolderTraversalType.Shallow or Deep as XML text spelled like the member. Any other
 * value throws ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class SearchFolderTraversalWriter
    {
        public static void WriteSearchFolderTraversalValue(XmlWriter writer, SearchFolderTraversalType value)
        {
            switch (value)
            {
                case SearchFolderTraversalType.Shallow:
                    writer.WriteValue("Shallow");
                    return;
                case SearchFolderTraversalType.Deep:
                    writer.WriteValue("Deep");
                    return;
                default:
                    // For a cast value that names no member, the message shows its number.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
