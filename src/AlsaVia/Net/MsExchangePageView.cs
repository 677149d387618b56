using System;
using AlsaVia.Exchange;

namespace AlsaVia.Net
{
    /// <summary>
    /// Defines a range of messages to retrieve from the mailbox.
    /// </summary>
    public abstract class MsExchangePageView
    {
        const int ewsDefaultMaxEntriesReturned = 1000;
        /// <summary>
        /// Created lazily on first use and then shared. The check is not locked, so two threads may
        /// each build one; the instances are equivalent.
        /// </summary>
        static MsExchangePageView ewsPageView;

        readonly int maxEntriesReturned;

        /// <summary>
        /// Provides a default <see cref="MsExchangePageView"/> with up to <c>1000</c> entries returned.
        /// </summary>
        internal static MsExchangePageView DefaultView
        {
            get
            {
                if (ewsPageView == null)
                {
                    // Starts at offset 0 from the beginning, with up to 1000 entries.
                    ewsPageView = CreateIndexed(0, ewsDefaultMaxEntriesReturned);
                }

                return ewsPageView;
            }
        }

        /// <summary>
        /// Page size.
        /// </summary>
        internal int PageSize
        {
            get { return maxEntriesReturned; }
        }

        /// <summary>
        /// Creates a <see cref="IndexedPageView"/> instance with the provided parameters.
        /// </summary>
        public static MsExchangePageView CreateIndexed(int offset, int count)
        {
            return new IndexedPageView(offset, count, MsExchangeIndexOrigin.Beginning);
        }

        /// <summary>
        /// Creates a <see cref="IndexedPageView"/> instance with the provided parameters.
        /// </summary>
        public static MsExchangePageView CreateIndexed(int offset, int count, MsExchangeIndexOrigin basePoint)
        {
            return new IndexedPageView(offset, count, basePoint);
        }

        /// <summary>
        /// Creates a <see cref="FractionalPageView"/> instance with the provided parameters.
        /// </summary>
        public static MsExchangePageView CreateFractional(int numerator, int denominator, int count)
        {
            return new FractionalPageView(numerator, denominator, count);
        }

        /// <summary>
        /// Copies the range settings of the given view but replaces its page size with the default
        /// of 1000. Only the two built-in view kinds are accepted; anything else throws.
        /// </summary>
        internal static MsExchangePageView WithPageSize(MsExchangePageView ewsPageView)
        {
            if (ewsPageView is IndexedPageView)
            {
                return new IndexedPageView((IndexedPageView)ewsPageView, ewsDefaultMaxEntriesReturned);
            }

            if (ewsPageView is FractionalPageView)
            {
                return new FractionalPageView((FractionalPageView)ewsPageView, ewsDefaultMaxEntriesReturned);
            }

            throw new ArgumentException("Unexpected page view.", "pageView");
        }

        internal MsExchangePageView(int maxEntriesReturned)
        {
            this.maxEntriesReturned = maxEntriesReturned;
        }

        /// <summary>
        /// Every request is built through this method, so the page size and the inclusive flag are
        /// always applied after the subclass has filled in its range.
        /// </summary>
        internal RangeBase PrepareRequest()
        {
            RangeBase ewsPageView = BuildRequest();
            // The page size goes into Offset on the returned range, which overwrites anything
            // BuildRequest set in that property.
            ewsPageView.Offset = maxEntriesReturned;
            ewsPageView.IsInclusive = true;

            return ewsPageView;
        }

        internal abstract RangeBase BuildRequest();
    }
}
