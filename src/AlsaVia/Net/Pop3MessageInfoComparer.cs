namespace AlsaVia.Net {
    using System;
    using System.Collections;

    /// <summary>
    /// Compares Pop3MessageInfo objects using the comparer type and sort order specified in a constructor. Comparisons by sequence number, by origination date, by sender, by recipient and by subject are supported, in ascending or descending order.
    /// </summary>
    public class Pop3MessageInfoComparer : IComparer {

        private readonly Pop3MessageInfoComparerType _comparerType;
        private readonly SortingOrder _sortOrder;

        /// <summary>
        /// Initializes a new instance of the Pop3MessageInfoComparer class with default comparer type.
        /// </summary>
        public Pop3MessageInfoComparer()
            : this(Pop3MessageInfoComparerType.SequenceNumber) {}

        /// <summary>
        /// Initializes a new instance of the Pop3MessageInfoComparer class with specified comparer type.
        /// </summary>
        /// <param name="comparerType">Specifies comparer type.</param>
        public Pop3MessageInfoComparer(Pop3MessageInfoComparerType comparerType) : this(comparerType, SortingOrder.Ascending) {}

        /// <summary>
        /// Initializes a new instance of the Pop3MessageInfoComparer class with specified comparer type and sorting order.
        /// </summary>
        /// <param name="comparerType">Specifies comparer type.</param>
        /// <param name="sortOrder">Specifies sort order.</param>
        public Pop3MessageInfoComparer(Pop3MessageInfoComparerType comparerType, SortingOrder sortOrder) {
            _comparerType = comparerType;
            _sortOrder = sortOrder;
        }

        /// <summary>
        /// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other. 
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        public int Compare(object x, object y) {
            Pop3MessageInfo first;
            Pop3MessageInfo second;

            // Descending order is produced by swapping the operands, not by negating the result,
            // so each comparison below stays written for ascending order.
            switch (_sortOrder) {
                case SortingOrder.Ascending:
                    first = x as Pop3MessageInfo;
                    second = y as Pop3MessageInfo;
                    break;
                case SortingOrder.Descending:
                    first = y as Pop3MessageInfo;
                    second = x as Pop3MessageInfo;
                    break;
                default:
                    throw new InvalidOperationException(String.Format("Unsupported SortOrder type '{0}'.", _sortOrder));
            }

            // After a descending swap, first comes from y, so this text naming x can describe the
            // other argument.
            if (first == null) {
                throw new ArgumentException("x is null or not an Pop3MessageInfo object.");
            }
            if (second == null) {
                throw new ArgumentException("y is null or not an Pop3MessageInfo object.");
            }

            switch (_comparerType) {
                case Pop3MessageInfoComparerType.From:
                    // Address lists are compared by their string form, with the culture-sensitive
                    // String.CompareTo.
                    return first.From.ToString().CompareTo(second.From.ToString());
                case Pop3MessageInfoComparerType.OriginationDate:
                    // Dates are compared in universal time so that messages from different time
                    // zones sort by actual instant.
                    return first.Date.UniversalTime.CompareTo(second.Date.UniversalTime);
                case Pop3MessageInfoComparerType.SequenceNumber:
                    return first.SequenceNumber.CompareTo(second.SequenceNumber);
                case Pop3MessageInfoComparerType.Subject:
                    // Throws NullReferenceException if the first subject is null.
                    return first.Subject.CompareTo(second.Subject);
                case Pop3MessageInfoComparerType.To:
                    return first.To.ToString().CompareTo(second.To.ToString());
                default:
                    throw new InvalidOperationException(String.Format("Unsupported Pop3MessageInfo comparison type '{0}'.", _comparerType));
            }
        }
    }
}
