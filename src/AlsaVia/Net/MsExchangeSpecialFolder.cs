/*
 * Names eleven well-known folders, starting with Root as zero.
 */
namespace AlsaVia.Net;


public enum MsExchangeSpecialFolder
{
	Root,
	Inbox,
	Drafts,
	Calendar,
	Tasks,
	Contacts,
	DeletedItems,
	JunkEmail,
	Outbox,
	SentItems,
	PublicFolders
}
