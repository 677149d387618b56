namespace AlsaVia.Net {
    using System;

    /// <summary>
    /// Specifies POP3 extensions.
    /// </summary>
    [Flags]
    public enum Pop3Extensions : long {

        /// <summary>
        /// The legacy APOP authentication method.
        /// </summary>
        APop = 1,
        /// <summary>
        /// Must be extended whenever a flag is added, so that All still covers every extension.
        /// </summary>
        All = APop
    }
}
