/*
 * Holds what the client knows about one mailbox: its name, hierarchy delimiter, LIST attributes,
 * special-use role, message counters, validity and next uid, and flag sets. FromListResponse
 * builds a folder from a LIST reply and FromResponse from a STATUS reply. An existing folder can
 * also be updated in place through ParseHelper, ParseFlags and ParseStatusResponse. The public
 * properties derive their answers from these fields, clamping counts against the total. They
 * refuse the delimiter and the flag sets when the folder was not created in the way that fills
 * them.
 */
using System;
using System.Linq;
using System.Globalization;
using System.ComponentModel;

namespace AlsaVia.Net
{
    public class ImapFolder
    {
        [Flags]
        enum FolderFlags
        {
            None            = 0x00,
            NoInferiors     = 0x01,
            NoSelect        = 0x02,
            Marked          = 0x04,
            Unmarked        = 0x08,
            HasChildren     = 0x10,
            HasNoChildren   = 0x20,
        }

        string m_name;
        string m_delim;
        FolderFlags m_flags;
        /// <summary>
        /// Message count from MESSAGES or EXISTS, lowered by EXPUNGE.
        /// </summary>
        int m_total;
        int m_counted;
        uint m_nextId;
        uint m_validity;
        /// <summary>
        /// Sequence number of the first unseen message, from an UNSEEN item outside a STATUS reply;
        /// 0 when unknown.
        /// </summary>
        int m_firstUnseen;
        /// <summary>
        /// Unseen count from a STATUS reply's UNSEEN item.
        /// </summary>
        int m_unseen;

        //only available when owned by Imap.CurrentFolder
        bool m_retrieved;
        
        /// <summary>
        /// Special-use name as the server spelled it, or null when Purpose must translate
        /// m_purposeCmp instead.
        /// </summary>
        string m_purpose;
        /// <summary>
        /// Lower-case role key that SpecialUse and Purpose switch on.
        /// </summary>
        string m_purposeCmp;

        static internal ImapFolder FromListResponse(ResponseList response, string type)
        {
            // The attribute list, delimiter and name are read from indexes 0, 1 and 2, so a reply
            // with fewer items cannot be parsed.
            if (response.Count < 3)
            {
                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
            }

            string delim = response.GetText(1);
            string encoded = response.GetText(2);

            if (delim == null)
            {
                delim = "/";
            }

            if (encoded == null)
            {
                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
            }

            encoded = ImapHelpers.DecodeMailboxName(encoded);

            ImapFolder folder = new ImapFolder(encoded, false, false);
            folder.m_delim = delim; // Only set this in list.

            // INBOX is matched case-insensitively, renamed to "Inbox" and given the inbox role
            // even without a special-use attribute, so "INBOX" and "inbox" both report SpecialUse
            // Inbox.
            if (string.Compare(encoded, "inbox", true, CultureInfo.InvariantCulture) == 0)
            {
                folder.m_name = "Inbox";
                folder.m_purposeCmp = "inbox";
            }

            ResponseList flags = response.GetRaw(0) as ResponseList;
            // A reply whose first item is not a list yields a folder with no attributes.
            if (flags == null)
            {
                return folder;
            }

            for (int i = 0; i < flags.Count; ++i)
            {
                String flag = flags.GetText(i);
                // Each flag loses its first character, e.g. \Noselect becomes Noselect; a flag
                // shorter than two characters has nothing left and is skipped.
                if (flag == null || flag.Length < 2) continue;

                string name = flag.Substring(1);
                string lowerName = name.ToLower(CultureInfo.InvariantCulture);
                // Names are compared lower-cased, so \NoSelect and \NOSELECT set the same bit;
                // unknown flags are ignored, and when several role flags appear the last one wins.
                switch (lowerName)
                {
                    case "hasnochildren":
                        folder.m_flags |= FolderFlags.HasNoChildren;
                        break;
                    case "haschildren":
                        folder.m_flags |= FolderFlags.HasChildren;
                        break;
                    case ("noinferiors"):
                        folder.m_flags |= FolderFlags.NoInferiors;
                        break;
                    case ("noselect"):
                        folder.m_flags |= FolderFlags.NoSelect;
                        break;
                    case ("marked"):
                        folder.m_flags |= FolderFlags.Marked;
                        break;
                    case ("unmarked"):
                        folder.m_flags |= FolderFlags.Unmarked;
                        break;
                    //handle special use extension with its flags
                    case "drafts":
                    case "sent":
                    case "trash":
                    case "archive":
                    case "important":
                    case "inbox":
                    case "allmail":
                    case "starred":
                    case "spam":
                        // The server's spelling is kept for Purpose and the lower-cased form for
                        // SpecialUse.
                        folder.m_purpose = name;
                        folder.m_purposeCmp = lowerName;
                        break;
                    case "all":
                    case "flagged":
                    case "junk":
                        // These names keep m_purpose null so Purpose reports them as AllMail,
                        // Starred and Spam.
                        folder.m_purpose = null;
                        folder.m_purposeCmp = lowerName;
                        break;

                }
            }

            return folder;
        }

