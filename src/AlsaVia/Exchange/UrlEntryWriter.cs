/*
 * Writes a WebSiteEntry as shared position content from an EmailPositionWriter followed by its Url
 * string, optionally wrapped in this writer's own element. It has the same shape as
 * EmailAddressWriter2, with Url in place of EmailAddress. GetOrCreate caches one instance per
 * namespace and element name.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class UrlEntryWriter : ElementWriter<WebSiteEntry>
	{
		EmailPositionWriter emailPositionWriter;
		
		public UrlEntryWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Fetched once with a null element name and reused for every entry this writer
			// handles.
			this.emailPositionWriter = EmailPositionWriter.GetOrCreate(null, xmlNamespace);
		}
		
		public static UrlEntryWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			UrlEntryWriter instance = NamespacedObjectRegistry.FindObject<UrlEntryWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new UrlEntryWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, WebSiteEntry entry)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            this.emailPositionWriter.WriteXml(writer, entry);
            // Url follows the position content, because call order sets element order.
            ValueWriter.WriteNullableString(writer, entry.Url, "Url", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
