/*
 * Provides the message-retrieval operations of the Imap client in two asynchronous forms:
 * Task-returning methods that go through StartTask, and internal Begin/End pairs that go through
 * BeginOperation and EndOperation. Each public method and its Begin twin run the same argument
 * checks. Both then pass the same ImapCommand value and the same Object array of arguments to the
 * shared machinery, so the slot layout for a command must stay identical in both. Each End method
 * casts what EndOperation returns to the type its group produces and lists the commands its Begin
 * methods use. The nested AsyncCompletion class turns a finished IAsyncResult into the outcome of
 * a TaskCompletionSource.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using AlsaVia.Mail;
using AlsaVia.Mime;

namespace AlsaVia.Net
{
    /// <summary>Provides methods to retrieve email messages from an IMAP4 server.</summary>
    public partial class Imap : NetConnection, IDisposable, IFtpSession
    {
        /// <summary>Receives the message with the specified sequence number to a stream.</summary>
        public Task<Int64> GetMessageAsync (Int32 sequenceNumber, Stream output, Object state = null) {
            // These checks are not inside an async method, so a null stream throws from the call
            // itself instead of faulting the returned task.
            if (output == null)
                throw new ArgumentNullException("output");

            // A stream that cannot be written is refused with IOException before any command is
            // started.
            if (output.CanWrite == false)
                throw new IOException("Stream is not writable.");

            // The argument array has four slots: identifier, output, offset, length. The -1L and
            // -1 keep the same layout and types as the range overloads, which put a caller's
            // offset and length in slots 2 and 3.
            return StartTask<Int64>(
                this, ImapCommand.GetMessageStream, state,
                new Object[] { sequenceNumber, output, -1L, -1 }
            );
        }


        /// <summary>Receives the message with the specified unique identifier to a stream.</summary>
        public Task<Int64> GetMessageAsync (String uniqueId, Stream output, Object state = null) {
            // Same checks as the sequence-number overload. The identifier is a String here, and
            // the command is GetMessageUidStream.
            if (output == null)
                throw new ArgumentNullException("output");

            if (output.CanWrite == false)
                throw new IOException("Stream is not writable.");

            // Slot 0 carries the String identifier unchanged. No ImapMessageSet.Validate call runs
            // for the stream overloads, only for the file overloads below.
            return StartTask<Int64>(
                this, ImapCommand.GetMessageUidStream, state,
                new Object[] { uniqueId, output, -1L, -1 }
            );
        }

        /// <summary>
        /// Begin counterpart of the UID stream overload. Its IAsyncResult is finished with
        /// EndGetMessage, which accepts GetMessageUidStream among its six commands.
        /// </summary>
        internal IAsyncResult BeginGetMessage (String uniqueId, Stream output, AsyncCallback callback, Object state) {
            if (output == null)
                throw new ArgumentNullException("output");

            if (output.CanWrite == false)
                throw new IOException("Stream is not writable.");

            return BeginOperation(
                false, this, ImapCommand.GetMessageUidStream, callback, state,
                new Object[] { uniqueId, output, -1L, -1 }
            );
        }
        

        /// <summary>Receives a portion of the message with the specified sequence number to a file.</summary>
        public Task<Int64> GetMessageAsync (Int32 sequenceNumber, String fileName, Int64 remoteOffset, Int32 length, Object state = null) {
            // The file-range overloads need a non-null, non-empty path. An empty path raises
            // ArgumentException that names fileName.
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            // Only remoteOffset is range-checked here, and any value of 0 or more passes. Length
            // is forwarded as given: remoteOffset 1024 with length 512 reaches the operation as
            // slots 2 and 3.
            if (remoteOffset < 0)
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");

            // Validate runs after the local checks, so a null fileName is reported before a
            // rejected sequence number.
            ImapMessageSet.Validate(sequenceNumber);

            // Slot 2 is boxed as Int64 and slot 3 as Int32. Whoever unboxes them must use exactly
            // these types, which is why the stream overloads pass -1L rather than -1 in slot 2.
            return StartTask<Int64>(
                this, ImapCommand.GetMessageRange, state,
                new Object[] { sequenceNumber, fileName, remoteOffset, length }
            );
        }

        /// <summary>
        /// Begin twin of the sequence-number range overload. It keeps the checks and the slot
        /// layout identical, so either entry point feeds the same operation.
        /// </summary>
        internal IAsyncResult BeginGetMessage (Int32 sequenceNumber, String fileName, Int64 remoteOffset, Int32 length, AsyncCallback callback, Object state) {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            if (remoteOffset < 0)
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");

            ImapMessageSet.Validate(sequenceNumber);

            return BeginOperation(
                false, this, ImapCommand.GetMessageRange, callback, state,
                new Object[] { sequenceNumber, fileName, remoteOffset, length }
            );
        }


        /// <summary>Receives a portion of the message with the specified unique identifier to a file.</summary>
        public Task<Int64> GetMessageAsync (String uniqueId, String fileName, Int64 remoteOffset, Int32 length, Object state = null) {
            // UID version of the range overload: same path and offset rules, with the String
            // identifier going through the String overload of ImapMessageSet.Validate.
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            if (remoteOffset < 0)
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");

            ImapMessageSet.Validate(uniqueId);

            // GetMessageUidRange shares the four-slot layout of GetMessageRange, differing only in
            // slot 0 being a String.
            return StartTask<Int64>(
                this, ImapCommand.GetMessageUidRange, state,
                new Object[] { uniqueId, fileName, remoteOffset, length }
            );
        }

        /// <summary>
        /// Begin twin of the UID range overload; its result is read back through EndGetMessage.
        /// </summary>
        internal IAsyncResult BeginGetMessage (String uniqueId, String fileName, Int64 remoteOffset, Int32 length, AsyncCallback callback, Object state) {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            if (remoteOffset < 0)
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");

            ImapMessageSet.Validate(uniqueId);

            return BeginOperation(
                false, this, ImapCommand.GetMessageUidRange, callback, state,
                new Object[] { uniqueId, fileName, remoteOffset, length }
            );
        }


        /// <summary>Receives the message with the specified sequence number to a file.</summary>
        public Task<Int64> GetMessageAsync (Int32 sequenceNumber, String fileName, Object state = null) {
            // The whole-file overloads check the path but take no offset or length.
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            ImapMessageSet.Validate(sequenceNumber);

            // Only two slots, sequence number and file name, so this command's argument array is
            // shorter than the stream and range forms.
            return StartTask<Int64>(
                this, ImapCommand.GetMessageToFile, state,
                new Object[] { sequenceNumber, fileName }
            );
        }

        /// <summary>
        /// Begin twin of the whole-file sequence-number overload, with the same two-slot array.
        /// </summary>
        internal IAsyncResult BeginGetMessage (Int32 sequenceNumber, String fileName, AsyncCallback callback, Object state) {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            ImapMessageSet.Validate(sequenceNumber);

            return BeginOperation(
                false, this, ImapCommand.GetMessageToFile, callback, state,
                new Object[] { sequenceNumber, fileName }
            );
        }


        /// <summary>Receives the message with the specified unique identifier to a file.</summary>
        public Task<Int64> GetMessageAsync (String uniqueId, String fileName, Object state = null) {
            // UID whole-file overload: the path checks come first, then the String identifier is
            // validated.
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            ImapMessageSet.Validate(uniqueId);

            // GetMessageUidToFile uses the same two-slot layout as GetMessageToFile.
            return StartTask<Int64>(
                this, ImapCommand.GetMessageUidToFile, state,
                new Object[] { uniqueId, fileName }
            );
        }

        /// <summary>
        /// Begin twin of the UID whole-file overload.
        /// </summary>
        internal IAsyncResult BeginGetMessage (String uniqueId, String fileName, AsyncCallback callback, Object state) {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fileName");

            ImapMessageSet.Validate(uniqueId);

            return BeginOperation(
                false, this, ImapCommand.GetMessageUidToFile, callback, state,
                new Object[] { uniqueId, fileName }
            );
        }


        /// <summary>
        /// One End method serves all six message-download commands, since each produces an Int64.
        /// The array names every command this file's GetMessage Begin methods pass, so an
        /// IAsyncResult from any of them can be ended here.
        /// </summary>
        internal Int64 EndGetMessage (IAsyncResult asyncResult) {
            // The cast unboxes to Int64, so the operation's result must be a boxed Int64.
            return (Int64) EndOperation(
                asyncResult, this, "GetMessage",
                new Enum[] {
                    ImapCommand.GetMessageStream,  ImapCommand.GetMessageUidStream,
                    ImapCommand.GetMessageRange,  ImapCommand.GetMessageUidRange,
                    ImapCommand.GetMessageToFile,  ImapCommand.GetMessageUidToFile
                }
            );
        }


        /// <summary>Retrieves message with specified sequence number and composes a <see cref="MimeMessage"/> from headers and body.</summary>
        public Task<MimeMessage> GetMimeMessageAsync (Int32 sequenceNumber, Object state = null) {
            // No argument checks run here; the sequence number goes straight into a one-slot
            // array.
            return StartTask<MimeMessage>(
                this, ImapCommand.GetMimeMessage, state,
                new Object[] { sequenceNumber }
            );
        }

        /// <summary>
        /// Begin twin of GetMimeMessageAsync by sequence number.
        /// </summary>
        internal IAsyncResult BeginGetMimeMessage (Int32 sequenceNumber, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMimeMessage, callback, state,
                new Object[] { sequenceNumber }
            );
        }
        

        /// <summary>Retrieves message with specified unique identifier and composes a <see cref="MimeMessage"/> from headers and body.</summary>
        public Task<MimeMessage> GetMimeMessageAsync (String uniqueId, Object state = null) {
            // UID form: the String identifier is passed without a null or format check at this
            // level.
            return StartTask<MimeMessage>(
                this, ImapCommand.GetMimeMessageUid, state,
                new Object[] { uniqueId }
            );
        }

        /// <summary>
        /// Begin twin of the UID MimeMessage overload.
        /// </summary>
        internal IAsyncResult BeginGetMimeMessage (String uniqueId, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMimeMessageUid, callback, state,
                new Object[] { uniqueId }
            );
        }


        /// <summary>
        /// Both MimeMessage commands end here, and the result is cast to MimeMessage.
        /// </summary>
        internal MimeMessage EndGetMimeMessage (IAsyncResult asyncResult) {
            return (MimeMessage) EndOperation(
                asyncResult, this, "GetMimeMessage",
                new Enum[] { ImapCommand.GetMimeMessage,  ImapCommand.GetMimeMessageUid }
            );
        }


        /// <summary>Retrieves message with specified sequence number and composes a <see cref="MailMessage"/> from headers and body.</summary>
        public Task<MailMessage> GetMailMessageAsync (Int32 sequenceNumber, Object state = null) {
            // Same one-slot pattern as the MimeMessage methods, but with the MailMessage commands,
            // so the result is typed MailMessage.
            return StartTask<MailMessage>(
                this, ImapCommand.GetMailMessage, state,
                new Object[] { sequenceNumber }
            );
        }

        /// <summary>
        /// Begin twin of GetMailMessageAsync by sequence number.
        /// </summary>
        internal IAsyncResult BeginGetMailMessage (Int32 sequenceNumber, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMailMessage, callback, state,
                new Object[] { sequenceNumber }
            );
        }
        

        /// <summary>Retrieves message with specified unique identifier and composes a <see cref="MailMessage"/> from headers and body.</summary>
        public Task<MailMessage> GetMailMessageAsync (String uniqueId, Object state = null) {
            // UID form of the MailMessage retrieval.
            return StartTask<MailMessage>(
                this, ImapCommand.GetMailMessageUid, state,
                new Object[] { uniqueId }
            );
        }

        /// <summary>
        /// Begin twin of the UID MailMessage overload.
        /// </summary>
        internal IAsyncResult BeginGetMailMessage (String uniqueId, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMailMessageUid, callback, state,
                new Object[] { uniqueId }
            );
        }


        /// <summary>
        /// Ends both MailMessage commands and casts the result to MailMessage.
        /// </summary>
        internal MailMessage EndGetMailMessage (IAsyncResult asyncResult) {
            return (MailMessage) EndOperation(
                asyncResult, this, "GetMailMessage",
                new Enum[] { ImapCommand.GetMailMessage,  ImapCommand.GetMailMessageUid }
            );
        }


        /// <summary>Receives headers of the message with the specified sequence number to a stream.</summary>
        public Task<Int64> GetMessageHeadersAsync (Int32 sequenceNumber, Stream output, Object state = null) {
            // The header overloads check the output stream like the full-message stream overloads,
            // but use a two-slot array with no offset or length.
            if (output == null)
                throw new ArgumentNullException("output");

            if (output.CanWrite == false)
                throw new IOException("Stream is not writable.");

            // Slots are sequence number and output; the result is an Int64 read back as in the
            // download group.
            return StartTask<Int64>(
                this, ImapCommand.GetMessageHeaders, state,
                new Object[] { sequenceNumber, output }
            );
        }

        /// <summary>
        /// Begin twin of the sequence-number header overload.
        /// </summary>
        internal IAsyncResult BeginGetMessageHeaders (Int32 sequenceNumber, Stream output, AsyncCallback callback, Object state) {
            if (output == null)
                throw new ArgumentNullException("output");

            if (output.CanWrite == false)
                throw new IOException("Stream is not writable.");

            return BeginOperation(
                false, this, ImapCommand.GetMessageHeaders, callback, state,
                new Object[] { sequenceNumber, output }
            );
        }
        

        /// <summary>Receives headers of the message with the specified unique identifier to a stream.</summary>
        public Task<Int64> GetMessageHeadersAsync (String uniqueId, Stream output, Object state = null) {
            // UID form of the header download, with the same stream checks.
            if (output == null)
                throw new ArgumentNullException("output");

            if (output.CanWrite == false)
                throw new IOException("Stream is not writable.");

            return StartTask<Int64>(
                this, ImapCommand.GetMessageHeadersUid, state,
                new Object[] { uniqueId, output }
            );
        }

        /// <summary>
        /// Begin twin of the UID header overload.
        /// </summary>
        internal IAsyncResult BeginGetMessageHeaders (String uniqueId, Stream output, AsyncCallback callback, Object state) {
            if (output == null)
                throw new ArgumentNullException("output");

            if (output.CanWrite == false)
                throw new IOException("Stream is not writable.");

            return BeginOperation(
                false, this, ImapCommand.GetMessageHeadersUid, callback, state,
                new Object[] { uniqueId, output }
            );
        }


        /// <summary>
        /// Ends both header commands; the cast expects a boxed Int64.
        /// </summary>
        internal Int64 EndGetMessageHeaders (IAsyncResult asyncResult) {
            return (Int64) EndOperation(
                asyncResult, this, "GetMessageHeaders",
                new Enum[] { ImapCommand.GetMessageHeaders,  ImapCommand.GetMessageHeadersUid }
            );
        }


        /// <summary>Returns a byte array containing the content of message body part with specified sequence number and body part identifier.</summary>
        public Task<Byte[]> GetMessagePartAsync (Int32 sequenceNumber, String partId, Object state = null) {
            // A single GetMessagePart command serves both identifier kinds.
            // ImapMessageSet.FromSingle wraps the number or UID into a set, so slot 0 is always an
            // ImapMessageSet. A null stream in slot 2 with false in slot 3 is the form whose Task
            // result is a Byte[].
            return StartTask<Byte[]>(
                this, ImapCommand.GetMessagePart, state,
                new Object[] { ImapMessageSet.FromSingle(sequenceNumber), partId, null, false }
            );
        }

        /// <summary>
        /// Begin twin of the Byte[] part overload by sequence number.
        /// </summary>
        internal IAsyncResult BeginGetMessagePart (Int32 sequenceNumber, String partId, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMessagePart, callback, state,
                new Object[] { ImapMessageSet.FromSingle(sequenceNumber), partId, null, false }
            );
        }
        

        /// <summary>Returns a byte array containing the content of message body part with specified unique identifier and body part identifier.</summary>
        public Task<Byte[]> GetMessagePartAsync (String uniqueId, String partId, Object state = null) {
            // UID form: FromSingle on the String gives the same set-typed slot 0, so no separate
            // UID command is needed.
            return StartTask<Byte[]>(
                this, ImapCommand.GetMessagePart, state,
                new Object[] { ImapMessageSet.FromSingle(uniqueId), partId, null, false }
            );
        }

        /// <summary>
        /// Begin twin of the Byte[] part overload by UID.
        /// </summary>
        internal IAsyncResult BeginGetMessagePart (String uniqueId, String partId, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMessagePart, callback, state,
                new Object[] { ImapMessageSet.FromSingle(uniqueId), partId, null, false }
            );
        }
        

        /// <summary>Writes the content of message body part with specified sequence number and body part identifier to a stream.</summary>
        public Task GetMessagePartAsync (Int32 sequenceNumber, String partId, Stream output, Object state = null) {
            // The stream form puts the caller's stream in slot 2 and true in slot 3. It is started
            // as StartTask<Object> and returned as the non-generic Task, so callers get completion
            // only, with no value. The stream is not null-checked or write-checked here, unlike
            // the other stream overloads.
            return StartTask<Object>(
                this, ImapCommand.GetMessagePart, state,
                new Object[] { ImapMessageSet.FromSingle(sequenceNumber), partId, output, true }
            );
        }

        /// <summary>
        /// Begin twin of the stream part overload by sequence number.
        /// </summary>
        internal IAsyncResult BeginGetMessagePart (Int32 sequenceNumber, String partId, Stream output, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMessagePart, callback, state,
                new Object[] { ImapMessageSet.FromSingle(sequenceNumber), partId, output, true }
            );
        }
        

        /// <summary>Writes the content of message body part with specified unique identifier and body part identifier to a stream.</summary>
        public Task GetMessagePartAsync (String uniqueId, String partId, Stream output, Object state = null) {
            // UID form of writing a body part to a stream, with the same true flag in slot 3.
            return StartTask<Object>(
                this, ImapCommand.GetMessagePart, state,
                new Object[] { ImapMessageSet.FromSingle(uniqueId), partId, output, true }
            );
        }

        /// <summary>
        /// Begin twin of the UID stream part overload.
        /// </summary>
        internal IAsyncResult BeginGetMessagePart (String uniqueId, String partId, Stream output, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMessagePart, callback, state,
                new Object[] { ImapMessageSet.FromSingle(uniqueId), partId, output, true }
            );
        }


        /// <summary>
        /// Every part form ends here, and the result is cast to Byte[]. A null result casts to null
        /// without error, because Byte[] is a reference type.
        /// </summary>
        internal Byte[] EndGetMessagePart (IAsyncResult asyncResult) {
            return (Byte[]) EndOperation(
                asyncResult, this, "GetMessagePart",
                new Enum[] { ImapCommand.GetMessagePart }
            );
        }


        /// <summary>Retrieves list of messages that meet the specified <paramref name="messageSet"/>.</summary>
        public Task<ImapMessageCollection> GetMessageListAsync (ImapMessageSet messageSet, ImapListFields fields, Object state = null) {
            // A zero fields value means no flags were chosen, which is refused before the null-set
            // check.
            if (fields == 0)
                throw new ArgumentException("No fields specified.", "fields");

            // A null set is refused here. The overload that takes no set supplies
            // ImapMessageSet.AllMessages in its place.
            if (messageSet == null)
                throw new ArgumentNullException("messageSet");

            // Two slots: the set and the field flags.
            return StartTask<ImapMessageCollection>(
                this, ImapCommand.GetMessageList, state,
                new Object[] { messageSet, fields }
            );
        }

        /// <summary>
        /// Begin twin with the same two checks in the same order.
        /// </summary>
        internal IAsyncResult BeginGetMessageList (ImapMessageSet messageSet, ImapListFields fields, AsyncCallback callback, Object state) {
            if (fields == 0)
                throw new ArgumentException("No fields specified.", "fields");

            if (messageSet == null)
                throw new ArgumentNullException("messageSet");

            return BeginOperation(
                false, this, ImapCommand.GetMessageList, callback, state,
                new Object[] { messageSet, fields }
            );
        }
        

        /// <summary>Retrieves a list of all messages in the mailbox.</summary>
        public Task<ImapMessageCollection> GetMessageListAsync (ImapListFields fields, Object state = null) {
            // Zero fields is refused just as in the set-taking overload.
            if (fields == 0)
                throw new ArgumentException("No fields specified.", "fields");

            // Uses the shared ImapMessageSet.AllMessages as the message set, so only fields
            // needs checking.
            return StartTask<ImapMessageCollection>(
                this, ImapCommand.GetMessageList, state,
                new Object[] { ImapMessageSet.AllMessages, fields }
            );
        }

        /// <summary>
        /// Begin twin of the all-messages list overload; it passes the same shared set.
        /// </summary>
        internal IAsyncResult BeginGetMessageList (ImapListFields fields, AsyncCallback callback, Object state) {
            if (fields == 0)
                throw new ArgumentException("No fields specified.", "fields");

            return BeginOperation(
                false, this, ImapCommand.GetMessageList, callback, state,
                new Object[] { ImapMessageSet.AllMessages, fields }
            );
        }


        /// <summary>
        /// Both list overloads use the single GetMessageList command, so one command is enough
        /// here.
        /// </summary>
        internal ImapMessageCollection EndGetMessageList (IAsyncResult asyncResult) {
            return (ImapMessageCollection) EndOperation(
                asyncResult, this, "GetMessageList",
                new Enum[] { ImapCommand.GetMessageList }
            );
        }


        /// <summary>Retrieves info of the message with specified sequence number.</summary>
        public Task<ImapMessageInfo> GetMessageInfoAsync (Int32 sequenceNumber, ImapListFields fields, Object state = null) {
            // Unlike the list methods, fields is not checked for zero here; identifier and fields
            // go straight into a two-slot array.
            return StartTask<ImapMessageInfo>(
                this, ImapCommand.GetMessageInfo, state,
                new Object[] { sequenceNumber, fields }
            );
        }

        /// <summary>
        /// Begin twin of GetMessageInfoAsync by sequence number.
        /// </summary>
        internal IAsyncResult BeginGetMessageInfo (Int32 sequenceNumber, ImapListFields fields, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMessageInfo, callback, state,
                new Object[] { sequenceNumber, fields }
            );
        }
        

        /// <summary>Retrieves info of the message with specified unique identifier.</summary>
        public Task<ImapMessageInfo> GetMessageInfoAsync (String uniqueId, ImapListFields fields, Object state = null) {
            // UID form of the info lookup, under its own command GetMessageInfoUid.
            return StartTask<ImapMessageInfo>(
                this, ImapCommand.GetMessageInfoUid, state,
                new Object[] { uniqueId, fields }
            );
        }

        /// <summary>
        /// Begin twin of the UID info overload.
        /// </summary>
        internal IAsyncResult BeginGetMessageInfo (String uniqueId, ImapListFields fields, AsyncCallback callback, Object state) {
            return BeginOperation(
                false, this, ImapCommand.GetMessageInfoUid, callback, state,
                new Object[] { uniqueId, fields }
            );
        }


        /// <summary>
        /// Ends both info commands and casts the result to ImapMessageInfo.
        /// </summary>
        internal ImapMessageInfo EndGetMessageInfo (IAsyncResult asyncResult) {
            return (ImapMessageInfo) EndOperation(
                asyncResult, this, "GetMessageInfo",
                new Enum[] { ImapCommand.GetMessageInfo,  ImapCommand.GetMessageInfoUid }
            );
        }


        /// <summary>
        /// Members are numbered by position, starting at zero. Inserting or removing a member
        /// anywhere shifts the value of every member after it. The first 26 are the operations of
        /// 017's Imap.Async* files and Imap.LegacyExtensions (InvokeMethod runs them), the GetMessage
        /// ones ExecuteOperation's.
        /// </summary>
        private enum ImapCommand
        {
            /// <summary>
            /// Value 0. Values are only compared within this class, but the positions must match
            /// the code that dispatches on them.
            /// </summary>
            ExecuteCommand,
            Connect,
            Disconnect,
            Secure,
            Login,
            LoginGssApi,
            LoginPassword,
            CheckForUpdates,
            FolderExists,
            GetFolderList,
            UnselectFolder,
            SelectFolder,
            GetFolderInfo,
            Purge,
            PurgeMessageSet,
            Search,
            SetMessageFlags,
            CopyMessage,
            StoreMimeMessage,
            StoreMailMessage,
            StoreTextMessage,
            StoreStreamMessage,
            StoreStreamMessageWithDate,
            StoreFileMessage,
            SendCommand,
            ReadResponse,
            /// <summary>
            /// Value 26, the first member of the GetMessage group that this file's methods pass.
            /// </summary>
            GetMessageStream,
            GetMessageUidStream,
            GetMessageRange,
            GetMessageUidRange,
            GetMessageToFile,
            GetMessageUidToFile,
            GetMimeMessage,
            GetMimeMessageUid,
            GetMailMessage,
            GetMailMessageUid,
            GetMessageHeaders,
            GetMessageHeadersUid,
            GetMessagePart,
            GetMessageList,
            GetMessageInfo,
            GetMessageInfoUid,
            /// <summary>
            /// RequestCheckpoint is 42 and DeleteMessage 43, for 44 members in all; adding a member
            /// before them changes both values.
            /// </summary>
            RequestCheckpoint,
            DeleteMessage,
        }

        /// <summary>
        /// Converts a raw operation result of type U into the task's result type T. T is covariant,
        /// and U keeps the exact type the result is cast to.
        /// </summary>
        private delegate T ResultConverter<out T, U> (U source);
        /// <summary>
        /// Bridges an IAsyncResult-style completion to a TaskCompletionSource: whoever creates it
        /// fills in the public fields and uses OnAsyncComplete as the callback.
        /// </summary>
        private sealed class AsyncCompletion<T, U>
        {
            /// <summary>
            /// The source whose Task is handed to the caller. Every completion path goes through a
            /// TrySet call, so a second completion attempt returns false instead of throwing.
            /// </summary>
            public TaskCompletionSource<T> Completion;
            /// <summary>
            /// When true, the task's Exception is read after completion so that a fault nobody
            /// awaits is marked as observed.
            /// </summary>
            public Boolean ObserveException;
            /// <summary>
            /// The Imap instance that started the operation, passed to EndOperationCore.
            /// </summary>
            public Imap Owner;
            /// <summary>
            /// The single command this completion accepts; it becomes the one-element array of
            /// allowed commands.
            /// </summary>
            public ImapCommand Command;
            /// <summary>
            /// Optional. When null, the raw result is cast straight to T.
            /// </summary>
            public ResultConverter<T, U> Converter;

            /// <summary>
            /// Runs once the operation finishes. It never lets an exception escape: each outcome
            /// ends up as a result, a cancellation or a fault on the task.
            /// </summary>
            public void OnAsyncComplete (IAsyncResult asyncResult) {
                try
                {
                    Exception exception;
                    // Ending is done with an out exception instead of a throw. The name slot is
                    // null here, unlike the End methods above, which pass a method name.
                    Object result = Imap.EndOperationCore(
                        asyncResult, this.Owner, null, out exception, new Enum[] { this.Command }
                    );

                    // A null exception means success, so only then is the result converted.
                    if (exception == null)
                    {
                        // With no converter, a null result and a value-type T, such as Int64, make
                        // the unboxing cast throw NullReferenceException. The catch below then
                        // turns it into a faulted task.
                        this.Completion.TrySetResult((this.Converter != null) ? this.Converter((U) result) : (T) result);
                    }
                    else if (exception is OperationCanceledException) {
                        // A reported OperationCanceledException, including subclasses, maps to a
                        // cancelled task rather than a faulted one.
                        this.Completion.TrySetCanceled();
                    }
                    else {
                        // Any other reported failure faults the task with the original exception
                        // object.
                        this.Completion.TrySetException(exception);
                    }
                }
                catch (OperationCanceledException) {
                    // Covers a cancellation thrown during ending or converting, rather than
                    // reported through the out parameter.
                    this.Completion.TrySetCanceled();
                }
                catch (Exception e) {
                    // Anything else thrown while ending, casting or converting faults the task, so
                    // the callback itself never throws.
                    this.Completion.TrySetException(e);
                }

                // Runs after the task is already completed, so reading Exception never waits. It
                // is null unless the task faulted.
                if (this.ObserveException)
                {
                    // Reading Task.Exception marks a fault as observed, so it is not raised later
                    // as an unobserved task exception when no caller awaits the task.
                    Object _ = this.Completion.Task.Exception;
                }
            }
        }
    }
}
