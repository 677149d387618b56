/*
 * Writes a grouping's sort direction as an Order value under the types namespace, optionally
 * inside a wrapper element. Instances are obtained for each namespace and element name through the
 * shared registry.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
internal class SortOrderElement : ElementSerializerBase
{
	public SortOrderElement(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
	{
	}
	public static SortOrderElement GetOrCreate(string elementName, string xmlNamespace)
	{
		SortOrderElement element = AlsaVia.Exchange.NamespacedObjectRegistry.FindObject <SortOrderElement> (xmlNamespace + "/" + elementName);
		if (element == null) {
			element = new SortOrderElement(elementName, xmlNamespace);
			AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(element);
		}
		return element;
	}
	public void WriteSortOrder(XmlWriter writer, GroupByBase groupBy)
	{
		// With a null element name, the Order value is written with no wrapper around it.
		if (this.ElementName != null)
			writer.WriteStartElement(AlsaVia.Exchange.XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
		// The direction is written with the NameOnly option.
		ValueWriter.WriteEnum(writer, groupBy.Direction, "Order", "http://schemas.microsoft.com/exchange/services/2006/types", AlsaVia.Exchange.WriteOptions.NameOnly);
		if (this.ElementName != null)
			writer.WriteEndElement();
	}
}
}
