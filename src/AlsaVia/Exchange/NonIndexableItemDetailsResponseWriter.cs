/*
 * Writes an ItemIndexResponse. Common response-message content goes through
 * ResponseMessageSerializer2. When IndexResult is not null, NonIndexableItemDetailsResultWriter
 * then writes a NonIndexableItemDetailsResult element in the messages namespace. The same
 * null-element-name rule and GetOrCreate caching apply as in the other writers.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class NonIndexableItemDetailsResponseWriter : ElementWriter<ItemIndexResponse>
	{
		ResponseMessageSerializer2 responseWriter;
		NonIndexableItemDetailsResultWriter resultWriter;
		
		public NonIndexableItemDetailsResponseWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
			// Fetched once per instance with a null element name and shared by all later calls to
			// WriteXml.
			this.responseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		
		public static NonIndexableItemDetailsResponseWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			NonIndexableItemDetailsResponseWriter instance = NamespacedObjectRegistry.FindObject<NonIndexableItemDetailsResponseWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new NonIndexableItemDetailsResponseWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, ItemIndexResponse response)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // The common response content is written before the result element.
            this.responseWriter.WriteContent(writer, response);
            // With IndexResult null, only the common response content is written.
            if (response.IndexResult != null)
            {
                this.resultWriter = NonIndexableItemDetailsResultWriter.GetOrCreate("NonIndexableItemDetailsResult", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.resultWriter.WriteXml(writer, response.IndexResult);
            }
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
