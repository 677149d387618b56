/*
 * Writes an ItemsChoiceType1 value as the XML text "Create", "Delete" or "Update", matching the
 * member's name. Any other value throws ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ItemChangeKindWriter
    {
        /// <summary>
        /// Emits text only, so the caller must provide the enclosing element or attribute.
        /// </summary>
        public static void WriteItemChangeKind(XmlWriter writer, ItemsChoiceType1 value)
        {
            switch (value)
            {
                case ItemsChoiceType1.Create:
                    writer.WriteValue("Create");
                    return;
                case ItemsChoiceType1.Delete:
                    writer.WriteValue("Delete");
                    return;
                case ItemsChoiceType1.Update:
                    writer.WriteValue("Update");
                    return;
                default:
                    // Integers cast to the enum that match no case also end up here.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
