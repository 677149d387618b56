/*
 * Writes a PredictedMessageActionType through XmlWriter.WriteValue only when it equals None,
 * producing the text "None"; every other value throws ArgumentOutOfRangeException and nothing is
 * written.
 */
using System;
using System.Xml;
 
namespace AlsaVia.Exchange
{
    internal class PredictedMessageActionWriter
    {
        public PredictedMessageActionWriter()
        {
        }

        public static void WritePredictedMessageAction(XmlWriter writer, PredictedMessageActionType value)
        {
            if (value == PredictedMessageActionType.None)
            {
                writer.WriteValue("None");
                return;
            }
            else
            {
                throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
