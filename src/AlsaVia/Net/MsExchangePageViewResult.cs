namespace AlsaVia.Net
{
    /// <summary>
    /// Represents a result of the paging operation.
    /// </summary>
    public class MsExchangePageViewResult
    {
        /// <summary>
        /// Plain holder filled in by the library through internal setters; callers only read it.
        /// </summary>
        bool isLastPage;
        int itemsTotal;
        /// <summary>
        /// The three next-page values are nullable, so null stands for a value that was not
        /// reported, as opposed to zero.
        /// </summary>
        int? nextOffset;
        int? nextNumerator;
        int? nextDenominator;

        /// <summary>
        /// Determines whether the returned page has any more entries after itself.
        /// </summary>
        public bool IsLastPage
        {
            get { return isLastPage; }
            internal set { isLastPage = value; }
        }

        /// <summary>
        /// Gets a number of items in the collection.
        /// </summary>
        public int ItemsTotal
        {
            get { return itemsTotal; }
            internal set { itemsTotal = value; }
        }

        /// <summary>
        /// Returns an offset for the last paged entry. Can be used with the <see cref="IndexedPageView"/>.
        /// </summary>
        public int? NextOffset
        {
            get { return nextOffset; }
            internal set { nextOffset = value; }
        }

        /// <summary>
        /// Represents the numerator of the next page to be returned.
        /// </summary>
        public int? NextNumerator
        {
            get { return nextNumerator; }
            internal set { nextNumerator = value; }
        }

        /// <summary>
        /// Represents the denominator of the next page to be returned.
        /// </summary>
        public int? NextDenominator
        {
            get { return nextDenominator; }
            internal set { nextDenominator = value; }
        }
    }
}
