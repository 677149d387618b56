/*
 * Writes an ExpandResponse carrying non-indexable item statistics. Common response content goes
 * through ResponseMessageSerializer2. When Entries is not null, an m:NonIndexableItemStatistics
 * list follows with one NonIndexableItemStatistic per ExpandEntry. The list wrapper sits in the
 * messages namespace, while each entry's writer is requested in the types namespace. GetOrCreate
 * caches instances per namespace and element name.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class NonIndexableItemStatisticsResponseWriter : ElementWriter<ExpandResponse>
	{
		ResponseMessageSerializer2 responseWriter;
		NonIndexableItemStatisticWriter statisticWriter;
		
		public NonIndexableItemStatisticsResponseWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.responseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		
		public static NonIndexableItemStatisticsResponseWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			NonIndexableItemStatisticsResponseWriter instance = NamespacedObjectRegistry.FindObject<NonIndexableItemStatisticsResponseWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new NonIndexableItemStatisticsResponseWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, ExpandResponse response)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // Common response content always precedes the statistics list.
            this.responseWriter.WriteContent(writer, response);
            // Null Entries means no statistics element at all, while an empty collection writes an
            // empty list element.
            if (response.Entries != null)
            {
                // The prefix is written literally as "m" rather than looked up, and the namespace
                // is the messages one, unlike the entries inside.
                writer.WriteStartElement("m", "NonIndexableItemStatistics", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (ExpandEntry item in response.Entries)
                {
                    this.statisticWriter = NonIndexableItemStatisticWriter.GetOrCreate("NonIndexableItemStatistic", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.statisticWriter.WriteXml(writer, item);
                }
                writer.WriteEndElement();
            }
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
