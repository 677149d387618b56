/*
 * Writes an ItemsChoiceType2 value as XML text equal to the member's name for its four listed
 * members. Any other value throws ArgumentOutOfRangeException without writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ItemEventKindWriter
    {
        /// <summary>
        /// Emits only text at the writer's current position; the caller must frame it.
        /// </summary>
        public static void WriteItemEventKind(XmlWriter writer, ItemsChoiceType2 value)
        {
            switch (value)
            {
                case ItemsChoiceType2.Create:
                    writer.WriteValue("Create");
                    return;
                case ItemsChoiceType2.Delete:
                    writer.WriteValue("Delete");
                    return;
                // ReadFlagChange is the one string here that ItemChangeKindWriter never writes.
                case ItemsChoiceType2.ReadFlagChange:
                    writer.WriteValue("ReadFlagChange");
                    return;
                case ItemsChoiceType2.Update:
                    writer.WriteValue("Update");
                    return;
                default:
                    // The writer is untouched when this exception is thrown.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