        static internal ImapFolder FromResponse(string folderName, ResponseList response)
        {
            // The reply needs at least two items, the second being the item list; the folder takes
            // its name from folderName, not from the reply.
            if (response.Count < 2)
            {
                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
            }

            ImapFolder results = new ImapFolder(folderName, false, false);

            ResponseList data = response.GetRaw(1) as ResponseList;
            if (data == null)
            {
                return results;
            }

            // Items come in key/value pairs, e.g. (MESSAGES 12 UNSEEN 3) sets the total to 12 and
            // the unseen count to 3; stopping before Count - 1 drops an odd trailing key.
            for (int i = 0; i < data.Count - 1; i += 2)
            {
                string key = data.GetText(i);
                string obj = data.GetText(i + 1);
                //attributes and flags can be neglected because they aren't important for ImapFolder
                if (key != null && obj != null)
                {
                    // Passing "STATUS" makes UNSEEN a count rather than a sequence number.
                    results.ParseHelper(key, obj, "STATUS");
                }
            }

            return results;
        }

        /// <summary>
        /// FLAGS replaces the supported set; PERMANENTFLAGS replaces the permanent set and, when it
        /// contains Keywords, adds Keywords to the supported set. A FLAGS item handled after that
        /// replaces the supported set again and drops the added Keywords, so the result depends on
        /// arrival order.
        /// </summary>
        internal void ParseFlags(string type, ImapMessageFlags value)
        {
            switch (type)
            {
            case "FLAGS":
                m_supportedFlags = value;
                break;
            case "PERMANENTFLAGS":
                m_permanentFlags = value;
                //this is an workaround for MS online which advise flags but doesn't commit them
                //enabling them even when are not included in PERMANENTLAGS
                if ((value & ImapMessageFlags.Keywords) != 0)
                {
                    m_supportedFlags |= ImapMessageFlags.Keywords;
                }
                break;
            }
        }

        internal void ParseHelper( string key, string value, string type)
        {
            // Keys are upper-cased with the invariant culture, so "exists" and "EXISTS" are
            // handled alike; unknown keys change nothing.
            switch (key.ToUpper(CultureInfo.InvariantCulture))
            {
                case ("MESSAGES"):
                case ("EXISTS"):
                    m_total = ImapHelpers.ParseInt(value, 0);
                    break;
                case ("UNSEEN"):
                    // In a STATUS reply UNSEEN is a count; elsewhere it is the sequence number of
                    // the first unseen message, kept in a separate field.
                    if( type == "STATUS")
                    {
                        m_unseen = ImapHelpers.ParseInt(value, 0);
                    }
                    else
                    {
                        m_firstUnseen = ImapHelpers.ParseInt(value, 0);
                    }
                    break;
                case ("RECENT"):
                    m_counted = ImapHelpers.ParseInt(value, 0);
                    break;
                case ("UIDNEXT"):
                    m_nextId = ImapHelpers.ParseUInt(value, 0);
                    break;
                case ("UIDVALIDITY"):
                    m_validity = ImapHelpers.ParseUInt(value, 0);
                    break;
                case ("EXPUNGE"):
                    {
                      // According to the IMAP 3501 spec: 
                      // If server sends EXPUNGE and the folder is open, 
                      // the message count needs to change.

                      int postpone = ImapHelpers.ParseInt(value, int.MaxValue);
                      // Only a sequence number within the current total lowers it: with 10
                      // messages, EXPUNGE 4 leaves 9 while EXPUNGE 12 leaves 10.
                      if (postpone <= m_total)
                      {
                        m_total--;
                      }
                    }
                    break;
            }
        }

        /// <summary>
        /// Parses the reply into a throwaway folder and copies only its unseen count, discarding
        /// totals and ids from the same reply. The throwaway folder never has a first-unseen
        /// number, so a reply without UNSEEN sets the count to 0.
        /// </summary>
        internal void ParseStatusResponse(ResponseList response)
        {
            ImapFolder target = ImapFolder.FromResponse(Name, response);
            m_unseen = target.NotSeenMessageCount;
        }

        internal ImapFolder(string name, bool readOnly, bool retrieved)
        {
            m_name = name;
            // Field initializers run before this body, so m_readOnly always ends up as the
            // argument, not its initial true.
            m_readOnly = readOnly;
            m_retrieved = retrieved;
        }

        bool m_readOnly = true;
        ImapMessageFlags m_supportedFlags;
        /// <summary>
        /// System flags serve as the permanent set until a PERMANENTFLAGS item replaces them, while
        /// m_supportedFlags starts empty.
        /// </summary>
        ImapMessageFlags m_permanentFlags = ImapMessageFlags.Seen | ImapMessageFlags.Answered | ImapMessageFlags.Flagged | ImapMessageFlags.Deleted | ImapMessageFlags.Draft | ImapMessageFlags.Recent;

