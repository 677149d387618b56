/*
 * Writes an ItemsChoiceType value as XML text through XmlWriter.WriteValue. Each of the eight
 * listed members maps to a string equal to its name, all ending in "Event". Any other value throws
 * ArgumentOutOfRangeException and writes nothing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class FolderEventKindWriter
    {
        /// <summary>
        /// Emits only text at the writer's current position; the caller must open the element or
        /// attribute that receives it.
        /// </summary>
        public static void WriteFolderEventKind(XmlWriter writer, ItemsChoiceType value)
        {
            // The output is a fixed string per case, not value.ToString(). Changing a member's
            // name in the enum therefore does not change what is written here.
            switch (value)
            {
                case ItemsChoiceType.CopiedEvent:
                    writer.WriteValue("CopiedEvent");
                    return;
                case ItemsChoiceType.CreatedEvent:
                    writer.WriteValue("CreatedEvent");
                    return;
                case ItemsChoiceType.DeletedEvent:
                    writer.WriteValue("DeletedEvent");
                    return;
                case ItemsChoiceType.FreeBusyChangedEvent:
                    writer.WriteValue("FreeBusyChangedEvent");
                    return;
                case ItemsChoiceType.ModifiedEvent:
                    writer.WriteValue("ModifiedEvent");
                    return;
                case ItemsChoiceType.MovedEvent:
                    writer.WriteValue("MovedEvent");
                    return;
                case ItemsChoiceType.NewMailEvent:
                    writer.WriteValue("NewMailEvent");
                    return;
                case ItemsChoiceType.StatusEvent:
                    writer.WriteValue("StatusEvent");
                    return;
                default:
                    // A value with no case ends up here before any write, so the output keeps its
                    // previous state.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
