/*
 * Writes a RetentionActionType member through an XmlWriter as its text, at the writer's current
 * position. The class keeps no state.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes a RetentionActionType value as its schema text.
	/// </summary>
	
	internal class RetentionActionTypeWriter {
		public RetentionActionTypeWriter() {}
		/// <summary>
		/// Each case writes a string equal to the member name. For example, MoveToArchive writes
		/// "MoveToArchive".
		/// </summary>
		public static void WriteEnumValue(System.Xml.XmlWriter writer, RetentionActionType value) {
			switch (value) {
				// A value with no case, such as an integer cast to the enum, throws
				// ArgumentOutOfRangeException before any output.
				default:
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				case RetentionActionType.None:
					writer.WriteValue("None");
					return;
				case RetentionActionType.MoveToDeletedItems:
					writer.WriteValue("MoveToDeletedItems");
					return;
				case RetentionActionType.MoveToFolder:
					writer.WriteValue("MoveToFolder");
					return;
				case RetentionActionType.DeleteAndAllowRecovery:
					writer.WriteValue("DeleteAndAllowRecovery");
					return;
				case RetentionActionType.PermanentlyDelete:
					writer.WriteValue("PermanentlyDelete");
					return;
				case RetentionActionType.MarkAsPastRetentionLimit:
					writer.WriteValue("MarkAsPastRetentionLimit");
					return;
				case RetentionActionType.MoveToArchive:
					writer.WriteValue("MoveToArchive");
					return;
			}
		}
	}
}
