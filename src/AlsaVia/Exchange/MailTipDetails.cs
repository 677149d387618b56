/*
 * Per-recipient tip data: the recipient, tip types, out-of-office settings, a text, counts and
 * limits, a size and many display and scope switches.
 */
namespace AlsaVia.Exchange
{
	internal class MailTipDetails
    {
        public MailboxAddress                                    Recipient;
        public MailTipTypes                                 TipTypes;
        public OofSettings Oof;
        /// <summary>
        /// HasMessage and Text are separate; no code here sets one from the other.
        /// </summary>
        public bool                         HasMessage;
		public bool                                           IsEnabled;
		public string                                     Text;
		public int                                             Count;
		public bool                                          HasRecipients;
		/// <summary>
		/// Count and MaxRecipients are plain ints; nothing here checks Count against MaxRecipients
		/// or sets IsLimited.
		/// </summary>
		public int                                             MaxRecipients;
		public bool                                          IsLimited;
		public int                                             Size;
		public bool                                        Truncated;
		public bool                                        IsExternal;
		public bool                                        IsInternal;
		public bool                                        ShowAddress;
		public bool                                        ShowPhone;
		public bool                                        ShowTitle;
		public bool                                       ShowDepartment;
		/// <summary>
		/// Defaults to 0; the class gives the number no range.
		/// </summary>
		public int                                             Priority;
		public bool                                       IsVerified;
    }
}
