/*
 * Uploads messages to a mail folder and downloads whole messages, headers, parts and metadata over
 * the IMAP connection, and also lets callers send raw commands and probe the socket. The store
 * overloads all turn their input into either a parsed MIME message or raw bytes, then call one of
 * two append helpers while the operation lock is held and the session is authenticated. The
 * download overloads go through DownloadMessageData or FetchPartToStream and then write bytes to a
 * stream, a file or a parsed message. SendCommand and ReadResponse share the pendingTag and
 * pendingCommand fields, so a command must be sent before its response is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia.Net
{
    public partial class Imap : NetConnection, IDisposable
    {
        /// <summary>
        /// Takes the operation lock before the try block, so UnlockOperation runs only when the
        /// lock was actually taken. Any failure passes through HandleException and is then rethrown
        /// with its stack intact. The append gets a clone rather than the caller's instance.
        /// </summary>
        string StoreMessageCore(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords)
        {
            LockOperation();
            try
            {
                EnsureAuthenticated();
                return AppendMimeMessage(folder, (MimeMessage)message.Clone(), flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                UnlockOperation();
            }
        }

        /// <summary>
        /// Uses the same lock, authenticate and append sequence as the MIME overload. The
        /// MailMessage is converted with ToMimeMessage inside the lock, so a conversion failure
        /// also reaches HandleException.
        /// </summary>
        string StoreMessageCore(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords)
        {
            LockOperation();
            try
            {
                EnsureAuthenticated();
                return AppendMimeMessage(folder, message.ToMimeMessage(), flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                UnlockOperation();
            }
        }

        /// <summary>
        /// Checks arguments before any lock is taken, so a null or empty folder or a null message
        /// fails at once without touching the connection. Flags and keywords are passed through
        /// unchecked, and keywords may be null.
        /// </summary>
        [MethodStyle]
        public string StoreMessage(string folder, MailMessage message, ImapMessageFlags flags, params string[] keywords)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            return StoreMessageCore(folder, message, flags, keywords);
        }

        /// <summary>
        /// Builds a minimal message before taking the lock, so building it needs no connection. A
        /// null or empty from, to or subject leaves that header out. Date is always set from local
        /// time and a fresh Message-ID is always added. A null body becomes an empty one, so
        /// SetContent always receives a string. For example, ("INBOX", null, "a@b", "", null) gives
        /// a message with only To, Date and Message-ID headers and an empty body.
        /// </summary>
        string StoreMessageCore(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords)
        {
            MimeMessage mime = new MimeMessage();
            if (from != null && from.Length > 0)
            {
                mime.Headers.Add("From", from);
            }
            if (to != null && to.Length > 0)
            {
                mime.Headers.Add("To", to);
            }
            mime.Date = new MailDateTime(DateTime.Now);
            mime.MessageId = new MessageId();
            if (subject != null && subject.Length > 0)
            {
                mime.Subject = subject;
            }
            if (body == null)
            {
                body = "";
            }
            mime.SetContent(body);
            // Only the append runs under the lock, inside the same authenticate and error-handling
            // pattern as the other store paths.
            LockOperation();
            try
            {
                EnsureAuthenticated();
                return AppendMimeMessage(folder, mime, flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                UnlockOperation();
            }
        }

        /// <summary>
        /// Validates only the folder. The from, to, subject and body arguments may be null or
        /// empty, because the core method leaves those fields out or defaults them.
        /// </summary>
        [MethodStyle]
        public string StoreMessage(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, params string[] keywords)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            return StoreMessageCore(folder, from, to, subject, body, flags, keywords);
        }

        /// <summary>
        /// Parses the stream inside the lock and after authentication, so a parse error is also
        /// routed through HandleException. AllowAnyMessageBoundary replaces any default options on
        /// the new message before Load runs.
        /// </summary>
        string StoreMessageCore(string folder, Stream input, ImapMessageFlags flags, string[] keywords)
        {
            LockOperation();
            try
            {
                EnsureAuthenticated();
                MimeMessage mime = new MimeMessage();
                mime.Options = MimeOptions.AllowAnyMessageBoundary;
                mime.Load(input);
                return AppendMimeMessage(folder, mime, flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                UnlockOperation();
            }
        }

        /// <summary>
        /// Rejects a null input here. Whether the stream is readable is left for Load to find out.
        /// </summary>
        [MethodStyle]
        public string StoreMessage(string folder, Stream input, ImapMessageFlags flags, params string[] keywords)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            return StoreMessageCore(folder, input, flags, keywords);
        }

        /// <summary>
        /// Sends the stream's bytes as they are through AppendMessageData, without parsing them as
        /// MIME. The caller's internal date is sent along with the data.
        /// </summary>
        string StoreRawMessageCore(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords)
        {
            LockOperation();
            try
            {
                EnsureAuthenticated();
                return AppendMessageData(folder, input, flags, internalDate, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                UnlockOperation();
            }
        }

        /// <summary>
        /// All argument checks run before the lock is taken. Reading input.Length requires a stream
        /// that reports its length, and a non-seekable .NET stream throws NotSupportedException
        /// there.
        /// </summary>
        [MethodStyle]
        public string StoreRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, params string[] keywords)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            if (internalDate == null)
            {
                throw new ArgumentNullException("internalDate");
            }
            long length = input.Length;
            // Data longer than int.MaxValue bytes is refused. For example, a 3,000,000,000-byte
            // stream throws InvalidOperationException here, while a stream of exactly
            // 2,147,483,647 bytes is accepted.
            if (length > int.MaxValue)
            {
                throw new InvalidOperationException("Stream is too long.");
            }
            return StoreRawMessageCore(folder, input, flags, internalDate, keywords);
        }

        /// <summary>
        /// The overload taking a file path. Only the folder is checked for emptiness. An empty path
        /// is left for Load to reject.
        /// </summary>
        [MethodStyle]
        public string StoreMessage(string folder, string path, ImapMessageFlags flags, params string[] keywords)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            return StoreMessageCore(folder, path, flags, keywords);
        }

        /// <summary>
        /// Mirrors the stream overload but loads from the file path, with the same boundary option
        /// and the same lock and authentication order.
        /// </summary>
        string StoreMessageCore(string folder, string path, ImapMessageFlags flags, string[] keywords)
        {
            LockOperation();
            try
            {
                EnsureAuthenticated();
                MimeMessage mime = new MimeMessage();
                mime.Options = MimeOptions.AllowAnyMessageBoundary;
                mime.Load(path);
                return AppendMimeMessage(folder, mime, flags, keywords);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                UnlockOperation();
            }
        }

        /// <summary>
        /// Sends a caller-built command and records its tag, so ReadResponse can collect the reply
        /// afterwards. Each parameter must be a string or a byte array.
        /// </summary>
        [MethodStyle]
        public void SendCommand(string command, params object[] parameters)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (command.Length == 0)
            {
                throw new ArgumentException("Command has zero length.", "command");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            SendCommandCore(command, parameters);
        }

        /// <summary>
        /// Requires only a live connection and not authentication, so raw commands can be issued
        /// before login.
        /// </summary>
        void SendCommandCore(string command, object[] parameters)
        {
            LockOperation();
            try
            {
                EnsureConnected();

                // The match is case-insensitive and covers the whole command string, so "uid"
                // matches but "UID FETCH" passed as one string does not.
                bool isUid = string.Compare(command, "UID", true, CultureInfo.InvariantCulture) == 0;

                int offset = 0;
                // check for argument: "UID command [argument] [parameters]"
                if (isUid && parameters.Length > 0 && parameters[0] is string)
                {
                    command += " " + parameters[0];
                    offset = 1;
                }

                // The error messages report indexes into the caller's original array, hence i +
                // offset rather than i.
                object[] args = new object[parameters.Length - offset];
                for (int i = 0; i < args.Length; i++)
                {
                    object parameter = parameters[i + offset];
                    if (parameter == null)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter at index '{0}' is null.", i + offset),
                            "parameters");
                    }
                    if (parameter is byte[])
                    {
                        args[i] = parameter;
                    }
                    else if (parameter is string)
                    {
                        // Strings are wrapped in a StringBuilder and byte arrays are passed
                        // unchanged, so BuildCommand can tell text arguments from binary ones by
                        // their type. Any other type, such as an int, is rejected rather than
                        // converted.
                        args[i] = new StringBuilder(parameter.ToString());
                    }
                    else
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unsupported parameters type '{0}' at index '{1}'.",
                            parameter.GetType().ToString(), i + offset), "parameters");
                    }
                }

                // Both fields are set only after BuildCommand returns, so a failed build leaves no
                // pending state from this call. The command name is stored upper-cased in the
                // invariant culture, so later handling sees "UID FETCH" however the caller wrote
                // it.
                pendingTag = BuildCommand(command, args);
                pendingCommand = command.ToUpper(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                UnlockOperation();
            }
        }

        /// <summary>
        /// Collects the reply to the command last sent through SendCommand. It is meant to be
        /// called once for each SendCommand.
        /// </summary>
        [MethodStyle]
        public ImapResponse ReadResponse()
        {
            return ReadResponseCore();
        }

        /// <summary>
        /// Reads until the pending tag completes, with expunge handling set to Never. The response
        /// then goes through HandleResponse, so the connection state is updated as for built-in
        /// commands.
        /// </summary>
        ImapResponse ReadResponseCore()
        {
            LockOperation();
            try
            {
                EnsureConnected();
                ImapResponse response = ReadResponse(pendingCommand, ExpungeMode.Never, pendingTag, false);
                HandleResponse(pendingCommand, response, false);
                return response;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                // The pending tag and command are cleared in finally, so even a failed read leaves
                // no stale tag for the next ReadResponse.
                pendingCommand = null;
                pendingTag = null;
                UnlockOperation();
            }
        }

        /// <summary>
        /// Checks whether the socket is still usable without sending protocol data. It returns null
        /// when the socket looks alive, or a SocketException describing the failure.
        /// </summary>
        SocketException ProbeConnection()
        {
            LockOperation();
            try
            {
                EnsureConnected();
                ISocket socket = connection.Socket;
                ProxySocket proxySocket = socket as ProxySocket;
                if (proxySocket != null)
                {
                    // This branch applies only when the socket is a ProxySocket that exposes its
                    // underlying Socket. A missing inner socket counts as alive.
                    Socket rawSocket = proxySocket.Socket;
                    if (proxySocket.Socket == null)
                    {
                        return null;
                    }
                    bool blocking = rawSocket.Blocking;
                    try
                    {
                        // A zero-byte send in non-blocking mode makes the OS report the socket's
                        // state without waiting and without putting bytes on the wire. WouldBlock
                        // means the socket is merely busy and is treated as alive. Any other error
                        // closes the connection and is returned to the caller.
                        rawSocket.Blocking = false;
                        rawSocket.Send(new byte[1], 0, SocketFlags.None);
                    }
                    catch (SocketException error)
                    {
                        int code = error.NativeErrorCode;
                        if (code != (int)SocketError.WouldBlock)
                        {
                            CloseConnection();
                            return error;
                        }
                    }
                    // Puts back the caller's blocking mode before reporting the socket as alive.
                    rawSocket.Blocking = blocking;
                    return null;
                }
                // Any other socket is asked for its state directly. Anything but Connected is
                // reported as a synthetic ConnectionReset, so callers see one kind of error
                // whatever the cause.
                if (socket != null && socket.GetConnectionState() != SocketState.Connected)
                {
                    return new SocketException((int)SocketError.ConnectionReset);
                }
                return null;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                UnlockOperation();
            }
        }

        // issue a check to see if our connection is still alive
        public void CheckConnectionState()
        {
            SocketException error = ProbeConnection();
            if (error == null)
            {
                return;
            }
            ImapExceptionStatus status;
            int code = error.NativeErrorCode;
            if (code == (int)SocketError.ConnectionReset)
            {
                status = ImapExceptionStatus.ConnectionClosed;
            }
            else
            {
                status = ImapExceptionStatus.SocketError;
            }
            throw new ImapException(error, status);
        }

        /// <summary>
        /// Reports the connection state without throwing socket errors, except that a disposed
        /// instance throws ObjectDisposedException.
        /// </summary>
        public ImapConnectionState GetConnectionState()
        {
            if (state == ImapState.Disposed)
            {
                throw new ObjectDisposedException(ProtocolName);
            }
            // When no connection was ever made, no probe is attempted and the error code is 0. A
            // failed probe reports its native error code instead.
            if (!isConnected)
            {
                return new ImapConnectionState(false, 0);
            }
            SocketException error = ProbeConnection();
            if (error == null)
            {
                return ImapConnectionState.Connected;
            }
            return new ImapConnectionState(false, error.NativeErrorCode);
        }

        // default ToString
        public override string ToString()
        {
            // Formats as the protocol name followed by the instance id in parentheses.
            return string.Format("{0}({1})", ProtocolName, InstanceId);
        }

        // default authentication
        public void Login(string userName, string password)
        {
            // Uses automatic selection of the authentication method.
            Login(userName, password, ImapAuthentication.Auto);
        }

        /// <summary>
        /// Checks for updates with the argument 1.
        /// </summary>
        [MethodStyle]
        public bool CheckForUpdates()
        {
            return CheckForUpdates(1);
        }

        [MethodStyle]
        public void Purge()
        {
            // Purges with the ImapMessageSet.All set.
            Purge(ImapMessageSet.All);
        }

        /// <summary>
        /// Marks the messages for deletion by adding the Deleted flag with no keywords. Removal
        /// itself is left to a later purge.
        /// </summary>
        [MethodStyle]
        public void DeleteMessage(ImapMessageSet messageSet)
        {
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }
            SetMessageFlagsInternal(messageSet, ImapFlagAction.Add, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Clears the Deleted flag on every message in the selected folder.
        /// </summary>
        public void UndeleteMessage()
        {
            SetMessageFlagsInternal(ImapMessageSet.AllMessages, ImapFlagAction.Remove, ImapMessageFlags.Deleted, null);
        }

        /// <summary>
        /// Clears the Deleted flag on the given set.
        /// </summary>
        [MethodStyle]
        public void UndeleteMessage(ImapMessageSet messageSet)
        {
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }
            SetMessageFlagsInternal(messageSet, ImapFlagAction.Remove, ImapMessageFlags.Deleted, null);
        }

        public ImapFolderCollection GetFolderList(string folder, ImapFolderListMode mode)
        {
            return GetFolderList(folder, mode, false);
        }

        public ImapFolderCollection GetFolderList(string folder)
        {
            return GetFolderList(folder, ImapFolderListMode.All, false);
        }

        public ImapFolderCollection GetFolderList()
        {
            // An empty folder name together with All mode lists folders from the top of the
            // hierarchy.
            return GetFolderList("", ImapFolderListMode.All, false);
        }

        public void SelectFolder(string folder)
        {
            // Selects the folder with false as the second argument of the two-argument overload.
            SelectFolder(folder, false);
        }

        [MethodStyle]
        public void UnselectFolder()
        {
            // Unselects with false as the argument of the one-argument overload.
            UnselectFolder(false);
        }

        /// <summary>
        /// Searches across all messages and returns the requested fields for each match.
        /// </summary>
        [MethodStyle]
        public ImapMessageCollection Search(ImapListFields fields, params ImapSearchParameter[] parameters)
        {
            return Search(ImapMessageSet.AllMessages, fields, parameters);
        }

        /// <summary>
        /// Searches all messages and returns envelope fields for each match.
        /// </summary>
        public ImapMessageCollection Search(params ImapSearchParameter[] parameters)
        {
            return Search(ImapMessageSet.AllMessages, ImapListFields.Envelope, parameters);
        }

        /// <summary>
        /// Fetches one message by sequence number and returns either its raw headers or its raw
        /// full data, depending on request. An offset and length of -1 request the whole message.
        /// Both a missing entry and an empty body throw OperationFailure, so callers never receive
        /// null.
        /// </summary>
        byte[] DownloadMessageData(int sequenceNumber, int request, long remoteOffset, int length)
        {
            ImapMessageSet set = ImapMessageSet.FromSingle(sequenceNumber);
            ImapMessageCollection messages = GetMessageListInternal(set, request, false, remoteOffset, length);
            ImapMessageInfo info = messages.Find(sequenceNumber);
            if (info == null)
            {
                throw new ImapException("Message not found.", ImapExceptionStatus.OperationFailure);
            }
            byte[] data;
            // Only HeaderOnlyFlag selects RawHeaders. Any other request value, FullMessageFlag
            // included, reads RawMessage.
            if (request == HeaderOnlyFlag)
            {
                data = info.RawHeaders;
            }
            else
            {
                data = info.RawMessage;
            }
            if (data == null)
            {
                throw new ImapException("No message data found in response.", ImapExceptionStatus.OperationFailure);
            }
            return data;
        }

        /// <summary>
        /// The unique-id twin of the method above: the same fetch, selection and errors, but it
        /// looks the message up by unique id.
        /// </summary>
        byte[] DownloadMessageData(string uniqueId, int request, long remoteOffset, int length)
        {
            ImapMessageSet set = ImapMessageSet.FromSingle(uniqueId);
            ImapMessageCollection messages = GetMessageListInternal(set, request, false, remoteOffset, length);
            ImapMessageInfo info = messages.Find(uniqueId);
            if (info == null)
            {
                throw new ImapException("Message not found.", ImapExceptionStatus.OperationFailure);
            }
            byte[] data;
            if (request == HeaderOnlyFlag)
            {
                data = info.RawHeaders;
            }
            else
            {
                data = info.RawMessage;
            }
            if (data == null)
            {
                throw new ImapException("No message data found in response.", ImapExceptionStatus.OperationFailure);
            }
            return data;
        }

        /// <summary>
        /// Writes the selected byte range of a message to the stream and returns the number of
        /// bytes written. A negative offset is rejected here, and length is passed through
        /// unchecked.
        /// </summary>
        [MethodStyle]
        public long GetMessage(int sequenceNumber, Stream output, long remoteOffset, int length)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            if (!output.CanWrite)
            {
                throw new IOException("Stream is not writable.");
            }
            if (remoteOffset < 0)
            {
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            return GetMessageCore(sequenceNumber, output, remoteOffset, length);
        }

        /// <summary>
        /// Buffers the whole fetched range in memory before writing, so nothing reaches the output
        /// stream if the fetch fails.
        /// </summary>
        long GetMessageCore(int sequenceNumber, Stream output, long remoteOffset, int length)
        {
            byte[] data = DownloadMessageData(sequenceNumber, FullMessageFlag, remoteOffset, length);
            output.Write(data, 0, data.Length);
            return data.Length;
        }

        /// <summary>
        /// The unique-id twin of the ranged stream download.
        /// </summary>
        [MethodStyle]
        public long GetMessage(string uniqueId, Stream output, long remoteOffset, int length)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            if (!output.CanWrite)
            {
                throw new IOException("Stream is not writable.");
            }
            if (remoteOffset < 0)
            {
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            return GetMessageCore(uniqueId, output, remoteOffset, length);
        }

        long GetMessageCore(string uniqueId, Stream output, long remoteOffset, int length)
        {
            byte[] data = DownloadMessageData(uniqueId, FullMessageFlag, remoteOffset, length);
            output.Write(data, 0, data.Length);
            return data.Length;
        }

        /// <summary>
        /// Passes -1 for both offset and length, which asks DownloadMessageData for the entire
        /// message.
        /// </summary>
        [MethodStyle]
        public long GetMessage(int sequenceNumber, Stream output)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            if (!output.CanWrite)
            {
                throw new IOException("Stream is not writable.");
            }
            return GetMessageCore(sequenceNumber, output, -1, -1);
        }

        /// <summary>
        /// Downloads the whole message by unique id, passing -1 for offset and length.
        /// </summary>
        [MethodStyle]
        public long GetMessage(string uniqueId, Stream output)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            if (!output.CanWrite)
            {
                throw new IOException("Stream is not writable.");
            }
            return GetMessageCore(uniqueId, output, -1, -1);
        }

        /// <summary>
        /// Validates the sequence number before the file is created, so an invalid number does not
        /// leave an empty file behind.
        /// </summary>
        [MethodStyle]
        public long GetMessage(int sequenceNumber, string fileName, long remoteOffset, int length)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (fileName.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "fileName");
            }
            if (remoteOffset < 0)
            {
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            ImapMessageSet.Validate(sequenceNumber);
            return GetMessageCore(sequenceNumber, fileName, remoteOffset, length);
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one, and FileShare.None keeps
        /// other handles out while writing. The using block closes the file even when the download
        /// throws, which can leave a partial or empty file.
        /// </summary>
        long GetMessageCore(int sequenceNumber, string fileName, long remoteOffset, int length)
        {
            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                return GetMessageCore(sequenceNumber, stream, remoteOffset, length);
            }
        }

        /// <summary>
        /// The unique-id twin of the ranged file download. The id is checked with
        /// ImapMessageSet.Validate before the file is opened.
        /// </summary>
        [MethodStyle]
        public long GetMessage(string uniqueId, string fileName, long remoteOffset, int length)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (fileName.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "fileName");
            }
            if (remoteOffset < 0)
            {
                throw new ArgumentOutOfRangeException("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            ImapMessageSet.Validate(uniqueId);
            return GetMessageCore(uniqueId, fileName, remoteOffset, length);
        }

        /// <summary>
        /// Opens, truncates and exclusively locks the file just as the sequence-number version
        /// does.
        /// </summary>
        long GetMessageCore(string uniqueId, string fileName, long remoteOffset, int length)
        {
            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                return GetMessageCore(uniqueId, stream, remoteOffset, length);
            }
        }

        /// <summary>
        /// Downloads the whole message by sequence number into a new or truncated file.
        /// </summary>
        [MethodStyle]
        public long GetMessage(int sequenceNumber, string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (fileName.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "fileName");
            }
            ImapMessageSet.Validate(sequenceNumber);
            return GetMessageCore(sequenceNumber, fileName);
        }

        /// <summary>
        /// Goes through the public stream overload, so the stream is checked for writability a
        /// second time. A FileStream opened ReadWrite always passes that check.
        /// </summary>
        long GetMessageCore(int sequenceNumber, string fileName)
        {
            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                return GetMessage(sequenceNumber, stream);
            }
        }

        /// <summary>
        /// Downloads the whole message by unique id into a file, validating the id first.
        /// </summary>
        [MethodStyle]
        public long GetMessage(string uniqueId, string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (fileName.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", "fileName");
            }
            ImapMessageSet.Validate(uniqueId);
            return GetMessageCore(uniqueId, fileName);
        }

        /// <summary>
        /// Calls the core stream method directly with -1 and -1 to fetch the entire message.
        /// </summary>
        long GetMessageCore(string uniqueId, string fileName)
        {
            using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                return GetMessageCore(uniqueId, stream, -1, -1);
            }
        }

        /// <summary>
        /// Downloads the full message by sequence number and parses it.
        /// </summary>
        [MethodStyle]
        public MimeMessage GetMimeMessage(int sequenceNumber)
        {
            return GetMimeMessageCore(sequenceNumber);
        }

        /// <summary>
        /// The whole message is held in memory and then parsed. The ignore settings are OR-ed into
        /// the message's default options, so the new MimeMessage keeps any options it starts with.
        /// </summary>
        MimeMessage GetMimeMessageCore(int sequenceNumber)
        {
            MemoryStream data = new MemoryStream(DownloadMessageData(sequenceNumber, FullMessageFlag, -1, -1));
            MimeMessage message = new MimeMessage();
            if (Settings.IgnoreUnparsableHeaders)
            {
                message.Options |= MimeOptions.IgnoreUnparsableHeaders;
            }
            if (Settings.IgnoreUnparsableSignatures)
            {
                message.Options |= MimeOptions.IgnoreUnparsableSignatures;
            }
            message.Load(data);
            return message;
        }

        /// <summary>
        /// Downloads the full message by unique id and parses it.
        /// </summary>
        [MethodStyle]
        public MimeMessage GetMimeMessage(string uniqueId)
        {
            return GetMimeMessageCore(uniqueId);
        }

        /// <summary>
        /// Unlike the sequence-number version, this one overwrites the starting options instead of
        /// adding to them, so the result is only the chosen ignore flags.
        /// </summary>
        MimeMessage GetMimeMessageCore(string uniqueId)
        {
            MemoryStream data = new MemoryStream(DownloadMessageData(uniqueId, FullMessageFlag, -1, -1));
            MimeMessage message = new MimeMessage();
            message.Options = Settings.IgnoreUnparsableHeaders ? MimeOptions.IgnoreUnparsableHeaders : MimeOptions.None;
            if (Settings.IgnoreUnparsableSignatures)
            {
                message.Options |= MimeOptions.IgnoreUnparsableSignatures;
            }
            message.Load(data);
            return message;
        }

        /// <summary>
        /// Builds a MailMessage from the parsed MIME message for that sequence number.
        /// </summary>
        [MethodStyle]
        public MailMessage GetMailMessage(int sequenceNumber)
        {
            return GetMailMessageCore(sequenceNumber);
        }

        MailMessage GetMailMessageCore(int sequenceNumber)
        {
            MimeMessage mime = GetMimeMessage(sequenceNumber);
            return new MailMessage(mime);
        }

        [MethodStyle]
        public MailMessage GetMailMessage(string uniqueId)
        {
            return GetMailMessageCore(uniqueId);
        }

        /// <summary>
        /// Goes through the public GetMimeMessage, so parsing follows the unique-id option rules
        /// above.
        /// </summary>
        MailMessage GetMailMessageCore(string uniqueId)
        {
            MimeMessage mime = GetMimeMessage(uniqueId);
            return new MailMessage(mime);
        }

        /// <summary>
        /// Writes only the raw header block to the stream and returns its length in bytes.
        /// </summary>
        [MethodStyle]
        public long GetMessageHeaders(int sequenceNumber, Stream output)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            if (!output.CanWrite)
            {
                throw new IOException("Stream is not writable.");
            }
            return GetMessageHeadersCore(sequenceNumber, output);
        }

        /// <summary>
        /// HeaderOnlyFlag makes DownloadMessageData return RawHeaders. An empty header block throws
        /// rather than writing nothing.
        /// </summary>
        long GetMessageHeadersCore(int sequenceNumber, Stream output)
        {
            byte[] data = DownloadMessageData(sequenceNumber, HeaderOnlyFlag, -1, -1);
            output.Write(data, 0, data.Length);
            return data.Length;
        }

        /// <summary>
        /// The unique-id twin of the header download.
        /// </summary>
        [MethodStyle]
        public long GetMessageHeaders(string uniqueId, Stream output)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            if (!output.CanWrite)
            {
                throw new IOException("Stream is not writable.");
            }
            return GetMessageHeadersCore(uniqueId, output);
        }

        long GetMessageHeadersCore(string uniqueId, Stream output)
        {
            byte[] data = DownloadMessageData(uniqueId, HeaderOnlyFlag, -1, -1);
            output.Write(data, 0, data.Length);
            return data.Length;
        }

        /// <summary>
        /// Returns the part's bytes, or null if the part could not be fetched. This overload does
        /// not throw on a failed fetch.
        /// </summary>
        [MethodStyle]
        public byte[] GetMessagePart(int sequenceNumber, string partId)
        {
            return GetMessagePartCore(ImapMessageSet.FromSingle(sequenceNumber), partId, null, false);
        }

        [MethodStyle]
        public byte[] GetMessagePart(string uniqueId, string partId)
        {
            return GetMessagePartCore(ImapMessageSet.FromSingle(uniqueId), partId, null, false);
        }

        /// <summary>
        /// Streams the part to output and throws ImapException when the fetch fails.
        /// </summary>
        [MethodStyle(IgnoreReturnType = true)]
        public void GetMessagePart(int sequenceNumber, string partId, Stream output)
        {
            GetMessagePartCore(ImapMessageSet.FromSingle(sequenceNumber), partId, output, true);
        }

        [MethodStyle(IgnoreReturnType = true)]
        public void GetMessagePart(string uniqueId, string partId, Stream output)
        {
            GetMessagePartCore(ImapMessageSet.FromSingle(uniqueId), partId, output, true);
        }

        /// <summary>
        /// When no output is given, the part is collected in a private MemoryStream and returned as
        /// an array. When output is given, the data goes there and the return value is null. So a
        /// null return with throwOnError false can mean either success to a caller stream or
        /// failure, and the byte-array overloads only use it to mean failure.
        /// </summary>
        byte[] GetMessagePartCore(ImapMessageSet messageSet, string partId, Stream output, bool throwOnError)
        {
            MemoryStream buffer;
            if (output == null)
            {
                output = buffer = new MemoryStream();
            }
            else
            {
                buffer = null;
            }
            if (!FetchPartToStream(messageSet, partId, false, output))
            {
                if (throwOnError)
                {
                    throw new ImapException("Error while downloading message part.", ImapExceptionStatus.OperationFailure);
                }
                return null;
            }
            if (buffer != null)
            {
                return buffer.ToArray();
            }
            return null;
        }

        // redirector for default parameters
        public string StoreMessage(string folder, MimeMessage message)
        {
            return StoreMessage(folder, message, ImapMessageFlags.None, null);
        }

        public string StoreMessage(string folder, MailMessage message)
        {
            return StoreMessage(folder, message, ImapMessageFlags.None, null);
        }

        public string StoreMessage(string folder, string from, string to, string subject, string body)
        {
            return StoreMessage(folder, from, to, subject, body, ImapMessageFlags.None, null);
        }

        public string StoreMessage(string folder, Stream input)
        {
            return StoreMessage(folder, input, ImapMessageFlags.None, null);
        }

        public string StoreMessage(string folder, string path)
        {
            return StoreMessage(folder, path, ImapMessageFlags.None, null);
        }

        /// <summary>
        /// Passes null keywords, which reaches the params array as null rather than as an empty
        /// array.
        /// </summary>
        [MethodStyle]
        public string StoreMessage(string folder, MimeMessage message, ImapMessageFlags flags)
        {
            return StoreMessage(folder, message, flags, null);
        }

        /// <summary>
        /// Stores with the given flags and null keywords.
        /// </summary>
        [MethodStyle(OldStyleOnly = true)]
        public string StoreMessage(string folder, MailMessage message, ImapMessageFlags flags)
        {
            return StoreMessage(folder, message, flags, null);
        }

        [MethodStyle(OldStyleOnly = true)]
        public string StoreMessage(string folder, string from, string to, string subject, string body, ImapMessageFlags flags)
        {
            return StoreMessage(folder, from, to, subject, body, flags, null);
        }

        [MethodStyle(OldStyleOnly = true)]
        public string StoreMessage(string folder, Stream input, ImapMessageFlags flags)
        {
            return StoreMessage(folder, input, flags, null);
        }

        [MethodStyle(OldStyleOnly = true)]
        public string StoreMessage(string folder, string path, ImapMessageFlags flags)
        {
            return StoreMessage(folder, path, flags, null);
        }

        /// <summary>
        /// Stores raw data with the given internal date and no keywords. Validation happens in the
        /// five-argument overload.
        /// </summary>
        [MethodStyle(OldStyleOnly = true)]
        public string StoreRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate)
        {
            return StoreRawMessage(folder, input, flags, internalDate, null);
        }

        /// <summary>
        /// Passes true and an offset of 0 with length -1, which lists the requested fields rather
        /// than fetching a byte range. The collection is then trimmed by __Remove with the same
        /// fields before it is returned.
        /// </summary>
        ImapMessageCollection GetMessageListCore(ImapMessageSet messageSet, ImapListFields fields)
        {
            ImapMessageCollection messages = GetMessageListInternal(messageSet, (int)fields, true, 0, -1);
            messages.__Remove(fields);
            return messages;
        }

        /// <summary>
        /// A zero fields value is refused before the message set is checked, so passing zero fields
        /// with a null set reports the fields error.
        /// </summary>
        [MethodStyle]
        public ImapMessageCollection GetMessageList(ImapMessageSet messageSet, ImapListFields fields)
        {
            if (fields == 0)
            {
                throw new ArgumentException("No fields specified.", "fields");
            }
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }
            return GetMessageListCore(messageSet, fields);
        }

        public ImapMessageCollection GetMessageList(ImapMessageSet messageSet)
        {
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }
            return GetMessageListCore(messageSet, ImapListFields.Envelope);
        }

        [MethodStyle]
        public ImapMessageCollection GetMessageList(ImapListFields fields)
        {
            if (fields == 0)
            {
                throw new ArgumentException("No fields specified.", "fields");
            }
            return GetMessageListCore(ImapMessageSet.AllMessages, fields);
        }

        /// <summary>
        /// Lists envelope fields for every message in the selected folder.
        /// </summary>
        public ImapMessageCollection GetMessageList()
        {
            return GetMessageListCore(ImapMessageSet.AllMessages, ImapListFields.Envelope);
        }

        [MethodStyle]
        public ImapMessageInfo GetMessageInfo(int sequenceNumber, ImapListFields fields)
        {
            return GetMessageInfoCore(sequenceNumber, fields);
        }

        /// <summary>
        /// Fetches one message's info by sequence number and throws OperationFailure if the
        /// server's reply does not contain it. Complete is called with the requested fields before
        /// the info is returned.
        /// </summary>
        ImapMessageInfo GetMessageInfoCore(int sequenceNumber, ImapListFields fields)
        {
            ImapMessageCollection messages = GetMessageListInternal(ImapMessageSet.FromSingle(sequenceNumber), (int)fields, false, 0, -1);
            ImapMessageInfo info = messages.Find(sequenceNumber);
            if (info == null)
            {
                throw new ImapException("Message not found.", ImapExceptionStatus.OperationFailure);
            }
            info.Complete(fields);
            return info;
        }

        [MethodStyle]
        public ImapMessageInfo GetMessageInfo(string uniqueId, ImapListFields fields)
        {
            return GetMessageInfoCore(uniqueId, fields);
        }

        /// <summary>
        /// The unique-id twin of the above, looking the message up in the reply by its unique id.
        /// </summary>
        ImapMessageInfo GetMessageInfoCore(string uniqueId, ImapListFields fields)
        {
            ImapMessageCollection messages = GetMessageListInternal(ImapMessageSet.FromSingle(uniqueId), (int)fields, false, 0, -1);
            ImapMessageInfo info = messages.Find(uniqueId);
            if (info == null)
            {
                throw new ImapException("Message not found.", ImapExceptionStatus.OperationFailure);
            }
            info.Complete(fields);
            return info;
        }

        /// <summary>
        /// Sets the flags on the given set with null keywords.
        /// </summary>
        [MethodStyle(OldStyleOnly = true)]
        public void SetMessageFlags(ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags)
        {
            SetMessageFlags(messageSet, action, flags, null);
        }

        /// <summary>
        /// Wraps the sequence number in a single-message set and passes null keywords.
        /// </summary>
        [MethodStyle(OldStyleOnly = true)]
        public void SetMessageFlags(int sequenceNumber, ImapFlagAction action, ImapMessageFlags flags)
        {
            SetMessageFlags(ImapMessageSet.FromSingle(sequenceNumber), action, flags, null);
        }

        /// <summary>
        /// Wraps the unique id in a single-message set and passes null keywords.
        /// </summary>
        [MethodStyle(OldStyleOnly = true)]
        public void SetMessageFlags(string uniqueId, ImapFlagAction action, ImapMessageFlags flags)
        {
            SetMessageFlags(ImapMessageSet.FromSingle(uniqueId), action, flags, null);
        }
    }
}
