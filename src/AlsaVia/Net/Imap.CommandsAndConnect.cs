/*
 * Frames IMAP commands, sends them with their literals, reads and classifies the server's replies,
 * and opens and closes the session. Public calls go through a lock and HandleException. A command
 * is written by WriteCommand, whose tag ReadResponse waits for. ReadResponse gathers untagged
 * lines, with literals pulled out by ReadMultilineResponse. HandleResponse or ProcessResponse then
 * turns the lines into folder updates and queued notifications. Every step moves the shared state
 * field between Ready, Sending and Reading, and WriteCommand refuses to start unless the previous
 * reply has been fully read. Connecting tries each resolved address in turn until a greeting
 * arrives, then reads capabilities and sets connectionPhase from the greeting text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace AlsaVia.Net
{
    /// <summary>
    ///     Represents the IMAP client.
    /// </summary>
    public partial class Imap : NetConnection, IDisposable, IFtpSession
    {
        /// <summary>
        /// Walks every line of a response, updating currentFolder and queuing notifications, then
        /// checks the final status against response.Data. The notifications queue is only filled
        /// here; consumers elsewhere drain it. Throws ImapException for out-of-place EXPUNGE lines,
        /// premature OK, unexpected continuations, unknown status codes and, when throwOnError is
        /// set, for NO or BAD.
        /// </summary>
        private void HandleResponse(String command, ImapResponse response, Boolean throwOnError)
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            // The index i of each line is passed into every notification so that the handler can
            // locate the line inside the response.
            var lines = response.GetLines();

            for (Int32 i = 0; i < lines.Length; i++)
            {
                ImapResponseLine line = lines[i];

                // An "* OK [UIDNEXT 5]" style line carries folder status in its optional code.
                // Replacing code with that optional code sends it to the same case as a bare "*
                // UIDNEXT 5" line. Other OK optional codes keep the code "OK".
                String code = line.Code;
                if (code == "OK")
                {
                    switch (line.OptionalCode)
                    {
                        case "PERMANENTFLAGS":
                        case "UNSEEN":
                        case "UIDVALIDITY":
                        case "UIDNEXT":
                            code = line.OptionalCode;
                            break;
                    }
                }
                switch (code)
                {
                    case "EXPUNGE":
                        // EXPUNGE is rejected while a FETCH, STORE or SEARCH is running, and also
                        // while no command is pending (null, the polling path), because message
                        // numbers could shift under the caller.
                        if (command == "FETCH" || command == "STORE" || command == "SEARCH" || command == null)
                        {
                            throw new ImapException("Unexpected IMAP EXPUNGE response.", ImapExceptionStatus.ServerProtocolViolation);
                        }
                        // A second rejection applies when a continuation-kind response (Data ==
                        // Always) carries EXPUNGE, unless connectionPhase is Fetching.
                        if (connectionPhase != ConnectionPhase.Fetching && response.Data == ExpungeMode.Always)
                        {
                            throw new ImapException("Unexpected IMAP EXPUNGE response.", ImapExceptionStatus.ServerProtocolViolation);
                        }
                        // The last argument is true only when the EXPUNGE came back for an EXPUNGE
                        // command.
                        notifications.Enqueue(new ImapNotificationEventArgs(ImapNotification.MessageRemoved, response, i, command == "EXPUNGE"));
                        if (currentFolder != null)
                        {
                            currentFolder.ParseHelper(code, line.Parameters, command);
                        }
                        break;

                    // FLAGS and PERMANENTFLAGS update the selected folder only. Without a selected
                    // folder the line is ignored.
                    case "FLAGS":
                    case "PERMANENTFLAGS":
                        if (currentFolder != null)
                        {
                            // no keyword check
                            if (!settings.EnableKeywordCheck)
                            {
                                // When the keyword check is disabled, the line's parameters are
                                // adjusted using the stored server greeting before they are
                                // parsed.
                                line.FixGmailParameters(serverGreeting);
                            }

                            String value = line.Parameters;

                            // The parameters must parse to exactly one element that is itself a
                            // list, for example "(\Seen \Draft)". Any other shape is skipped
                            // without an error.
                            var parsed = ResponseList.Parse(value, response, Encoding);

                            if (parsed.Count != 1)
                            {
                                break;
                            }

                            var flagList = parsed.GetRaw(0) as ResponseList;

                            if (flagList == null)
                            {
                                break;
                            }

                            // The Recent bit is cleared from the parsed set, so a list containing
                            // \Recent and \Seen gives currentFolder just Seen.
                            ImapMessageFlags flags = ImapHelpers.ParseMessageFlags(flagList) & ~ImapMessageFlags.Recent;

                            currentFolder.ParseFlags(code, flags);
                        }
                        break;

                    case "EXISTS":
                        // EXISTS and RECENT count as solicited (true) only as part of a SELECT or
                        // EXAMINE reply. Otherwise they are reported as changes. The folder is
                        // updated in both cases.
                        notifications.Enqueue(new ImapNotificationEventArgs(ImapNotification.MessageCount, response, i, command == "SELECT" || command == "EXAMINE"));
                        if (currentFolder != null)
                        {
                            currentFolder.ParseHelper(code, line.Parameters, command);
                        }
                        break;

                    case "RECENT":
                        notifications.Enqueue(new ImapNotificationEventArgs(ImapNotification.RecentMessages, response, i, command == "SELECT" || command == "EXAMINE"));
                        if (currentFolder != null)
                        {
                            currentFolder.ParseHelper(code, line.Parameters, command);
                        }
                        break;

                    // These codes arrive here either directly or remapped from an OK optional code
                    // above. Their parameters go to the folder unparsed.
                    case "UNSEEN":
                    case "UIDVALIDITY":
                    case "UIDNEXT":
                        if (currentFolder != null)
                        {
                            String value = line.Parameters;
                            currentFolder.ParseHelper(code, value, command);
                        }
                        break;

                    case "FETCH":
                        // FETCH lines belonging to the running FETCH or UID FETCH are left for the
                        // caller to read from the response. Only unrelated FETCH lines become
                        // MessageInfo notifications.
                        if (command != "FETCH" && command != "UID FETCH")
                        {
                            notifications.Enqueue(new ImapNotificationEventArgs(ImapNotification.MessageInfo, response, i, false));
                        }
                        break;

                    case "BYE":
                        // BYE is flagged as expected only while LOGOUT is running.
                        notifications.Enqueue(new ImapNotificationEventArgs(ImapNotification.ClosingConnection, response, i, command == "LOGOUT"));
                        break;

                    case "ALERT":
                        notifications.Enqueue(new ImapNotificationEventArgs(ImapNotification.Alert, response, i, false));
                        break;

                    case "NO":
                        notifications.Enqueue(new ImapNotificationEventArgs(ImapNotification.Failure, response, i, false));
                        break;

                    case "BAD":
                        notifications.Enqueue(new ImapNotificationEventArgs(ImapNotification.ProtocolError, response, i, false));
                        break;

                    case "OK":
                        // An OK line is reported as Success when it is not the last line, or when
                        // the response came from polling (OnClose) or a Manual read.
                        if (i < lines.Length - 1 || response.Data == ExpungeMode.OnClose || response.Data == ExpungeMode.Manual)
                        {
                            notifications.Enqueue(new ImapNotificationEventArgs(ImapNotification.Success, response, i, false));
                        }
                        break;
                }
            }

            // The per-line pass above already dealt with the contents. This switch only decides
            // whether the overall status is acceptable for the kind of read recorded in
            // response.Data.
            switch (response.Code)
            {
                #region Already processed

                case ImapResponseCode.Ok:
                    // A final OK is only valid for a normal tagged read (Never). Any other kind
                    // means the reply ended before the expected continuation.
                    if (response.Data == ExpungeMode.Never)
                    {
                        break;
                    }
                    throw new ImapException("Server response ended prematurely.", ImapExceptionStatus.ServerProtocolViolation);
                case ImapResponseCode.ContinuationRequest:
                    // A continuation request is only acceptable when the read was waiting for one
                    // (Always).
                    if (response.Data == ExpungeMode.Always)
                    {
                        break;
                    }
                    throw new ImapException("Unexpected continuation request received from the server.", ImapExceptionStatus.ServerProtocolViolation);
                case ImapResponseCode.No:
                case ImapResponseCode.Bad:
                    // When throwOnError is false the NO or BAD response is returned to the caller,
                    // who inspects it.
                    if (throwOnError)
                    {
                        // throw an exception, the calling method will handle it
                        throw new ImapException(response);
                    }
                    break;
                case ImapResponseCode.Unsolicited:
                    break;

                #endregion

                #region Default

                default:
                    // Reached for any status not handled above. response.Status is placed in the
                    // message.
                    throw new ImapException(String.Format(CultureInfo.InvariantCulture, "IMAP response code '{0}' is unknown.", response.Status), ImapExceptionStatus.ProtocolError);

                #endregion
            }
        }

        /// <exception cref="ImapException">
        ///     <para>The method failed due to an error that occured in the component.</para>
        ///     <para>-or-</para>
        ///     <para>The serever response ended prematurely.</para>
        ///     <para>-or-</para>
        ///     <para>The server caused protocol error by using different version.</para>
        ///     <para>-or-</para>
        ///     <para>A socket error has occured.</para>
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="command"/> is <see langword="null"/>.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="parameters"/> is <see langword="null"/>.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="parameters"/> contains <see langword="null"/> element.</para>
        /// </exception>
        private ImapResponse SendCommandSafely(String command, Object[] parameters)
        {
            // Wraps a single command in the operation lock. EnsureConnected runs first so that a
            // dead session fails before anything is written. Any exception passes through
            // HandleException and is rethrown. UnlockOperation in finally releases the lock on
            // every path.
            LockOperation();
            try
            {
                EnsureConnected();
                return ExecuteCommand(command, parameters);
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

        private ImapResponse ExecuteCommand(String command, params Object[] parameters)
        {
            // Writes the command, waits for its tagged reply (Never kind) and hands the response
            // to ProcessResponse. The lock is the caller's responsibility, as in SendCommandSafely
            // and Logout.
            String tid = BuildCommand(command, parameters);
            var response = ReadResponse(command, ExpungeMode.Never, tid, false);
            ProcessResponse(command, response);
            return response;
        }

        private ImapResponse SendCommandChecked(Boolean throwOnError, String command, params Object[] parameters)
        {
            // Same sequence as ExecuteCommand, but HandleResponse does the processing, so the
            // caller decides whether NO or BAD throws.
            String tid = BuildCommand(command, parameters);
            var response = ReadResponse(command, ExpungeMode.Never, tid, false);
            HandleResponse(command, response, throwOnError);
            return response;
        }

        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="command"/> is <see langword="null"/>.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="parameters"/> is <see langword="null"/>.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="parameters"/> contains <see langword="null"/> element.</para>
        /// </exception>
        private String BuildCommand(String command, params Object[] parameters)
        {
            // No log override is given, so the full command line, including any inline passwords,
            // is what SendCommandLine reports.
            return WriteCommand(command, null, parameters);
        }

        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="command"/> is <see langword="null"/>.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="parameters"/> is <see langword="null"/>.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="parameters"/> contains <see langword="null"/> element.</para>
        /// </exception>
        private String WriteCommand(String command, String logText, params Object[] parameters)
        {
            ImapResponse response;
            // Only one command may be outstanding. In Ready, any unsolicited data already waiting
            // is drained first, so that it is not mistaken for the reply to the new command.
            // ReadResponse returns null when nothing is pending. Every other state except Disposed
            // means a reply is still unread.
            switch (state)
            {
                case ImapState.Ready:
                    var pending = ReadResponse(null, ExpungeMode.OnClose, null, false);
                    response = pending;
                    if (response != null)
                    {
                        ProcessResponse(null, response);
                    }
                    break;
                case ImapState.Disposed:
                    throw new ObjectDisposedException(ProtocolName);
                default:
                    throw new InvalidOperationException("Cannot send command to the server because the response for previous one was not received.");
            }

            StringBuilder stringBuilder = new StringBuilder();

            // Each command gets a fresh tag from NextTag, and ReadResponse uses that tag to find
            // the end of the reply. Example: tag R0000A with command SELECT starts the line
            // "R0000A SELECT".
            String tid = NextTag();
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", tid, command);
            // Set after an opening parenthesis so that the next item follows "(" directly. For
            // example, [Open, "A", "B", Close] renders as " (A B)".
            Boolean suppressSpace = false;
            for (Int32 i = 0; i < parameters.Length; i++)
            {
                if (!suppressSpace)
                {
                    stringBuilder.Append(' ');
                }
                else
                {
                    suppressSpace = false;
                }

                var o = parameters[i];
                // ImapToken markers are list delimiters, not data. Every other parameter is turned
                // into an atom, a quoted string or a literal.
                var ms = o as ImapToken;
                if (ms != null)
                {
                    if (ms == ImapToken.OpenParenthesis)
                    {
                        stringBuilder.Append('(');
                        suppressSpace = true;
                        continue;
                    }
                    if (ms == ImapToken.CloseParenthesis)
                    {
                        // Removes the space just added for this close marker, so the list ends
                        // "B)" instead of "B )". After an empty list nothing is removed, giving "()".
                        if (stringBuilder.Length > 0 && stringBuilder[stringBuilder.Length - 1] == ' ')
                            stringBuilder.Remove(stringBuilder.Length - 1, 1);
                        stringBuilder.Append(')');
                        continue;
                    }
                }

                // Strings are sent inline when possible. Streams, byte arrays and other objects
                // take the else branch.
                String v = o as String;
                Stream literal = null;
                Boolean reportProgress;

                if (v != null)
                {
                    reportProgress = false;
                    // Strings longer than 1024 characters always go as a literal of their encoded
                    // bytes, without asking QuoteIfNeeded.
                    if (v.Length > 1024)
                    {
                        literal = new MemoryStream(Encoding.GetBytes(v), false);
                        v = null;
                    }
                    else
                    {
                        // QuoteIfNeeded returns null when the text cannot be written as an atom or
                        // quoted string, and it is then sent as a literal instead.
                        var quoted = ImapHelpers.QuoteIfNeeded(v);
                        if (quoted == null)
                        {
                            literal = new MemoryStream(Encoding.GetBytes(v), false);
                            v = null;
                        }
                        else
                        {
                            v = quoted;
                        }
                    }
                }
                else
                {
                    // Streams and byte arrays report upload progress. Strings never do, even when
                    // they are sent as a literal.
                    reportProgress = true;
                    literal = o as Stream;
                    if (literal == null)
                    {
                        var t = o as Byte[];
                        if (t != null)
                        {
                            literal = new MemoryStream(t, false);
                        }
                    }
                    // Any other object is written with its ToString text, inline and unquoted. An
                    // empty result becomes "" so that the parameter is not silently dropped.
                    if (literal == null)
                    {
                        v = o.ToString();
                        if (v.Length == 0)
                        {
                            v = "\"\"";
                        }
                    }
                }

                // Inline values are simply appended. The line is only sent when a literal
                // interrupts it or all parameters are done.
                if (literal == null)
                {
                    stringBuilder.Append(v);
                    continue;
                }

                // Literal
                Int64 streamLength = literal.Length;
                // The literal length is written as a decimal count and later cast to Int32, so
                // anything above Int32.MaxValue bytes is refused.
                if (streamLength > Int32.MaxValue)
                {
                    throw new ImapException("Stream is too long.", ImapExceptionStatus.OperationFailure);
                }

                stringBuilder.Append('{');
                stringBuilder.Append(streamLength);
                // Without LITERAL+ both advertised and enabled, a synchronising literal is used.
                // The line up to "{N}" is sent, the server's "+" continuation is awaited, and only
                // then are the bytes written. For example, a 5-byte value gives "R00001 APPEND
                // INBOX {5}", then a wait.
                if ((serverExtensions & enabledExtensions & (ImapExtensions.LiteralPlus)) == 0)
                {
                    stringBuilder.Append("}");
                    SendCommandLine(stringBuilder.ToString(), null);
                    stringBuilder.Length = 0;

                    // Always marks this read as waiting for a continuation. A tagged NO or BAD
                    // instead still goes to ProcessResponse. SetState(Sending) puts the state back
                    // after the read left it Reading or Ready, so the command can go on.
                    response = ReadResponse(command, ExpungeMode.Always, tid, false);
                    ProcessResponse(command, response);
                    SetState(ImapState.Sending);
                }
                else
                {
                    // With LITERAL+ the "{N+}" form lets the bytes follow immediately with no
                    // round trip.
                    stringBuilder.Append("+}");
                    SendCommandLine(stringBuilder.ToString(), null);
                    stringBuilder.Length = 0;
                }
                // Once part of the command has gone out raw, any log override no longer matches
                // the rest. The remaining line is then logged as sent.
                logText = null;
                WriteLiteral(literal, (Int32)streamLength, reportProgress);
            }

            // Sends whatever follows the last literal, or the whole command if there was none.
            // After a trailing literal this is an empty string, which still sends the CRLF that
            // ends the command.
            SendCommandLine(stringBuilder.ToString(), logText);
            return tid;
        }

        /// <summary>
        /// Copies exactly length bytes from the stream's current position to the socket. The stream
        /// must hold that many bytes past its position, or InvalidOperationException is thrown.
        /// </summary>
        private void WriteLiteral(Stream stream, Int32 length, Boolean reportProgress)
        {
            if (reportProgress)
            {
                SetTransferState(ImapTransferState.Uploading, length);
            }
            try
            {
                Int32 writtenBytes = 0;
                // Writes in chunks of up to 4096 bytes, checking timeouts before each one.
                // Example: length 10000 is read as 4096, 4096 and 1808 bytes if each Read fills
                // its request.
                Byte[] buffer = new Byte[4 * 1024];
                while (writtenBytes < length)
                {
                    CheckTimeouts();
                    Int32 readBytes = stream.Read(buffer, 0, Math.Min(4096, length - writtenBytes));

                    // A zero-byte read means the stream ended early. Continuing would leave the
                    // server waiting for the rest of the literal.
                    if (readBytes == 0)
                    {
                        throw new InvalidOperationException("Not enough data in a stream.");
                    }
                    connection.SendBytes(buffer, 0, readBytes);

                    writtenBytes += readBytes;

                    if (reportProgress)
                    {
                        ReportTransferProgress(writtenBytes, readBytes, length);
                    }
                }
            }
            finally
            {
                // The transfer state is reset in finally, so a failed upload does not leave
                // progress reporting stuck in Uploading.
                if (reportProgress)
                {
                    SetTransferState(ImapTransferState.None, 0);
                }
            }
            // The literal bytes never pass through SendCommandLine, so only their length is
            // reported to the log.
            ReportOmittedCommand(length);
        }

        /// <exception cref="ImapException">
        ///     <para>Server response ended prematurely.</para>
        ///     <para>-or-</para>
        ///     <para>Invalid IMAP syntax.</para>
        ///     <para>-or-</para>
        ///     <para>A socket error has occured.</para>
        /// </exception>
        ///	<exception cref="InvalidOperationException">No response is expected.</exception>
        private ImapResponse ReadResponse(String command, ExpungeMode kind, String tag, Boolean keepState)
        {
            // OnClose is the polling read. It returns null when the socket holds no data and
            // otherwise collects untagged lines until the buffer runs dry. It does not need a sent
            // command or a tag.
            if (kind == ExpungeMode.OnClose)
            {
                if (!connection.HasPendingData(1))
                {
                    return null;
                }
                SetState(ImapState.Reading);
            }
            else
            {
                // Every other kind needs a command already sent, which SendCommandLine marks by
                // leaving the state at Reading.
                switch (state)
                {
                    case ImapState.Reading:
                        break;
                    case ImapState.Disposed:
                        throw new ObjectDisposedException(ProtocolName);
                    default:
                        throw new InvalidOperationException("Cannot read response from the server because the no command was sent previously.");
                }
            }

            // The literals list is shared by all lines of this response, so the "{n}" placeholders
            // from ReadMultilineResponse number the literals across the whole reply.
            var lines = new ArrayList();
            var literals = new ArrayList();
            String line;

            while (true)
            {
                line = ReadMultilineResponse(command, literals);

                // The tagged status line ends the response. The tag is only checked as a prefix
                // here, and the separating space is verified after the loop.
                if (tag != null && line.StartsWith(tag))
                {
                    break;
                }

                // A continuation ends the read early. The "+" line becomes the status line, and a
                // Manual read is promoted to Always so that HandleResponse accepts it. keepState
                // leaves the state unchanged for callers that manage it themselves.
                if (line.StartsWith("+ ") || line == "+")
                {
                    if (kind == ExpungeMode.Manual)
                    {
                        kind = ExpungeMode.Always;
                    }
                    if (!keepState)
                    {
                        SetState(ImapState.Sending);
                    }
                    return new ImapResponse(lines, line, kind, literals);
                }

                // Apart from the tag and "+", every line must be untagged. Lines like "* 3 EXISTS"
                // are kept, and "* " alone is too short and rejected.
                if (!line.StartsWith("* "))
                {
                    throw new ImapException("Invalid IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
                }
                if (line.Length < 3)
                {
                    throw new ImapException("Invalid IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
                }
                lines.Add(line);
                // In polling mode the read stops once no more data is buffered. The response then
                // has no status line.
                if (kind == ExpungeMode.OnClose && !connection.HasPendingData(1))
                {
                    return new ImapResponse(lines, null, kind, literals);
                }
            }

            // A Manual read that reached its tag is recorded as a normal tagged response (Never).
            if (kind == ExpungeMode.Manual)
            {
                kind = ExpungeMode.Never;
            }
            SetState(ImapState.Ready);

            // The tag and one space are removed. Example: tag "R0000A" and line "R0000A OK done"
            // leave "OK done". A line such as "R0000AB OK" matches the prefix but fails this check
            // and throws.
            if (line.Length > tag.Length && line[tag.Length] == ' ')
            {
                line = line.Substring(tag.Length + 1);

                var response = new ImapResponse(lines, line, kind, literals);
                return response;
            }
            throw new ImapException("Invalid IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
        }

        /// <exception cref="ImapException">
        ///     <para>Server response ended prematurely.</para>
        ///     <para>-or-</para>
        ///     <para>Invalid IMAP syntax.</para>
        ///     <para>-or-</para>
        ///     <para>A socket error has occured.</para>
        /// </exception>
        private String ReadMultilineResponse(String command, ArrayList literals)
        {
            // Reads one logical line. Each literal announced by a trailing "{N}" is read as raw
            // bytes and stored in literals, and the line continues with whatever the server sends
            // after the literal.
            String value = ReadLine();

            if (value.Length < 1)
            {
                throw new ImapException("Invalid IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
            }
            // Only a line ending in "}" can announce a literal. Anything else is returned as it
            // is.
            if (!value.EndsWith("}"))
            {
                return value;
            }

            StringBuilder stringBuilder = new StringBuilder();

            while (true)
            {
                // The search starts before the final "}" to find the matching "{". The "}" after
                // it must be the last character. Example: "* 1 FETCH (BODY[] {5}" gives i at the
                // brace and the text "5" to parse.
                Int32 i = value.LastIndexOf('{', value.Length - 2);
                if (i < 0)
                {
                    throw new ImapException("Server response contains invalid literal.", ImapExceptionStatus.ServerProtocolViolation);
                }

                Int32 closeBrace = value.IndexOf('}', i + 1);
                if (closeBrace != value.Length - 1)
                {
                    throw new ImapException("Server response contains invalid literal.", ImapExceptionStatus.ServerProtocolViolation);
                }

                Int32 length;
                try
                {
                    // A count that does not parse or overflows Int32 is treated as 0. The literal
                    // is then taken as empty and no bytes are consumed.
                    length = Int32.Parse(value.Substring(i + 1, value.Length - i - 2), CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                    length = 0;
                }
                catch (FormatException)
                {
                    length = 0;
                }

                if (length < 0)
                {
                    throw new ImapException("Server response contains invalid literal.", ImapExceptionStatus.ServerProtocolViolation);
                }

                Byte[] result;
                if (length > 0)
                {
                    Boolean progressable = false;

                    // Download progress is reported only for FETCH or UID FETCH literals longer
                    // than 128 bytes.
                    switch (command)
                    {
                        case "FETCH":
                        case "UID FETCH":
                            if (length > 128)
                            {
                                progressable = true;
                            }
                            break;
                    }

                    Int32 readCount = 0;
                    if (progressable) { SetTransferState(ImapTransferState.Downloading, length); }
                    try
                    {
                        // The buffer is at most 64 KiB. Example: a 100000-byte literal is read as
                        // 65536 then 34464 bytes if each read fills its request, and the pieces
                        // are collected in a MemoryStream.
                        Byte[] chunk = new Byte[Math.Min(65536, length)];
                        var received = new MemoryStream(chunk.Length);
                        while (readCount < length)
                        {
                            CheckTimeouts();
                            Int32 chunkReadCount = connection.ReadBytes(chunk, 0, Math.Min(chunk.Length, length - readCount));
                            received.Write(chunk, 0, chunkReadCount);
                            readCount += chunkReadCount;
                            if (progressable)
                            {
                                ReportTransferProgress(readCount, chunkReadCount, length);
                            }
                        }
                        result = received.ToArray();
                    }
                    catch (ImapException ex)
                    {
                        // A closed connection or socket failure while a literal is part way
                        // through leaves the session unusable, so the connection is closed before
                        // the error is passed on.
                        if (ex.Status == ImapExceptionStatus.ConnectionClosed)
                        {
                            CloseConnection();
                        }
                        throw;
                    }
                    catch (SocketException ex)
                    {
                        CloseConnection();
                        throw new ImapException(ex.Message, ex, ImapExceptionStatus.SocketError);
                    }
                    finally
                    {
                        if (progressable) { SetTransferState(ImapTransferState.None, 0); }
                    }
                    ReportOmittedResponse(length);
                }
                else
                {
                    result = new Byte[0];
                }
                // The literal text is replaced by its index in literals. For example "BODY[] {5}"
                // becomes "BODY[] {0}" for the first literal and "{1}" for the next, so parsers
                // can look the bytes up later.
                value = value.Substring(0, i) + "{" + literals.Count + "}";
                stringBuilder.Append(value);
                literals.Add(result);
                // The text after the literal arrives as the next line. When it comes back empty,
                // one more line is read. Another line ending in "}" repeats the loop.
                value = ReadLine();
                if (value.Length < 1)
                {
                    value = ReadLine();
                }
                if (!value.EndsWith("}"))
                {
                    break;
                }
            }

            // The pieces are joined into one string, which ReadResponse treats as a single
            // response line.
            stringBuilder.Append(value);
            return stringBuilder.ToString();
        }

        /// <exception cref="ImapException">
        ///     <para>Server response ended prematurely.</para>
        ///     <para>-or-</para>
        ///     <para>A socket error has occured.</para>
        /// </exception>
        private void SendLine(String line)
        {
            // Sends a raw line with no log override, so the line itself is what gets reported.
            SendCommandLine(line, null);
        }

        /// <exception cref="ImapException">
        ///     <para>Server response ended prematurely.</para>
        ///     <para>-or-</para>
        ///     <para>A socket error has occured.</para>
        /// </exception>
        private void SendCommandLine(String line, String logText)
        {
            // Appends CRLF, encodes with the session Encoding, and sends. The state goes to
            // Sending during the write and ends at Reading, which is the state ReadResponse needs
            // for a normal read.
            try
            {
                SetState(ImapState.Sending);
                CheckTimeouts();
                Byte[] bytes = Encoding.GetBytes(line + "\r\n");
                connection.SendBytes(bytes, 0, bytes.Length);

                // logText controls logging. Null logs the line as sent, an empty string logs
                // nothing, and any other text is logged in place of the line.
                if (logText != null)
                {
                    if (logText.Length > 0)
                    {
                        ReportCommand(logText);
                    }
                }
                else
                {
                    ReportCommand(line);
                }

                SetState(ImapState.Reading);
            }
            catch (ImapException ex)
            {
                // Only a ConnectionClosed ImapException closes the connection. Other
                // ImapExceptions propagate and leave the connection open.
                if (ex.Status == ImapExceptionStatus.ConnectionClosed)
                {
                    CloseConnection();
                }
                throw;
            }
            catch (SocketException ex)
            {
                CloseConnection();
                throw new ImapException(ex.Message, ex, ImapExceptionStatus.SocketError);
            }
        }

        /// <exception cref="ImapException">
        ///     <para>Server response ended prematurely.</para>
        ///     <para>-or-</para>
        ///     <para>Invalid IMAP syntax.</para>
        ///     <para>-or-</para>
        ///     <para>A socket error has occured.</para>
        /// </exception>
        private String ReadLine()
        {
            try
            {
                // Every line read, including those between literals, passes through
                // ReportResponse. This makes the log show the whole reply apart from literal
                // bytes.
                SetState(ImapState.Reading);
                CheckTimeouts();
                Int32 length;
                var s = connection.ReadLine(out length);
                ReportResponse(s);
                return s;
            }
            catch (ImapException ex)
            {
                if (ex.Status == ImapExceptionStatus.ConnectionClosed)
                {
                    CloseConnection();
                }
                throw;
            }
            catch (SocketException ex)
            {
                CloseConnection();
                throw new ImapException(ex.Message, ex, ImapExceptionStatus.SocketError);
            }
        }

        #region Protocol Operations

        private String NextTag()
        {
            // Tags are "R" followed by the counter as at least five uppercase hex digits, with the
            // counter incremented after use. Example: counter 26 gives "R0001A" and leaves 27.
            // Past 0xFFFFF the tag grows to six digits.
            return String.Format(CultureInfo.InvariantCulture, "{0}{1:X5}", "R", tagCounter++);
        }

        #endregion

        #region Connection operations

        /// <param name="serverName">The name of the mail server to connect.</param>
        /// <returns>The greeting returned by the server.</returns>
        /// <exception cref="ImapException">
        ///     <para>
        ///         The method failed because of no connection within the time specified in
        ///         <see cref="ImapSettings.Timeout" /> or a timeout occurred.
        ///     </para>
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        ///     This object has been disposed and is not usable any more.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="serverName" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <para><paramref name="serverName" /> is empty string.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="serverName" /> is not a valid V.4 or V.6 address or hostname.</para>
        /// </exception>
        [MethodStyle]
        public String Connect(String serverName)
        {
            // Plain connection on DefaultPort with no TLS.
            return ConnectInternal(serverName, DefaultPort, null, SslMode.None);
        }

        /// <param name="serverName">The name of the mail server to connect.</param>
        /// <param name="serverPort">The serverPort number to connect to.</param>
        /// <returns>The greeting returned by the server.</returns>
        /// <exception cref="ImapException">
        ///     <para>
        ///         The method failed because of no connection within the time specified in
        ///         <see cref="ImapSettings.Timeout" /> or a timeout occurred.
        ///     </para>
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        ///     This object has been disposed and is not usable any more.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="serverName" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <para><paramref name="serverName" /> is empty string.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="serverName" /> is not a valid V.4 or V.6 address or hostname.</para>
        /// </exception>
        [MethodStyle]
        public String Connect(String serverName, Int32 serverPort)
        {
            // Plain connection on the given port. A port of 0 is replaced by DefaultPort in
            // ConnectInternal.
            return ConnectInternal(serverName, serverPort, null, SslMode.None);
        }

        /// <summary>
        ///     <para>
        ///         <note type="inherit">
        ///             This method is present only for compatibility with old (version 3.x) code.
        ///         </note>
        ///     </para>
        /// </summary>
        [Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings object instead.", false)]
        [MethodStyle(OldStyleOnly = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public String Connect(String serverName, Int32 serverPort, TlsParameters parameters, ImapSecurity security)
        {
            // The ImapSecurity value is cast to SslMode by its underlying number, so the two enums
            // must keep matching values.
            return ConnectInternal(serverName, serverPort, parameters, (SslMode)security);
        }

        /// <param name="serverName">The name of the mail server to connect.</param>
        /// <param name="security">
        ///     Specifies whether secured connection should be enabled and what methods should be used
        ///     to provide it.
        /// </param>
        /// <returns>The greeting returned by the server.</returns>
        /// <exception cref="ImapException">
        ///     <para>
        ///         The method failed because of no connection within the time specified in
        ///         <see cref="ImapSettings.Timeout" /> or a timeout occurred.
        ///     </para>
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        ///     This object has been disposed and is not usable any more.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="serverName" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <para><paramref name="serverName" /> is empty string.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="serverName" /> is not a valid V.4 or V.6 address or hostname.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="security" /> is not a member of the <see cref="SslMode" /> enumeration.
        /// </exception>
        [MethodStyle]
        public String Connect(String serverName, SslMode security)
        {
            // Passing port 0 lets ConnectInternal pick the port from the security mode,
            // DefaultImplicitSslPort for Implicit and DefaultPort otherwise.
            return ConnectInternal(serverName, 0, null, security);
        }

        /// <param name="serverName">The name of the mail server to connect.</param>
        /// <param name="serverPort">The serverPort number to connect to.</param>
        /// <param name="security">
        ///     Specifies whether secured connection should be enabled and what methods should be used
        ///     to provide it.
        /// </param>
        /// <returns>The greeting returned by the server.</returns>
        /// <exception cref="ImapException">
        ///     <para>
        ///         The method failed because of no connection within the time specified in
        ///         <see cref="ImapSettings.Timeout" /> or a timeout occurred.
        ///     </para>
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        ///     This object has been disposed and is not usable any more.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="serverName" /> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <para><paramref name="serverName" /> is empty string.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="serverName" /> is not a valid V.4 or V.6 address or hostname.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <para><paramref name="serverPort" /> is less than <c>1</c> or greather than <c>65535</c>.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="security" /> is not a member of the <see cref="SslMode" /> enumeration.</para>
        /// </exception>
        [MethodStyle]
        public String Connect(String serverName, Int32 serverPort, SslMode security)
        {
            // An explicit port is used as given and must lie in 1 to 65535.
            return ConnectInternal(serverName, serverPort, null, security);
        }

        /// <exception cref="ImapException">
        ///     <para>
        ///         The method timed out because of no connection within the time specified in
        ///         <see cref="NetConnectionSettings.Timeout" />.
        ///     </para>
        ///     <para>-or-</para>
        ///     <para>A socket error has occured.</para>
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        ///     This object has been disposed and is not usable any more.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="serverName" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <para>
        ///         <paramref name="serverName" /> is not a valid hostname valid for the version of the IPv4 and/or IPv6 protocol used to communicate with the host.
        ///     </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <para><paramref name="serverPort" /> is less than <c>0</c> or greather than <c>65535</c>.</para>
        ///     <para>-or-</para>
        ///     <para><paramref name="security" /> is not a member of the <see cref="SslMode" /> enumeration.</para>
        /// </exception>
        [MethodStyle]
        internal String ConnectInternal(String serverName, Int32 serverPort, TlsParameters parameters, SslMode security)
        {
            if (serverName == null)
            {
                throw new ArgumentNullException("serverName");
            }
            // The name is trimmed before both the empty check and host validation, so "  " is
            // rejected as empty and " host " is used as "host".
            serverName = serverName.Trim();
            if (serverName.Length == 0)
            {
                throw new ArgumentException("Hostname cannot be empty.", "serverName");
            }

            // Port 0 is replaced before the range check, so 0 means the default while negative
            // values are still rejected.
            if (serverPort == 0)
            {
                serverPort = security == SslMode.Implicit ? DefaultImplicitSslPort : DefaultPort;
            }

            if (!ProxySocket.IsValidHost(serverName))
            {
                throw new ArgumentException("Hostname is invalid.", "serverName");
            }
            if (serverPort < 1 || serverPort > 65535)
            {
                throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
            }

            // Arguments are fully validated before ConnectSession, so a bad host or port fails
            // without touching the licence check or the network.
            return ConnectSession(serverName, serverPort, parameters, security);
        }

        private String ConnectSession(String serverName, Int32 serverPort, TlsParameters parameters, SslMode security)
        {
            try
            {
                // A failed licence check, or a LicensingException from it, becomes an
                // ImapException before any connection is opened.
                if (!LicenseKeyLoader.TrySetLicenseKey())
                {
                    throw new ImapException(ArgumentHelper.CreateLicenseError("Secure Mail"));
                }
            }
            catch (LicensingException ex)
            {
                throw new ImapException(ex.Message, ex);
            }

            return ConnectCore(serverName, serverPort, parameters, security);
        }

        // What ConnectSession runs once the licence check has passed.
        internal String ConnectCore(String serverName, Int32 serverPort, TlsParameters parameters, SslMode security)
        {
            // Holds the operation lock for the whole connect. Any exception goes through
            // HandleException.
            LockOperation();
            try
            {
                try
                {
                    // Otevru socket
                    SetState(ImapState.Connecting);
                    CheckTimeouts();

                    LogMessage(LogLevel.Info, "Info", "Connecting to {0}:{1} using {2} {3} (trial version).", new Object[] { serverName, serverPort, ProtocolName, GetType().Assembly.GetName().Version });
                    if (socketFactory != null)
                    {
                        LogMessage(LogLevel.Info, "Info", "Using proxy {0}.", new Object[] { socketFactory });
                    }
                    ServerName = serverName;
                    ServerPort = serverPort;
                    // The list may hold the host name itself or several resolved addresses. Each
                    // is tried in order until one produces a greeting.
                    var addresses = ResolveHostAddresses(socketFactory, serverName, serverPort);
                    Int32 addressIndex = 0;
                    Boolean greetingReceived = false;
                    do
                    {
                        var address = addresses[addressIndex];
                        if (addresses.Count > 0)
                        {
                            LogMessage(LogLevel.Info, "Info", addressIndex == 0 ? "Connecting to {0}." : "Reconnecting to {0}.", new Object[] { address });
                        }
                        // A new ImapConnection is made for each attempt, and a failed attempt's
                        // connection is replaced by the next one. isLast tells the TLS and
                        // greeting steps whether a failure should be fatal.
                        connection = new ImapConnection(this, socketFactory, address, serverPort);
                        addressIndex++;
                        var isLast = addressIndex == addresses.Count;
                        // With implicit security TLS starts before the greeting. NegotiateTls
                        // returns false only for a protocol error on an address that is not the
                        // last, and continue then goes on to the next address through the loop
                        // condition.
                        if (security == SslMode.Implicit && !NegotiateTls(parameters, isLast))
                        {
                            LogMessage(LogLevel.Info, "Info", "Connection closed by the server.", new Object[0]);
                            continue;
                        }
                        // Polls until the server sends something. CheckTimeouts is what ends the
                        // wait if no greeting arrives.
                        while (!connection.HasPendingData(1000000))
                        {
                            CheckTimeouts();
                        }
                        // IMAP greeting
                        try
                        {
                            connection.ReadIntoBuffer();
                            greetingReceived = true;
                        }
                        catch (ImapException ex)
                        {
                            // A connection closed before the greeting moves on to the next
                            // address. On the last address, or for any other error, the exception
                            // propagates.
                            if (isLast || ex.Status != ImapExceptionStatus.ConnectionClosed)
                            {
                                throw;
                            }
                        }
                    } while (!greetingReceived);

                    // Greeting 
                    var greeting = ReadResponse(null, ExpungeMode.OnClose, null, false);
                    // The greeting is read as a polling response with no tag and passed to
                    // ProcessResponse like any unsolicited data.
                    ProcessResponse(null, greeting);
                    // Bye 
                    if (greeting.FindLine("BYE") != null)
                    {
                        // A BYE greeting means the server refused the session. The connection is
                        // dropped and null is assigned before throwing.
                        connection.Close();
                        connection = null;

                        throw new ImapException("The server has closed the connection.", ImapExceptionStatus.ConnectionClosed);
                    }
                    // OK
                    var greetingOk = greeting.FindLine("OK") ?? greeting.FindLine("PREAUTH");
                    // The greeting must contain an OK or PREAUTH line, and OK is preferred when
                    // both are present. Without either the connection is dropped as a protocol
                    // violation.
                    if (greetingOk == null)
                    {
                        connection.Close();
                        connection = null;
                        throw new ImapException("Unexpected IMAP response.", ImapExceptionStatus.ServerProtocolViolation);
                    }
                    // PREAUTH
                    if (greeting.FindLine("PREAUTH") != null)
                    {
                        // PREAUTH means the server already considers the session logged in.
                        isAuthenticated = true;
                    }
                    // The state goes to Ready before capability handling, because StartTls sends a
                    // command and WriteCommand needs Ready.
                    SetState(ImapState.Ready);
                    // Synchronizace capability
                    var capabilityLine = greeting.FindLine("OK", "CAPABILITY");
                    // Capabilities come from an "OK [CAPABILITY ...]" greeting line when there is
                    // one. Otherwise ReadCapabilities gets null.
                    if (capabilityLine != null)
                    {
                        ReadCapabilities(capabilityLine.Parameters);
                    }
                    else
                    {
                        ReadCapabilities(null);
                    }
                    isConnected = true;
                    // Explicit security upgrades the plain connection with StartTls after the
                    // greeting and capabilities are known.
                    if (security == SslMode.Explicit)
                    {
                        StartTls(parameters);
                    }

                    // Rozpoznavam syntaxi podle textu v hlaseni ze serveru
                    serverGreeting = greetingOk.Description;
                    // The greeting text is the OK or PREAUTH line's description, falling back to
                    // its parameters when the description is empty. The same text is returned
                    // below and later passed to the FLAGS handling in HandleResponse.
                    if (String.IsNullOrEmpty(serverGreeting))
                    {
                        serverGreeting = greetingOk.Parameters;
                    }

                    // connectionPhase is chosen from fixed substrings of the greeting, checked in
                    // order, first match wins, with Idle when none match. HandleResponse reads
                    // connectionPhase when it decides whether an EXPUNGE is allowed.
                    if (serverGreeting.IndexOf("Microsoft Exchange") >= 0)
                    {
                        connectionPhase = ConnectionPhase.Login;
                    }
                    else if (serverGreeting.StartsWith("Gimap "))
                    {
                        connectionPhase = ConnectionPhase.Greeting;
                    }
                    else if (serverGreeting.IndexOf("QQMail") >= 0)
                    {
                        connectionPhase = ConnectionPhase.Selecting;
                    }
                    else if (serverGreeting.IndexOf("David.fx") >= 0)
                    {
                        connectionPhase = ConnectionPhase.Fetching;
                    }
                    else if (serverGreeting.IndexOf("Outlook.com") >= 0)
                    {
                        connectionPhase = ConnectionPhase.Logout;
                    }
                    else
                    {
                        connectionPhase = ConnectionPhase.Idle;
                    }

                    // The lock is released here on success. Failure paths leave through the catch
                    // blocks instead.
                    UnlockOperation();

                    return (String.IsNullOrEmpty(greetingOk.Description) ? greetingOk.Parameters : greetingOk.Description);

                }
                catch (SocketException ex)
                {
                    // The catch blocks below are siblings, so an ImapException thrown from one of
                    // them goes straight to the outer handler without reaching the catch-all.
                    // CloseConnection therefore runs once on each failure path.
                    CloseConnection();
                    throw new ImapException(ex.Message, ex, ImapExceptionStatus.SocketError);
                }
                catch (ProxySocketException ex)
                {
                    // Proxy and name-resolution failures, including those raised by
                    // ResolveHostAddresses, are mapped to the matching ImapExceptionStatus.
                    // Unmapped statuses become SocketError.
                    CloseConnection();
                    ImapExceptionStatus imapStatus;
                    switch (ex.Status)
                    {
                        case ProxySocketExceptionStatus.ConnectFailure:
                            imapStatus = ImapExceptionStatus.ConnectFailure;
                            break;
                        case ProxySocketExceptionStatus.ConnectionClosed:
                            imapStatus = ImapExceptionStatus.ConnectionClosed;
                            break;
                        case ProxySocketExceptionStatus.NameResolutionFailure:
                            imapStatus = ImapExceptionStatus.NameResolutionFailure;
                            break;
                        case ProxySocketExceptionStatus.ProxyNameResolutionFailure:
                            imapStatus = ImapExceptionStatus.ProxyNameResolutionFailure;
                            break;
                        default:
                            imapStatus = ImapExceptionStatus.SocketError;
                            break;
                    }
                    throw new ImapException(ex.Message, ex, imapStatus);
                }
                catch
                {
                    // Any other failure, ImapException included, closes the connection and is
                    // rethrown unchanged.
                    CloseConnection();
                    throw;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the list of targets that ConnectCore tries in order. Usually this is just the
        /// host name, left for the connection or proxy to resolve. Only for host names matching two
        /// fixed patterns, with no proxy or a ProxySocket of type None or Socks4, is the name
        /// resolved here so that each address can be tried in turn.
        /// </summary>
        private static List<String> ResolveHostAddresses(ISocketFactory factory, String serverName, Int32 serverPort)
        {
            var proxySocket = factory as ProxySocket;
            Boolean shouldResolveHostnameEarlier;
            // A factory that is not a ProxySocket counts as a real proxy, so proxySocket is null,
            // the condition fails, and no early resolution happens.
            if (factory == null || (proxySocket != null && (proxySocket.ProxyType == NetProxyType.None || proxySocket.ProxyType == NetProxyType.Socks4)))
            {
                shouldResolveHostnameEarlier = serverName.IndexOf("office365.", StringComparison.OrdinalIgnoreCase) >= 0 || serverName.EndsWith("outlook.com", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                shouldResolveHostnameEarlier = false;
            }

            var addresses = new List<String>();
            // Without early resolution the single entry is the name itself, and isLast is true on
            // the first attempt.
            if (!shouldResolveHostnameEarlier)
            {
                addresses.Add(serverName);
            }
            else
            {
                // if serverName is IP address, then don't resolve hostname - not needed (and ip addresses have no host entry)
                var address = (IPAddress.TryParse(serverName, out IPAddress literal) ? new IPEndPoint(literal, serverPort) : null);
                // An IP literal needs no DNS lookup and yields exactly one entry.
                if (address != null)
                {
                    addresses.Add(address.Address.ToString());
                }
                else
                {
                    IPAddress[] resolvedAddresses;
                    try
                    {
                        // An empty address list is turned into a SocketException so that it takes
                        // the same wrapping path as a lookup failure.
                        var entry = Dns.GetHostEntry(serverName);
                        resolvedAddresses = entry.AddressList;
                        if (resolvedAddresses.Length == 0)
                        {
                            throw new SocketException(11001 /* WSAHOST_NOT_FOUND */);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every lookup failure becomes a ProxySocketException with
                        // NameResolutionFailure, which ConnectCore maps to
                        // ImapExceptionStatus.NameResolutionFailure.
                        throw new ProxySocketException("Unable to resolve host name: " + ex.Message, ProxySocketExceptionStatus.NameResolutionFailure, ex);
                    }

                    // Addresses are kept in the order DNS returned them, and ConnectCore tries
                    // them in that order.
                    foreach (var ip in resolvedAddresses)
                    {
                        addresses.Add(ip.ToString());
                    }
                }
            }
            return addresses;
        }

        /// <exception cref="ImapException">
        ///     <para>Server refused the connection when SSL negotiation was just about to start.</para>
        ///     <para>-or-</para>
        ///     <para>An ordinary IMAP or explicitly secured IMAP/SSL server was contacted using implicit IMAP/SSL.</para>
        /// </exception>
        /// <exception cref="TlsException">
        ///     <para>The SSL or TLS negotiation failed.</para>
        /// </exception>
        private Boolean NegotiateTls(TlsParameters parameters, Boolean isLastAddress)
        {
            // Runs implicit TLS on the newly created connection. It returns true when the
            // handshake completes and false when the next address should be tried instead.
            connection.SetTlsDebug(tlsDebugLevel, tlsDebugHandler);
            parameters = PrepareTlsParameters(parameters);
            try
            {
                connection.StartTls(parameters);
            }
            catch (TlsException ex)
            {
                // A protocol-level handshake failure on an address that is not the last is treated
                // as a bad address rather than a fatal error.
                if (!isLastAddress && ex.Status == NetConnectionExceptionStatus.ProtocolError)
                {
                    return false;
                }
                // TlsData holds the text received where a handshake was expected. Text beginning
                // "* BY" is taken as a refusal. Any other untagged line means a plain IMAP
                // greeting arrived, which points to the wrong security mode.
                var tlsData = ex.Data["TlsData"] as String;
                if (tlsData != null)
                {
                    if (tlsData.StartsWith("* BY", StringComparison.Ordinal))
                    {
                        throw new ImapException("Server refused the connection when SSL negotiation was just about to start.", ex, ImapExceptionStatus.ServerProtocolViolation);
                    }
                    if (tlsData.StartsWith("* ", StringComparison.Ordinal))
                    {
                        throw new ImapException("Unable to connect to an ordinary IMAP or explicitly secured IMAP/SSL server using implicit IMAP/SSL. Try using explicit security mode instead.", ex, ImapExceptionStatus.ServerProtocolViolation);
                    }
                }
                // Other TLS failures are rethrown as a new TlsException that wraps the original.
                throw new TlsException(ex.Message, ex);
            }

            // Set only after a successful handshake.
            isTlsActive = true;

            return true;
        }

        /// <exception cref="ImapException">
        ///     <para>A serious communication error occured due to failed socket operation.</para>
        ///     <para>-or-</para>
        ///     <para>A communication error occured due to ignored wait for the (delayed) response.</para>
        /// </exception>
        [MethodStyle]
        public String Disconnect()
        {
            // Disconnecting sends LOGOUT when possible, and the connection is always closed.
            return Logout();
        }

        /// <exception cref="ObjectDisposedException">
        ///     This object has been disposed and is not usable any more.
        /// </exception>
        /// <exception cref="ImapException">
        ///     One or more protocol errors have occured during network communication or parsing of the
        ///     mail server's response. For a list of reasons, see the <see cref="ImapException" /> class.
        /// </exception>
        private String Logout()
        {
            // Returns the LOGOUT reply's description. It returns "" when the session was already
            // disconnected, when no command could be sent, or when LOGOUT failed.
            LockOperation();

            try
            {
                // Already disconnected means there is nothing to send or close, so the lock is
                // released and "" returned.
                if (state == ImapState.Disconnected)
                {
                    UnlockOperation();
                    return "";
                }

                ImapResponse response;

                try
                {
                    // LOGOUT is attempted only in Ready. Any other state skips it, but the
                    // connection is still closed. The LOGOUT reply is not checked for success.
                    if (state == ImapState.Ready)
                    {
                        // No need to test response
                        response = ExecuteCommand("LOGOUT");

                        ResetState();
                        currentFolder = null;

                        return response.Description;
                    }
                }
                catch (InvalidOperationException) { }
                catch (ImapException) { }
                finally
                {
                    // The finally block closes the connection on every path, including the
                    // successful return above.
                    CloseConnection();
                }

                // Reached when the state was not Ready or when LOGOUT threw
                // InvalidOperationException or ImapException, both of which are swallowed.
                return "";
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Looks up a capability in capabilityLine, case-insensitively. Returns null when the name
        /// is absent. Otherwise the values after "=" for every occurrence are joined by spaces.
        /// </summary>
        private String FindCapability(String name)
        {
            // The name must stand alone, with a space or line boundary before it and a space, "="
            // or line end after it, so "AUTH" does not match "AUTHX". The name is inserted into
            // the pattern unescaped.
            var pattern = String.Format(CultureInfo.InvariantCulture, @"(?:^|\x20){0}(?:$|\x20|=([^\x20]*))", name);
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // Example: capabilityLine "IMAP4rev1 AUTH=PLAIN AUTH=LOGIN" with name "AUTH" matches
            // twice and gives "PLAIN LOGIN".
            var match = regex.Match(capabilityLine);
            if (!match.Success)
            {
                return null;
            }
            var sb = new StringBuilder();
            for (; ; )
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                // A bare capability such as "IDLE" matches with an empty group, so the result is
                // "" rather than null. Callers can tell "present without value" from "absent".
                sb.Append(match.Groups[1].Value);
                match = match.NextMatch();
                if (!match.Success)
                {
                    break;
                }
            }
            return sb.ToString();
        }

        #endregion

    }
}
