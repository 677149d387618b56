/*
 * Writes a VoiceMailResponse as shared response content followed by six values in the messages
 * namespace. IsEnabled becomes IsOOF, TranscriptionSetting becomes
 * IsTranscriptionEnabledInMailboxConfig, IsLocked becomes IsMailboxQuotaExceeded, AudioData
 * becomes Greeting, Greeting becomes GreetingName, and IsDefault becomes TaskTimedOut.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
	class MailboxSettingsWriter : ElementWriter<VoiceMailResponse> {
        ResponseMessageSerializer2 responseSerializer;
		public MailboxSettingsWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
            // The serializer is unwrapped, so its content is emitted inside this element ahead of
            // the six values.
            responseSerializer = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		public static MailboxSettingsWriter GetOrCreate(string elementName, string xmlNamespace) {
			MailboxSettingsWriter instance = NamespacedObjectRegistry.FindObject<MailboxSettingsWriter>(xmlNamespace + '/' + elementName);
			if (instance == null) {
				instance = new MailboxSettingsWriter(elementName, xmlNamespace);
				NamespacedObjectRegistry.RegisterObject(instance);
			}
			return instance;
		}
		public override void WriteXml(XmlWriter writer, VoiceMailResponse response) {
            if (ElementName != null) {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
            }
            // Common content goes first. The six values follow on every call, in this order and
            // without null checks.
            responseSerializer.WriteContent(writer, response);
            ValueWriter.WriteBool(writer, response.IsEnabled, "IsOOF", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // The enum is boxed to Enum for ValueWriter.WriteEnum.
            ValueWriter.WriteEnum(writer, (Enum)response.TranscriptionSetting, "IsTranscriptionEnabledInMailboxConfig", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            ValueWriter.WriteBool(writer, response.IsLocked, "IsMailboxQuotaExceeded", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            // The AudioData bytes go out under Greeting, and the Greeting string follows under
            // GreetingName. Reordering these two lines would swap the element order.
            ValueWriter.WriteBytes(writer, response.AudioData, "Greeting", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            ValueWriter.WriteString(writer, response.Greeting, "GreetingName", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            ValueWriter.WriteBool(writer, response.IsDefault, "TaskTimedOut", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
            if (ElementName != null) {
                writer.WriteEndElement();
            }
		}
	}
}
