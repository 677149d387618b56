/*
 * A page view described by a numerator and a denominator. BuildRequest passes them unchanged as
 * the Start and Count of an OffsetRange, and the base PrepareRequest applies the page size
 * afterwards.
 */
using AlsaVia.Exchange;

namespace AlsaVia.Net
{
    internal class FractionalPageView : MsExchangePageView
    {
        int numerator;
        int denominator;

        /// <summary>
        /// Copies the numerator and denominator and takes a new page size, as WithPageSize does.
        /// </summary>
        internal FractionalPageView(FractionalPageView ewsPageView, int maxEntriesReturned)
            : base(maxEntriesReturned)
        {
            numerator = ewsPageView.numerator;
            denominator = ewsPageView.denominator;
        }

        /// <summary>
        /// Defines a range of messages to retrieve from the mailbox.
        /// </summary>
        public FractionalPageView(int numerator, int denominator, int maxEntriesReturned)
            : base(maxEntriesReturned)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        internal override RangeBase BuildRequest()
        {
            return new OffsetRange { Start = numerator, Count = denominator };
        }
    }
}
