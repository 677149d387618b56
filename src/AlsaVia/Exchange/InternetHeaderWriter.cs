/*
 * Writes a name/value pair as a header element: the name as a HeaderName child with NameOnly
 * options, then the value through ValueWriter.WriteValue inside the same element.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class InternetHeaderWriter : ElementWriter<NameValuePair>
	{
		public InternetHeaderWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
		}

		public static InternetHeaderWriter Create(string elementName, string xmlNamespace)
		{
			InternetHeaderWriter instance = NamespacedObjectRegistry.FindObject<InternetHeaderWriter>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new InternetHeaderWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		/// <summary>
		/// The value is written after the name and is not null-checked here; both writes land
		/// inside this element when ElementName is set, or in the caller's open element when it is
		/// null.
		/// </summary>
		public override void WriteContent(XmlWriter writer, NameValuePair header)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			ValueWriter.WriteString(writer, header.Name, "HeaderName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			ValueWriter.WriteValue(writer, header.Value);
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
