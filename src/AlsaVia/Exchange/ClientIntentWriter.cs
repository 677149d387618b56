/*
 * Serializes a MeetingInquiry as an optional wrapper holding an ItemId child, three scalar values
 * and one conditional enum value. ItemClientIntentWriter uses it under the name ClientIntent.
 * Organizer is delegated to ItemIdWriter, and the rest go through ValueWriter with fixed names in
 * the types namespace.
 */
using System;
using System.Xml;
namespace AlsaVia.Exchange {
	class ClientIntentWriter : ElementWriter<MeetingInquiry> {
        ItemIdWriter itemIdWriter;
		public ClientIntentWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
		}
		public static ClientIntentWriter GetOrCreate(string elementName, string xmlNamespace) {
			ClientIntentWriter instance = NamespacedObjectRegistry.FindObject<ClientIntentWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new ClientIntentWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, MeetingInquiry inquiry) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // When Organizer is null, no ItemId element is written.
            if (inquiry.Organizer != null) {
                itemIdWriter = ItemIdWriter.GetOrCreate("ItemId", "http://schemas.microsoft.com/exchange/services/2006/types");
                itemIdWriter.WriteXml(writer, inquiry.Organizer);
            }
            // StartOffset, EndOffset and IsAllDay are written on every call, under Intent,
            // ItemVersion and WouldRepair, in that order.
            ValueWriter.WriteInt(writer, inquiry.StartOffset, "Intent", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteInt(writer, inquiry.EndOffset, "ItemVersion", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteBool(writer, inquiry.IsAllDay, "WouldRepair", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            if (inquiry.IsCancelled) {
                // PredictedAction is written only when IsCancelled is true; otherwise ActionType
                // does not appear at all. The cast boxes the enum for ValueWriter.WriteEnum.
                ValueWriter.WriteEnum(writer, (Enum)inquiry.ActionType, "PredictedAction", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
