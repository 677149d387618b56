/*
 * Writes a GetItemsResponse as shared response content followed by an optional
 * UMReportRawCountersCollection list. The list holds one UMReportRawCounters child per
 * StorageUsageEntry in Items. Each child is built by UMReportRawCountersWriter, which in turn uses
 * AudioMetricsAveragesWriter for the nested averages.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class UMReportRawCountersCollectionWriter : ElementWriter<GetItemsResponse> {
        ResponseMessageSerializer2 responseSerializer;
        /// <summary>
        /// Reassigned from the registry on each loop pass, so it holds only the last lookup.
        /// </summary>
        UMReportRawCountersWriter countersWriter;
		public UMReportRawCountersCollectionWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		public static UMReportRawCountersCollectionWriter GetOrCreate(string elementName, string xmlNamespace) {
			UMReportRawCountersCollectionWriter instance = NamespacedObjectRegistry.FindObject<UMReportRawCountersCollectionWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new UMReportRawCountersCollectionWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, GetItemsResponse response) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Common content is written before the collection.
            responseSerializer.WriteContent(writer, response);
            // A null Items omits the collection element. An empty Items still writes an empty
            // collection element.
            if (response.Items != null) {
                // The prefix m is fixed here rather than taken from XmlNamespaceRegistry.
                writer.WriteStartElement("m", "UMReportRawCountersCollection", "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (StorageUsageEntry entry in response.Items) {
                    // The child name is in the types namespace, while the collection element is in
                    // the messages namespace.
                    countersWriter = UMReportRawCountersWriter.GetOrCreate("UMReportRawCounters", "http://schemas.microsoft.com/exchange/services/2006/types");
                    countersWriter.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
