/*
 * Writes an ImportanceChoicesType as Low, Normal or High through XmlWriter.WriteValue at the
 * writer's current position; any other value throws ArgumentOutOfRangeException and leaves the
 * writer unchanged.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ImportanceChoicesWriter
    {
        public ImportanceChoicesWriter()
        {
        }

        public static void WriteImportanceChoices(XmlWriter writer, ImportanceChoicesType value)
        {
            ImportanceChoicesType current = value;
            switch (current)
            {
            default:
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
                }
            case ImportanceChoicesType.Low:
                {
                    writer.WriteValue("Low");
                    break;
                }
            // Normal is an explicit case, so the middle level is written as text like the others
            // and is never left out of the output.
            case ImportanceChoicesType.Normal:
                {
                    writer.WriteValue("Normal");
                    break;
                }
            case ImportanceChoicesType.High:
                {
                    writer.WriteValue("High");
                    break;
                }
            }
        }
    }
}
