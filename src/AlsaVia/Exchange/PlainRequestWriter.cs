/*
 * Serializes a GetTeamMailboxesRequest, which carries no fields of its own. Only the common
 * request content from ExchangeElement2 is written, optionally inside a wrapper element named by
 * ElementName.
 */
using AlsaVia.Exchange;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class PlainRequestWriter : ElementWriter<GetTeamMailboxesRequest> {
		private ExchangeElement2 baseWriter;
		public PlainRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		/// <summary>
		/// Returns the instance shared under the key namespace + "/" + elementName. A new writer is
		/// constructed and registered only when the lookup finds none.
		/// </summary>
		public static PlainRequestWriter Create(string elementName, string xmlNamespace) {
			PlainRequestWriter writer = NamespacedObjectRegistry.FindObject<PlainRequestWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new PlainRequestWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetTeamMailboxesRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
