namespace AlsaVia.Net {
    /// <summary>
    /// Specifies POP3 security options.
    /// </summary>
    public enum Pop3Security {

        /// <summary>
        /// The POP3 control channel is not encrypted. The default POP3 port is TCP 110.
        /// </summary>
        Unsecure,

        /// <summary>
        /// The POP3 control channel is encrypted with SSL or TLS at TCP port 995.
        /// </summary>
        Implicit,

        /// <summary>
        /// The client first establishes an unencrypted control channel with the server, then negotiates a TLS/SSL session.
        /// </summary>
        Secure,

        /// <summary>
        /// An alias for Secure, so both names convert to the same value and are indistinguishable
        /// at run time.
        /// </summary>
        Explicit = Secure,
    }
}
