using System;

namespace AlsaVia.Net
{
    internal enum CommandPriority
    {
        Low,
        Normal,
        High
    }

    internal enum ConnectionPhase
    {
        Idle,
        Greeting,
        Login,
        Selecting,
        Fetching,
        Logout
    }

    internal enum ExpungeMode
    {
        Never,
        Always,
        OnClose,
        Manual
    }

    /// <summary>
    /// ImapAuthentication
    /// </summary>
    public enum ImapAuthentication
    {
        /// <summary>
        /// Auto has no summary; the numbering has a gap at 6, so the values must stay explicit.
        /// </summary>
        Auto = 0,
        /// <summary>
        /// Plain LOGIN
        /// </summary>
        Plain = 1,
        /// <summary>
        /// Digest MD5
        /// </summary>
        DigestMD5 = 2,
        /// <summary>
        /// CRAM MD5
        /// </summary>
        CramMD5 = 3,
        /// <summary>
        /// LOGIN command
        /// </summary>
        Login = 4,
        /// <summary>
        /// ClearText
        /// </summary>
        ClearText = 5,
        /// <summary>
        /// Ntlm
        /// </summary>
        Ntlm = 7,
        /// <summary>
        /// External
        /// </summary>
        External = 8,
        /// <summary>
        /// GSS-API.
        /// </summary>
        GssApi = 9,
        /// <summary>
        /// OAuth 2.0
        /// </summary>
        OAuth20 = 10
    }

    /// <summary>
    /// Specifies the kind of error that occurred.
    /// </summary>
    public enum ImapExceptionStatus
    {
        /// <summary>
        /// Values are explicit and may be stored or compared by number, so they should not be
        /// renumbered.
        /// </summary>
        ConnectFailure = 0,
        ConnectionClosed = 1,
        SocketError = 2,
        NameResolutionFailure = 3,
        Pending = 4,
        ProtocolError = 5,
        ProxyNameResolutionFailure = 6,
        OperationAborted = 7,
        UnclassifiableError = 8,
        ServerProtocolViolation = 9,
        Timeout = 10,
        AsyncError = 11,
        LoginRequired = 12,
        OperationFailure = 13,
        ParsingError = 14
    }

    /// <summary>
    /// Specifies optional extensions used while communicating with the IMAP server.
    /// </summary>
    [Flags]
    public enum ImapExtensions : long
    {
        /// <summary>
        /// The UIDPLUS extension is used to further reduce the number of round trips required.
        /// </summary>
        UniqueIdPlus = 1,
        /// <summary>
        /// The LITERAL+ extension is used to combine LITERAL requests, which reduces the number of round trips required.
        /// </summary>
        LiteralPlus = 2,
        /// <summary>
        /// The IDLE extension allows polling-less message count and expunge notifications (Email 
        /// sent to the server is not received as a notification).
        /// </summary>
        Idle = 4,
        /// <summary>
        /// Returns special useful folders to help organize the messages e.g. archive, sent.
        /// </summary>
        Xlist = 8,
        /// <summary>
        /// Compression reduces the amount of data transfered from and to the server.
        /// </summary>
        Compression = 16,
        /// <summary>
        /// Enables support for explicit SSL/TLS where the server uses the same port as the 
        /// non-secured implementation of the server then runs an explicit handshake to negotiate
        /// switching to secured communications.
        /// </summary>
        ExplicitSecurity = 32,
        /// <summary>
        /// All the extensions.
        /// </summary>
        All = 63
    }

    /// <summary>
    /// Specifies the method to use to alter message flags in ImapClient.SetMessageFlags
    /// </summary>
    public enum ImapFlagAction
    {
        /// <summary>
        /// Adds the specified flags to the message.
        /// </summary>
        Add,
        /// <summary>
        /// Removes the specified flags from the message.
        /// </summary>
        Remove,
        /// <summary>
        /// Replaces all flags.
        /// </summary>
        Replace
    }

    /// <summary>
    /// Specifies how to list folders in ImapClient.ListFolders()
    /// </summary>
    public enum ImapFolderListMode
    {
        /// <summary>
        /// Lists all folders, equivalent to issuing a LIST command.
        /// </summary>
        All,
        /// <summary>
        /// Lists only subscribed folders, equivalent to issuing an LSUB command.
        /// </summary>
        Subscribed
    }

