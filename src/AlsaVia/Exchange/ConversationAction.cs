/*
 * Gathers what one conversation action needs: its type, owner, source and destination lists,
 * disposal and retention choices, a FlagRecord rule and a set of boolean switches.
 */
using System;
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ConversationAction
    {
        public ConversationActionTypeType ActionType;
        public EmailAddress                 Owner;
        public AddressList2      Source;
		/// <summary>
		/// DateTime.MinValue until assigned, since the field is a plain struct value.
		/// </summary>
		public DateTime                  Timestamp;
		public bool                      IsEnabled;
		public bool                      AlwaysMove;
		public bool                      MarkRead;
        public AddressList2      Destination;
		public string[]                  Categories;
		public bool                      IncludeSubfolders;
		public bool                      Recursive;
		public bool                      DeleteExisting;
		public bool                      IsSilent;
        public DisposalType             Disposal;
		public bool                      IsPermanent;
        /// <summary>
        /// Retention and HasRetention are independent fields; no code here links them, so each is
        /// set separately.
        /// </summary>
        public RetentionType          Retention;
		public bool                      HasRetention;
		public string                   Comment;
        public FlagRecord     Rule;
		public bool                      IsCopy;
		public bool                      IsReadOnly;
    }
}
