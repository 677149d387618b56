/*
 * Serializes a GetServiceConfigurationRequest in four parts: common request content, an optional
 * ActingAs mailbox, an optional RequestedConfiguration list of ConfigurationName enum values, and
 * an optional ConfigurationRequestDetails element produced by EmptyPayloadSerializer2 from
 * ConfigurationFilter. Each optional part is skipped when its source is null.
 */
using AlsaVia.Exchange;
using System;
using System.Xml;
using AlsaVia.Mime;

namespace AlsaVia.Exchange {
	internal class ServiceConfigurationWriter : ElementWriter<GetServiceConfigurationRequest> {
		private ExchangeElement2 baseWriter;
		private MailboxSerializer mailboxSerializer;
		private EmptyPayloadSerializer2 detailsSerializer;
		public ServiceConfigurationWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			baseWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

		public static ServiceConfigurationWriter Create(string elementName, string xmlNamespace) {
			ServiceConfigurationWriter writer = NamespacedObjectRegistry.FindObject<ServiceConfigurationWriter>(xmlNamespace + "/" + elementName);
			if (writer == null) {
				writer = new ServiceConfigurationWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(writer);
			}
			return writer;
		}

		public override void WriteContent(XmlWriter xmlWriter, GetServiceConfigurationRequest request) {
			if (ElementName != null) {
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
			}
			baseWriter.WriteElement(xmlWriter, request);
			if (request.Mailbox != null) {
				mailboxSerializer = MailboxSerializer.GetOrCreate("ActingAs", "http://schemas.microsoft.com/exchange/services/2006/messages");
				mailboxSerializer.WriteXml(xmlWriter, request.Mailbox);
			}
			// A null ConfigurationTypes leaves out RequestedConfiguration, while an empty
			// collection writes it with no children.
			if (request.ConfigurationTypes != null) {
				xmlWriter.WriteStartElement("m", "RequestedConfiguration", "http://schemas.microsoft.com/exchange/services/2006/messages");
				foreach (ServiceConfigurationType configurationType in request.ConfigurationTypes) {
					// Each value is boxed to Enum so that the general WriteEnum helper can write
					// it as a ConfigurationName element. For three types, the list holds three
					// ConfigurationName children in collection order, with duplicates kept.
					ValueWriter.WriteEnum(xmlWriter, (Enum) configurationType, "ConfigurationName", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
				}
				xmlWriter.WriteEndElement();
			}
			// The details element and the list are independent, so either, both or neither may be
			// present.
			if (request.ConfigurationFilter != null) {
				detailsSerializer = EmptyPayloadSerializer2.GetOrCreate("ConfigurationRequestDetails", "http://schemas.microsoft.com/exchange/services/2006/messages");
				detailsSerializer.WriteXml(xmlWriter, request.ConfigurationFilter);
			}
			if (ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
