namespace AlsaVia.Net {
    using System;
    using AlsaVia.Mime;

    /// <summary>
    /// Specifies additional POP3 options.
    /// </summary>
    [Serializable]
    public class Pop3Settings : SslSettings {

        private Pop3Options _options;

        /// <summary>
        /// Not serialized, so a deserialized copy starts with a count of 0.
        /// </summary>
        [NonSerialized]
        internal int _usageCount;

        /// <summary>
        /// Exposes the inherited SslSettings conversion to internal callers.
        /// </summary>
        internal TlsParameters ToTlsParameters() {
            return ToParameters();
        }

        internal Pop3Options GetOptions() {
            return _options;
        }

        internal void SetOptions(Pop3Options options) {
            _options = options;
        }

        /// <summary>
        /// True only when every bit of the given option is set.
        /// </summary>
        private bool GetOption(Pop3Options option) {
            return ((_options & option) == option);
        }

        private void SetOption(Pop3Options option, bool value) {
            if (value) {
                _options |= option;
            }
            else {
                _options &= ~option;
            }
        }

        /// <summary>
        /// Creates a new Pop3Settings that is a copy of the current Pop3Settings. 
        /// </summary>
        public Pop3Settings Clone() {
            // MemberwiseClone is shallow: the options value is copied, while any reference fields
            // inherited from SslSettings are shared with the original.
            Pop3Settings copy = (Pop3Settings)MemberwiseClone();
            // The copy starts with no recorded usage, even though MemberwiseClone copied the
            // original's count.
            copy._usageCount = 0;
            return copy;
        }

        /// <summary>
        /// Specifies whether invalid headers are ignored.
        /// </summary>
        public bool IgnoreUnparsableHeaders {
            get { return GetOption(Pop3Options.IgnoreUnparsableHeaders); }
            set { SetOption(Pop3Options.IgnoreUnparsableHeaders, value); }
        }

        /// <summary>
        /// Specifies whether invalid signatures are ignored.
        /// </summary>
        public bool IgnoreUnparsableSignatures {
            get { return GetOption(Pop3Options.IgnoreUnparsableSignatures); }
            set { SetOption(Pop3Options.IgnoreUnparsableSignatures, value); }
        }

        /// <summary>
        /// Specifies whether all unique identifiers are distinct.
        /// </summary>
        public bool DoNotAllowDuplicateUniqueIds {
            get { return GetOption(Pop3Options.DoNotAllowDuplicateUniqueIds); }
            set { SetOption(Pop3Options.DoNotAllowDuplicateUniqueIds, value); }
        }

        /// <summary>
        /// Specifies whether to ignore missing CRLF sequence at the end of the message.
        /// </summary>
        public bool IgnoreInvalidEndings {
            get { return GetOption(Pop3Options.IgnoreInvalidEndings); }
            set { SetOption(Pop3Options.IgnoreInvalidEndings, value); }
        }

        /// <summary>
        /// Specifies whether to disable the workaround for Gmail's POP3 server retrieve behavior.
        /// </summary>
        public bool DisableGmailRetrieveWorkaround {
            get { return GetOption(Pop3Options.DisableGmailRetrieveWorkaround); }
            set { SetOption(Pop3Options.DisableGmailRetrieveWorkaround, value); }
        }

        /// <summary>
        /// Specifies whether events are raised from the current thread.
        /// </summary>
        public bool RaiseEventsFromCurrentThread { get; set; }
    }
}
