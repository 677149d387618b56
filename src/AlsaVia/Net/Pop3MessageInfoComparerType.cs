namespace AlsaVia.Net {

    /// <summary>
    /// Specifies message comparison type used for a Pop3MessageInfoComparer.
    /// </summary>
    public enum Pop3MessageInfoComparerType {
        /// <summary>
        /// Order and values must match the cases handled by Pop3MessageInfoComparer.Compare; any
        /// other value makes it throw InvalidOperationException.
        /// </summary>
        SequenceNumber,
        OriginationDate,
        From,
        To,
        Subject
    }
}
