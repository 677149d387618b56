namespace AlsaVia.Net {
    using System;

    /// <summary>
    /// Specifies additional POP3 options.
    /// </summary>
    [Flags]
    public enum Pop3Options {

        /// <summary>
        /// No additional POP3 options.
        /// </summary>
        None = 0,

        /// <summary>
        /// Ignore unparsable headers.
        /// </summary>
        IgnoreUnparsableHeaders = 1,

        /// <summary>
        /// Ignore unparsable signatures.
        /// </summary>
        IgnoreUnparsableSignatures = 1 << 1,

        /// <summary>
        /// Raise an error if there are two messages with an identical unique ID.
        /// </summary>
        DoNotAllowDuplicateUniqueIds = 1 << 2,

        /// <summary>
        /// Ignore missing CRLF sequence at the end of the message.
        /// </summary>
        IgnoreInvalidEndings = 1 << 3,

        /// <summary>
        /// Disables the workaround for the retrieve behavior of Gmail's POP3 server.
        /// </summary>
        DisableGmailRetrieveWorkaround = 1 << 4,
    }
}
