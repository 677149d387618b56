/*
 * Serializes a StorageBreakdown as an optional wrapper element with up to six per-metric children
 * and one trailing count. Each non-null property goes to a CallTotalsWriter fetched from the
 * registry under a fixed element name, so the XML name comes from that lookup and not from the
 * property: Inbox becomes NMOS, Sent NMOSDegradation, Drafts Jitter, Deleted PercentPacketLoss,
 * Calendar RoundTrip and Contacts BurstLossDuration. UMReportRawCountersWriter reaches this class
 * through GetOrCreate under the name AudioMetricsAverages.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class AudioMetricsAveragesWriter : ElementWriter<StorageBreakdown> {
		/// <summary>
		/// Holds only the writer most recently fetched in WriteXml. It is overwritten before each
		/// use, so nothing relies on its value between calls.
		/// </summary>
		CallTotalsWriter callTotalsWriter;
		public AudioMetricsAveragesWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
		}
		public static AudioMetricsAveragesWriter GetOrCreate(string elementName, string xmlNamespace) {
			// The registry key is the namespace, a slash, then the element name. For element
			// AudioMetricsAverages in namespace N the key is N/AudioMetricsAverages. A null name
			// gives N/, because C# string concatenation treats null as empty.
			AudioMetricsAveragesWriter instance = NamespacedObjectRegistry.FindObject<AudioMetricsAveragesWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new AudioMetricsAveragesWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, StorageBreakdown breakdown) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // A null property is skipped entirely, so no empty child element appears for it. The
            // order of these blocks fixes the order of the children.
            if (breakdown.Inbox != null) {
                callTotalsWriter = CallTotalsWriter.GetOrCreate("NMOS", "http://schemas.microsoft.com/exchange/services/2006/types");
                callTotalsWriter.WriteXml(writer, breakdown.Inbox);
            }
            if (breakdown.Sent != null) {
                callTotalsWriter = CallTotalsWriter.GetOrCreate("NMOSDegradation", "http://schemas.microsoft.com/exchange/services/2006/types");
                callTotalsWriter.WriteXml(writer, breakdown.Sent);
            }
            if (breakdown.Drafts != null) {
                callTotalsWriter = CallTotalsWriter.GetOrCreate("Jitter", "http://schemas.microsoft.com/exchange/services/2006/types");
                callTotalsWriter.WriteXml(writer, breakdown.Drafts);
            }
            if (breakdown.Deleted != null) {
                callTotalsWriter = CallTotalsWriter.GetOrCreate("PercentPacketLoss", "http://schemas.microsoft.com/exchange/services/2006/types");
                callTotalsWriter.WriteXml(writer, breakdown.Deleted);
            }
            if (breakdown.Calendar != null) {
                callTotalsWriter = CallTotalsWriter.GetOrCreate("RoundTrip", "http://schemas.microsoft.com/exchange/services/2006/types");
                callTotalsWriter.WriteXml(writer, breakdown.Calendar);
            }
            if (breakdown.Contacts != null) {
                callTotalsWriter = CallTotalsWriter.GetOrCreate("BurstLossDuration", "http://schemas.microsoft.com/exchange/services/2006/types");
                callTotalsWriter.WriteXml(writer, breakdown.Contacts);
            }
            // The trailing count is written on every call with no check, after all the metric
            // children, and OtherSize is written under the name TotalAudioQualityCallsSampled.
            ValueWriter.WriteLong(writer, breakdown.OtherSize, "TotalAudioQualityCallsSampled", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
