/*
 * Serializes a QueryRequest as an optional wrapper holding the shared response fields and, when
 * Definition is set, a RootItemId element. That element is written by a RootItemIdWriter obtained
 * from the registry under the messages namespace.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class ConversationRootWriter : ElementWriter<QueryRequest>
	{
		private ResponseMessageSerializer2 responseWriter;

		private RootItemIdWriter rootItemIdWriter;

		public ConversationRootWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.responseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static ConversationRootWriter GetOrCreate(string elementName, string xmlNamespace)
		{
			var obj = NamespacedObjectRegistry.FindObject<ConversationRootWriter>(xmlNamespace + "/" + elementName);
			if (obj == null)
			{
				obj = new ConversationRootWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(obj);
			}
			return obj;
		}

		public override void WriteXml(XmlWriter writer, QueryRequest request)
		{
			// With a null ElementName the content is written into the caller's open element, and
			// the closing check at the end is skipped to match.
			if (base.ElementName != null)
			{
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
			}
			this.responseWriter.WriteContent(writer, request);
			// When Definition is null, the output holds only the response fields, inside the
			// wrapper if there is one.
			if (request.Definition != null)
			{
				this.rootItemIdWriter = RootItemIdWriter.GetOrCreate("RootItemId", "http://schemas.microsoft.com/exchange/services/2006/messages");
				this.rootItemIdWriter.WriteXml(writer, request.Definition);
			}
			if (base.ElementName != null)
			{
				writer.WriteEndElement();
			}
		}
	}
}
