/*
 * Converts a folder name to a DistinguishedFolderIdNameType member through one static switch whose
 * labels and member names are spelled identically in all-lowercase. Matching is ordinal and
 * case-sensitive, so input must already be lowercase: "Inbox" or "INBOX" throws. The class holds
 * no fields, so the method needs no setup. The only outcomes are a matching member or an
 * InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to DistinguishedFolderIdNameType enums
    internal class DistinguishedFolderIdNameParser
    {
        public DistinguishedFolderIdNameParser() { }

        /// <summary>
        /// Takes the raw string as is, with no trimming or lowercasing, so callers that receive
        /// mixed-case or padded text must normalise it before calling.
        /// </summary>
        public static DistinguishedFolderIdNameType ParseDistinguishedFolderIdName(string value)
        {
            // C# rejects duplicate case labels at compile time, so adding a name that already
            // exists fails the build instead of shadowing the earlier case. The order of the
            // labels has no effect on the result.
            switch (value)
            {
                // Compound names are single words with no separators: "sentitems" returns
                // sentitems, while "sent items" or "sent_items" throws.
                case "calendar":
                    return DistinguishedFolderIdNameType.calendar;
                case "contacts":
                    return DistinguishedFolderIdNameType.contacts;
                case "deleteditems":
                    return DistinguishedFolderIdNameType.deleteditems;
                case "drafts":
                    return DistinguishedFolderIdNameType.drafts;
                case "inbox":
                    return DistinguishedFolderIdNameType.inbox;
                case "journal":
                    return DistinguishedFolderIdNameType.journal;
                case "notes":
                    return DistinguishedFolderIdNameType.notes;
                case "outbox":
                    return DistinguishedFolderIdNameType.outbox;
                case "sentitems":
                    return DistinguishedFolderIdNameType.sentitems;
                case "tasks":
                    return DistinguishedFolderIdNameType.tasks;
                // "root", "msgfolderroot" and "publicfoldersroot" are separate labels. A string
                // only matches the one it equals in full, so "root" never matches the longer names
                // that contain it.
                case "msgfolderroot":
                    return DistinguishedFolderIdNameType.msgfolderroot;
                case "publicfoldersroot":
                    return DistinguishedFolderIdNameType.publicfoldersroot;
                case "root":
                    return DistinguishedFolderIdNameType.root;
                case "junkemail":
                    return DistinguishedFolderIdNameType.junkemail;
                case "searchfolders":
                    return DistinguishedFolderIdNameType.searchfolders;
                case "voicemail":
                    return DistinguishedFolderIdNameType.voicemail;
                // The recoverable-items names share a prefix, but each must be given in full;
                // "recoverableitems" alone matches no case.
                case "recoverableitemsroot":
                    return DistinguishedFolderIdNameType.recoverableitemsroot;
                case "recoverableitemsdeletions":
                    return DistinguishedFolderIdNameType.recoverableitemsdeletions;
                case "recoverableitemsversions":
                    return DistinguishedFolderIdNameType.recoverableitemsversions;
                case "recoverableitemspurges":
                    return DistinguishedFolderIdNameType.recoverableitemspurges;
                // Each archive name is a listed name with an "archive" prefix and maps to its own
                // member, so "archivedeleteditems" and "deleteditems" are never interchangeable
                // here.
                case "archiveroot":
                    return DistinguishedFolderIdNameType.archiveroot;
                case "archivemsgfolderroot":
                    return DistinguishedFolderIdNameType.archivemsgfolderroot;
                case "archivedeleteditems":
                    return DistinguishedFolderIdNameType.archivedeleteditems;
                case "archiverecoverableitemsroot":
                    return DistinguishedFolderIdNameType.archiverecoverableitemsroot;
                case "archiverecoverableitemsdeletions":
                    return DistinguishedFolderIdNameType.archiverecoverableitemsdeletions;
                case "archiverecoverableitemsversions":
                    return DistinguishedFolderIdNameType.archiverecoverableitemsversions;
                case "archiverecoverableitemspurges":
                    return DistinguishedFolderIdNameType.archiverecoverableitemspurges;
                case "syncissues":
                    return DistinguishedFolderIdNameType.syncissues;
                case "conflicts":
                    return DistinguishedFolderIdNameType.conflicts;
                case "localfailures":
                    return DistinguishedFolderIdNameType.localfailures;
                case "serverfailures":
                    return DistinguishedFolderIdNameType.serverfailures;
                case "recipientcache":
                    return DistinguishedFolderIdNameType.recipientcache;
                case "quickcontacts":
                    return DistinguishedFolderIdNameType.quickcontacts;
                case "conversationhistory":
                    return DistinguishedFolderIdNameType.conversationhistory;
                case "adminauditlogs":
                    return DistinguishedFolderIdNameType.adminauditlogs;
                case "todosearch":
                    return DistinguishedFolderIdNameType.todosearch;
                case "mycontacts":
                    return DistinguishedFolderIdNameType.mycontacts;
                case "directory":
                    return DistinguishedFolderIdNameType.directory;
                case "imcontactlist":
                    return DistinguishedFolderIdNameType.imcontactlist;
                case "peopleconnect":
                    return DistinguishedFolderIdNameType.peopleconnect;
                case "favorites":
                    return DistinguishedFolderIdNameType.favorites;
                default:
                    // Null, empty and unlisted names all end here. The message quotes the input,
                    // with null shown as empty quotes.
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'DistinguishedFolderIdNameType'.", value));
            }
        }
    }
}
