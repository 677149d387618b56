/*
 * Writes a SyncFolderHierarchyRequest as XML. After an optional wrapper and the shared request
 * content, it writes TimeZone from SyncState, MailboxDataArray from FolderShape,
 * FreeBusyViewOptions from SyncScope and SuggestionsViewOptions from Paging, in that order. Three
 * of these four parts are written only when the property holds exactly the expected type. A null,
 * a subclass or any other type silently drops that element. GetOrCreate supplies one registered
 * instance per namespace and element name.
 */
using System;
using System.Xml;
using AlsaVia.Exchange;

namespace AlsaVia.Exchange
{
	/// <summary>
	///  GetUserAvailabilityRequestType
	/// </summary>
	internal class GetUserAvailabilityRequestWriter : ElementWriter<SyncFolderHierarchyRequest> 
	{
		ExchangeElement2 requestWriter;
		TimeZoneSerializer timeZoneSerializer;
		MeetingAttendeeSerializer mailboxDataSerializer;
		FreeBusySettingsSerializer freeBusySerializer;
		SuggestionSettingsSerializer suggestionsSerializer;

		public GetUserAvailabilityRequestWriter(string elementName, string xmlNamespace) : base(elementName, xmlNamespace) {
			requestWriter = ExchangeElement2.GetOrCreate(null, xmlNamespace);
		}

public static GetUserAvailabilityRequestWriter GetOrCreate(string elementName, string xmlNamespace) {
    GetUserAvailabilityRequestWriter safeActivator = NamespacedObjectRegistry.FindObject<GetUserAvailabilityRequestWriter>(xmlNamespace + "/" + elementName);
    if (null == safeActivator) {
        safeActivator = new GetUserAvailabilityRequestWriter(elementName, xmlNamespace);
        NamespacedObjectRegistry.RegisterObject(safeActivator);
    }
    return safeActivator;
}

		public override void WriteXml(XmlWriter xmlWriter, SyncFolderHierarchyRequest getUserAvailabilityRequestTypeObject) {
            if (ElementName != null) {
                xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName,
                                            XmlNamespace);
            }
            requestWriter.WriteElement(xmlWriter, getUserAvailabilityRequestTypeObject);
            // This is an exact type match: SyncState must be a TimeZoneRules itself, not a derived
            // type, for TimeZone to be written. The check also guarantees the cast succeeds.
            if ((null != getUserAvailabilityRequestTypeObject.SyncState) && (getUserAvailabilityRequestTypeObject.SyncState.GetType() == typeof(TimeZoneRules))) {
                timeZoneSerializer = TimeZoneSerializer.GetOrCreate("TimeZone", "http://schemas.microsoft.com/exchange/services/2006/types");
                timeZoneSerializer.WriteXml(xmlWriter, (TimeZoneRules)getUserAvailabilityRequestTypeObject.SyncState);
            }
            // A null FolderShape skips MailboxDataArray, and an empty one writes the element with
            // no children. Each MeetingAttendee is handed to a serializer fetched with an empty
            // element name.
            if (null != getUserAvailabilityRequestTypeObject.FolderShape) {
                xmlWriter.WriteStartElement("m", "MailboxDataArray",
                                            "http://schemas.microsoft.com/exchange/services/2006/messages");
                foreach (MeetingAttendee array in getUserAvailabilityRequestTypeObject.FolderShape) {
                    mailboxDataSerializer = MeetingAttendeeSerializer.GetOrCreate("", "http://schemas.microsoft.com/exchange/services/2006/types");
                    mailboxDataSerializer.WriteXml(xmlWriter, array);
                }
                xmlWriter.WriteEndElement();
            }
            // This uses the same exact-type gate as TimeZone. Only a FreeBusyQuery instance in
            // SyncScope yields FreeBusyViewOptions.
            if ((null != getUserAvailabilityRequestTypeObject.SyncScope) && (getUserAvailabilityRequestTypeObject.SyncScope.GetType() == typeof(FreeBusyQuery))) {
                freeBusySerializer = FreeBusySettingsSerializer.GetOrCreate("FreeBusyViewOptions", "http://schemas.microsoft.com/exchange/services/2006/types");
                freeBusySerializer.WriteXml(xmlWriter, (FreeBusyQuery)getUserAvailabilityRequestTypeObject.SyncScope);
            }
            // Only an exact SuggestionOptions in Paging produces SuggestionsViewOptions, which is
            // the last child written before the wrapper closes.
            if ((null != getUserAvailabilityRequestTypeObject.Paging) && (getUserAvailabilityRequestTypeObject.Paging.GetType() == typeof(SuggestionOptions))) {
                suggestionsSerializer = SuggestionSettingsSerializer.GetOrCreate("SuggestionsViewOptions", "http://schemas.microsoft.com/exchange/services/2006/types");
                suggestionsSerializer.WriteXml(xmlWriter, (SuggestionOptions)getUserAvailabilityRequestTypeObject.Paging);
            }

            if (ElementName != null) {
                xmlWriter.WriteEndElement();
            }
        }
    }
}