    /// <summary>
    /// Specifies the special-use of the folder.  This functionality is an extension and may not be available on all servers.
    /// </summary>
    public enum ImapFolderSpecialUse
    {
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// Inbox folder (this is not from an extension but part of the main standard).
        /// </summary>
        Inbox,
        /// <summary>
        /// All folder.
        /// </summary>
        All,
        /// <summary>
        /// Archive folder.
        /// </summary>
        Archive,
        /// <summary>
        /// Drafts folder.
        /// </summary>
        Drafts,
        /// <summary>
        /// Flagged folder (sometimes equivalent to IMAP-flagged messages as well).
        /// </summary>
        Flagged,
        /// <summary>
        /// Junk folder.
        /// </summary>
        Junk,
        /// <summary>
        /// Sent Mail folder.
        /// </summary>
        Sent,
        /// <summary>
        /// Trash folder.
        /// </summary>
        Trash,
        /// <summary>
        /// A virtual folder where important messages are presented first.  Gmail specific.
        /// </summary>
        Important
    }

    /// <summary>
    /// Specifies which fields to fetch in ImapClient.ListMessages, this is a bitfield.
    /// </summary>
    [Flags]
    public enum ImapListFields
    {
        None = 0,

        /// <summary>
        /// Fetch the SequenceNumber of messages.
        /// </summary>
        SequenceNumber = 1,
        /// <summary>
        /// Fetch the UniqueId of messages.
        /// </summary>
        UniqueId = 2,
        /// <summary>
        /// Fetch the Length in octets of messages
        /// </summary>
        Length = 4,
        /// <summary>
        /// Fetch the Flags of messages.
        /// </summary>
        Flags = 8,
        /// <summary>
        /// Fetch the received date of messages.
        /// </summary>
        ReceivedDate = 16,
        /// <summary>
        /// Fetch fast (equivalent to ALL in the IMAP4 specification).
        ///
        /// Equivalent to Flags | Length | ReceivedDate | SequenceNumber | UniqueId.
        /// </summary>
        Fast = 4 + 8 + 16 + 1 + 2,
        /// <summary>
        /// Fetch the envelope of messages.
        /// </summary>
        Envelope = 256 + 16 + 4 + 8 + 2 + 1,
        /// <summary>
        /// The complete headers of the message. Equivalent to MailInfo.Headers.
        /// </summary>
        FullHeaders = 512 + 256 + 16 + 4 + 8 + 2 + 1,
        /// <summary>
        /// Downloads a complete copy of the messages.
        /// </summary>
        Body = 1024,
        /// <summary>
        /// Specifies that the attachment information is downloaded.
        /// </summary>
        AttachmentInfo = 2048,
        /// <summary>
        /// Specifies that the attachment information is downloaded.
        /// </summary>
        MessageStructure = AttachmentInfo
    }

    /// <summary>
    /// Specifies the flags associated with the message.
    /// </summary>
    [Flags]
    public enum ImapMessageFlags
    {
        /// <summary>
        /// The message is not defined with any flags.
        /// </summary>
        None = 0,
        /// <summary>
        /// The message has been read.
        /// </summary>
        Seen = 1,
        /// <summary>
        /// The message has been answered.
        /// </summary>
        Answered = 2,
        /// <summary>
        /// The message is flagged for special attention.
        /// </summary>
        Flagged = 4,
        /// <summary>
        /// The message is marked for deletion.
        /// </summary>
        Deleted = 8,
        /// <summary>
        /// The message is still a draft.
        /// </summary>
        Draft = 16,
        /// <summary>
        /// The message is recently received on the server.
        /// </summary>
        Recent = 32,
        /// <summary>
        /// The message is using custom user defineable keywords.
        /// </summary>
        Keywords = 4096
    }

    /// <summary>
    /// Determines the sorting algorithm used to order the messages.
    /// </summary>
    public enum ImapMessageInfoComparerType
    {
        /// <summary>
        /// The message sort algorithm is based on sequence number.
        /// </summary>
        SequenceNumber,
        /// <summary>
        /// The message sort algorithm is based on origination date.
        /// </summary>
        OriginationDate,
        /// <summary>
        /// The message sort algorithm is based on local receive date.
        /// </summary>
        ReceivedDate,
        /// <summary>
        /// The message sort algorithm is based on the from address.
        /// </summary>
        From,
        /// <summary>
        /// The message sort algorithm is based on the to address.
        /// </summary>
        To,
        /// <summary>
        /// The message sort algorithm is based on the message subject.
        /// </summary>
        Subject
    }

    /// <summary>
    /// Type of message parts available (attachments)
    /// </summary>
    public enum ImapMessagePartKind
    {
        /// <summary>
        /// The message part is a text block.
        /// </summary>
        Text,
        /// <summary>
        /// The message part is a linked resource (eg picture) usually using the Content-ID.
        /// </summary>
        LinkedResource,
        /// <summary>
        /// The message part is an attachment.
        /// </summary>
        Attachment
    }

