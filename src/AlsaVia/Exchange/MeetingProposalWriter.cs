/*
 * Writes a ModifiedOccurrence as the content produced by the meeting-request chain, followed by
 * ProposedStart and ProposedEnd date elements. The constructor fetches a nameless
 * MeetingRequestWriter once and keeps it for every call, so its content lands directly inside this
 * writer's element.
 */
using System.Xml.Schema;
using System.Xml;

namespace AlsaVia.Exchange
{
    class MeetingProposalWriter : ElementWriter<ModifiedOccurrence>
    {
        /// <summary>
        /// Set once in the constructor and never replaced. WriteXml relies on it being non-null.
        /// </summary>
        MeetingRequestWriter meetingRequestWriter = null;

        public MeetingProposalWriter(string elementName, string elementNamespace)
            : base(elementName, elementNamespace)
        {
            meetingRequestWriter = MeetingRequestWriter.Create(null, elementNamespace);
        }

        public static MeetingProposalWriter Create(string elementName, string elementNamespace)
        {
            MeetingProposalWriter result = NamespacedObjectRegistry.FindObject<MeetingProposalWriter>(elementNamespace + "/" + elementName);
            if (result == null)
            {
                result = new MeetingProposalWriter(elementName, elementNamespace);
                NamespacedObjectRegistry.RegisterObject(result);
            }
            return result;
        }

        public override void WriteXml(XmlWriter writer, ModifiedOccurrence occurrence)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            meetingRequestWriter.WriteXml(writer, occurrence);
            // Each date is written only when its flag is exactly true, so either, both or neither
            // may appear after the request content.
            if (occurrence.HasOriginalStart == true)
            {
                ValueWriter.WriteDateTime(writer, occurrence.OriginalStart2, "ProposedStart", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (occurrence.HasNewStart == true)
            {
                ValueWriter.WriteDateTime(writer, occurrence.NewStart, "ProposedEnd", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
    }
}
