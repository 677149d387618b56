/*
 * Converts an ItemIndexErrorType into one of eight fixed strings and writes it with
 * XmlWriter.WriteValue, so the caller must have opened the element or attribute that carries it.
 * The literal for each case equals its member name, and an unmatched value throws before writing.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ItemIndexErrorWriter
    {
        public ItemIndexErrorWriter()
        {
        }

        public static void WriteItemIndexError(XmlWriter writer, ItemIndexErrorType value)
        {
            ItemIndexErrorType current = value;
            switch (current)
            {
            // Because this branch throws, the writer cannot record an error kind that has no case;
            // it has to be one of the listed members, such as GenericError, to be written.
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            // None is a real case here, so a no-error state produces the text "None" rather than
            // an empty value or an exception.
            case ItemIndexErrorType.None:
                {
                    writer.WriteValue("None");
                    break;
                }
            case ItemIndexErrorType.GenericError:
                {
                    writer.WriteValue("GenericError");
                    break;
                }
            case ItemIndexErrorType.Timeout:
                {
                    writer.WriteValue("Timeout");
                    break;
                }
            case ItemIndexErrorType.StaleEvent:
                {
                    writer.WriteValue("StaleEvent");
                    break;
                }
            case ItemIndexErrorType.MailboxOffline:
                {
                    writer.WriteValue("MailboxOffline");
                    break;
                }
            case ItemIndexErrorType.AttachmentLimitReached:
                {
                    writer.WriteValue("AttachmentLimitReached");
                    break;
                }
            case ItemIndexErrorType.MarsWriterTruncation:
                {
                    writer.WriteValue("MarsWriterTruncation");
                    break;
                }
            case ItemIndexErrorType.DocumentParserFailure:
                {
                    writer.WriteValue("DocumentParserFailure");
                    break;
                }
            }
        }
    }
}
