/*
 * Serializes a GetRemindersRequest into the messages namespace. Common request content comes
 * first, then up to four optional values in a fixed order: BeginTime, EndTime, MaxItems and
 * ReminderType. Each value is written only when its boolean flag on the request is true.
 */
using AlsaVia.Exchange;
using System;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class GetRemindersWriter : ElementWriter<GetRemindersRequest> {
		private ExchangeElement2 baseWriter;
		public GetRemindersWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static GetRemindersWriter Create(string elementName, string xmlNamespace) {
			GetRemindersWriter writer = NamespacedObjectRegistry.FindObject<GetRemindersWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new GetRemindersWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetRemindersRequest request) {
			// With a null ElementName no wrapper is opened, and the matching check at the end
			// skips the close, which keeps the writer's nesting balanced.
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			// The flags decide presence, not the values themselves. A StartDate is written only
			// when IncludeStart is true, and with all four flags false only the common content
			// appears.
			if (request.IncludeStart) {
				ValueWriter.WriteDateTime(xmlWriter, request.StartDate, "BeginTime", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (request.IncludeEnd) {
				ValueWriter.WriteDateTime(xmlWriter, request.EndDate, "EndTime", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (request.IncludeCompleted) {
				ValueWriter.WriteInt(xmlWriter, request.MaxItems, "MaxItems", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (request.IncludeRecurring) {
				ValueWriter.WriteEnum(xmlWriter, (Enum) request.ReminderType, "ReminderType", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
