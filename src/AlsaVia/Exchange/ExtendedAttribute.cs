/*
 * Writes one SearchValue as a pair of types-namespace children, with Key as Name and Value as
 * Value. MailboxSearchScope calls it for each value of a search location, inside an
 * ExtendedAttributes wrapper.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ExtendedAttribute : ElementWriter<SearchValue>
	{
		public ExtendedAttribute(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{ }

		/// <summary>
		/// The registry key is namespace + "/" + elementName. A miss constructs a new instance,
		/// registers it and returns it.
		/// </summary>
		public static ExtendedAttribute GetOrCreate(string elementName, string xmlNamespace)
		{
			ExtendedAttribute instance = NamespacedObjectRegistry.FindObject<ExtendedAttribute>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new ExtendedAttribute(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, SearchValue value)
		{
			// A null ElementName suppresses the wrapper, so only Name and Value are emitted.
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			ValueWriter.WriteString(writer, value.Key, "Name", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			ValueWriter.WriteString(writer, value.Value, "Value", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
