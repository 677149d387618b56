using System.Xml;

namespace AlsaVia.Exchange
{
	#region Using Directives


	#endregion Using Directives

	/// <summary>
	/// Writes a mailbox-search response: the shared status content, then the mailbox as a
	/// MovedItemId element in the messages namespace.
	/// </summary>
	internal class MovedItemIdWriter : ElementWriter<MailboxSearchResponse>	{
		private ResponseMessageSerializer2 responseSerializer;
		private ItemIdWriter itemIdWriter;

		public MovedItemIdWriter(string elementName, string xmlNamespace)
			: base(elementName, xmlNamespace)
		{
			this.responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static MovedItemIdWriter GetCached(string elementName, string xmlNamespace)
		{
			MovedItemIdWriter writer = NamespacedObjectRegistry.FindObject<MovedItemIdWriter>(xmlNamespace + "/" + elementName);
			if (writer == null)
			{
				writer = new MovedItemIdWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteXml(XmlWriter xmlWriter, MailboxSearchResponse response)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			this.responseSerializer.WriteContent(xmlWriter, response);
			// A null mailbox leaves out MovedItemId; the status content has already been written
			// either way.
			if (response.Mailbox != null)
			{
				this.itemIdWriter = ItemIdWriter.GetOrCreate("MovedItemId", "http://schemas.microsoft.com/exchange/services/2006/messages");
				this.itemIdWriter.WriteXml(xmlWriter, response.Mailbox);
			}
			if (this.ElementName != null)
			{
				xmlWriter.WriteEndElement();
			}
		}	}
}
