namespace AlsaVia.Net
{
    using System;
    using System.Globalization;
    using System.IO;

    using AlsaVia.Mime;
    using AlsaVia.Mime.Headers;

    /// <summary>
    /// Represents a message part in an IMAP message.
    /// </summary>
    /// <include file="../include/IO.xml" path='DOCS/Item[@id="MailMessagePart"]/remarks/node()' />
    [Serializable]
    public class ImapMessagePart
    {
        private readonly string subtype;
        private readonly MessageId contentId;
        private readonly String fileName;
        private long length;
        private readonly ContentType contentType;
        private readonly ContentTransferEncoding transferEncoding;
        private readonly string sectionId;
        private readonly ImapMessagePartKind kind;

        internal string Subtype
        {
            get { return subtype; }
        }

        /// <summary>
        /// Gets the unique identifier for the message part.
        /// </summary>
        /// <returns>
        /// A @AlsaVia.Mime.Headers.MessageId object containing the ID; or null if
        /// the specified message part does not have an ID.
        /// </returns>
        public MessageId ContentId
        {
            get { return contentId; }
        }

        /// <summary>
        /// Gets the filename associated with the message part.
        /// </summary>
        /// <returns>
        /// A string containing the filename; or null if the message part does not
        /// have a filename.
        /// </returns>
        public String FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// Gets the size, in bytes, of the message with all its MIME
        /// headers and encoding.
        /// </summary>
        /// <returns>
        /// The size of the message in bytes; or 0 if the message is empty or
        /// could not be retrieved from the server.
        /// </returns>
        public long Length
        {
            get { return length; }
        }

        internal string SectionId
        {
            get { return sectionId; }
        }

        /// <summary>
        /// Gets the kind of data associated with the message part.
        /// </summary>
        public ImapMessagePartKind Kind
        {
            get { return kind; }
        }

        /// <summary>
        /// Gets a ContentType object representing the "Content-Type"
        /// header for the message part.
        /// </summary>
        public ContentType ContentType
        {
            get { return contentType; }
        }

        internal ContentTransferEncoding ContentTransferEncoding
        {
            get { return transferEncoding; }
        }

        /// <summary>
        /// Gets an unique ID for the message part.
        /// </summary>
        public string Id
        {
            // Matches the format parsed by the section-ID constructor, for example "1.2/" followed
            // by the numeric encoding, so Id can be turned back into a part.
            get { return sectionId + "/" + (Int32)transferEncoding.Encoding; }
        }

        /// <summary>
        /// Rebuilds a part from an Id string "section/encoding". When the encoding is missing it
        /// defaults to Base64, and an unparsable one becomes 0. An encoding the library does not
        /// know is rejected, as is more than one slash.
        /// </summary>
        private ImapMessagePart(string sectionId)
        {
            if (sectionId == null)
            {
                throw new ArgumentNullException("sectionId");
            }

            string[] segments = sectionId.Split('/');

            if (segments.Length < 1 || segments.Length > 2)
            {
                throw new ArgumentException("Specified section ID is invalid.", "sectionId");
            }

            this.sectionId = segments[0];
            int encoding;

            if (segments.Length == 2)
            {
                encoding = ImapHelpers.ParseInt(segments[1], 0);
            }
            else
            {
                encoding = (int)TransferEncoding.Base64;
            }

            transferEncoding = new ContentTransferEncoding((TransferEncoding)encoding);

            if (!transferEncoding.IsKnown)
            {
                throw new ArgumentException("Specified section ID is invalid.", "sectionId");
            }

            contentType = new ContentType("application/octet-stream");
        }

        internal static ImapMessagePart FromSectionId(string sectionId)
        {
            return new ImapMessagePart(sectionId);
        }

        /// <summary>
        /// Builds the part from BODYSTRUCTURE fields. An unparsable Content-Type falls back to
        /// application/octet-stream. A missing or unknown transfer encoding falls back to Base64.
        /// An empty content ID is stored as null.
        /// </summary>
        internal ImapMessagePart(string mediaType, string subtype, string contentId, string charset, string encoding, string fileName, long length, string sectionId, ImapMessagePartKind kind)
        {
            // Text parts without a charset get us-ascii, so the Content-Type always carries a
            // charset for them.
            if (kind == ImapMessagePartKind.Text && charset == null)
            {
                charset = "us-ascii";
            }

            MimeHeader header;
            string value;

            if (charset != null)
            {
                value = String.Format(CultureInfo.InvariantCulture, "{0}/{1}; charset={2}", mediaType, subtype, charset);
            }
            else
            {
                value = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", mediaType, subtype);
            }

            header = new MimeHeader("Content-Type", value);
            contentType = header.Value as ContentType;

            if (contentType == null)
            {
                contentType = new ContentType("application/octet-stream");
            }

            header = new MimeHeader("Content-Transfer-Encoding", encoding);
            transferEncoding = header.Value as ContentTransferEncoding;

            if (transferEncoding == null || !transferEncoding.IsKnown)
            {
                transferEncoding = new ContentTransferEncoding(TransferEncoding.Base64);
            }

            this.subtype = subtype;
            this.contentId = contentId == null || contentId.Length == 0 ? null : new MessageId(contentId);
            this.fileName = fileName;
            this.length = length;
            this.sectionId = sectionId;
            this.kind = kind;
        }

        /// <summary>
        /// Wraps fetched section bytes in a minimal MIME entity: Content-Type and
        /// Content-Transfer-Encoding headers, a blank line, then the raw data. This lets the MIME
        /// parser decode the data. The stream is rewound to the start. Returns null when the value
        /// is not a byte array.
        /// </summary>
        internal MemoryStream CreateContentStream(object value)
        {
            byte[] data = value as byte[];

            if (data == null)
            {
                return null;
            }

            StringWriter writer = new StringWriter();
            writer.Write("Content-Type: ");
            contentType.Encode(writer);
            writer.Write("\r\n");
            writer.Write("Content-Transfer-Encoding: ");
            transferEncoding.Encode(writer);
            writer.Write("\r\n");
            writer.Write("\r\n");

            MemoryStream stream = new MemoryStream();

            // Headers are turned into bytes with the library's raw text encoding so they match the
            // raw byte data that follows.
            byte[] headerBytes = System.Text.Encoding.Latin1.GetBytes(writer.ToString());

            stream.Write(headerBytes, 0, headerBytes.Length);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;

            return stream;
        }
    }
}
