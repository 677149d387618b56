namespace AlsaVia.Net
{
    using System;
    using System.Collections;
    using System.Diagnostics.CodeAnalysis;

    using AlsaVia;
    using AlsaVia.Mime.Headers;

    /// <summary>
    /// Implements a comparer for sorting lists of ImapMessageInfo objects.
    /// </summary>
    public class ImapMessageInfoComparer : IComparer
    {
        private readonly ImapMessageInfoComparerType comparerType;
        private readonly SortingOrder sortOrder;

        /// <summary>
        /// Initializes a new instance of the @ImapMessageInfoComparer that compares
        /// sequence numbers in ascending order.
        /// </summary>
        public ImapMessageInfoComparer()
            : this(ImapMessageInfoComparerType.SequenceNumber)
        {
        }

        /// <summary>
        /// Initializes a new instance of the @ImapMessageInfoComparer using the specified
        /// comparison type.
        /// </summary>
        /// <includeExceptionComments />
        public ImapMessageInfoComparer(ImapMessageInfoComparerType comparerType)
            : this(comparerType, SortingOrder.Ascending)
        {
        }

        /// <summary>
        /// Initializes a new instance of the @ImapMessageInfoComparer using the specified comparison
        /// type and the specified sort order.
        /// </summary>
        /// <includeExceptionComments />
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Verified.")]
        public ImapMessageInfoComparer(ImapMessageInfoComparerType comparerType, SortingOrder sortOrder)
        {
            this.comparerType = comparerType;
            this.sortOrder = sortOrder;
        }

        /// <summary>
        /// Compares two ImapMessageInfo objects based on the sort order and
        /// comparison type rules specified in the constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Verified.")]
        public int Compare(object x, object y)
        {
            ImapMessageInfo comparator1, comparator2;

            // Descending order is done by swapping the operands, so every comparison type below
            // only has to handle ascending order.
            switch (sortOrder)
            {
                case SortingOrder.Ascending:
                    comparator1 = x as ImapMessageInfo;
                    comparator2 = y as ImapMessageInfo;
                    break;
                case SortingOrder.Descending:
                    comparator1 = y as ImapMessageInfo;
                    comparator2 = x as ImapMessageInfo;
                    break;
                default:
                    throw new InvalidOperationException(String.Format("Unsupported SortOrder type '{0}'.", sortOrder));
            }

            // A null or foreign object is rejected instead of sorted. After a swap the messages
            // name the other parameter.
            if (comparator1 == null)
            {
                throw new ArgumentException("x is null or not an ImapMessageInfo object.");
            }
            else if (comparator2 == null)
            {
                throw new ArgumentException("y is null or not an ImapMessageInfo object.");
            }

            switch (comparerType)
            {
                case ImapMessageInfoComparerType.From:
                    return comparator1.From.ToString().CompareTo(comparator2.From.ToString());

                // Assumes both messages have a Date header and, for ReceivedDate, that the
                // received date was fetched. A null date makes the comparison fail with an
                // exception.
                case ImapMessageInfoComparerType.OriginationDate:
                    DateTime originationDate = comparator1.Date.UniversalTime;
                    return originationDate.CompareTo(comparator2.Date.UniversalTime);

                case ImapMessageInfoComparerType.SequenceNumber:
                    return comparator1.SequenceNumber.CompareTo(comparator2.SequenceNumber);

                case ImapMessageInfoComparerType.ReceivedDate:
                    return comparator1.ReceivedDate.UniversalTime.CompareTo(comparator2.ReceivedDate.UniversalTime);

                case ImapMessageInfoComparerType.Subject:
                    // String.Compare orders a null subject before any non-null subject.
                    return String.Compare(comparator1.Subject, comparator2.Subject);

                case ImapMessageInfoComparerType.To:
                    return comparator1.To.ToString().CompareTo(comparator2.To.ToString());

                default:
                    throw new InvalidOperationException(String.Format("Unsupported ImapMessageInfo comparison type '{0}'.", comparerType));
            }
        }
    }
}
