/*
 * Writes a field-order reference to XML, choosing the inner path element from the item's runtime
 * type and optionally wrapping it in an outer element. GetOrCreate gives out one instance for each
 * namespace and element name through the shared registry. WriteFieldOrder then emits the start
 * tag, the matching path element and the end tag.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
internal class FieldOrderElement : ElementSerializerBase
{
	private DictionaryFieldUriSerializer dictionaryFieldUriSerializer;
	private ExtendedFieldUriSerializer extendedFieldUriSerializer;
	private UnindexedFieldUriSerializer unindexedFieldUriSerializer;
	public FieldOrderElement(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
	{
	}
	/// <summary>
	/// Looks up the instance under the key namespace plus "/" plus element name. On a miss, it
	/// builds a new instance and registers it.
	/// </summary>
	public static FieldOrderElement GetOrCreate(string elementName, string xmlNamespace)
	{
		FieldOrderElement element = AlsaVia.Exchange.NamespacedObjectRegistry.FindObject <FieldOrderElement> (xmlNamespace + "/" + elementName);
		if (element == null) {
			element = new FieldOrderElement(elementName, xmlNamespace);
			AlsaVia.Exchange.NamespacedObjectRegistry.RegisterObject(element);
		}
		return element;
	}
	public void WriteFieldOrder(XmlWriter writer, ItemReference3 fieldOrder)
	{
		// A null element name skips both the start and end tags, so only the inner path element is
		// written.
		if (this.ElementName != null)
			writer.WriteStartElement(AlsaVia.Exchange.XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
		// A null item writes no inner element, leaving an empty wrapper or nothing at all.
		if (fieldOrder.Item != null) {
			// The comparison is on exact type, so a subclass of any of the three path types
			// matches no branch and writes nothing inside.
			if (fieldOrder.Item.GetType() == typeof(DictionaryPropertyPath)) {
				// The serializer field is reassigned on every call that reaches this branch.
				this.dictionaryFieldUriSerializer = AlsaVia.Exchange.DictionaryFieldUriSerializer.GetCached("IndexedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.dictionaryFieldUriSerializer.WriteXml(writer, (DictionaryPropertyPath) fieldOrder.Item);
			}
			if (fieldOrder.Item.GetType() == typeof(ExtendedPropertyPath)) {
				this.extendedFieldUriSerializer = AlsaVia.Exchange.ExtendedFieldUriSerializer.GetCached("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.extendedFieldUriSerializer.WriteXml(writer, (ExtendedPropertyPath) fieldOrder.Item);
			}
			if (fieldOrder.Item.GetType() == typeof(UnindexedFieldPropertyPath)) {
				this.unindexedFieldUriSerializer = AlsaVia.Exchange.UnindexedFieldUriSerializer.GetCached("FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.unindexedFieldUriSerializer.WriteXml(writer, (UnindexedFieldPropertyPath) fieldOrder.Item);
			}
		}
		if (this.ElementName != null)
			writer.WriteEndElement();
	}
}
}
