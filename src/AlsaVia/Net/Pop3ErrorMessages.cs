/*
 * Message texts for POP3 exceptions, kept as constants in a class that cannot be instantiated;
 * entries containing {0} are composite format strings that need one argument.
 */
namespace AlsaVia.Net {
    using System;

    internal sealed class Pop3ErrorMessages {

        /// <summary>
        /// Takes the unique ID as argument {0}; the next entry takes the sequence number the same
        /// way.
        /// </summary>
        public const string DuplicateUniqueIdInCollection = "Pop3MessageCollection already contains message with unique ID '{0}'.";
        public const string DuplicateSequenceNumberInCollection = "Pop3MessageCollection already contains message with sequence number '{0}'.";
        public const string MessageNotInCollection = "Pop3MessageCollection does not contain the message.";
        public const string SequenceNumberOutOfRange = "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.";
        public const string NoFieldsSpecified = "No fields specified.";
        /// <summary>
        /// List variants of the duplicate messages, also formatted with the repeated value as {0}.
        /// </summary>
        public const string DuplicateSequenceNumberInList = "POP3 message list contains more than one message with an identical sequence number '{0}'.";
        public const string DuplicateUniqueIdInList = "POP3 message list contains more than one message with an identical unique ID '{0}'.";
        /// <summary>
        /// Pop3Channel.ReadLine throws this same text as a literal, so changing the constant alone
        /// does not change that message.
        /// </summary>
        public const string ResponseTooLong = "POP3 response is too long.";
        public const string InvalidResponse = "Invalid POP3 response.";
        public const string DisposedDuringOperation = "Pop3 object was disposed while an operation was in progress.";
        public const string ObjectDisposed = "Pop3 object was disposed.";
        public const string AbortTimeoutExceeded = "Abort timeout exceeded.";
        public const string TimeoutExceeded = "Timeout exceeded.";
        public const string OperationAborted = "The operation was aborted.";
        public const string InvalidTransferType = "Invalid transfer type.";
        public const string InvalidItemType = "Invalid item type.";
        public const string InvalidProxyType = "Invalid proxy type.";
        public const string NotConnected = "Not connected to the server.";
        public const string AlreadyConnected = "Already connected to the server.";
        /// <summary>
        /// Formatted with one argument that completes the sentence.
        /// </summary>
        public const string CannotFlushControlConnection = "Cannot flush control connection because the Pop3 object is {0}.";
        public const string PreviousResponseNotReceived = "Cannot send command to the server because the response for previous one was not received.";
        public const string InvalidLocalPath = "Local path is not a file path or you do not have permission to access it.";
        public const string MessageNumberMismatch = "Message number mismatch.";
        public const string AnotherOperationPending = "Another operation is pending.";
        public const string NotLocked = "Pop3 object is not locked.";
        /// <summary>
        /// Has the same text as InvalidTransferType.
        /// </summary>
        public const string InvalidDataTransferType = "Invalid transfer type.";
        /// <summary>
        /// Pop3ResponseParser throws this text as a literal rather than through the constant.
        /// </summary>
        public const string UnableToParseResponse = "Unable to parse server response.";
        public const string UnclassifiableError = "Unclassifiable POP3 error.";
        /// <summary>
        /// Also written as a literal in Pop3Channel.ReceiveBlock.
        /// </summary>
        public const string ConnectionClosed = "The server has closed the connection.";
        public const string ReceiveError = "Error while receiving response from the server.";
        public const string SendError = "Error while sending request to the server.";
        public const string TransferError = "Error while transferring data.";
        public const string LoginRequired = "The operation cannot be performed before a successful login.";
        /// <summary>
        /// {0} takes the name of the requested authentication method.
        /// </summary>
        public const string AuthenticationMethodNotSupported = "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.";
        public const string UnknownAuthenticationMethod = "Unknown authentication method.";
        public const string NotAwaitingResponse = "Not awaiting response.";
        /// <summary>
        /// Matches the literal thrown by Pop3Channel.ReceiveData.
        /// </summary>
        public const string UnexpectedDataAfterEnd = "Unexpected data following end of data.";
        public const string AlreadyAuthenticated = "Already authenticated.";
        /// <summary>
        /// {0} names the authentication method that was missing credentials.
        /// </summary>
        public const string CredentialsRequired = "You have to specify username and password for '{0}' authentication method.";
        public const string StreamNotWritable = "Stream is not writable.";
        public const string BadDigestMd5Response = "Bad DIGEST-MD5 response was received from the server.";

        /// <summary>
        /// The private constructor keeps the class a pure holder of constants.
        /// </summary>
        private Pop3ErrorMessages() {}
    }
}