    /// <summary>
    /// Represents the type of unsolicited response sent by the ImapClient or server.
    /// </summary>
    public enum ImapNotification
    {
        /// <summary>
        /// No notification.
        /// </summary>
        None,
        /// <summary>
        /// The message count has changed.
        /// </summary>
        MessageCount,
        /// <summary>
        /// New messages are available.
        /// </summary>
        RecentMessages,
        /// <summary>
        /// A message has been deleted.
        /// </summary>
        MessageRemoved,
        /// <summary>
        /// New information is available about a message.
        /// </summary>
        MessageInfo,
        /// <summary>
        /// A command failed.
        /// </summary>
        Failure,
        /// <summary>
        /// A protocol error occurred which may resulted in disconnection.
        /// </summary>
        ProtocolError,
        /// <summary>
        /// A unsolicited success notification was received.
        /// </summary>
        Success,
        /// <summary>
        /// The connection is about to be closed.
        /// </summary>
        ClosingConnection,
        /// <summary>
        /// An alert message received.
        /// </summary>
        Alert,
        /// <summary>
        /// The UID validity value has changed.
        /// </summary>
        ValidityId
    }

    /// <summary>
    /// Options for the ImapClient.
    /// </summary>
    [Flags]
    public enum ImapOptions
    {
        /// <summary>
        /// Default options.
        /// </summary>
        None = 0,
        /// <summary>
        /// Specifies that unparsable headers should be ignored.  This would only be the 
        /// case where a message was corrupt from the beginning.
        /// </summary>
        IgnoreUnparsableHeaders = 1,
        /// <summary>
        /// Specifies that unparsable crypto signatures should be ignored.
        /// </summary>
        IgnoreUnparsableSignatures = 2,
        /// <summary>
        /// Specifies that the BODY.PEEK[] style should be used with GetMessage() method.
        /// </summary>
        UsePeekForGetMessage = 4
    }

    /// <summary>
    /// An IMAP response code.
    /// </summary>
    public enum ImapResponseCode
    {
        /// <summary>
        /// Unknown response or server error.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// The response is an OK response.
        /// </summary>
        Ok = 0,
        /// <summary>
        /// The response is a continuation request.
        /// </summary>
        ContinuationRequest = 1,
        /// <summary>
        /// The response is an unsolicited server response.
        /// </summary>
        Unsolicited = 2,
        /// <summary>
        /// The response is a NO response.
        /// </summary>
        No = 3,
        /// <summary>
        /// The response is a BAD command.
        /// </summary>
        Bad = 4
    }

    /// <summary>
    /// Specifies the type of the search paremeter.
    /// </summary>
    public enum ImapSearchParameterType
    {
        /// <summary>
        /// And together child parameters.
        /// </summary>
        And,
        /// <summary>
        /// Or together child parameters.
        /// </summary>
        Or,
        /// <summary>
        /// Not the parameter.
        /// </summary>
        Not,
        /// <summary>
        /// The parameter is a leaf condition.
        /// </summary>
        Leaf
    }

    /// <summary>
    /// Specifies the type of message state.
    /// </summary>
    public enum ImapState
    {
        /// <summary>
        /// The message is disconnected from the client.
        /// </summary>
        Disconnected,
        /// <summary>
        /// The client is connecting to the server.
        /// </summary>
        Connecting,
        /// <summary>
        /// The message is connected from the client and ready.
        /// </summary>
        Ready,
        /// <summary>
        /// The client is sending data.
        /// </summary>
        Sending,
        /// <summary>
        /// The client is reading from the server.
        /// </summary>
        Reading,
        /// <summary>
        /// The object is disposed.
        /// </summary>
        Disposed = 6
    }

    /// <summary>
    /// Specifies the type of data transfer state.
    /// </summary>
    public enum ImapTransferState
    {
        /// <summary>
        /// No transfer is taking place.
        /// </summary>
        None,
        /// <summary>
        /// Data is being downloaded.
        /// </summary>
        Downloading,
        /// <summary>
        /// Data is being uploaded.
        /// </summary>
        Uploading,
    }

    /// <summary>
    /// Defines the port numbers and is used with LookupSecurity() and SecurePortToSecurity().
    /// </summary>
    [Obsolete("This enum is deprecated. Use SslMode instead.", false), System.ComponentModel.Browsable(false), 
    System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public enum ImapSecurity
    {
        /// <summary>
        /// The connection is unsecure
        /// </summary>
        Unsecure,
        /// <summary>
        /// Communication is secured immediatly through use of the secured port for the connection.
        /// </summary>
        Implicit,
        /// <summary>
        /// Communication starts unsecure, then a command is issued to secure communication over the existing port.
        /// </summary>
        Explicit,
        /// <summary>
        /// Equivalent to Explicit.
        /// </summary>
        Secure = Explicit
    }
}
