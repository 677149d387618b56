/*
 * Writes a ClientIntentMeetingInquiryActionType member as fixed text through an XmlWriter, at the
 * writer's current position. The caller must already have opened the element or attribute that
 * holds the value. The class keeps no state, and the method is static.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a ClientIntentMeetingInquiryActionType value as its schema text.
	/// </summary>
	
	internal class ClientIntentMeetingInquiryActionTypeWriter {
		public ClientIntentMeetingInquiryActionTypeWriter() {}
		/// <summary>
		/// Each case writes one string and returns at once. For example, ReviveMeeting writes
		/// "ReviveMeeting".
		/// </summary>
		public static void WriteEnumValue(System.Xml.XmlWriter writer, ClientIntentMeetingInquiryActionType value) {
			switch (value) {
				// This branch is taken only when no case matches, such as an integer cast to the
				// enum that has no named member. It throws before anything is written, so the
				// writer's output is left unchanged.
				default:
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				case ClientIntentMeetingInquiryActionType.SendCancellation:
					writer.WriteValue("SendCancellation");
					return;
				case ClientIntentMeetingInquiryActionType.ReviveMeeting:
					writer.WriteValue("ReviveMeeting");
					return;
				case ClientIntentMeetingInquiryActionType.SendUpdateForMaster:
					writer.WriteValue("SendUpdateForMaster");
					return;
				case ClientIntentMeetingInquiryActionType.MeetingAlreadyExists:
					writer.WriteValue("MeetingAlreadyExists");
					return;
				case ClientIntentMeetingInquiryActionType.ExistingOccurrence:
					writer.WriteValue("ExistingOccurrence");
					return;
				case ClientIntentMeetingInquiryActionType.HasDelegates:
					writer.WriteValue("HasDelegates");
					return;
				case ClientIntentMeetingInquiryActionType.DeletedVersionNotFound:
					writer.WriteValue("DeletedVersionNotFound");
					return;
				case ClientIntentMeetingInquiryActionType.PairedCancellationFound:
					writer.WriteValue("PairedCancellationFound");
					return;
				case ClientIntentMeetingInquiryActionType.FailedToRevive:
					writer.WriteValue("FailedToRevive");
					return;
			}
		}
	}
}
