/*
 * Writes a distinguished folder name to an XmlWriter as a lowercase literal identical to the enum
 * member's name, for a caller that has already opened the receiving element or attribute. One
 * switch covers forty-one cases. A value matching none of them throws ArgumentOutOfRangeException,
 * and in that case nothing is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
	internal class DistinguishedFolderIdNameWriter
	{
		/// <summary>
		/// Only text is written, with no start or end tag. A null writer with a valid value throws
		/// NullReferenceException at the WriteValue call, while an invalid value throws first
		/// without touching the writer.
		/// </summary>
		public static void WriteDistinguishedFolderIdName(XmlWriter writer, DistinguishedFolderIdNameType value)
		{
			DistinguishedFolderIdNameType distinguishedFolderIdNameType = value;
			switch (distinguishedFolderIdNameType)
			{
			// Each case writes the member name unchanged, all lowercase with no separators; for
			// example, sentitems writes sentitems, not SentItems.
			case DistinguishedFolderIdNameType.calendar:
				writer.WriteValue("calendar");
				return;
			case DistinguishedFolderIdNameType.contacts:
				writer.WriteValue("contacts");
				return;
			case DistinguishedFolderIdNameType.deleteditems:
				writer.WriteValue("deleteditems");
				return;
			case DistinguishedFolderIdNameType.drafts:
				writer.WriteValue("drafts");
				return;
			case DistinguishedFolderIdNameType.inbox:
				writer.WriteValue("inbox");
				return;
			case DistinguishedFolderIdNameType.journal:
				writer.WriteValue("journal");
				return;
			case DistinguishedFolderIdNameType.notes:
				writer.WriteValue("notes");
				return;
			case DistinguishedFolderIdNameType.outbox:
				writer.WriteValue("outbox");
				return;
			case DistinguishedFolderIdNameType.sentitems:
				writer.WriteValue("sentitems");
				return;
			case DistinguishedFolderIdNameType.tasks:
				writer.WriteValue("tasks");
				return;
			case DistinguishedFolderIdNameType.msgfolderroot:
				writer.WriteValue("msgfolderroot");
				return;
			case DistinguishedFolderIdNameType.publicfoldersroot:
				writer.WriteValue("publicfoldersroot");
				return;
			// Matching is on the enum value, never on text, so root and msgfolderroot cannot be
			// confused even though one name ends with the other.
			case DistinguishedFolderIdNameType.root:
				writer.WriteValue("root");
				return;
			case DistinguishedFolderIdNameType.junkemail:
				writer.WriteValue("junkemail");
				return;
			case DistinguishedFolderIdNameType.searchfolders:
				writer.WriteValue("searchfolders");
				return;
			case DistinguishedFolderIdNameType.voicemail:
				writer.WriteValue("voicemail");
				return;
			// The four recoverableitems cases share a prefix but are separate values, each with
			// its own literal.
			case DistinguishedFolderIdNameType.recoverableitemsroot:
				writer.WriteValue("recoverableitemsroot");
				return;
			case DistinguishedFolderIdNameType.recoverableitemsdeletions:
				writer.WriteValue("recoverableitemsdeletions");
				return;
			case DistinguishedFolderIdNameType.recoverableitemsversions:
				writer.WriteValue("recoverableitemsversions");
				return;
			case DistinguishedFolderIdNameType.recoverableitemspurges:
				writer.WriteValue("recoverableitemspurges");
				return;
			// The archive cases repeat mailbox names with an archive prefix, such as
			// archivedeleteditems beside deleteditems. Each keeps its own literal, so editing one
			// does not change the other.
			case DistinguishedFolderIdNameType.archiveroot:
				writer.WriteValue("archiveroot");
				return;
			case DistinguishedFolderIdNameType.archivemsgfolderroot:
				writer.WriteValue("archivemsgfolderroot");
				return;
			case DistinguishedFolderIdNameType.archivedeleteditems:
				writer.WriteValue("archivedeleteditems");
				return;
			case DistinguishedFolderIdNameType.archiverecoverableitemsroot:
				writer.WriteValue("archiverecoverableitemsroot");
				return;
			case DistinguishedFolderIdNameType.archiverecoverableitemsdeletions:
				writer.WriteValue("archiverecoverableitemsdeletions");
				return;
			case DistinguishedFolderIdNameType.archiverecoverableitemsversions:
				writer.WriteValue("archiverecoverableitemsversions");
				return;
			case DistinguishedFolderIdNameType.archiverecoverableitemspurges:
				writer.WriteValue("archiverecoverableitemspurges");
				return;
			// The text comes from these literals, not from calling ToString on the enum, so a
			// renamed member keeps writing its old string until the literal here is changed as
			// well.
			case DistinguishedFolderIdNameType.syncissues:
				writer.WriteValue("syncissues");
				return;
			case DistinguishedFolderIdNameType.conflicts:
				writer.WriteValue("conflicts");
				return;
			case DistinguishedFolderIdNameType.localfailures:
				writer.WriteValue("localfailures");
				return;
			case DistinguishedFolderIdNameType.serverfailures:
				writer.WriteValue("serverfailures");
				return;
			case DistinguishedFolderIdNameType.recipientcache:
				writer.WriteValue("recipientcache");
				return;
			case DistinguishedFolderIdNameType.quickcontacts:
				writer.WriteValue("quickcontacts");
				return;
			case DistinguishedFolderIdNameType.conversationhistory:
				writer.WriteValue("conversationhistory");
				return;
			case DistinguishedFolderIdNameType.adminauditlogs:
				writer.WriteValue("adminauditlogs");
				return;
			case DistinguishedFolderIdNameType.todosearch:
				writer.WriteValue("todosearch");
				return;
			case DistinguishedFolderIdNameType.mycontacts:
				writer.WriteValue("mycontacts");
				return;
			case DistinguishedFolderIdNameType.directory:
				writer.WriteValue("directory");
				return;
			case DistinguishedFolderIdNameType.imcontactlist:
				writer.WriteValue("imcontactlist");
				return;
			case DistinguishedFolderIdNameType.peopleconnect:
				writer.WriteValue("peopleconnect");
				return;
			// favorites is the last accepted value; a member added to the enum without a new case
			// here falls through to the throw below.
			case DistinguishedFolderIdNameType.favorites:
				writer.WriteValue("favorites");
				return;
			default:
				// The exception names the parameter value and embeds the rejected value in its
				// message through string.Format.
				throw new System.ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
			}
		}
	}
}
