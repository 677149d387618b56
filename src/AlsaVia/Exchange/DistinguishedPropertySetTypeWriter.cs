/*
 * Writes a DistinguishedPropertySetType member through an XmlWriter as its text, at the writer's
 * current position. The class keeps no state.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a DistinguishedPropertySetType value as its schema text.
	/// </summary>
	
	internal class DistinguishedPropertySetTypeWriter {
		public DistinguishedPropertySetTypeWriter() {}
		/// <summary>
		/// For every member, the text written is the same as the member name, so Task writes
		/// "Task". If a member is renamed, its string here must be changed separately, or the
		/// output stays the old text.
		/// </summary>
		public static void WriteEnumValue(System.Xml.XmlWriter writer, DistinguishedPropertySetType value) {
			switch (value) {
				// An unmatched value throws before any output, so the writer is left unchanged.
				default:
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				case DistinguishedPropertySetType.Meeting:
					writer.WriteValue("Meeting");
					return;
				case DistinguishedPropertySetType.Appointment:
					writer.WriteValue("Appointment");
					return;
				case DistinguishedPropertySetType.Common:
					writer.WriteValue("Common");
					return;
				case DistinguishedPropertySetType.PublicStrings:
					writer.WriteValue("PublicStrings");
					return;
				case DistinguishedPropertySetType.Address:
					writer.WriteValue("Address");
					return;
				case DistinguishedPropertySetType.InternetHeaders:
					writer.WriteValue("InternetHeaders");
					return;
				case DistinguishedPropertySetType.CalendarAssistant:
					writer.WriteValue("CalendarAssistant");
					return;
				case DistinguishedPropertySetType.UnifiedMessaging:
					writer.WriteValue("UnifiedMessaging");
					return;
				case DistinguishedPropertySetType.Task:
					writer.WriteValue("Task");
					return;
				case DistinguishedPropertySetType.Sharing:
					writer.WriteValue("Sharing");
					return;
			}
		}
	}
}
