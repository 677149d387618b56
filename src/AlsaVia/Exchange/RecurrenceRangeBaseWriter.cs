/*
 * Writes a recurrence range's start date as XML, optionally inside a wrapper element, and looks up
 * a shared writer in a registry before creating one.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	class RecurrenceRangeBaseWriter : ElementSerializerBase
	{
		public RecurrenceRangeBaseWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		public static RecurrenceRangeBaseWriter FindOrCreate(string elementName, string xmlNamespace)
		{
			// The lookup key is the namespace, a slash, then the element name; only on a miss is a
			// new writer built and registered.
			RecurrenceRangeBaseWriter writer = NamespacedObjectRegistry.FindObject<RecurrenceRangeBaseWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new RecurrenceRangeBaseWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}
		public void WriteStartDate(XmlWriter xmlWriter, RecurrenceRange range)
		{
			// With a null element name, StartDate is written with no wrapper; the matching check
			// before the close keeps start and end tags paired.
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.ValueWriter.WriteDateTime(xmlWriter, range.StartDate, "StartDate", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}
	}
}
