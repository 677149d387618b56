/*
 * Writes a GroupMemberRequest as an optional wrapper holding the shared response fields and, when
 * Members is set, an Items element built by ConversationItemsSerializer. ItemConflictWriter uses
 * an instance of this writer with no element name for the first part of its own output.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ItemResponseWriter2 : ElementWriter<GroupMemberRequest>
	{
		private ResponseMessageSerializer2 responseWriter;

		private ConversationItemsSerializer itemsWriter;

		public ItemResponseWriter2(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.responseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ItemResponseWriter2 GetOrCreate(string elementName, string xmlNamespace)
		{
			var obj = NamespacedObjectRegistry.FindObject<ItemResponseWriter2>(xmlNamespace + "/" + elementName);
			if (obj == null)
			{
				obj = new ItemResponseWriter2(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(obj);
			}
			return obj;
		}

		public override void WriteXml(XmlWriter writer, GroupMemberRequest request)
		{
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			this.responseWriter.WriteContent(writer, request);
			// When Members is null, the Items element is left out and only the response fields
			// remain.
			if (request.Members != null)
			{
				// Here the items serializer is obtained through Create rather than GetOrCreate,
				// and it is fetched again on every call to WriteXml.
				this.itemsWriter = ConversationItemsSerializer.Create("Items", "http://schemas.microsoft.com/exchange/services/2006/messages");
				this.itemsWriter.WriteXml(writer, request.Members);
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
