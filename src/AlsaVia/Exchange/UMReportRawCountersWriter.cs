/*
 * Writes a StorageUsageEntry as nine long counters, a date, and an optional nested
 * AudioMetricsAverages element. TotalSize, ItemCount, DeletedCount, ArchiveSize, RecoverableSize,
 * QuotaLimit, WarningLimit, SendLimit and ReceiveLimit are written as AutoAttendantCalls through
 * TotalCalls. LastUpdated becomes Date. Breakdown is handed to AudioMetricsAveragesWriter.
 * UMReportRawCountersCollectionWriter calls this class once per entry.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class UMReportRawCountersWriter : ElementWriter<StorageUsageEntry> {
        /// <summary>
        /// Set only when Breakdown is non-null, and overwritten by the registry lookup each time.
        /// </summary>
        AudioMetricsAveragesWriter audioMetricsWriter;
		public UMReportRawCountersWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
		}
		public static UMReportRawCountersWriter GetOrCreate(string elementName, string xmlNamespace) {
			UMReportRawCountersWriter instance = NamespacedObjectRegistry.FindObject<UMReportRawCountersWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new UMReportRawCountersWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, StorageUsageEntry entry) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // The nine counters are written on every call, in this order, with no checks.
            ValueWriter.WriteLong(writer, entry.TotalSize, "AutoAttendantCalls", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteLong(writer, entry.ItemCount, "FailedCalls", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteLong(writer, entry.DeletedCount, "FaxCalls", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteLong(writer, entry.ArchiveSize, "MissedCalls", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteLong(writer, entry.RecoverableSize, "OtherCalls", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteLong(writer, entry.QuotaLimit, "OutboundCalls", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteLong(writer, entry.WarningLimit, "SubscriberAccessCalls", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // SendLimit goes under VoiceMailCalls and ReceiveLimit under TotalCalls; each name
            // comes from this line, not from the property.
            ValueWriter.WriteLong(writer, entry.SendLimit, "VoiceMailCalls", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteLong(writer, entry.ReceiveLimit, "TotalCalls", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // LastUpdated is always written under Date, after the counters and before the
            // averages.
            ValueWriter.WriteDateTime(writer, entry.LastUpdated, "Date", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // A null Breakdown omits AudioMetricsAverages, so the entry ends with Date.
            if (entry.Breakdown != null) {
                audioMetricsWriter = AudioMetricsAveragesWriter.GetOrCreate("AudioMetricsAverages", "http://schemas.microsoft.com/exchange/services/2006/types");
                audioMetricsWriter.WriteXml(writer, entry.Breakdown);
            }
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
