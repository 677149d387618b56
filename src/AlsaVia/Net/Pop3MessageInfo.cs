namespace AlsaVia.Net {
    using System;
    using AlsaVia.Mime;
    using AlsaVia.Mime.Headers;

    /// <summary>
    /// Specifies information about single message.
    /// </summary>
    [Serializable]
    public sealed class Pop3MessageInfo {

        private int _sequenceNumber;
        private long _length;
        private string _uniqueId;
        private MimeMessage _message;
        private bool _headersParsed;
        private Exception _headersParsingError;

        /// <summary>
        /// Specifies the message number.
        /// </summary>
        public int SequenceNumber {
            get { return _sequenceNumber; }
        }

        /// <summary>
        /// Specifies the size of message in bytes.
        /// </summary>
        public long Length {
            get { return _length; }
        }

        /// <summary>
        /// Specifies the unique message identifier.
        /// </summary>
        public string UniqueId {
            get { return _uniqueId; }
        }

        /// <summary>
        /// Specifies whether headers were parsed.
        /// </summary>
        public bool HeadersParsed {
            get { return _headersParsed; }
        }

        /// <summary>
        /// Specifies error that occurred while parsing headers. An error may be set, even when HeadersParsed is true.
        /// </summary>
        public Exception HeadersParsingError {
            get { return _headersParsingError; }
        }

        /// <summary>
        /// Resets every field whose flag is absent from the requested set, so a caller only sees
        /// what it asked for. A cleared number or length reads as 0 and a cleared unique ID reads
        /// as null.
        /// </summary>
        internal void ClearUnrequestedFields(Pop3ListFields fields) {
            if ((fields & Pop3ListFields.UniqueId) != Pop3ListFields.UniqueId) {
                _uniqueId = null;
            }
            if ((fields & Pop3ListFields.SequenceNumber) != Pop3ListFields.SequenceNumber) {
                _sequenceNumber = 0;
            }
            if ((fields & Pop3ListFields.Length) != Pop3ListFields.Length) {
                _length = 0;
            }
        }

        /// <summary>
        /// Used when headers were not fetched, so HeadersParsed stays false and the header
        /// properties read from an empty MimeMessage.
        /// </summary>
        internal Pop3MessageInfo(int sequenceNumber, string uniqueId, long length) {
            _sequenceNumber = sequenceNumber;
            _length = length;
            _uniqueId = uniqueId;
            _message = new MimeMessage();
        }

        /// <summary>
        /// A null message means headers were not obtained; in that case an empty MimeMessage stands
        /// in so the header properties never dereference null.
        /// </summary>
        internal Pop3MessageInfo(int sequenceNumber, string uniqueId, long length, MimeMessage message, Exception headersParsingError) {
            _sequenceNumber = sequenceNumber;
            _length = length;
            _uniqueId = uniqueId;
            if (message != null) {
                _message = message;
                _headersParsed = true;
            }
            else {
                _message = new MimeMessage();
            }
            // Stored whether or not a message was given, which is why an error can coexist with
            // HeadersParsed being true.
            _headersParsingError = headersParsingError;
        }

        /// <summary>
        /// Gets 'Origination-Date' header field of the message.
        /// </summary>
        public MailDateTime Date {
            // All header properties below delegate to the held message; when headers were not
            // parsed they return whatever an empty MimeMessage yields.
            get { return _message.Date; }
        }

        /// <summary>
        /// Gets 'From' header field of the message.
        /// </summary>
        public MailAddressCollection From {
            get { return _message.From; }
        }

        /// <summary>
        /// Gets 'Sender' header field of the message.
        /// </summary>
        public MailAddress Sender {
            get { return _message.Sender; }
        }

        /// <summary>
        /// Gets 'Reply-To' header field of the message.
        /// </summary>
        public MailAddressCollection ReplyTo {
            get { return _message.ReplyTo; }
        }

        /// <summary>
        /// Gets 'To' header field name of the message.
        /// </summary>
        public MailAddressCollection To {
            get { return _message.To; }
        }

        /// <summary>
        /// Gets 'Cc' header field of the message.
        /// </summary>
        public MailAddressCollection CC {
            get { return _message.CC; }
        }

        /// <summary>
        /// Gets 'Message-Id' header field of the message.
        /// </summary>
        public MessageId MessageId {
            get { return _message.MessageId; }
        }

        /// <summary>
        /// Gets 'In-Reply-To' header field of the message.
        /// </summary>
        public MessageIdCollection InReplyTo {
            get { return _message.InReplyTo; }
        }

        /// <summary>
        /// Gets 'Subject' header field of the message.
        /// </summary>
        public string Subject {
            get { return _message.Subject; }
        }

        /// <summary>
        /// Gets message headers.
        /// </summary>
        public MimeHeaderCollection Headers {
            get { return _message.Headers; }
        }
    }
}
