/*
 * Writes an IndexedRange as an indexed page view. It emits the shared paging content from
 * PagedViewElement, then the BasePoint enum, then an optional Condition restriction. All of it
 * sits inside an outer element only when an element name is set.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class IndexedPagingWriter : ElementWriter<IndexedRange>
    {
        
        private PagedViewElement commonWriter;
        
        /// <summary>
        /// Fetched from the registry on each write that has a paging condition, and stays null
        /// until the first such write.
        /// </summary>
        private RestrictionWriter restrictionWriter;

        public IndexedPagingWriter(string elementName, string xmlNamespace)
            :
                base(elementName, xmlNamespace)
        {
            commonWriter = PagedViewElement.GetOrCreate(null, xmlNamespace);
        }

        public static IndexedPagingWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            IndexedPagingWriter writer = NamespacedObjectRegistry.FindObject<IndexedPagingWriter>((xmlNamespace) + ("/" + elementName));
            if (writer == null)
            {
                writer = new IndexedPagingWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(writer);
            }
            return writer;
        }
        public override void WriteXml(XmlWriter xmlWriter, IndexedRange range)
        {
            if (ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            commonWriter.WriteXml(xmlWriter, range);
            ValueWriter.WriteEnum(xmlWriter, range.BasePoint, "BasePoint", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            // When Paging is null, no Condition element is written. BasePoint is still emitted in
            // every case, and it comes before Condition.
            if (range.Paging != null)
            {
                restrictionWriter = RestrictionWriter.GetOrCreate("Condition", "http://schemas.microsoft.com/exchange/services/2006/types");
                restrictionWriter.WriteXml(xmlWriter, range.Paging);
            }
            if (ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
