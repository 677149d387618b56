/*
 * Writes a TentativelyAcceptItemData through a MeetingProposalWriter, optionally wrapped in its
 * own element. Writers are cached per namespace and element name through GetOrCreate.
 */
#region Using directives

using System.Xml;

#endregion

namespace AlsaVia.Exchange
{
    internal class PlainSummaryWriter : ElementWriter<TentativelyAcceptItemData>
    {
        private MeetingProposalWriter meetingProposalWriter;

        public PlainSummaryWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // Resolved once at construction with a null element name, then reused for every item.
            meetingProposalWriter = MeetingProposalWriter.Create(null, xmlNamespace);
        }

        #region Online member(s)

        public static PlainSummaryWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            // Key example: namespace "urn:x" and element "Accept" give "urn:x/Accept".
            PlainSummaryWriter writer = NamespacedObjectRegistry.FindObject<PlainSummaryWriter>(xmlNamespace + "/" + elementName);
            if (writer == null)
            {
                writer = new PlainSummaryWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }

        #endregion

        #region Instance method(s)

        public override void WriteXml(XmlWriter writer, TentativelyAcceptItemData item)
        {
            if (ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            meetingProposalWriter.WriteXml(writer, item);
            if (ElementName != null)
            {
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
