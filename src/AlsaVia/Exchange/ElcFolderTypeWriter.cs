/*
 * Writes an ElcFolderType folder kind through an XmlWriter as its text, at the writer's current
 * position. The caller must have opened the element or attribute first. The class keeps no state,
 * and the method is static.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
	/// <summary>
	/// Writes an ElcFolderType value as its schema text.
	/// </summary>
	
	internal class ElcFolderTypeWriter {
		public ElcFolderTypeWriter() {}
		/// <summary>
		/// Each case writes a string equal to the member name and then returns. For example,
		/// JunkEmail writes "JunkEmail" and NonIpmRoot writes "NonIpmRoot".
		/// </summary>
		public static void WriteEnumValue(System.Xml.XmlWriter writer, ElcFolderType value) {
			switch (value) {
				// This branch is reached only by a value without a case, such as an integer cast
				// to the enum. It throws ArgumentOutOfRangeException with the value in the
				// message, and writes nothing.
				default:
					throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
				case ElcFolderType.Calendar:
					writer.WriteValue("Calendar");
					return;
				case ElcFolderType.Contacts:
					writer.WriteValue("Contacts");
					return;
				case ElcFolderType.DeletedItems:
					writer.WriteValue("DeletedItems");
					return;
				case ElcFolderType.Drafts:
					writer.WriteValue("Drafts");
					return;
				case ElcFolderType.Inbox:
					writer.WriteValue("Inbox");
					return;
				case ElcFolderType.JunkEmail:
					writer.WriteValue("JunkEmail");
					return;
				case ElcFolderType.Journal:
					writer.WriteValue("Journal");
					return;
				case ElcFolderType.Notes:
					writer.WriteValue("Notes");
					return;
				case ElcFolderType.Outbox:
					writer.WriteValue("Outbox");
					return;
				case ElcFolderType.SentItems:
					writer.WriteValue("SentItems");
					return;
				case ElcFolderType.Tasks:
					writer.WriteValue("Tasks");
					return;
				// All gets no special handling here; it is written as the plain text "All", like
				// any other member.
				case ElcFolderType.All:
					writer.WriteValue("All");
					return;
				case ElcFolderType.ManagedCustomFolder:
					writer.WriteValue("ManagedCustomFolder");
					return;
				case ElcFolderType.RssSubscriptions:
					writer.WriteValue("RssSubscriptions");
					return;
				case ElcFolderType.SyncIssues:
					writer.WriteValue("SyncIssues");
					return;
				case ElcFolderType.ConversationHistory:
					writer.WriteValue("ConversationHistory");
					return;
				case ElcFolderType.Personal:
					writer.WriteValue("Personal");
					return;
				case ElcFolderType.RecoverableItems:
					writer.WriteValue("RecoverableItems");
					return;
				case ElcFolderType.NonIpmRoot:
					writer.WriteValue("NonIpmRoot");
					return;
			}
		}
	}
}
