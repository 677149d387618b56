namespace AlsaVia.Net {

    /// <summary>
    /// Specifies authentication method used when authenticating POP3 session.
    /// </summary>
    public enum Pop3Authentication {

        /// <summary>
        /// The most secure authentication method supported by the server will be used.
        /// </summary>
        Auto,

        /// <summary>
        /// Username and password are sent in base64-encoded UTF-8 text.
        /// </summary>
        Plain,

        /// <summary>
        /// RFC 2831 DIGEST-MD5 authentication method.
        /// </summary>
        DigestMD5,

        /// <summary>
        /// CRAM-MD5 authentication method.
        /// </summary>
        CramMD5,

        /// <summary>
        /// Old authentication method, not IANA suggested.
        /// </summary>
        Login,

        /// <summary>
        /// Username and password are sent in clear text.
        /// </summary>
        ClearText,

        /// <summary>
        /// Legacy authentication method using MD5 hashing with a timestamp.
        /// </summary>
        APop,

        /// <summary>
        /// NTLM authentication.
        /// </summary>
        Ntlm,

        /// <summary>
        /// Pinned to 9, which leaves 8 unused after Ntlm; stored or serialized values depend on
        /// this number.
        /// </summary>
        GssApi = 9
    }
}
