/*
 * Writes a StandardGroupBy as its sort-order content followed by a StandardGroupBy enum taken from
 * Kind, optionally wrapped in a named element. The sort-order content is produced by a nameless
 * SortOrderElement. Instances are shared through NamespacedObjectRegistry, keyed by namespace and
 * element name.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class GroupByWriter : ElementWriter<StandardGroupBy>
    {
        private SortOrderElement groupByDefinitionWriter;
        public GroupByWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
            // A null element name makes the sort order write inline without a wrapper of its own.
            // It is fetched once for each constructed writer.
            this.groupByDefinitionWriter = SortOrderElement.GetOrCreate(null, xmlNamespace);
        }

        public static GroupByWriter GetOrCreate(string elementName, string xmlNamespace)
        {
            GroupByWriter groupByWriter = NamespacedObjectRegistry.FindObject<GroupByWriter>(xmlNamespace + "/" + elementName);
            if (groupByWriter == null)
            {
                groupByWriter = new GroupByWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(groupByWriter);
            }
            return groupByWriter;
        }

        public override void WriteContent(XmlWriter xmlWriter, StandardGroupBy groupByXmlRequest)
        {
            if (this.ElementName != null)
            {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            this.groupByDefinitionWriter.WriteSortOrder(xmlWriter, groupByXmlRequest);
            // Kind is always written, and always after the sort-order content.
            ValueWriter.PutEnumValue(xmlWriter, groupByXmlRequest.Kind, "StandardGroupBy", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (this.ElementName != null)
            {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
