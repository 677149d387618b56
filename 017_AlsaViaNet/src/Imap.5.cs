using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

using AlsaVia.Connection;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;

namespace AlsaVia.Net
{
    public partial class Imap : ClientConnector, IDisposable
    {
        string StoreMessageCore(string folder, MimeMessage message, ImapMessageFlags flags, string[] keywords)
        {
            ___ddZ2C();
            try
            {
                ___ddG2D();
                // The message is cloned before it is stored, so the caller's instance is not
                // changed by the store step.
                return ___ddM3D(folder, (MimeMessage)message.Clone(), flags, keywords);
            }
            catch (Exception ex)
            {
                ___ddF3C(ex);
                throw;
            }
            finally
            {
                ___ddB2C();
            }
        }

        string StoreMessageCore(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords)
        {
            ___ddZ2C();
            try
            {
                ___ddG2D();
                return ___ddM3D(folder, message.ToMimeMessage(), flags, keywords);
            }
            catch (Exception ex)
            {
                ___ddF3C(ex);
                throw;
            }
            finally
            {
                ___ddB2C();
            }
        }

        [___ddUG]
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
            // Date and Message-ID are always set to the current time and a fresh id; From, To and
            // Subject are added only when non-empty.
            mime.Date = new MailDateTime(DateTime.Now);
            mime.MessageId = new MessageId();
            if (subject != null && subject.Length > 0)
            {
                mime.Subject = subject;
            }
            // A null body is stored as an empty body instead of failing.
            if (body == null)
            {
                body = "";
            }
            mime.SetContent(body);
            ___ddZ2C();
            try
            {
                ___ddG2D();
                return ___ddM3D(folder, mime, flags, keywords);
            }
            catch (Exception ex)
            {
                ___ddF3C(ex);
                throw;
            }
            finally
            {
                ___ddB2C();
            }
        }

        [___ddUG]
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

        string StoreMessageCore(string folder, Stream input, ImapMessageFlags flags, string[] keywords)
        {
            ___ddZ2C();
            try
            {
                ___ddG2D();
                MimeMessage mime = new MimeMessage();
                // Loaded messages accept any boundary form so that input from other sources still
                // parses before it is stored.
                mime.Options = MimeOptions.AllowAnyMessageBoundary;
                mime.Load(input);
                return ___ddM3D(folder, mime, flags, keywords);
            }
            catch (Exception ex)
            {
                ___ddF3C(ex);
                throw;
            }
            finally
            {
                ___ddB2C();
            }
        }

        [___ddUG]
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

        string StoreRawMessageCore(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, string[] keywords)
        {
            ___ddZ2C();
            try
            {
                ___ddG2D();
                return ___ddM3D(folder, input, flags, internalDate, keywords);
            }
            catch (Exception ex)
            {
                ___ddF3C(ex);
                throw;
            }
            finally
            {
                ___ddB2C();
            }
        }

