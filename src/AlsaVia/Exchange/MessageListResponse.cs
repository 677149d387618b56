/*
 * Extends ResponseBase with message records, alias entries and paging figures.
 */
namespace AlsaVia.Exchange
{
    internal class MessageListResponse : ResponseBase
    {
        public MessageProperties[]  Messages;
        public NameEntry2[] Aliases;
        /// <summary>
        /// Stored apart from Messages, so it need not equal Messages.Length.
        /// </summary>
        public int                    TotalCount;
		public bool                 HasMore;
		public int                    Offset;
		public bool                 IsComplete;
    }
}
