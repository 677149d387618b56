/*
 * Writes a paging range as XML: GetOrCreate returns a shared instance from
 * NamespacedObjectRegistry, creating and registering it if absent, and WriteXml emits the range
 * inside the element.
 */
namespace AlsaVia.Exchange
{
	internal class PagedViewElement : ElementSerializerBase
	{
		public PagedViewElement(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		public static PagedViewElement GetOrCreate(string elementName, string xmlNamespace)
		{
			// The lookup key is the namespace, a slash, then the element name.
			PagedViewElement element = NamespacedObjectRegistry.FindObject<PagedViewElement>(xmlNamespace + "/" + elementName);
			if (element == null)
			{
				element = new PagedViewElement(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(element);
			}
			return element;
		}
		public void WriteXml(System.Xml.XmlWriter writer, RangeBase range)
		{
			// With a null name, the content is written without a wrapping element.
			if (this.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			// The Offset is written as MaxEntriesReturned only for inclusive ranges; otherwise the
			// element stays empty.
			if (range.IsInclusive)
			{
				this.ValueWriter.WriteInt(writer, range.Offset, "MaxEntriesReturned", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			}
			// This must use the same check as the start tag, so the start and end tags stay
			// paired.
			if (this.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