        [___ddUG]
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
            // Reading Length requires a seekable stream; lengths over int.MaxValue are refused
            // before any command is sent.
            long length = input.Length;
            if (length > int.MaxValue)
            {
                throw new InvalidOperationException("Stream is too long.");
            }
            return StoreRawMessageCore(folder, input, flags, internalDate, keywords);
        }

        [___ddUG]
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

        string StoreMessageCore(string folder, string path, ImapMessageFlags flags, string[] keywords)
        {
            ___ddZ2C();
            try
            {
                ___ddG2D();
                MimeMessage mime = new MimeMessage();
                mime.Options = MimeOptions.AllowAnyMessageBoundary;
                mime.Load(path);
                return ___ddM3D(folder, mime, flags, keywords);
            }
            catch (Exception ex)
            {
                ___ddF3C(ex);
                throw;
            }
            finally
            {
                ___ddB2C();
            }
        }

        [___ddUG]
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

        void SendCommandCore(string command, object[] parameters)
        {
            ___ddZ2C();
            try
            {
                ___ddA3C();

                // Only a command that is exactly "UID" (case-insensitive) takes its first string
                // parameter as the subcommand, e.g. ("UID", "FETCH", "1:5") is sent as "UID FETCH"
                // with "1:5" as the one remaining argument.
                bool isUid = string.Compare(command, "UID", true, CultureInfo.InvariantCulture) == 0;

                int offset = 0;
                // check for argument: "UID command [argument] [parameters]"
                if (isUid && parameters.Length > 0 && parameters[0] is string)
                {
                    command += " " + parameters[0];
                    offset = 1;
                }

                // The argument array skips the parameter merged into the command, so its length is
                // parameters.Length minus the offset, and the index in error messages adds the
                // offset back.
                object[] args = new object[parameters.Length - offset];
                for (int i = 0; i < args.Length; i++)
                {
                    object parameter = parameters[i + offset];
                    if (parameter == null)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Parameter at index '{0}' is null.", i + offset),
                            "parameters");
                    }
                    // Only byte arrays and strings are accepted; strings are wrapped in a
                    // StringBuilder and byte arrays pass through as they are, while null or any
                    // other type is rejected before anything is sent.
                    if (parameter is byte[])
                    {
                        args[i] = parameter;
                    }
                    else if (parameter is string)
                    {
                        args[i] = new StringBuilder(parameter.ToString());
                    }
                    else
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unsupported parameters type '{0}' at index '{1}'.",
                            parameter.GetType().ToString(), i + offset), "parameters");
                    }
                }

                ___ddJ4 = ___ddE1C(command, args);
                // The uppercase command and the value returned by the send are kept so that the
                // next ReadResponse can match the reply; they are cleared once the reply has been
                // read.
                ___ddXPD = command.ToUpper(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                ___ddF3C(ex);
                throw;
            }
            finally
            {
                ___ddB2C();
            }
        }

        [___ddUG]
        public ImapResponse ReadResponse()
        {
            return ReadResponseCore();
        }

        ImapResponse ReadResponseCore()
        {
            ___ddZ2C();
            try
            {
                ___ddA3C();
                ImapResponse response = ___ddO1C(___ddXPD, ___ddD2D.___ddJK, ___ddJ4, false);
                ___ddWWD(___ddXPD, response, false);
                return response;
            }
            catch (Exception ex)
            {
                ___ddF3C(ex);
                throw;
            }
            finally
            {
                // These are cleared in finally, so a failed read also ends the pending command and
                // a second ReadResponse does not reuse it.
                ___ddXPD = null;
                ___ddJ4 = null;
                ___ddB2C();
            }
        }

        /// <summary>
        /// Returns null when the connection looks alive, or the socket error that shows it is not;
        /// it does not throw for a dead connection.
        /// </summary>
        SocketException ProbeConnection()
        {
            ___ddZ2C();
            try
            {
                ___ddA3C();
                ISocket socket = ___ddZOD.___ddJAE;
                ProxySocket proxySocket = socket as ProxySocket;
                if (proxySocket != null)
                {
                    Socket rawSocket = proxySocket.Socket;
                    // A proxy socket without an underlying socket cannot be probed, so it is
                    // reported as having no error.
                    if (proxySocket.Socket == null)
                    {
                        return null;
                    }
                    bool blocking = rawSocket.Blocking;
                    try
                    {
                        // The probe switches the socket to non-blocking and sends zero bytes, so
                        // it never waits and never puts data on the wire; it only surfaces a
                        // pending socket error.
                        rawSocket.Blocking = false;
                        rawSocket.Send(new byte[1], 0, SocketFlags.None);
                    }
                    catch (SocketException error)
                    {
                        // WouldBlock from a non-blocking send means the socket is busy, not
                        // broken, so it is treated as alive and no error is returned.
                        int code = error.NativeErrorCode;
                        if (code != (int)SocketError.WouldBlock)
                        {
                            // Any other socket error means the connection is gone; the broken
                            // socket error is returned to the caller instead of being thrown.
                            ___ddT0C();
                            return error;
                        }
                    }
                    // The blocking mode is put back only when the probe succeeds or hits
                    // WouldBlock; the early error return above leaves it non-blocking.
                    rawSocket.Blocking = blocking;
                    return null;
                }
                // Sockets that are not a ProxySocket cannot be probed this way, so their own
                // reported state is used and a disconnect is reported as ConnectionReset.
                if (socket != null && socket.GetConnectionState() != SocketState.Connected)
                {
                    return new SocketException((int)SocketError.ConnectionReset);
                }
                return null;
            }
            catch (Exception ex)
            {
                ___ddF3C(ex);
                throw;
            }
            finally
            {
                ___ddB2C();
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
            // ConnectionReset is the code produced for a non-proxy socket that is no longer
            // connected, so it maps to a closed connection rather than a generic socket error.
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

        public ImapConnectionState GetConnectionState()
        {
            if (___ddP5 == ImapState.Disposed)
            {
                throw new ObjectDisposedException(___ddSMA);
            }
            // When this flag is false no probe is sent and the state is reported as not connected
            // with error code 0.
            if (!___ddZ8C)
            {
                return new ImapConnectionState(false, 0);
            }
            SocketException error = ProbeConnection();
            if (error == null)
            {
                return ImapConnectionState.___ddN8B;
            }
            return new ImapConnectionState(false, error.NativeErrorCode);
        }

        // default ToString
        public override string ToString()
        {
            return string.Format("{0}({1})", ___ddSMA, InstanceId);
        }

        // default authentication
        public void Login(string userName, string password)
        {
            Login(userName, password, ImapAuthentication.Auto);
        }

        [___ddUG]
        public bool CheckForUpdates()
        {
            return CheckForUpdates(1);
        }

        [___ddUG]
        public void Purge()
        {
            Purge(ImapMessageSet.All);
        }

        [___ddUG]
        public void DeleteMessage(ImapMessageSet messageSet)
        {
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }
            // Deleting only adds the Deleted flag; messages stay on the server until they are
            // purged.
            ___ddR4D(messageSet, ImapFlagAction.Add, ImapMessageFlags.Deleted, null);
        }

        public void UndeleteMessage()
        {
            ___ddR4D(ImapMessageSet.___ddLAE, ImapFlagAction.Remove, ImapMessageFlags.Deleted, null);
        }

        [___ddUG]
        public void UndeleteMessage(ImapMessageSet messageSet)
        {
            if (messageSet == null)
            {
                throw new ArgumentNullException("messageSet");
            }
            ___ddR4D(messageSet, ImapFlagAction.Remove, ImapMessageFlags.Deleted, null);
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
            return GetFolderList("", ImapFolderListMode.All, false);
        }

        public void SelectFolder(string folder)
        {
            SelectFolder(folder, false);
        }

        [___ddUG]
        public void UnselectFolder()
        {
            UnselectFolder(false);
        }

        [___ddUG]
        public ImapMessageCollection Search(ImapListFields fields, params ImapSearchParameter[] parameters)
        {
            return Search(ImapMessageSet.___ddLAE, fields, parameters);
        }

        public ImapMessageCollection Search(params ImapSearchParameter[] parameters)
        {
            return Search(ImapMessageSet.___ddLAE, ImapListFields.Envelope, parameters);
        }

        byte[] DownloadMessageData(int sequenceNumber, int request, long remoteOffset, int length)
        {
            ImapMessageSet set = ImapMessageSet.___ddVKC(sequenceNumber);
            ImapMessageCollection messages = ___ddW4D(set, request, false, remoteOffset, length);
            ImapMessageInfo info = messages.Find(sequenceNumber);
            if (info == null)
            {
                throw new ImapException("Message not found.", ImapExceptionStatus.OperationFailure);
            }
            byte[] data;
            // The header request reads the header bytes from the reply; every other request reads
            // the body bytes.
            if (request == ___ddJ5D)
            {
                data = info.___ddQAE;
            }
            else
            {
                data = info.___ddPAE;
            }
            // A message that was found but whose reply carries no data counts as a failure, not as
            // an empty result.
            if (data == null)
            {
                throw new ImapException("No message data found in response.", ImapExceptionStatus.OperationFailure);
            }
            return data;
        }

        byte[] DownloadMessageData(string uniqueId, int request, long remoteOffset, int length)
        {
            ImapMessageSet set = ImapMessageSet.___ddVKC(uniqueId);
            ImapMessageCollection messages = ___ddW4D(set, request, false, remoteOffset, length);
            ImapMessageInfo info = messages.Find(uniqueId);
            if (info == null)
            {
                throw new ImapException("Message not found.", ImapExceptionStatus.OperationFailure);
            }
            byte[] data;
            if (request == ___ddJ5D)
            {
                data = info.___ddQAE;
            }
            else
            {
                data = info.___ddPAE;
            }
            if (data == null)
            {
                throw new ImapException("No message data found in response.", ImapExceptionStatus.OperationFailure);
            }
            return data;
        }

        [___ddUG]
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
                // Only a negative offset is refused here; the length is passed on unchecked.
                throw ___ddU.___ddQG("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            return GetMessageCore(sequenceNumber, output, remoteOffset, length);
        }

        long GetMessageCore(int sequenceNumber, Stream output, long remoteOffset, int length)
        {
            byte[] data = DownloadMessageData(sequenceNumber, ___ddH5D, remoteOffset, length);
            output.Write(data, 0, data.Length);
            return data.Length;
        }

        [___ddUG]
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
                throw ___ddU.___ddQG("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            return GetMessageCore(uniqueId, output, remoteOffset, length);
        }

        long GetMessageCore(string uniqueId, Stream output, long remoteOffset, int length)
        {
            byte[] data = DownloadMessageData(uniqueId, ___ddH5D, remoteOffset, length);
            output.Write(data, 0, data.Length);
            return data.Length;
        }

        [___ddUG]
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
            // An offset and length of -1 ask for the whole message instead of a slice.
            return GetMessageCore(sequenceNumber, output, -1, -1);
        }

        [___ddUG]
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

        [___ddUG]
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
                throw ___ddU.___ddQG("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            // The id is checked before the file is opened, so an invalid id does not leave an
            // empty file behind.
            ImapMessageSet.___ddJAA(sequenceNumber);
            return GetMessageCore(sequenceNumber, fileName, remoteOffset, length);
        }

        long GetMessageCore(int sequenceNumber, string fileName, long remoteOffset, int length)
        {
            // The file stream is closed by the using block even when the download throws, but a
            // file that has been created may already exist at that point.
            using (Stream stream = ___ddG.___ddUM(fileName, new ___ddG.___ddEM(___ddAGD)))
            {
                return GetMessageCore(sequenceNumber, stream, remoteOffset, length);
            }
        }

        [___ddUG]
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
                throw ___ddU.___ddQG("remoteOffset", remoteOffset, "Argument is out of range of valid values.");
            }
            ImapMessageSet.___ddJAA(uniqueId);
            return GetMessageCore(uniqueId, fileName, remoteOffset, length);
        }

        long GetMessageCore(string uniqueId, string fileName, long remoteOffset, int length)
        {
            using (Stream stream = ___ddG.___ddUM(fileName, new ___ddG.___ddEM(___ddAGD)))
            {
                return GetMessageCore(uniqueId, stream, remoteOffset, length);
            }
        }

        [___ddUG]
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
            ImapMessageSet.___ddJAA(sequenceNumber);
            return GetMessageCore(sequenceNumber, fileName);
        }

        long GetMessageCore(int sequenceNumber, string fileName)
        {
            using (Stream stream = ___ddG.___ddUM(fileName, new ___ddG.___ddEM(___ddAGD)))
            {
                return GetMessage(sequenceNumber, stream);
            }
        }

        [___ddUG]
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
            ImapMessageSet.___ddJAA(uniqueId);
            return GetMessageCore(uniqueId, fileName);
        }

        long GetMessageCore(string uniqueId, string fileName)
        {
            using (Stream stream = ___ddG.___ddUM(fileName, new ___ddG.___ddEM(___ddAGD)))
            {
                return GetMessageCore(uniqueId, stream, -1, -1);
            }
        }

        [___ddUG]
        public MimeMessage GetMimeMessage(int sequenceNumber)
        {
            return GetMimeMessageCore(sequenceNumber);
        }

        MimeMessage GetMimeMessageCore(int sequenceNumber)
        {
            MemoryStream data = new MemoryStream(DownloadMessageData(sequenceNumber, ___ddH5D, -1, -1));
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

        [___ddUG]
        public MimeMessage GetMimeMessage(string uniqueId)
        {
            return GetMimeMessageCore(uniqueId);
        }

        MimeMessage GetMimeMessageCore(string uniqueId)
        {
            MemoryStream data = new MemoryStream(DownloadMessageData(uniqueId, ___ddH5D, -1, -1));
            MimeMessage message = new MimeMessage();
            // This overload assigns the options outright, while the sequence-number overload adds
            // flags with |=; both start from a new MimeMessage, so the result is the same.
            message.Options = Settings.IgnoreUnparsableHeaders ? MimeOptions.IgnoreUnparsableHeaders : MimeOptions.None;
            if (Settings.IgnoreUnparsableSignatures)
            {
                message.Options |= MimeOptions.IgnoreUnparsableSignatures;
            }
            message.Load(data);
            return message;
        }

        [___ddUG]
        public MailMessage GetMailMessage(int sequenceNumber)
        {
            return GetMailMessageCore(sequenceNumber);
        }

        MailMessage GetMailMessageCore(int sequenceNumber)
        {
            MimeMessage mime = GetMimeMessage(sequenceNumber);
            return new MailMessage(mime);
        }

        [___ddUG]
        public MailMessage GetMailMessage(string uniqueId)
        {
            return GetMailMessageCore(uniqueId);
        }

        MailMessage GetMailMessageCore(string uniqueId)
        {
            MimeMessage mime = GetMimeMessage(uniqueId);
            return new MailMessage(mime);
        }

        [___ddUG]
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

        long GetMessageHeadersCore(int sequenceNumber, Stream output)
        {
            byte[] data = DownloadMessageData(sequenceNumber, ___ddJ5D, -1, -1);
            output.Write(data, 0, data.Length);
            return data.Length;
        }

        [___ddUG]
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
            byte[] data = DownloadMessageData(uniqueId, ___ddJ5D, -1, -1);
            output.Write(data, 0, data.Length);
            return data.Length;
        }

        [___ddUG]
        public byte[] GetMessagePart(int sequenceNumber, string partId)
        {
            return GetMessagePartCore(ImapMessageSet.___ddVKC(sequenceNumber), partId, null, false);
        }

        [___ddUG]
        public byte[] GetMessagePart(string uniqueId, string partId)
        {
            return GetMessagePartCore(ImapMessageSet.___ddVKC(uniqueId), partId, null, false);
        }

        [___ddUG(___ddNK = true)]
        public void GetMessagePart(int sequenceNumber, string partId, Stream output)
        {
            GetMessagePartCore(ImapMessageSet.___ddVKC(sequenceNumber), partId, output, true);
        }

        [___ddUG(___ddNK = true)]
        public void GetMessagePart(string uniqueId, string partId, Stream output)
        {
            GetMessagePartCore(ImapMessageSet.___ddVKC(uniqueId), partId, output, true);
        }

        /// <summary>
        /// With no output stream the part is collected in memory and returned as bytes; with an
        /// output stream it is written there and null is returned.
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
            // On failure, byte-array callers get null while stream callers get an exception, as
            // chosen by throwOnError.
            if (!___ddD5D(messageSet, partId, false, output))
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

        [___ddUG]
        public string StoreMessage(string folder, MimeMessage message, ImapMessageFlags flags)
        {
            return StoreMessage(folder, message, flags, null);
        }

        [___ddUG(___ddPK = true)]
        public string StoreMessage(string folder, MailMessage message, ImapMessageFlags flags)
        {
            return StoreMessage(folder, message, flags, null);
        }

        [___ddUG(___ddPK = true)]
        public string StoreMessage(string folder, string from, string to, string subject, string body, ImapMessageFlags flags)
        {
            return StoreMessage(folder, from, to, subject, body, flags, null);
        }

        [___ddUG(___ddPK = true)]
        public string StoreMessage(string folder, Stream input, ImapMessageFlags flags)
        {
            return StoreMessage(folder, input, flags, null);
        }

        [___ddUG(___ddPK = true)]
        public string StoreMessage(string folder, string path, ImapMessageFlags flags)
        {
            return StoreMessage(folder, path, flags, null);
        }

        [___ddUG(___ddPK = true)]
        public string StoreRawMessage(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate)
        {
            return StoreRawMessage(folder, input, flags, internalDate, null);
        }

        ImapMessageCollection GetMessageListCore(ImapMessageSet messageSet, ImapListFields fields)
        {
            ImapMessageCollection messages = ___ddW4D(messageSet, (int)fields, true, 0, -1);
            // The list request always passes offset 0 and length -1, so whole items are fetched
            // for the given fields.
            messages.___ddQ4D(fields);
            return messages;
        }

        [___ddUG]
        public ImapMessageCollection GetMessageList(ImapMessageSet messageSet, ImapListFields fields)
        {
            // Zero fields is refused because the fetch would then ask for nothing.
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

        [___ddUG]
        public ImapMessageCollection GetMessageList(ImapListFields fields)
        {
            if (fields == 0)
            {
                throw new ArgumentException("No fields specified.", "fields");
            }
            return GetMessageListCore(ImapMessageSet.___ddLAE, fields);
        }

        public ImapMessageCollection GetMessageList()
        {
            return GetMessageListCore(ImapMessageSet.___ddLAE, ImapListFields.Envelope);
        }

        [___ddUG]
        public ImapMessageInfo GetMessageInfo(int sequenceNumber, ImapListFields fields)
        {
            return GetMessageInfoCore(sequenceNumber, fields);
        }

        ImapMessageInfo GetMessageInfoCore(int sequenceNumber, ImapListFields fields)
        {
            ImapMessageCollection messages = ___ddW4D(ImapMessageSet.___ddVKC(sequenceNumber), (int)fields, false, 0, -1);
            ImapMessageInfo info = messages.Find(sequenceNumber);
            if (info == null)
            {
                throw new ImapException("Message not found.", ImapExceptionStatus.OperationFailure);
            }
            // The same field filter applies to a single message as to a list; a message missing
            // from the reply throws rather than returning null.
            info.___ddQ4D(fields);
            return info;
        }

        [___ddUG]
        public ImapMessageInfo GetMessageInfo(string uniqueId, ImapListFields fields)
        {
            return GetMessageInfoCore(uniqueId, fields);
        }

        ImapMessageInfo GetMessageInfoCore(string uniqueId, ImapListFields fields)
        {
            ImapMessageCollection messages = ___ddW4D(ImapMessageSet.___ddVKC(uniqueId), (int)fields, false, 0, -1);
            ImapMessageInfo info = messages.Find(uniqueId);
            if (info == null)
            {
                throw new ImapException("Message not found.", ImapExceptionStatus.OperationFailure);
            }
            info.___ddQ4D(fields);
            return info;
        }

        [___ddUG(___ddPK = true)]
        public void SetMessageFlags(ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags)
        {
            SetMessageFlags(messageSet, action, flags, null);
        }

        [___ddUG(___ddPK = true)]
        public void SetMessageFlags(int sequenceNumber, ImapFlagAction action, ImapMessageFlags flags)
        {
            SetMessageFlags(ImapMessageSet.___ddVKC(sequenceNumber), action, flags, null);
        }

        [___ddUG(___ddPK = true)]
        public void SetMessageFlags(string uniqueId, ImapFlagAction action, ImapMessageFlags flags)
        {
            SetMessageFlags(ImapMessageSet.___ddVKC(uniqueId), action, flags, null);
        }
    }
}
