/*
 * Writes a DeclineItemData by delegating to a MeetingProposalWriter, optionally inside this
 * writer's own element. GetOrCreate returns the registered writer for the namespace and element
 * name, creating and registering it on the first request.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class PlainItemWriter : ElementWriter<DeclineItemData>
    {
        MeetingProposalWriter meetingProposalWriter;

        public PlainItemWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Obtained through Create with a null element name, so the proposal content is not
            // wrapped a second time.
            meetingProposalWriter = MeetingProposalWriter.Create(null, xmlNamespace);
        }

        #region Online member(s)

        public static PlainItemWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            PlainItemWriter writer = NamespacedObjectRegistry.FindObject<PlainItemWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new PlainItemWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, DeclineItemData item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // All content comes from the proposal writer; this class adds only the optional
            // wrapper.
            meetingProposalWriter.WriteXml(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
