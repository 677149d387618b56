using AlsaVia.Exchange;

namespace AlsaVia.Net
{
    internal class IndexedPageView : MsExchangePageView
    {
        int offset;
        IndexBasePointType indexBasePointType;

        /// <summary>
        /// Copy used by WithPageSize: it keeps the offset and base point and takes a new page size.
        /// </summary>
        internal IndexedPageView(IndexedPageView ewsPageView, int maxEntriesReturned)
            : base(maxEntriesReturned)
        {
            offset = ewsPageView.offset;
            indexBasePointType = ewsPageView.indexBasePointType;
        }


        /// <summary>
        /// Defines a range of messages to retrieve from the mailbox. Allows to limit range of messages between two endpoints.
        /// </summary>
        public IndexedPageView(int offset, int maxEntriesReturned, MsExchangeIndexOrigin ewsIndexOrigin)
            : base(maxEntriesReturned)
        {
            this.offset = offset;
            // Converted once here, so an invalid origin throws when the view is built rather than
            // when it is sent.
            indexBasePointType = ExchangeEnumMapper.ToIndexBasePoint(ewsIndexOrigin);
        }

        internal override RangeBase BuildRequest()
        {
            return new IndexRange { BasePoint = indexBasePointType, Index = offset };
        }
    }
}
