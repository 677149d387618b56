namespace AlsaVia.Net
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Text;

    using AlsaVia.Mime;
    using AlsaVia.Mime.Headers;

    /// <summary>
    /// Represents summary information for an IMAP message.
    /// </summary>
    /// <include file="../include/IO.xml" path='DOCS/Item[@id="MailMessageInfo"]/remarks/node()' />
    [Serializable]
    public sealed class ImapMessageInfo
    {
        private int sequenceNumber;
        private string uniqueId;
        private ImapMessageFlags flags;
        private string[] keywords;
        private MimeMessage message;
        private ImapListFields validFields;
        private long length;
        private MailDateTime receivedDate;
        private Exception headersParsingError;
        private Exception bodyParsingError;
        private byte[] rawHeaders;
        private byte[] rawMessage;
        private string bodyText;
        private string bodyHtml;
        private bool hasAttachment;
        private bool hasResources;
        private bool isSignedOrEncrypted;

        /// <summary>
        /// Gets the IMAP fields in this instance that contain usable data.
        /// </summary>
        /// <includeExceptionComments />
        /// <summary>
        /// Gets the IMAP fields in this instance that contain usable data.
        /// </summary>
        public ImapListFields ValidFields
        {
            get { return validFields; }
        }

        /// <summary>
        /// Gets the error that occured when attempting to parse the message headers, if the error
        /// occured.
        /// </summary>
        /// <returns>
        /// The headers parsing exception, or null if no error occured.
        /// </returns>
        /// <summary>
        /// Gets the error that occured when attempting to parse the message headers, if the error
        /// occured.
        /// </summary>
        public Exception HeadersParsingError
        {
            get { return headersParsingError; }
        }

        /// <summary>
        /// Gets the error that occured when attempting to parse the message body, if the error
        /// occured.
        /// </summary>
        /// <returns>
        /// The body parsing exception, or null if no error occured.
        /// </returns>
        /// <summary>
        /// Gets the error that occured when attempting to parse the message body, if the error
        /// occured.
        /// </summary>
        public Exception BodyParsingError
        {
            get { return bodyParsingError; }
        }

        internal byte[] RawMessage
        {
            get { return rawMessage; }
        }

        internal byte[] RawHeaders
        {
            get { return rawHeaders; }
        }

        /// <summary>
        /// Gets a read-only copy of all the headers in this message header.
        /// </summary>
        /// <returns>
        /// The raw message headers; or null if the headers were not retrieved.
        /// </returns>
        /// <summary>
        /// Gets a read-only copy of all the headers in this message header.
        /// </summary>
        /// <remarks>
        /// 	<para>The returned array is a local copy and can be modified without affecting
        /// this instance of the server response.</para>
        /// </remarks>
        public byte[] GetRawHeaders()
        {
            if (rawHeaders == null)
            {
                return null;
            }

            return (byte[])rawHeaders.Clone();
        }

        /// <summary>
        /// Trims the fields to what the caller asked for after all FETCH items are applied.
        /// SetField may have stored a UID or kept the constructor's sequence number even when they
        /// were not requested; these are cleared so UniqueId reads null and SequenceNumber reads 0.
        /// </summary>
        internal void Complete(ImapListFields requestedFields)
        {
            if ((requestedFields & ImapListFields.UniqueId) != ImapListFields.UniqueId)
            {
                uniqueId = null;
            }

            if ((requestedFields & ImapListFields.SequenceNumber) != ImapListFields.SequenceNumber)
            {
                sequenceNumber = 0;
            }

            // Body is only kept valid when LoadBody stored at least one of the text or HTML
            // bodies. A request that produced neither, or a body that failed to parse, drops the
            // flag.
            if (bodyText == null && bodyHtml == null)
            {
                validFields &= ~ImapListFields.Body;
            }
        }

        private ArrayList parts = new ArrayList();

        internal ImapMessageInfo(int sequenceNumber, ImapListFields requestedFields)
        {
            this.sequenceNumber = sequenceNumber;
            flags = ImapMessageFlags.None;
            message = new MimeMessage();
            validFields = requestedFields;
        }

        /// <summary>
        /// Applies one FETCH data item to this summary. Unknown item names are ignored. The value
        /// is a byte array, an ResponseList or a Stream depending on the item, and a cast that fails
        /// leaves that item without effect.
        /// </summary>
        internal void SetField(string fieldName, object value, bool parseHeaders)
        {
            ResponseList list = value as ResponseList;
            byte[] data = value as byte[];

            switch (fieldName)
            {
                case "BODY[]":
                case "BODY.PEEK[]":
                case "RFC822":
                    // The full message is kept only when headers are not being parsed from it;
                    // with parseHeaders set, the raw bytes are discarded and only the header items
                    // fill this instance.
                    if (data != null && !parseHeaders)
                    {
                        rawMessage = data;
                    }

                    return;
                case "RFC822.SIZE":
                    // A missing or unparsable size falls back to 0, which is also what Length
                    // returns when Size was not requested.
                    length = ImapHelpers.ParseLong(ResponseList.ToText(value, System.Text.Encoding.Latin1), 0L);
                    return;
                case "UID":
                    uniqueId = value as String;

                    return;
                case "INTERNALDATE":
                    string date = ResponseList.ToText(value, System.Text.Encoding.Latin1);

                    if (date != null)
                    {
                        // The internal date is parsed through the Date header parser; when it is
                        // not a valid date, the cast yields null and ReceivedDate stays null.
                        receivedDate = new MimeHeader("Date", date).Value as MailDateTime;
                    }

                    return;
                case "FLAGS":
                    if (list != null)
                    {
                        flags = ImapHelpers.ParseMessageFlags(list);
                        keywords = ImapHelpers.GetCustomFlags(list);

                        // The Keywords flag mirrors whether any keywords were parsed, so it is set
                        // or cleared on every FLAGS update instead of being kept from an earlier
                        // value.
                        if (keywords != null)
                        {
                            flags |= ImapMessageFlags.Keywords;
                        }
                        else
                        {
                            flags &= ~ImapMessageFlags.Keywords;
                        }
                    }

                    return;
                case "RFC822.HEADER":
                case "BODY.PEEK[HEADER]":
                case "BODY[HEADER]":
                    if (data != null)
                    {
                        rawHeaders = data;

                        if (parseHeaders)
                        {
                            LoadHeaders(data);
                        }
                    }

                    return;
                case "ENVELOPE":
                    if (list != null)
                    {
                        LoadEnvelope(list);
                    }

                    return;
                case "BODY":
                    if (list != null)
                    {
                        // Parsing starts with an empty section prefix and the Text kind, so the
                        // first leaf part found becomes the body and gets section "TEXT" when the
                        // message is not multipart.
                        ParseBodyStructure(list, "", ImapMessagePartKind.Text);
                    }

                    return;
                case "BODY.PLAIN":
                case "BODY.HTML":
                    Stream stream = value as Stream;
                    LoadBody(fieldName, stream);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Decodes a body item into bodyText or bodyHtml. The stream is always closed, even when
        /// parsing fails. On a MimeException the Body field is dropped, the error is recorded and
        /// neither body string changes.
        /// </summary>
        private void LoadBody(string fieldName, Stream stream)
        {
            string content;
            MimeMessage body;

            try
            {
                body = new MimeMessage();
                body.Options = MimeOptions.OctetStreams;
                body.Load(stream);
                content = body.ContentString;
            }
            catch (MimeException exception)
            {
                validFields &= ~ImapListFields.Body;
                bodyParsingError = exception;
                return;
            }
            finally
            {
                stream.Close();
            }

            switch (fieldName)
            {
                case "BODY.PLAIN":
                    bodyText = content;
                    break;
                case "BODY.HTML":
                    bodyHtml = content;
                    break;
            }
        }

        /// <summary>
        /// Replaces the envelope-built message with one parsed from the raw header bytes. On
        /// failure only the Fast fields remain valid, and a placeholder message keeps the address
        /// and subject getters from returning through a null message.
        /// </summary>
        private void LoadHeaders(byte[] headers)
        {
            try
            {
                MemoryStream stream = new MemoryStream(headers, false);
                MimeMessage message = new MimeMessage();
                message.Options = MimeOptions.OctetStreams;
                message.Load(stream);

                // The member is assigned only after Load succeeds, so a failed parse never leaves
                // a half-loaded message in place.
                this.message = message;
            }
            catch (MimeException exception)
            {
                validFields &= ImapListFields.Fast;
                headersParsingError = exception;
                message = new MimeMessage();
                message.Subject = "Unparsable headers.";
            }
        }

        /// <summary>
        /// Builds a message from the ten-item IMAP ENVELOPE list in its fixed order: date, subject,
        /// from, sender, reply-to, to, cc, bcc, in-reply-to, message-id. Fewer than ten items
        /// counts as a parsing error.
        /// </summary>
        private void LoadEnvelope(ResponseList envelope)
        {
            try
            {
                if (envelope.Count < 10)
                {
                    throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                }

                MimeMessage envelopeMessage = new MimeMessage();

                string date = envelope.GetText(0);

                if (date != null)
                {
                    envelopeMessage.Headers.Add("Date", date);
                }

                String subject = envelope.GetDecodedText(1, true);

                if (subject != null)
                {
                    envelopeMessage.Headers.Add("Subject", subject);
                }

                envelopeMessage.Headers.Add(
                    new MimeHeader(
                        "From",
                        ParseAddresses(envelope.GetRaw(2))));

                MailAddressCollection senders = ParseAddresses(envelope.GetRaw(3));

                // Only the first sender is kept, because the Sender header holds a single address.
                // An empty list adds no header, and the Sender property then falls back to the
                // first From address.
                if (senders.Count > 0)
                {
                    envelopeMessage.Headers.Add(
                        new MimeHeader(
                            "Sender",
                            senders[0]));
                }

                envelopeMessage.Headers.Add(
                    new MimeHeader(
                        "Reply-To",
                        ParseAddresses(envelope.GetRaw(4))));

                envelopeMessage.Headers.Add(
                    new MimeHeader(
                        "To",
                        ParseAddresses(envelope.GetRaw(5))));

                envelopeMessage.Headers.Add(
                    new MimeHeader(
                        "Cc",
                        ParseAddresses(envelope.GetRaw(6))));

                envelopeMessage.Headers.Add(
                    new MimeHeader(
                        "Bcc",
                        ParseAddresses(envelope.GetRaw(7))));

                string inReplyTo = envelope.GetText(8);

                if (inReplyTo != null)
                {
                    envelopeMessage.Headers.Add("In-Reply-To", inReplyTo);
                }

                string messageId = envelope.GetText(9);

                if (messageId != null)
                {
                    envelopeMessage.Headers.Add("Message-ID", messageId);
                }

                // The new message replaces the old one only after every header is added, so a
                // failure partway through leaves the placeholder instead.
                message = envelopeMessage;
            }
            catch (ImapException exception)
            {
                // Both catch blocks behave the same: header-derived fields are marked invalid and
                // a placeholder subject is set so callers still get a non-null message.
                validFields &= ~(ImapListFields.Envelope & ~ImapListFields.Fast);
                headersParsingError = exception;

                message = new MimeMessage();
                message.Subject = "Unparsable envelope.";
            }
            catch (MimeException exception)
            {
                validFields &= ~(ImapListFields.Envelope & ~ImapListFields.Fast);
                headersParsingError = exception;

                message = new MimeMessage();
                message.Subject = "Unparsable envelope.";
            }
        }

        /// <summary>
        /// Reports whether a child of multipart/mixed counts as the message body: any text leaf, or
        /// a multipart/alternative or multipart/related container. Used so that only parts after
        /// the first body part become attachments.
        /// </summary>
        private static bool IsBodyPart(ResponseList structure)
        {
            bool isMultipart;
            string mediaType;
            string subtype;
            int partCount;

            if (!ParseBodyType(structure, out isMultipart, out mediaType, out subtype, out partCount))
            {
                return false;
            }

            if (isMultipart)
            {
                if (String.Compare(subtype, "alternative", true, CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }

                if (String.Compare(subtype, "related", true, CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }
            }
            else if (String.Compare(mediaType, "text", true, CultureInfo.InvariantCulture) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the type of a BODYSTRUCTURE node. A multipart node begins with nested lists, so
        /// its first item is not a string. The subtype is the first non-list item, and partCount is
        /// the number of leading child lists; for example, ((...)(...) "mixed" ...) gives partCount
        /// 2 and subtype "mixed". Returns false when the node is too short to read.
        /// </summary>
        private static bool ParseBodyType(ResponseList structure, out bool isMultipart, out string mediaType, out string subtype, out int partCount)
        {
            if (structure.Count < 2)
            {
                isMultipart = false;
                mediaType = null;
                subtype = null;
                partCount = 0;
                return false;
            }

            if ((mediaType = structure.GetText(0)) == null)
            {
                mediaType = "multipart";
                isMultipart = true;
                subtype = null;
                partCount = 0;

                for (int i = 0; i < structure.Count; i++)
                {
                    if (structure.GetRaw(i) is ResponseList)
                    {
                        partCount = i + 1;
                    }
                    else
                    {
                        subtype = structure.GetText(i);
                        break;
                    }
                }

                // A multipart node made only of lists has no subtype and is rejected.
                if (subtype == null)
                {
                    subtype = null;
                    return false;
                }
            }
            else
            {
                isMultipart = false;
                partCount = 0;

                // A single-part node needs at least type, subtype, parameters, id, description and
                // encoding; the size at index 6 is read separately and defaults to 0 when absent.
                if (structure.Count < 6)
                {
                    subtype = null;
                    return false;
                }

                subtype = structure.GetText(1);
            }

            return true;
        }

        /// <summary>
        /// Walks the BODYSTRUCTURE tree and adds a part for every leaf. sectionPrefix collects IMAP
        /// section numbers with a trailing dot (for example "2.1."), and kind is the role given to
        /// the leaves below. Containers only decide the kind and recurse.
        /// </summary>
        private void ParseBodyStructure(ResponseList structure, string sectionPrefix, ImapMessagePartKind kind)
        {
            bool isMultipart;
            String mediaType;
            String subtype;
            int partCount;

            if (!ParseBodyType(structure, out isMultipart, out mediaType, out subtype, out partCount))
            {
                return;
            }

            if (isMultipart)
            {
                // For multipart/signed only the first child, the signed content, is walked. The
                // signature part is not listed.
                if (String.Compare(subtype, "signed", true, CultureInfo.InvariantCulture) == 0)
                {
                    isSignedOrEncrypted = true;

                    ResponseList child = structure.GetRaw(0) as ResponseList;

                    if (child != null)
                    {
                        ParseBodyStructure(child, sectionPrefix + "1.", kind);
                    }
                }
                else if (String.Compare(subtype, "alternative", true, CultureInfo.InvariantCulture) == 0)
                {
                    for (int i = 0; i < partCount; i++)
                    {
                        ResponseList child = structure.GetRaw(i) as ResponseList;

                        if (child != null)
                        {
                            ParseBodyStructure(child, sectionPrefix + (i + 1) + ".", kind);
                        }
                    }
                }
                else if (String.Compare(subtype, "mixed", true, CultureInfo.InvariantCulture) == 0)
                {
                    // Children keep the Text kind until one that counts as a body has been walked.
                    // Every later child becomes an attachment. The kind changes after the
                    // recursive call, so the body part itself keeps its Text kind.
                    for (int i = 0; i < partCount; i++)
                    {
                        ResponseList child = structure.GetRaw(i) as ResponseList;

                        if (child != null)
                        {
                            ParseBodyStructure(child, sectionPrefix + (i + 1) + ".", kind);

                            if (IsBodyPart(child))
                            {
                                kind = ImapMessagePartKind.Attachment;
                            }
                        }
                    }
                }
                else
                {
                    // For related and other multiparts, the first child is the main content. Later
                    // children are linked resources for "related" and attachments otherwise,
                    // numbered from section 2.
                    ResponseList child = structure.GetRaw(0) as ResponseList;

                    if (child != null)
                    {
                        ParseBodyStructure(child, sectionPrefix + "1.", kind);
                    }

                    if (String.Compare(subtype, "related", true, CultureInfo.InvariantCulture) == 0)
                    {
                        kind = ImapMessagePartKind.LinkedResource;
                    }
                    else
                    {
                        kind = ImapMessagePartKind.Attachment;
                    }

                    for (int i = 1; i < partCount; i++)
                    {
                        child = structure.GetRaw(i) as ResponseList;

                        if (child != null)
                        {
                            ParseBodyStructure(child, sectionPrefix + (i + 1) + ".", kind);
                        }
                    }
                }
            }
            else
            {
                // S/MIME content is only flagged and not listed as a part, because its payload
                // cannot be read as plain content.
                if (String.Compare(mediaType, "application", true, CultureInfo.InvariantCulture) == 0 && subtype != null)
                {
                    if (String.Compare(subtype, "pkcs7-mime", true, CultureInfo.InvariantCulture) == 0)
                    {
                        isSignedOrEncrypted = true;
                        return;
                    }
                    else if (String.Compare(subtype, "x-pkcs7-mime", true, CultureInfo.InvariantCulture) == 0)
                    {
                        isSignedOrEncrypted = true;
                        return;
                    }
                }

                // A leaf whose media type string is "multipart" is not a real leaf, so it is not
                // listed. It only sets the signed flag.
                if (String.Compare(mediaType, "multipart", true, CultureInfo.InvariantCulture) == 0)
                {
                    if (subtype != null && String.Compare(subtype, "signed", true, CultureInfo.InvariantCulture) == 0)
                    {
                        isSignedOrEncrypted = true;
                    }

                    return;
                }

                // Under a Text context, a non-text leaf is downgraded to an attachment;
                // already-set kinds stay as they are.
                if (kind == ImapMessagePartKind.Text && String.Compare(mediaType, "text", true, CultureInfo.InvariantCulture) != 0)
                {
                    kind = ImapMessagePartKind.Attachment;
                }

                if (subtype == null)
                {
                    subtype = "unknown";
                }
                else
                {
                    subtype = subtype.ToLower(CultureInfo.InvariantCulture);
                }

                string contentId = structure.GetText(3);
                string description = structure.GetText(4);

                string encoding = structure.GetText(5);

                if (encoding == null)
                {
                    encoding = "7bit";
                }
                else
                {
                    encoding = encoding.ToLower(CultureInfo.InvariantCulture);
                }

                uint size = ImapHelpers.ParseUInt(structure.GetText(6), (UInt32)0U);

                ResponseList parameters = structure.GetRaw(2) as ResponseList;

                String charset = null;
                String name = null;

                if (parameters != null)
                {
                    // Parameters come as name/value pairs. The bound stops before a trailing
                    // unpaired name, and the first charset or name wins over later duplicates.
                    for (int i = 0; i < parameters.Count - 1; i += 2)
                    {
                        string parameterName = parameters.GetText(i);
                        string parameterValue = parameters.GetDecodedText(i + 1, true);

                        if (String.Compare(parameterName, "charset", true, CultureInfo.InvariantCulture) == 0)
                        {
                            if (charset == null)
                            {
                                charset = parameterValue;
                            }
                        }
                        else if (String.Compare(parameterName, "name", true, CultureInfo.InvariantCulture) == 0)
                        {
                            if (name == null)
                            {
                                name = parameterValue;
                            }
                        }
                    }
                }

                // When there is no name parameter, the part description is used as a file name.
                if (name == null)
                {
                    name = description;
                }

                // Drops the trailing dot, so "2.1." becomes section "2.1". A top-level single part
                // has no number and is fetched as "TEXT".
                if (sectionPrefix.Length == 0)
                {
                    sectionPrefix = "TEXT";
                }
                else
                {
                    sectionPrefix = sectionPrefix.Substring(0, sectionPrefix.Length - 1);
                }

                ImapMessagePart part = new ImapMessagePart(mediaType, subtype, contentId, charset, encoding, name, size, sectionPrefix, kind);
                parts.Add(part);

                switch (part.Kind)
                {
                    case ImapMessagePartKind.Attachment:
                        hasAttachment = true;
                        break;
                    case ImapMessagePartKind.LinkedResource:
                        hasResources = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Turns an IMAP address list into addresses. Each entry is (name, route, mailbox, host);
        /// the route is ignored. Entries that are not lists or have fewer than four items are
        /// skipped. A nil list gives an empty collection, never null.
        /// </summary>
        private static MailAddressCollection ParseAddresses(object value)
        {
            MailAddressCollection addresses = new MailAddressCollection();
            ResponseList list = value as ResponseList;

            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    ResponseList entry = list.GetRaw(i) as ResponseList;

                    if (entry != null && entry.Count >= 4)
                    {
                        string displayName = entry.GetDecodedText(0, true);
                        string mailbox = entry.GetText(2);
                        string host = entry.GetText(3);

                        if (displayName != null)
                        {
                            // The display name goes through the Subject header parser to decode
                            // encoded words.
                            displayName = new MimeHeader("Subject", displayName).Value.ToString();
                        }

                        MailAddress address;

                        // Without a host, the mailbox text is kept as a name-only address, as with
                        // group markers; without a mailbox, only the display name is kept.
                        if (mailbox != null && mailbox.Length > 0)
                        {
                            if (host != null && host.Length > 0)
                            {
                                address = new MailAddress(mailbox + "@" + host, displayName);
                            }
                            else
                            {
                                address = new MailAddress(null, mailbox);
                            }
                        }
                        else
                        {
                            address = new MailAddress(null, displayName);
                        }

                        addresses.AddInternal(address);
                    }
                }
            }

            return addresses;
        }

        /// <summary>
        /// Gets the sequence number of the message.
        /// </summary>
        /// <returns>
        /// Returns 0 if the ImapListFields.SequenceNumber field was not requested.
        /// </returns>
        /// <summary>
        /// Gets the sequence number of the message.
        /// </summary>
        /// <remarks>
        /// This may be 0 if the ImapListFields.SequenceNumber field was not requested.
        /// </remarks>
        public int SequenceNumber
        {
            get { return sequenceNumber; }
        }

        /// <summary>
        /// Gets the unique ID of the message.
        /// </summary>
        /// <returns>
        /// Returns null if the ImapListFields.UniqueId field was not requested.
        /// </returns>
        /// <summary>
        /// Gets the unique ID of the message.
        /// </summary>
        /// <remarks>
        /// This may be null if the ImapListFields.UniqueId field was not requested.
        /// </remarks>
        public string UniqueId
        {
            get { return uniqueId; }
        }

        /// <summary>
        /// Gets the message flags.
        /// </summary>
        /// <remarks>
        /// This returns ImapMessageFlags.None if the @ImapListFields.Flags field was not
        /// requested.
        /// </remarks>
        public ImapMessageFlags Flags
        {
            get { return flags; }
        }

        /// <summary>
        /// Gets a read-only copy of all the keywords associated with the message.
        /// </summary>
        /// <returns>
        /// An array containing the keywords; or an empty array if no keywords are
        /// available.
        /// </returns>
        /// <summary>
        /// Gets a read-only copy of all the keywords associated with the message.
        /// </summary>
        /// <remarks>
        /// 	<para>The returned array is a local copy and can be modified without affecting
        /// this instance of the server response.</para>
        /// </remarks>
        public string[] GetKeywords()
        {
            if (keywords == null)
            {
                return new String[0];
            }

            return (string[])keywords.Clone();
        }

        /// <summary>
        /// Gets whether the has been answered.
        /// </summary>
        /// <returns>
        /// Returns false if the @ImapListFields.Flags field was not requested.
        /// </returns>
        /// <summary>
        /// Gets whether the has been answered.
        /// </summary>
        public bool IsAnswered
        {
            get { return (flags & ImapMessageFlags.Answered) != 0; }
        }

        /// <summary>
        /// Gets whether the message has been marked as deleted.
        /// </summary>
        /// <returns>
        /// Returns false if the @ImapListFields.Flags field was not requested.
        /// </returns>
        /// <summary>
        /// Gets whether the message has been marked as deleted.
        /// </summary>
        /// <remarks>
        /// 	<para>Deleted messages are removed from the mailbox by issues the Imap4Client.Expunge(System.Boolean) command.</para>
        /// </remarks>
        public bool IsDeleted
        {
            get { return (flags & ImapMessageFlags.Deleted) != 0; }
        }

        /// <summary>
        /// Gets whether the message is in an incomplete state awaiting finalization.
        /// </summary>
        /// <returns>
        /// Returns false if the @ImapListFields.Flags field was not requested.
        /// </returns>
        /// <summary>
        /// Gets whether the message is in an incomplete state awaiting finalization.
        /// </summary>
        public bool IsDraft
        {
            get { return (flags & ImapMessageFlags.Draft) != 0; }
        }

        /// <summary>
        /// Gets whether the message has been marked as "flagged", which means "for
        /// attention" in IMAP4.
        /// </summary>
        /// <returns>
        /// Returns false if the @ImapListFields.Flags field was not requested.
        /// </returns>
        /// <summary>
        /// Gets whether the message has been marked as "flagged", which means "for
        /// attention" in IMAP4.
        /// </summary>
        public bool IsFlagged
        {
            get { return (flags & ImapMessageFlags.Flagged) != 0; }
        }

        /// <summary>
        /// Gets whether the message was recently delivered to the server.
        /// </summary>
        /// <returns>
        /// Returns false if the @ImapListFields.Flags field was not requested.
        /// </returns>
        /// <summary>
        /// Gets whether the message was recently delivered to the server.
        /// </summary>
        public bool IsRecent
        {
            get { return (flags & ImapMessageFlags.Recent) != 0; }
        }

        /// <summary>
        /// Gets whether the message has been viewed by any client.
        /// </summary>
        /// <returns>
        /// Returns false if the @ImapListFields.Flags field was not requested.
        /// </returns>
        /// <summary>
        /// Gets whether the message has been viewed by any client.
        /// </summary>
        public bool IsSeen
        {
            get { return (flags & ImapMessageFlags.Seen) != 0; }
        }

        /// <summary>
        /// Gets the total length of the rfc822 (MIME) message, in octets.
        /// </summary>
        /// <returns>
        /// Returns 0 if the @ImapListFields.Length field was not requested.
        /// </returns>
        /// <summary>
        /// Gets the total length of the rfc822 (MIME) message, in octets.
        /// </summary>
        public long Length
        {
            get { return length; }
        }

        /// <summary>
        /// Specifies when the message was sent.
        /// </summary>
        public MailDateTime Date
        {
            get { return message.Date; }
        }

        /// <summary>
        /// Specifies the date and time the message was received by the local mail server
        /// (datestamp).
        /// </summary>
        /// <returns>
        /// A @AlsaVia.Mime.Headers.MailDateTime object for the date and time the message
        /// envelope was first written by the server; or null if the
        /// @ImapListFields.ReceivedDate field was not requested.
        /// </returns>
        /// <summary>
        /// Specifies the date and time the message was received by the local mail server
        /// (datestamp).
        /// </summary>
        public MailDateTime ReceivedDate
        {
            get { return receivedDate; }
        }

        /// <summary>
        /// Specifies the author(s) of the message.
        /// </summary>
        /// <returns>A MailAddressCollection containing the addresses; or an empty
        /// collection if no addresses are available.</returns>
        public MailAddressCollection From
        {
            get { return message.From; }
        }

        /// <summary>
        /// Specifies the mailbox of the individual who was responsible for pushing the
        /// message into the mail system.
        /// </summary>
        /// <returns>A MailAddress if the header is available; otherwise, null.</returns>
        public MailAddress Sender
        {
            // Falls back to the first From address when no Sender header exists, and returns null
            // only when both are missing.
            get
            {
                MailAddress sender = message.Sender;

                if (sender != null)
                {
                    return sender;
                }

                if (message.From.Count > 0)
                {
                    return message.From[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Specifies the mailbox(es) to which the author of the message suggests that
        /// replies be sent.
        /// </summary>
        /// <returns>A MailAddressCollection containing the addresses; or an empty
        /// collection if no addresses are available.</returns>
        public MailAddressCollection ReplyTo
        {
            get { return message.ReplyTo; }
        }

        /// <summary>
        /// Specifies the primary recipients of the message.
        /// </summary>
        /// <returns>A MailAddressCollection containing the addresses; or an empty
        /// collection if no addresses are available.</returns>
        public MailAddressCollection To
        {
            get { return message.To; }
        }

        /// <summary>
        /// Specifies the addresses of others who are to receive the message, though the
        /// content of the message may not be directed at them.
        /// </summary>
        /// <returns>A MailAddressCollection containing the addresses; or an empty
        /// collection if no addresses are available.</returns>
        public MailAddressCollection CC
        {
            get { return message.CC; }
        }

        /// <summary>
        /// Specifies addresses of recipients of the message whose addresses are not to
        /// be revealed to other recipients of the message.
        /// </summary>
        /// <returns>A MailAddressCollection containing the addresses; or an empty
        /// collection if no addresses are available.</returns>
        public MailAddressCollection Bcc
        {
            get { return message.Bcc; }
        }

        /// <summary>
        /// Specifies the message identifier field.
        /// </summary>
        public MessageId MessageId
        {
            get { return message.MessageId; }
        }

        /// <summary>
        /// Specifies the message identifier(s) of the original message(s) to which the
        /// current message is a reply.
        /// </summary>
        /// <returns>A @AlsaVia.Mime.Headers.MessageIdCollection containing
        /// the identifiers; or an empty collection if no identifiers are available.</returns>
        public MessageIdCollection InReplyTo
        {
            get { return message.InReplyTo; }
        }

        /// <summary>
        /// Specifies a brief summary of the topic of the message.
        /// </summary>
        /// <returns>A string containing the subject of the message; empty string if set
        /// to an empty strings; or null if no subject header is available.</returns>
        public string Subject
        {
            get { return message.Subject; }
        }

        /// <summary>
        /// Gets a MimeHeaderCollection object that allows you to work with
        /// and modify all of the message headers in the message.
        /// </summary>
        public MimeHeaderCollection Headers
        {
            get { return message.Headers; }
        }

        /// <summary>
        /// Gets whether the message has an HTML body part.
        /// </summary>
        public bool HasBodyHtml
        {
            get { return !(bodyHtml == null); }
        }

        /// <summary>
        /// Gets whether the plain text body is present.
        /// </summary>
        public bool HasBodyText
        {
            get { return !(bodyText == null); }
        }

        /// <summary>
        /// Gets the body of the message as an HTML string.
        /// </summary>
        /// <returns>
        /// A string containing the HTML body contents; or an empty string if the HTML body
        /// is empty or was not retrieved.
        /// </returns>
        /// <summary>
        /// Gets the body of the message as an HTML string.
        /// </summary>
        public string BodyHtml
        {
            get { return bodyHtml == null ? "" : bodyHtml; }
        }

        /// <summary>
        /// Gets the body of the message as a plain or fixed-width text string.
        /// </summary>
        /// <returns>
        /// A string containing the plain text body contents; or an empty string if the
        /// plain text body is empty or was not retrieved.
        /// </returns>
        /// <summary>
        /// Gets the body of the message as a plain or fixed-width text string.
        /// </summary>
        public string BodyText
        {
            get { return bodyText == null ? "" : bodyText; }
        }

        /// <summary>
        /// Gets whether the message has attachments.
        /// </summary>
        public bool HasAttachment
        {
            get { return hasAttachment; }
        }

        /// <summary>
        /// Gets whether the message has embedded resources.
        /// </summary>
        public bool HasResources
        {
            get { return hasResources; }
        }

        /// <summary>
        /// Gets a read-only copy of the message parts.
        /// </summary>
        /// <returns>
        /// An array containing all the message parts; or empty array if the
        /// specified data was not requested from the server.
        /// </returns>
        public ImapMessagePart[] GetParts()
        {
            // Copies into a new array so callers cannot change the internal list.
            ImapMessagePart[] result = new ImapMessagePart[parts.Count];

            for (int i = 0; i < parts.Count; i++)
            {
                result[i] = (ImapMessagePart)parts[i];
            }

            return result;
        }

        /// <summary>
        /// Gets whether a message part is digitally signed or S/MIME encrypted.
        /// </summary>
        public bool IsSignedOrEncrypted
        {
            get { return isSignedOrEncrypted; }
        }
    }
}
