/*
 * Serializes a MessageListResponse into XML in this order: an optional wrapper element, the shared
 * response fields from a ResponseMessageSerializer2 that has no element name, a Conversations
 * list, a HighlightTerms list, and two optional counters. Writers are shared through
 * NamespacedObjectRegistry and keyed by namespace and element name, so GetOrCreate returns the
 * same instance each time it is asked for the same pair.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ConversationListWriter : ElementWriter<MessageListResponse>
	{
		/// <summary>
		/// This serializer is created with a null element name, so what it writes goes directly
		/// inside this writer's element rather than into a wrapper of its own.
		/// </summary>
		private ResponseMessageSerializer2 responseWriter;

		private ConversationWriter2 conversationWriter;

		private HighlightTermSerializer termWriter;

		public ConversationListWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.responseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		/// <summary>
		/// The registry key is the namespace, a slash, then the element name, so "ns" and "List"
		/// give "ns/List". A new writer is registered only when the lookup finds nothing. A null
		/// element name gives the key "ns/".
		/// </summary>
		public static ConversationListWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			var obj = NamespacedObjectRegistry.FindObject<ConversationListWriter>(xmlNamespace + "/" + elementName);
			if (obj == null)
			{
				obj = new ConversationListWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(obj);
			}
			return obj;
		}

		public override void WriteXml(XmlWriter writer, MessageListResponse response)
		{
			// When ElementName is null, no start or end tag is written and the content joins
			// whatever element the caller has open. The matching check at the end keeps the tags
			// balanced.
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			this.responseWriter.WriteContent(writer, response);
			// A null Messages list leaves out the Conversations element completely, while an empty
			// list still writes an empty Conversations element.
			if (response.Messages != null)
			{
				writer.WriteStartElement("m", "Conversations", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (MessageProperties item in response.Messages)
				{
					this.conversationWriter = ConversationWriter2.GetOrCreate("Conversation", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.conversationWriter.WriteXml(writer, item);
				}
				writer.WriteEndElement();
			}
			if (response.Aliases != null)
			{
				writer.WriteStartElement("m", "HighlightTerms", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (NameEntry2 term in response.Aliases)
				{
					this.termWriter = HighlightTermSerializer.Create("Term", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.termWriter.WriteXml(writer, term);
				}
				writer.WriteEndElement();
			}
			// HasMore controls TotalConversationsInView and IsComplete controls IndexedOffset.
			// Each flag is checked on its own, so either counter, both, or neither may appear,
			// always after the two lists.
			if (response.HasMore)
			{
				ValueWriter.WriteInt(writer, response.TotalCount, "TotalConversationsInView", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (response.IsComplete)
			{
				ValueWriter.WriteInt(writer, response.Offset, "IndexedOffset", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
