/*
 * Writes a TextRange as a pair of names. The shared paging content from PagedViewElement comes
 * first, then InitialName from From and FinalName from To. All of it sits inside an outer element
 * only when an element name is set.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class RenameFolderWriter : ElementWriter<TextRange>
    {
        
        private PagedViewElement commonWriter;

        public RenameFolderWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            // Obtained with a null element name, the same way the calendar and indexed view
            // writers embed it, so its content lands directly in this element.
            commonWriter = PagedViewElement.GetOrCreate(null, xmlNamespace);
        }

        public static RenameFolderWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            RenameFolderWriter writer = NamespacedObjectRegistry.FindObject<RenameFolderWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new RenameFolderWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, TextRange range)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            commonWriter.WriteXml(xmlWriter, range);
            // From always precedes To; these two calls set the child order.
            ValueWriter.WriteString(xmlWriter, range.From, "InitialName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            ValueWriter.WriteString(xmlWriter, range.To, "FinalName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
