/*
 * Names an Exchange folder in one of two modes. In the first, a parsed id and change key are held
 * in a CompositeId; in the second, a special folder and an optional mailbox are held, compositeId
 * stays null and IsSpecial is true. The string constructor picks the mode from a leading '[' and
 * parses the bracket syntax, and implicit string conversion writes the same syntax back, so
 * special ids round-trip through strings. Members that belong to one mode throw
 * InvalidOperationException in the other. Static properties hand out shared, mailbox-less
 * instances for common folders.
 */
namespace AlsaVia.Net
{
    using AlsaVia;
    using System;

    public class MsExchangeFolderId
    {
        /// <summary>
        /// Null exactly when the instance is special, because IsSpecial tests this field; the
        /// bracket path of the constructor must therefore leave it unset.
        /// </summary>
        private readonly CompositeId compositeId;
        /// <summary>
        /// Only meaningful when compositeId is null; id-based instances leave it at the enum
        /// default.
        /// </summary>
        private readonly MsExchangeSpecialFolder specialFolder;
        private readonly string mailbox;
        /// <summary>
        /// Cached singletons built through the enum constructor with no mailbox, so each converts
        /// to a bare string such as "[Inbox]", and every caller of the matching property gets the
        /// same object.
        /// </summary>
        private static readonly MsExchangeFolderId inboxFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.Inbox);
        private static readonly MsExchangeFolderId rootFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.Root);
        private static readonly MsExchangeFolderId publicFoldersFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.PublicFolders);
        private static readonly MsExchangeFolderId draftsFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.Drafts);
        private static readonly MsExchangeFolderId calendarFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.Calendar);
        private static readonly MsExchangeFolderId tasksFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.Tasks);
        private static readonly MsExchangeFolderId contactsFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.Contacts);
        private static readonly MsExchangeFolderId deletedItemsFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.DeletedItems);
        private static readonly MsExchangeFolderId junkEmailFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.JunkEmail);
        private static readonly MsExchangeFolderId outboxFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.Outbox);
        private static readonly MsExchangeFolderId sentItemsFolderId = new MsExchangeFolderId(MsExchangeSpecialFolder.SentItems);

        public MsExchangeFolderId(string id) : this(id, null)
        {
        }

        public MsExchangeFolderId(string id, string changeKey)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            // An empty id is rejected here because the next check reads id[0].
            if (id.Length == 0)
            {
                throw new ArgumentException("ID cannot be empty.", "id");
            }
            // Any id that does not start with '[' is treated as a native id and never reaches the
            // bracket parsing below.
            if (id[0] != '[')
            {
                try
                {
                    this.compositeId = new CompositeId(id, changeKey);
                    return;
                }
                catch (FormatException exception)
                {
                    throw new ArgumentException("Id or change key has invalid value.", exception);
                }
            }
            int index = id.IndexOf(']');
            if (index < 0)
            {
                throw new ArgumentException("Invalid distinguished folder name.", "id");
            }
            // Takes the text between '[' and the first ']'. For "[Inbox]/user", index is 6, so
            // this is Substring(1, 5) = "Inbox". "[]" gives an empty name, which then goes to
            // TryParseEnum like any other name.
            string targetValue = id.Substring(1, index - 1);
            // The out argument writes straight into the readonly field, which is allowed because
            // this runs inside a constructor.
            if (!Base32Codec.TryParseEnum<MsExchangeSpecialFolder>(targetValue, true, out this.specialFolder))
            {
                throw new ArgumentException("Invalid distinguished folder name.", "id");
            }
            // Text after ']' is allowed only as '/' followed by an optional mailbox.
            // "[Inbox]/user" gives the mailbox "user" from Substring(8), while "[Inbox]/" leaves
            // mailbox null, the same as "[Inbox]".
            if (id.Length != (index + 1))
            {
                if (id[index + 1] != '/')
                {
                    throw new ArgumentException("Invalid distinguished folder name.", "id");
                }
                if (id.Length != (index + 2))
                {
                    this.mailbox = id.Substring(index + 2);
                }
            }
        }

        public MsExchangeFolderId(MsExchangeSpecialFolder specialFolder) : this(specialFolder, null)
        {
        }

        /// <summary>
        /// Stores any enum value and any mailbox string as given. An empty mailbox converts to
        /// "[Name]/", which parses back with a null mailbox.
        /// </summary>
        public MsExchangeFolderId(MsExchangeSpecialFolder specialFolder, string mailbox)
        {
            this.specialFolder = specialFolder;
            this.mailbox = mailbox;
        }

        public string GetNativeValue()
        {
            if (this.IsSpecial)
            {
                throw new InvalidOperationException("Cannot get Exchange ID of a special folder. Call Ews.GetFolderId() method instead.");
            }
            return this.compositeId.EncodedId;
        }

        public string GetNativeChangeKey()
        {
            if (this.IsSpecial)
            {
                throw new InvalidOperationException("Cannot get Change key of a special folder. Call Ews.GetFolderId() method instead.");
            }
            return this.compositeId.EncodedChangeKey;
        }

        /// <summary>
        /// Id-based instances convert to their dashed Value. Special ones convert to "[Name]" or
        /// "[Name]/mailbox", with the enum name from string.Format, matching what the string
        /// constructor accepts.
        /// </summary>
        public static implicit operator string(MsExchangeFolderId value)
        {
            if (!value.IsSpecial)
            {
                return value.Value;
            }
            if (value.mailbox == null)
            {
                return string.Format("[{0}]", value.specialFolder);
            }
            return string.Format("[{0}]/{1}", value.specialFolder, value.mailbox);
        }

        public static implicit operator MsExchangeFolderId(string value)
        {
            return new MsExchangeFolderId(value);
        }

        /// <summary>
        /// Goes through the implicit string conversion, so for special folders it returns the
        /// bracket form instead of throwing as Value does.
        /// </summary>
        public override string ToString()
        {
            return this;
        }

        public string Value
        {
            get
            {
                if (this.IsSpecial)
                {
                    throw new InvalidOperationException("Cannot get Id of a special folder. Call Ews.GetFolderId() method instead.");
                }
                return this.compositeId.DashedId;
            }
        }

        public string ChangeKey
        {
            get
            {
                if (this.IsSpecial)
                {
                    throw new InvalidOperationException("Cannot get ChangeKey of a special folder. Call Ews.GetFolderId() method instead.");
                }
                return this.compositeId.DashedChangeKey;
            }
        }

        /// <summary>
        /// Derived from compositeId rather than stored, so the two modes cannot disagree.
        /// </summary>
        public bool IsSpecial
        {
            get
            {
                return (this.compositeId == null);
            }
        }

        public MsExchangeSpecialFolder SpecialFolder
        {
            get
            {
                if (!this.IsSpecial)
                {
                    throw new InvalidOperationException("Cannot get Distinguished name from instances initialized by ID.");
                }
                return this.specialFolder;
            }
        }

        public string Mailbox
        {
            get
            {
                if (!this.IsSpecial)
                {
                    throw new InvalidOperationException("Cannot get Mailbox from instances initialized by ID.");
                }
                return this.mailbox;
            }
        }

        /// <summary>
        /// These return the cached instances from the static fields rather than creating a new
        /// object per call.
        /// </summary>
        public static MsExchangeFolderId Inbox
        {
            get
            {
                return inboxFolderId;
            }
        }

        public static MsExchangeFolderId Root
        {
            get
            {
                return rootFolderId;
            }
        }

        public static MsExchangeFolderId Drafts
        {
            get
            {
                return draftsFolderId;
            }
        }

        public static MsExchangeFolderId Calendar
        {
            get
            {
                return calendarFolderId;
            }
        }

        public static MsExchangeFolderId Tasks
        {
            get
            {
                return tasksFolderId;
            }
        }

        public static MsExchangeFolderId Contacts
        {
            get
            {
                return contactsFolderId;
            }
        }

        public static MsExchangeFolderId DeletedItems
        {
            get
            {
                return deletedItemsFolderId;
            }
        }

        public static MsExchangeFolderId JunkEmail
        {
            get
            {
                return junkEmailFolderId;
            }
        }

        public static MsExchangeFolderId Outbox
        {
            get
            {
                return outboxFolderId;
            }
        }

        public static MsExchangeFolderId SentItems
        {
            get
            {
                return sentItemsFolderId;
            }
        }

        public static MsExchangeFolderId PublicFolders
        {
            get
            {
                return publicFoldersFolderId;
            }
        }
    }
}
