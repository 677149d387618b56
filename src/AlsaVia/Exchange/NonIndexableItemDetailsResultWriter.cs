/*
 * Writes an ItemIndexResult as two optional lists in the types namespace. t:Items holds a
 * NonIndexableItemDetail per IndexedItem, and t:FailedMailboxes holds a FailedMailbox per
 * IndexError. A list is left out when its collection is null, and Items always comes before
 * FailedMailboxes. NonIndexableItemDetailsResponseWriter reaches this class under
 * "NonIndexableItemDetailsResult".
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class NonIndexableItemDetailsResultWriter : ElementWriter<ItemIndexResult>
	{
		NonIndexableItemDetailWriter detailWriter;
		FailedMailboxWriter failedMailboxWriter;
		
		public NonIndexableItemDetailsResultWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
		}
		
		public static NonIndexableItemDetailsResultWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			NonIndexableItemDetailsResultWriter instance = NamespacedObjectRegistry.FindObject<NonIndexableItemDetailsResultWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new NonIndexableItemDetailsResultWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, ItemIndexResult result)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // For example, a result with two items and null Errors writes t:Items holding two
            // NonIndexableItemDetail entries and no FailedMailboxes element.
            if (result.Items != null)
            {
                writer.WriteStartElement("t", "Items", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (IndexedItem item in result.Items)
                {
                    this.detailWriter = NonIndexableItemDetailWriter.GetOrCreate("NonIndexableItemDetail", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.detailWriter.WriteXml(writer, item);
                }
                writer.WriteEndElement();
            }
            if (result.Errors != null)
            {
                writer.WriteStartElement("t", "FailedMailboxes", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (IndexError item2 in result.Errors)
                {
                    // GetOrCreate runs for each error. Once FindObject locates the instance
                    // registered under the namespace plus "/FailedMailbox", that same instance is
                    // returned.
                    this.failedMailboxWriter = FailedMailboxWriter.GetOrCreate("FailedMailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.failedMailboxWriter.WriteXml(writer, item2);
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
