using System;
using System.Text;
using System.Xml;

namespace AlsaVia.Exchange
{
	/// <summary>
	/// Wire text of enum values for the enum writers and parsers that the readers and writers of
	/// 005 call but no file declares.
	/// </summary>
	internal static class EnumText
	{
		// Values whose wire text is their name.
		internal static void Write(XmlWriter writer, Enum value)
		{
			writer.WriteValue(value.ToString());
		}

		// The value whose text, as the enum's writer writes it, is the given text.
		internal static T Parse<T>(string value, Action<XmlWriter, T> write) where T : struct, Enum
		{
			foreach (T candidate in Enum.GetValues<T>())
			{
				StringBuilder text = new StringBuilder();
				using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
					write(writer, candidate);
				if (text.ToString() == value)
					return candidate;
			}
			throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type '{1}'.", value, typeof(T).Name));
		}
	}

	internal static class MailTipTypeWriter { public static void WriteMailTipTypes(XmlWriter writer, MailTipTypes value) { EnumText.Write(writer, value); } }
	internal static class ClientAccessTokenTypeWriter { public static void WriteClientAccessTokenType(XmlWriter writer, ClientAccessTokenTypeType value) { EnumText.Write(writer, value); } }
	internal static class FederatedDirectoryGroupTypeWriter { public static void WriteFederatedDirectoryGroupType(XmlWriter writer, FederatedDirectoryGroupTypeType value) { EnumText.Write(writer, value); } }
	internal static class OofStateWriter { public static void WriteOofState(XmlWriter writer, OofState value) { EnumText.Write(writer, value); } }
	internal static class ExternalAudienceWriter { public static void WriteExternalAudience(XmlWriter writer, ExternalAudience value) { EnumText.Write(writer, value); } }
	internal static class SuggestionQualityWriter { public static void WriteSuggestionQuality(XmlWriter writer, SuggestionQuality value) { EnumText.Write(writer, value); } }
	internal static class FreeBusyViewTypeWriter { public static void WriteFreeBusyViewType(XmlWriter writer, FreeBusyViewType value) { EnumText.Write(writer, value); } }
	internal static class ResponseMessageChoiceWriter { public static void WriteResponseMessageChoice(XmlWriter writer, ItemsChoiceType4 value) { EnumText.Write(writer, value); } }
	internal static class SetClientExtensionActionIdWriter { public static void WriteSetClientExtensionActionId(XmlWriter writer, SetClientExtensionActionIdType value) { EnumText.Write(writer, value); } }
	internal static class PreviewItemBaseShapeWriter { public static void WritePreviewItemBaseShape(XmlWriter writer, PreviewItemBaseShapeType value) { EnumText.Write(writer, value); } }
	internal static class ReminderActionWriter { public static void WriteReminderAction(XmlWriter writer, ReminderActionType value) { EnumText.Write(writer, value); } }
	internal static class MeetingAttendeeWriter { public static void WriteMeetingAttendee(XmlWriter writer, MeetingAttendeeType value) { EnumText.Write(writer, value); } }
	internal static class NotificationEventWriter { public static void WriteNotificationEvent(XmlWriter writer, NotificationEventTypeType value) { EnumText.Write(writer, value); } }
	internal static class BodyTypeResponseWriter { public static void WriteBodyTypeResponse(XmlWriter writer, BodyTypeResponseType value) { EnumText.Write(writer, value); } }
	internal static class ModernGroupTypeWriter { public static void WriteModernGroupType(XmlWriter writer, ModernGroupTypeType value) { EnumText.Write(writer, value); } }
	internal static class DefaultShapeNamesWriter { public static void WriteDefaultShapeNames(XmlWriter writer, DefaultShapeNamesType value) { EnumText.Write(writer, value); } }
	internal static class ConversationActionTypeWriter { public static void WriteConversationActionType(XmlWriter writer, ConversationActionTypeType value) { EnumText.Write(writer, value); } }
	internal static class DisposalWriter { public static void WriteDisposal(XmlWriter writer, DisposalType value) { EnumText.Write(writer, value); } }
	internal static class RetentionWriter { public static void WriteRetention(XmlWriter writer, RetentionType value) { EnumText.Write(writer, value); } }
	internal static class SortDirectionWriter { public static void WriteSortDirection(XmlWriter writer, SortDirectionType value) { EnumText.Write(writer, value); } }
	internal static class AggregateWriter { public static void WriteAggregate(XmlWriter writer, AggregateType value) { EnumText.Write(writer, value); } }
	internal static class StandardGroupByWriter { public static void WriteStandardGroupBy(XmlWriter writer, StandardGroupByType value) { EnumText.Write(writer, value); } }
	internal static class IndexBasePointWriter { public static void WriteIndexBasePoint(XmlWriter writer, IndexBasePointType value) { EnumText.Write(writer, value); } }
	internal static class CreateActionWriter { public static void WriteCreateAction(XmlWriter writer, CreateActionType value) { EnumText.Write(writer, value); } }

	internal static class RetentionActionEnumParser { public static RetentionActionType Parse(string value) { return EnumText.Parse<RetentionActionType>(value, RetentionActionTypeWriter.WriteEnumValue); } }
	internal static class DistinguishedPropertySetEnumParser { public static ElcFolderType Parse(string value) { return EnumText.Parse<ElcFolderType>(value, ElcFolderTypeWriter.WriteEnumValue); } }
	internal static class DistinguishedPropertySetParser { public static DistinguishedPropertySetType Parse(string value) { return EnumText.Parse<DistinguishedPropertySetType>(value, DistinguishedPropertySetTypeWriter.WriteEnumValue); } }
	internal static class MapiPropertyTypeParser { public static MapiPropertyTypeType Parse(string value) { return EnumText.Parse<MapiPropertyTypeType>(value, MapiPropertyTypeTypeWriter.WriteEnumValue); } }
	internal static class DictionaryUriParser { public static DictionaryURIType ParseDictionaryUri(string value) { return EnumText.Parse<DictionaryURIType>(value, DictionaryURITypeWriter.WriteEnumValue); } }
	internal static class ExceptionPropertyUriParser { public static ExceptionPropertyURIType Parse(string value) { return EnumText.Parse<ExceptionPropertyURIType>(value, ExceptionPropertyURITypeWriter.WriteEnumValue); } }
	internal static class ResponseClassParser { public static ResponseClassType ParseResponseClass(string value) { return EnumText.Parse<ResponseClassType>(value, ResponseClassTypeWriter.WriteEnumValue); } }
	internal static class MeetingInquiryActionParser { public static ClientIntentMeetingInquiryActionType ParseActionType(string value) { return EnumText.Parse<ClientIntentMeetingInquiryActionType>(value, ClientIntentMeetingInquiryActionTypeWriter.WriteEnumValue); } }
	internal static class TranscriptionSettingParser { public static UMMailboxTranscriptionEnabledSetting ParseTranscriptionSetting(string value) { return EnumText.Parse<UMMailboxTranscriptionEnabledSetting>(value, UMMailboxTranscriptionEnabledSettingWriter.WriteEnumValue); } }
}