        /// <summary>Flags enabled for client to use</summary>
        public ImapMessageFlags PermanentFlags
        {
            get
            {
                // m_retrieved is fixed at construction; folders built by FromListResponse and
                // FromResponse pass false, so these getters throw for them.
                if (!m_retrieved)
                    throw new InvalidOperationException("SupportedFlags and PermanentFlags properties are only available in ImapFolder object returned by Imap.CurrentFolder property.");

                return m_permanentFlags;
            }
        }

        /// <summary>Flags supported by current folder</summary>
        public ImapMessageFlags SupportedFlags
        {
            get
            {
                if (!m_retrieved)
                    throw new InvalidOperationException("SupportedFlags and PermanentFlags properties are only available in ImapFolder object returned by Imap.CurrentFolder property.");

                return m_supportedFlags;
            }
        }

        public bool ReadOnly
        {
            get { return m_readOnly; }
        }

        public bool IsInteresting
        {
            get { return m_counted > 0 || (m_flags & FolderFlags.Marked) != 0; }
        }

        public bool IsSelectable
        {
            get { return (m_flags & FolderFlags.NoSelect) == 0; }
        }

        public bool CanContainInferiors
        {
            get { return ( m_flags & FolderFlags.NoInferiors) == 0; }
        }

        public int TotalMessageCount
        {
            get { return m_total; }
        }

        public int RecentMessageCount
        {
            // Clamped so a stale recent count never exceeds the total, e.g. 5 recent with 3
            // messages gives 3.
            get { return Math.Min(m_counted, m_total); }
        }

        public int FirstUnseenMessageNumber
        {
            get
            {
                if (m_firstUnseen <= 0)
                    return 0;

                // Clamped to the total, e.g. first unseen 15 with only 12 messages gives 12.
                return Math.Min(m_total, m_firstUnseen);
            }
        }

        public int NotSeenMessageCount
        {
            get
            {
                // A positive STATUS count wins; otherwise the count is estimated from the first
                // unseen sequence number.
                if (m_unseen > 0)
                {
                    return m_unseen;
                }
                if (m_firstUnseen <= 0)
                    return 0;

                // Treats every message from the first unseen one on as unseen: with 20 messages
                // and first unseen 15 it returns 6, an upper bound since later messages may
                // already be seen; Math.Max keeps the result at 0 when the total is smaller.
                return Math.Max(0, m_total - m_firstUnseen + 1);
            }
        }

        public string NextUniqueId
        {
            get
            {
                // No id can be composed until both the next uid and the validity are known, so
                // either being 0 yields null.
                if (m_nextId == 0)
                    return null;

                if (m_validity == 0)
                    return null;

                return ImapMessageSet.ComposeUniqueId(m_validity, m_nextId);
            }
        }

        public Int64 ValidityId
        {
            get { return m_validity; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Delimiter
        {
            get
            { 
                // Only FromListResponse sets the delimiter, so folders from any other source throw
                // here.
                if(m_delim == null)
                {
                    throw new InvalidOperationException("Delimiter is only available in ImapFolder objects returned by a call to Imap.GetFolderList.");
                }
                return m_delim; 
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string Purpose
        {
            get
            {
                // Something unknown in Purpose, nothing special here.
                if (m_purpose != null)
                {
                    return m_purpose;
                }
                // With no server spelling stored, the inbox and the all, flagged and junk roles
                // are reported as Inbox, AllMail, Starred and Spam; any other role gives null.
                switch (m_purposeCmp)
                {
                    case "inbox":
                        return "Inbox";
                    case "all":
                        return "AllMail";
                    case  "flagged":
                        return "Starred";
                    case "junk":
                        return "Spam";
                }
                return null;
            }
        }

        public ImapFolderSpecialUse SpecialUse
        {
            get 
            {
                // Alias names share a role with the standard ones, e.g. both "junk" and "spam"
                // give Junk; a folder with no role gives None.
                switch (m_purposeCmp)
                {
                case "inbox":
                    return ImapFolderSpecialUse.Inbox;
                case "drafts":
                    return ImapFolderSpecialUse.Drafts;
                case "sent":
                    return ImapFolderSpecialUse.Sent;
                case "trash":
                    return ImapFolderSpecialUse.Trash;
                case "archive":
                    return ImapFolderSpecialUse.Archive;
                case "important":
                    return ImapFolderSpecialUse.Important;
                case "all":
                    return ImapFolderSpecialUse.All;
                case "flagged":
                    return ImapFolderSpecialUse.Flagged;
                case "junk":
                    return ImapFolderSpecialUse.Junk;
                //google aliases
                case "allmail":
                    return ImapFolderSpecialUse.All;
                case "starred":
                    return ImapFolderSpecialUse.Flagged;
                case "spam":
                    return ImapFolderSpecialUse.Junk;
                default:
                    return ImapFolderSpecialUse.None;
                }
            }
        }
    }
}
