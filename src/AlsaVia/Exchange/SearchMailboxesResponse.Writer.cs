/*
 * Serializes a SearchResponse: response-message content first, then, if Result is set, a
 * messages-namespace SearchMailboxesResult element. That element is written by
 * SearchMailboxesResult and carries the whole result tree.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class SearchMailboxesResponse : ElementWriter<SearchResponse>
	{
		ResponseMessageSerializer2 responseMessageWriter;
		SearchMailboxesResult resultWriter;

		public SearchMailboxesResponse(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace)
		{
			// Fetched once with a null element name under this writer's namespace, and reused for
			// every response.
			responseMessageWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}

		public static SearchMailboxesResponse GetOrCreate(string elementName, string xmlNamespace)
		{
			SearchMailboxesResponse instance = NamespacedObjectRegistry.FindObject<SearchMailboxesResponse>(xmlNamespace + "/" + elementName);
			if (instance == null)
			{
				instance = new SearchMailboxesResponse(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}

		public override void WriteContent(XmlWriter writer, SearchResponse response)
		{
			if (ElementName != null)
				writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);

			responseMessageWriter.WriteContent(writer, response);

			// A null Result leaves only the response-message part inside the element.
			if (response.Result != null)
			{
				resultWriter = SearchMailboxesResult.GetOrCreate("SearchMailboxesResult", "http://schemas.microsoft.com/exchange/services/2006/messages");
				resultWriter.WriteContent(writer, response.Result);
			}

			if (ElementName != null)
				writer.WriteEndElement();
		}
	}
}
