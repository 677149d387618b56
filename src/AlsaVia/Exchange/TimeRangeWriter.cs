/*
 * Writes a FreeBusyEntry as up to four values in the types namespace, each guarded by its own
 * flag. ItemRangesWriter calls it once per entry under the name Range.
 */
using System.Xml;
namespace AlsaVia.Exchange {
	class TimeRangeWriter : ElementWriter<FreeBusyEntry> {
		public TimeRangeWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
		}
		public static TimeRangeWriter GetOrCreate(string elementName, string xmlNamespace) {
			TimeRangeWriter instance = NamespacedObjectRegistry.FindObject<TimeRangeWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new TimeRangeWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, FreeBusyEntry entry) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Start is written only when IsStartSet is true, so an unset start leaves no element
            // rather than a default date.
            if (entry.IsStartSet) {
                ValueWriter.WriteDateTime(writer, entry.Start, "Start", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // End follows Start under the same rule, guarded by IsEndSet.
            if (entry.IsEndSet) {
                ValueWriter.WriteDateTime(writer, entry.End, "End", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // Status is written as an int under Count, and only when IsTentative is true.
            if (entry.IsTentative) {
                ValueWriter.WriteInt(writer, entry.Status, "Count", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            // IsBusy is written under CompareOriginalStartTime, and only when IsOutOfOffice is
            // true. An entry with all four flags false produces an empty Range element.
            if (entry.IsOutOfOffice) {
                ValueWriter.WriteBool(writer, entry.IsBusy, "CompareOriginalStartTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
            }
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
