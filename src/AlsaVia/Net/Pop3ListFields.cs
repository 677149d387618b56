namespace AlsaVia.Net {
    using System;

    /// <summary>
    /// Specifies which fields of Pop3MessageInfo will be filled.
    /// </summary>
    [Flags]
    public enum Pop3ListFields {

        /// <summary>
        /// The sequence number of the message.
        /// </summary>
        SequenceNumber = 1 << 0,

        /// <summary>
        /// The unique identifier of the message.
        /// </summary>
        UniqueId = 1 << 1,

        /// <summary>
        /// The size of the message in bytes.
        /// </summary>
        Length = 1 << 2,

        /// <summary>
        /// Headers in Pop3MessageInfo object are not parsed. Only SequenceNumber, UniqueId and Length properties are set with this option.
        /// </summary>
        Fast = SequenceNumber | UniqueId | Length,

        /// <summary>
        /// Headers in Pop3MessageInfo object are parsed.
        /// </summary>
        FullHeaders = 1 << 3 | Fast,
    }
}
