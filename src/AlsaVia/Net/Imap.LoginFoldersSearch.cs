/*
 * Implements IMAP login, waiting for server updates by IDLE or by polling, folder listing and
 * management, and message search, flagging, copying and purging on an Imap connection. Most public
 * methods check their arguments and hand off to a private Internal method. That method takes the
 * operation lock, checks the connection or login state, and sends commands through ExecuteCommand;
 * on any exception it calls HandleException and rethrows, and it releases the lock in a finally
 * block. The methods share connection state: supportedAuthentications, the serverExtensions and
 * enabledExtensions masks, the notifications queue, encoding and currentFolder. A login must come
 * first, and the message methods throw when they have work to do but no folder is selected.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;

using AlsaVia.Mime;

namespace AlsaVia.Net {
    public partial class Imap : NetConnection, IFtpSession, IDisposable {
        /// <summary>
        /// Logs in with GSSAPI through the given provider, passing no user name or password. The
        /// server must list GssApi in supportedAuthentications, and unlike the Auto path no
        /// CanUseSspi check is made. The connected and already-authenticated checks run under the
        /// lock before any exchange, so a second login on the same connection fails with
        /// InvalidOperationException.
        /// </summary>
        private void LoginInternal(GssApiProvider provider) {
            LockOperation();
            try {
                EnsureConnected();
                if (isAuthenticated) {
                    throw new InvalidOperationException("Already authenticated.");
                }
                if (Array.IndexOf(supportedAuthentications, ImapAuthentication.GssApi, 0, supportedAuthentications.Length) < 0) {
                    throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", ImapAuthentication.GssApi), ImapExceptionStatus.OperationFailure);
                }
                Authenticate(null, null, ImapAuthentication.GssApi, provider);
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
        }

        /// <summary>
        /// Rejects null, empty and whitespace-only user names and passwords before any lock or
        /// network work. For example, a password of three spaces trims to length 0 and raises
        /// ArgumentException. The values that pass are handed on untrimmed.
        /// </summary>
        public void Login(string userName, string password, ImapAuthentication method) {
            if (userName == null) {
                throw new ArgumentNullException("userName");
            }
            if (userName.Trim().Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "userName");
            }
            if (password == null) {
                throw new ArgumentNullException("password");
            }
            if (password.Trim().Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "password");
            }
            LoginInternal(userName, password, method);
        }

        /// <summary>
        /// Serves both public Login overloads. With Auto it picks one advertised method and calls
        /// Authenticate once; it does not move on to the next method if that attempt fails. With
        /// any other method, the server must advertise it, or an ImapException is raised before
        /// credentials are sent.
        /// </summary>
        private void LoginInternal(string userName, string password, ImapAuthentication method) {
            LockOperation();
            try {
                EnsureConnected();
                if (isAuthenticated) {
                    throw new InvalidOperationException("Already authenticated.");
                }
                if (method == ImapAuthentication.Auto) {
                    // Auto picks the first method in a fixed order: CRAM-MD5, DIGEST-MD5, PLAIN,
                    // LOGIN, clear text, GSSAPI, NTLM. The two MD5 methods are tried only when
                    // AlsaVia.Security.CryptoHelper.UseFipsAlgorithmsOnly is false.
                    if (!AlsaVia.Security.CryptoHelper.UseFipsAlgorithmsOnly && Array.IndexOf(supportedAuthentications, ImapAuthentication.CramMD5, 0, supportedAuthentications.Length) >= 0) {
                        Authenticate(userName, password, ImapAuthentication.CramMD5, null);
                    } else if (!AlsaVia.Security.CryptoHelper.UseFipsAlgorithmsOnly && Array.IndexOf(supportedAuthentications, ImapAuthentication.DigestMD5, 0, supportedAuthentications.Length) >= 0) {
                        Authenticate(userName, password, ImapAuthentication.DigestMD5, null);
                    } else if (Array.IndexOf(supportedAuthentications, ImapAuthentication.Plain, 0, supportedAuthentications.Length) >= 0 && (serverGreeting == null || serverGreeting.IndexOf("QQMail") < 0)) {
                        Authenticate(userName, password, ImapAuthentication.Plain, null);
                    } else if (Array.IndexOf(supportedAuthentications, ImapAuthentication.Login, 0, supportedAuthentications.Length) >= 0) {
                        Authenticate(userName, password, ImapAuthentication.Login, null);
                    } else if (Array.IndexOf(supportedAuthentications, ImapAuthentication.ClearText, 0, supportedAuthentications.Length) >= 0) {
                        Authenticate(userName, password, ImapAuthentication.ClearText, null);
                    } else if (Array.IndexOf(supportedAuthentications, ImapAuthentication.GssApi, 0, supportedAuthentications.Length) >= 0 && CanUseSspi(userName)) {
                        Authenticate(userName, password, ImapAuthentication.GssApi, null);
                    } else {
                        if (Array.IndexOf(supportedAuthentications, ImapAuthentication.Ntlm, 0, supportedAuthentications.Length) < 0 || !CanUseSspi(userName)) {
                            throw new ImapException("None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.", ImapExceptionStatus.OperationFailure);
                        }
                        Authenticate(userName, password, ImapAuthentication.Ntlm, null);
                    }
                } else {
                    // For an explicit method, including OAuth20 coming from the token overload,
                    // the only check here is that supportedAuthentications contains it.
                    if (Array.IndexOf(supportedAuthentications, method, 0, supportedAuthentications.Length) < 0) {
                        throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", method), ImapExceptionStatus.OperationFailure);
                    }
                    Authenticate(userName, password, method, null);
                }
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
        }

        /// <summary>
        /// Token login is limited to OAuth20. The token travels as the password argument with a
        /// null user name, and LoginInternal takes its explicit-method path, so the server must
        /// also advertise OAuth20.
        /// </summary>
        public void Login(string token, ImapAuthentication method) {
            if (token == null) {
                throw new ArgumentNullException("token");
            }
            if (token.Trim().Length == 0) {
                throw new ArgumentException("String cannot have zero length.", "token");
            }
            if (method != ImapAuthentication.OAuth20) {
                throw new ImapException(string.Format("Authentication method {0} is not token-based.", method), ImapExceptionStatus.OperationFailure);
            }
            LoginInternal(null, token, method);
        }

        /// <summary>
        /// Waits for server updates for duration milliseconds, measured against
        /// Environment.TickCount. It returns true when any notification was queued during the wait.
        /// Values below 1 are rejected before the lock is taken.
        /// </summary>
        public bool CheckForUpdates(int duration) {
            if (duration < 1) {
                throw new ArgumentOutOfRangeException("duration", duration, "Argument is out of range of valid values.");
            }
            return CheckForUpdatesInternal(duration);
        }

        /// <summary>
        /// There are three modes: a single NOOP for short waits, a NOOP polling loop when IDLE is
        /// not in both extension masks, and otherwise one IDLE session held until the deadline.
        /// Each time it checks, the method ORs in whether notifications is non-empty before calling
        /// RaiseNotifications, so once result is true it stays true.
        /// </summary>
        private bool CheckForUpdatesInternal(int duration) {
            LockOperation();
            bool result;
            try {
                EnsureAuthenticated();
                // Under 10 ms, one NOOP is sent and the return value is whether notifications is
                // non-empty. RaiseNotifications is not called on this path.
                if (duration < 10) {
                    ExecuteCommand("NOOP", new object[0x0]);
                    return notifications.Count > 0x0;
                }
                result = false;
                // The deadline rests on Environment.TickCount, which wraps after about 24.9 days
                // of uptime. Near the wrap, deadline can come out negative, and then the loops below
                // end at once.
                int deadline = Environment.TickCount + duration;
                // Polling with NOOP is used unless IDLE is present in both capability masks,
                // serverExtensions and enabledExtensions.
                if ((serverExtensions & enabledExtensions & ImapExtensions.Idle) == 0x0) {
                    do {
                        ExecuteCommand("NOOP", new object[0x0]);
                        result |= notifications.Count > 0x0;
                        RaiseNotifications();
                        bool lockTaken = false;
                        try {
                            Monitor.Enter(syncRoot, ref lockTaken);
                            // The flag is read under the syncRoot lock so another thread can end
                            // the wait early. Breaking here skips the final NOOP below.
                            if (isAborting) {
                                break;
                            }
                        } finally {
                            if (lockTaken) {
                                Monitor.Exit(syncRoot);
                            }
                        }
                        // Each sleep lasts until the next poll, capped at 0x1388 ms (5000) and
                        // never negative. Example: duration 12000 gives NOOPs at about 0, 5000 and
                        // 10000 ms, then a last sleep of 2000 ms, then the final NOOP below, four
                        // NOOPs in all.
                        int sleepTime = Math.Max(0x0, Math.Min(0x1388, deadline - Environment.TickCount));
                        Thread.Sleep(sleepTime);
                    } while (Environment.TickCount < deadline);
                    // The final NOOP picks up updates that arrived during the last sleep. It is
                    // skipped when the loop ended because of an abort.
                    if (!isAborting) {
                        ExecuteCommand("NOOP", new object[0x0]);
                        result |= notifications.Count > 0x0;
                        RaiseNotifications();
                    }
                } else {
                    // A NOOP before IDLE drains updates already queued. RaiseNotifications runs only when
                    // there is something to dispatch.
                    ExecuteCommand("NOOP", new object[0x0]);
                    if (notifications.Count > 0x0) {
                        RaiseNotifications();
                    }
                    // The IDLE command text is built once into arg and passed to every
                    // ReadResponse call of the session. The session stays open until DONE is sent
                    // below.
                    string command = "IDLE";
                    string arg = BuildCommand(command, new object[0x0]);
                    ImapResponse imapResponse = ReadResponse(command, ExpungeMode.Always, arg, true);
                    ProcessResponse(command, imapResponse);
                    result |= (notifications.Count > 0x0);
                    RaiseNotifications();
                    // Each pass checks for an abort under syncRoot and reads any pending data. A
                    // null response is skipped; otherwise the reply is processed and notifications
                    // are raised. The pass then sleeps 1 ms and runs CheckTimeouts before testing
                    // the deadline again.
                    while (Environment.TickCount < deadline) {
                        bool lockTaken = false;
                        try {
                            Monitor.Enter(syncRoot, ref lockTaken);
                            if (isAborting) {
                                // abortTimedOut records that the wait was cut short. The finally block
                                // always clears it.
                                abortTimedOut = true;
                                break;
                            }
                        } finally {
                            if (lockTaken) {
                                Monitor.Exit(syncRoot);
                            }
                        }
                        imapResponse = ReadResponse(command, ExpungeMode.OnClose, arg, true);
                        if (imapResponse != null) {
                            ProcessResponse(command, imapResponse);
                            result |= notifications.Count > 0x0;
                            RaiseNotifications();
                        }
                        Thread.Sleep(0x1);
                        CheckTimeouts();
                    }
                    // DONE ends the IDLE session, and it is sent both on timeout and on abort. The
                    // closing ReadResponse, with ExpungeMode.Never and false, reads the server's
                    // completion of IDLE before the last notification pass.
                    SendLine("DONE");
                    imapResponse = ReadResponse(command, ExpungeMode.Never, arg, false);
                    ProcessResponse(command, imapResponse);
                    result |= notifications.Count > 0x0;
                    RaiseNotifications();
                }
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                abortTimedOut = false;
                UnlockOperation();
            }
            return result;
        }

        /// <summary>
        /// Folder names containing any of WildcardChars are refused with ArgumentException. A null
        /// name passes this check and counts as the root in FolderExistsInternal.
        /// </summary>
        public bool FolderExists(string folder) {
            if (folder != null && folder.IndexOfAny(WildcardChars) >= 0x0) {
                throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");
            }
            return FolderExistsInternal(folder);
        }

        private bool FolderExistsInternal(string folder) {
            LockOperation();
            bool result;
            try {
                EnsureAuthenticated();
                // Null, empty, a single backslash or a single slash names the root, which is
                // reported as existing without sending a command. Any other name exists when
                // ListFolder, called with false, returns a folder.
                if (folder == null || folder.Length == 0x0 || folder == "\\" || folder == "/") {
                    result = true;
                } else {
                    ImapFolder imapFolder = ListFolder(folder, false);
                    result = (imapFolder != null);
                }
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
            return result;
        }

        public ImapFolderCollection GetFolderList(string folder, ImapFolderListMode mode, bool recursive) {
            return GetFolderListInternal(folder, mode, recursive);
        }

        private ImapFolderCollection GetFolderListInternal(string folder, ImapFolderListMode mode, bool recursive) {
            LockOperation();
            try {
                EnsureAuthenticated();
                // Builds the LIST pattern. The root becomes "*" for all levels or "%" for one
                // level. A name without wildcards is looked up with ListFolder to get its server
                // name and delimiter, and a name that is not found raises "Folder not found.".
                // Example: "inbox" listed as "INBOX" with delimiter "/" becomes "INBOX/%" when not
                // recursive.
                if (folder == null || folder.Length == 0x0 || folder == "\\" || folder == "/") {
                    folder = (recursive ? "*" : "%");
                } else if (folder.IndexOfAny(WildcardChars) < 0x0) {
                    ImapFolder imapFolder = ListFolder(folder, true);
                    if (imapFolder == null) {
                        throw new ImapException("Folder not found.", ImapExceptionStatus.OperationFailure);
                    }
                    folder = imapFolder.Name;
                    // The delimiter is appended only when the folder has one and the name does not
                    // already end with it. So "A/" with delimiter "/" becomes "A/%", and an empty
                    // delimiter gives "A%".
                    if (imapFolder.Delimiter.Length > 0x0 && !folder.EndsWith(imapFolder.Delimiter)) {
                        folder += imapFolder.Delimiter;
                    }
                    folder = folder + (recursive ? '*' : '%');
                } else if (recursive) {
                    if (folder.EndsWith("%")) {
                        folder = folder.Substring(0x0, folder.Length - 0x1) + '*';
                    }
                } else if (folder.EndsWith("*")) {
                    folder = folder.Substring(0x0, folder.Length - 0x1) + '%';
                }
                string command;
                // Subscribed mode uses LSUB. Otherwise XLIST is used only when both extension
                // masks include it, and LIST is used in every other case. The reference argument
                // is always an empty string.
                if (mode == ImapFolderListMode.Subscribed) {
                    command = "LSUB";
                } else if ((serverExtensions & enabledExtensions & ImapExtensions.Xlist) != 0x0) {
                    command = "XLIST";
                } else {
                    command = "LIST";
                }
                ImapResponse imapResponse = ExecuteCommand(command, new object[] {
                    "",
                    ImapHelpers.EncodeMailboxName(folder)
                });
                ImapFolderCollection imapFolderCollection = new ImapFolderCollection();
                foreach (ImapResponseLine imapResponseLine in imapResponse.GetLines()) {
                    // Only lines whose code equals the command sent become folders. Other untagged
                    // lines in the same response are ignored.
                    if (imapResponseLine.Code == command) {
                        ResponseList parsed = ResponseList.Parse(imapResponseLine.Parameters, imapResponse, encoding);
                        ImapFolder listedFolder = ImapFolder.FromListResponse(parsed, command);
                        imapFolderCollection.FastInternalAdd(listedFolder);
                    }
                }
                return imapFolderCollection;
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
        }

        public void UnselectFolder(bool purgeDeleted) {
            UnselectFolderInternal(purgeDeleted);
        }

        private void UnselectFolderInternal(bool purgeDeleted) {
            LockOperation();
            try {
                EnsureAuthenticated();
                if (currentFolder == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                // With purgeDeleted set, CLOSE is sent; in IMAP, CLOSE also expunges deleted
                // messages in a writable folder. With false, no command is sent and only
                // currentFolder is cleared.
                if (purgeDeleted) {
                    ExecuteCommand("CLOSE", new object[0x0]);
                }
                currentFolder = null;
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
        }

        public void SelectFolder(string folder, bool readOnly) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            SelectFolderInternal(folder, readOnly);
        }

        /// <summary>
        /// First runs STATUS (UNSEEN) on the folder, then EXAMINE for read-only or SELECT
        /// otherwise. If the select reply is OK, currentFolder becomes a new ImapFolder, and the
        /// saved STATUS line, when present, is parsed into it. Without a STATUS line the folder is
        /// created without those values.
        /// </summary>
        private void SelectFolderInternal(string folder, bool readOnly) {
            LockOperation();
            try {
                EnsureAuthenticated();
                string encodedFolder = ImapHelpers.EncodeMailboxName(folder);
                StringBuilder stringBuilder = new StringBuilder("(UNSEEN)");
                ImapResponse imapResponse = ExecuteCommand("STATUS", new object[] {
                    encodedFolder,
                    stringBuilder
                });
                ImapResponseLine statusLine = imapResponse.FindLine("STATUS", null);
                // currentFolder is cleared before the select command. The previous folder
                // therefore does not survive an EXAMINE or SELECT that the server does not answer
                // with OK.
                currentFolder = null;
                string command = readOnly ? "EXAMINE" : "SELECT";
                string arg = BuildCommand(command, new object[] {
                    encodedFolder
                });
                ImapResponse selectResponse = ReadResponse(command, ExpungeMode.Never, arg, false);
                if (selectResponse.Code == ImapResponseCode.Ok) {
                    // readOnly ends up true when the caller asked for it, or when an OK line of
                    // the reply carries READ-ONLY, even after a plain SELECT.
                    readOnly |= (selectResponse.FindLine("OK", "READ-ONLY") != null);
                    currentFolder = new ImapFolder(folder, readOnly, true);
                    if (statusLine != null && statusLine.Parameters != null) {
                        ResponseList parsed = ResponseList.Parse(statusLine.Parameters, imapResponse, encoding);
                        currentFolder.ParseStatusResponse(parsed);
                    }
                }
                // The response is handled after the folder state is set, so a failure reply raises
                // here with currentFolder still null.
                ProcessResponse(command, selectResponse);
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
        }

        /// <summary>
        /// The folder commands here check only for a null or empty name, pass the name through
        /// ImapHelpers.EncodeMailboxName, and send a single command via SendCommandSafely. Wildcard
        /// characters are not rejected by these methods.
        /// </summary>
        public void CreateFolder(string folder) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            SendCommandSafely("CREATE", new object[] {
                ImapHelpers.EncodeMailboxName(folder)
            });
        }

        public void DeleteFolder(string folder) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            SendCommandSafely("DELETE", new object[] {
                ImapHelpers.EncodeMailboxName(folder)
            });
        }

        /// <summary>
        /// Both the old and the new name must be non-null and non-empty, and both are encoded the
        /// same way before RENAME is sent.
        /// </summary>
        public void RenameFolder(string folder, string newFolderName) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            if (newFolderName == null) {
                throw new ArgumentNullException("newFolderName");
            }
            if (newFolderName.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "newFolderName");
            }
            SendCommandSafely("RENAME", new object[] {
                ImapHelpers.EncodeMailboxName(folder),
                ImapHelpers.EncodeMailboxName(newFolderName)
            });
        }

        public void Subscribe(string folder) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            SendCommandSafely("SUBSCRIBE", new object[] {
                ImapHelpers.EncodeMailboxName(folder)
            });
        }

        public void Unsubscribe(string folder) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            SendCommandSafely("UNSUBSCRIBE", new object[] {
                ImapHelpers.EncodeMailboxName(folder)
            });
        }

        public ImapFolder GetFolderInfo(string folder) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            return GetFolderInfoInternal(folder);
        }

        /// <summary>
        /// Issues STATUS for MESSAGES, RECENT, UNSEEN, UIDNEXT and UIDVALIDITY and builds an
        /// ImapFolder from the reply with ImapFolder.FromResponse. No currentFolder check is made.
        /// A reply that lacks a STATUS line with parameters raises a protocol-violation
        /// ImapException.
        /// </summary>
        private ImapFolder GetFolderInfoInternal(string folder) {
            StringBuilder stringBuilder = new StringBuilder("(MESSAGES RECENT UNSEEN UIDNEXT UIDVALIDITY)");
            ImapResponse imapResponse = SendCommandSafely("STATUS", new object[] {
                ImapHelpers.EncodeMailboxName(folder),
                stringBuilder
            });
            ImapResponseLine statusLine = imapResponse.FindLine("STATUS", null);
            if (statusLine == null || statusLine.Parameters == null) {
                throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "STATUS"), ImapExceptionStatus.ServerProtocolViolation);
            }
            ResponseList parsed = ResponseList.Parse(statusLine.Parameters, imapResponse, encoding);
            ImapFolder result = ImapFolder.FromResponse(folder, parsed);
            return result;
        }

        public void RequestCheckpoint() {
            RequestCheckpointInternal();
        }

        /// <summary>
        /// Sends CHECK for the selected folder and throws InvalidOperationException when no folder
        /// is selected.
        /// </summary>
        private void RequestCheckpointInternal() {
            LockOperation();
            try {
                EnsureAuthenticated();
                if (currentFolder == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                ExecuteCommand("CHECK", new object[0x0]);
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
        }

        public void Purge(ImapMessageSet messageSet) {
            // IsAll marks a set that stands for all messages. Such a set and null both mean a
            // plain EXPUNGE of every deleted message in the folder.
            if (messageSet != null && !messageSet.IsAll) {
                // A specific subset can be expunged only by UID, and only when both extension
                // masks include UIDPLUS, because UID EXPUNGE belongs to that extension.
                if (!messageSet.IsUniqueIdSet) {
                    throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");
                }
                if ((serverExtensions & enabledExtensions & ImapExtensions.UniqueIdPlus) == 0x0) {
                    throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");
                }
            }
            PurgeInternal(messageSet);
        }

        private void PurgeInternal(ImapMessageSet messageSet) {
            LockOperation();
            try {
                EnsureAuthenticated();
                if (currentFolder == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                // A null or all-messages set sends a plain EXPUNGE. Any other set is sent as the
                // argument of UID EXPUNGE.
                if (messageSet == null || messageSet.IsAll) {
                    ExecuteCommand("EXPUNGE", new object[0x0]);
                } else {
                    ExecuteCommand("UID", new object[] {
                        "EXPUNGE",
                        messageSet
                    });
                }
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
        }

        /// <summary>
        /// Fetches the given fields for the messages in messageSet from the selected folder. An
        /// empty set returns an empty collection before the lock is taken. When the folder's count
        /// is 0, one NOOP is sent and the count is checked again before returning empty.
        /// FetchIntoCollection gathers the data, and FetchBodyParts then completes it for the same
        /// fields.
        /// </summary>
        private ImapMessageCollection GetMessageListInternal(ImapMessageSet messageSet, int fields, bool fetchOption, long partOffset, int partLength) {
            if (fields == 0x0) {
                throw new ArgumentException("No fields specified.", "fields");
            }
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            if (messageSet.RangeCount == 0x0) {
                return new ImapMessageCollection();
            }
            LockOperation();
            ImapMessageCollection result;
            try {
                EnsureAuthenticated();
                if (currentFolder == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                if (currentFolder.TotalMessageCount == 0x0) {
                    ExecuteCommand("NOOP", new object[0x0]);
                    if (currentFolder.TotalMessageCount == 0x0) {
                        return new ImapMessageCollection();
                    }
                }
                uint validityId = (uint)currentFolder.ValidityId;
                string partRange;
                // Turns partOffset and partLength into a partial-range string or none; with none,
                // both values become -1. Examples: (0, -1) and (-5, 100) give none, (0, 100) gives
                // "0.100", and (10, -1) gives "10.2147483647", using the largest int as the
                // length.
                if (partOffset <= 0x0L && (partLength < 0x0 || partOffset < 0x0L)) {
                    partOffset = -1L;
                    partLength = -1;
                    partRange = null;
                } else {
                    if (partLength >= 0x0) {
                        partRange = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", partOffset, partLength);
                    } else {
                        partRange = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", partOffset, int.MaxValue);
                    }
                }
                ImapMessageCollection imapMessageCollection = new ImapMessageCollection();
                FetchIntoCollection(imapMessageCollection, messageSet, fields, validityId, fetchOption, partRange, partOffset);
                FetchBodyParts(imapMessageCollection, fields);
                result = imapMessageCollection;
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
            return result;
        }

        public ImapMessageCollection Search(ImapMessageSet messageSet, ImapListFields fields, params ImapSearchParameter[] parameters) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            if (parameters == null) {
                throw new ArgumentNullException("parameters");
            }
            if (fields == ImapListFields.None) {
                throw new ArgumentException("No fields specified.", "fields");
            }
            return SearchInternal(messageSet, fields, parameters);
        }

        /// <summary>
        /// Runs SEARCH or UID SEARCH and turns the returned numbers into messages. When fields is
        /// exactly SequenceNumber or exactly UniqueId, results are built from the numbers alone;
        /// any other combination fetches the numbers in batches. Null entries in parameters are
        /// skipped, and if every entry is null an empty collection is returned without sending a
        /// command.
        /// </summary>
        private ImapMessageCollection SearchInternal(ImapMessageSet messageSet, ImapListFields fields, ImapSearchParameter[] parameters) {
            CommandPriority setType;
            // Including UniqueId in fields makes the command UID SEARCH, so the numbers returned
            // are UIDs; otherwise they are sequence numbers. This choice is separate from
            // messageSet.Kind, which only decides how the set criterion is written.
            if ((fields & ImapListFields.UniqueId) == ImapListFields.UniqueId) {
                setType = CommandPriority.High;
            } else {
                setType = CommandPriority.Normal;
            }
            LockOperation();
            ImapMessageCollection result;
            try {
                EnsureAuthenticated();
                // An empty set gives an empty collection before the selected-folder check.
                if (messageSet.RangeCount == 0) {
                    result = new ImapMessageCollection();
                } else {
                    if (currentFolder == null) {
                        throw new InvalidOperationException("No folder is selected.");
                    }
                    uint validityId = (uint)currentFolder.ValidityId;
                    bool isAscii = true;
                    bool noParameters = true;
                    for (int i = 0x0; i < parameters.Length; i++) {
                        if (parameters[i] != null) {
                            noParameters = false;
                            // isAscii stays true only while every criterion fits without a charset.
                            // Once one needs the current encoding, the CHARSET clause is added.
                            if (!parameters[i].IsEncodable(encoding, ref isAscii)) {
                                throw new ArgumentException("The specified criteria contains characters that cannot be encoded using the current encoding.", "parameters");
                            }
                        }
                    }
                    if (noParameters) {
                        result = new ImapMessageCollection();
                    } else {
                        ArrayList arrayList = new ArrayList();
                        if (!isAscii) {
                            arrayList.Add("CHARSET");
                            arrayList.Add(encoding.WebName.ToUpper(CultureInfo.InvariantCulture));
                        }
                        // An all-messages set adds no set criterion. A UID-based set is preceded
                        // by the UID search key, so it is read as UIDs even when the command is
                        // plain SEARCH.
                        if (!(messageSet.IsAll)) {
                            if (messageSet.Kind == CommandPriority.High) {
                                arrayList.Add("UID");
                            }
                            arrayList.Add(messageSet.BuildString(validityId));
                        }
                        // Criteria are written a little differently when the greeting says the
                        // server is Microsoft Exchange. serverGreeting must not be null here.
                        bool isExchange = serverGreeting.IndexOf("The Microsoft Exchange") >= 0x0;
                        for (int j = 0x0; j < parameters.Length; j++) {
                            if (parameters[j] != null) {
                                parameters[j].AppendTo(arrayList, isExchange);
                            }
                        }
                        ImapResponse imapResponse;
                        if (setType == CommandPriority.High) {
                            imapResponse = ExecuteCommand("UID SEARCH", arrayList.ToArray());
                        } else {
                            imapResponse = ExecuteCommand("SEARCH", arrayList.ToArray());
                        }
                        ImapMessageCollection imapMessageCollection = new ImapMessageCollection();
                        ArrayList subsets = new ArrayList();
                        ImapMessageSet imapMessageSet = new ImapMessageSet(setType, validityId);
                        foreach (ImapResponseLine imapResponseLine in imapResponse.GetLines()) {
                            if (imapResponseLine.Code == "SEARCH") {
                                // Each SEARCH line holds numbers separated by spaces, and the
                                // empty items left by repeated spaces are skipped. A parsed value
                                // of 0 is treated as a parse error; IMAP message numbers and UIDs
                                // start at 1.
                                string[] array = imapResponseLine.Parameters.Split(' ');
                                for (int k = 0x0; k < array.Length; k++) {
                                    string item = array[k];
                                    if (item.Length != 0x0) {
                                        uint id = ImapHelpers.ParseUInt(ResponseList.ToText(item, System.Text.Encoding.ASCII), 0x0);
                                        if (id == 0x0) {
                                            throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                                        }
                                        ImapMessageInfo messageInfo;
                                        switch (fields) {
                                        case ImapListFields.SequenceNumber:
                                            // ImapMessageInfo takes the sequence number as an int,
                                            // so values above int.MaxValue are treated as parse
                                            // errors.
                                            if (id > int.MaxValue) {
                                                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                                            }
                                            messageInfo = new ImapMessageInfo((int)id, fields);
                                            imapMessageCollection.Add(messageInfo);
                                            break;
                                        case ImapListFields.UniqueId:
                                            messageInfo = new ImapMessageInfo(0x0, fields);
                                            // A UID result gets 0 as its sequence number, and its
                                            // UID field holds ImapMessageSet.ComposeUniqueId built
                                            // from the folder's validity ID and the returned UID.
                                            messageInfo.SetField("UID", ImapMessageSet.ComposeUniqueId(validityId, id), true);
                                            imapMessageCollection.Add(messageInfo);
                                            break;
                                        default:
                                            // For other field sets, IDs collect in a set of
                                            // setType and validityId. Once the set holds more than
                                            // 64 (0x40) ranges, it is normalized, stored as a
                                            // batch and replaced by a new set. Example: 200 IDs
                                            // with gaps between all of them give three batches of
                                            // 65 and a last batch of 5.
                                            imapMessageSet.AddId(id);
                                            if (imapMessageSet.RangeCount > 0x40) {
                                                imapMessageSet.Normalize();
                                                subsets.Add(imapMessageSet);
                                                imapMessageSet = new ImapMessageSet(setType, validityId);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // The partly filled last set is added as the final batch.
                        if (imapMessageSet.RangeCount > 0x0) {
                            imapMessageSet.Normalize();
                            subsets.Add(imapMessageSet);
                            imapMessageSet = null;
                        }
                        // In both branches __Remove is called with fields on the collection before
                        // it is returned. In the fetch branch each batch is fetched with
                        // fetchOption true and no partial range, and FetchBodyParts then runs once
                        // over the whole collection.
                        switch (fields) {
                        case ImapListFields.SequenceNumber:
                        case ImapListFields.UniqueId:
                            imapMessageCollection.__Remove(fields);
                            result = imapMessageCollection;
                            break;
                        default:
                            foreach (ImapMessageSet subset in subsets) {
                                FetchIntoCollection(imapMessageCollection, subset, (int)fields, validityId, true, null, -0x1L);
                            }
                            FetchBodyParts(imapMessageCollection, (int)fields);
                            imapMessageCollection.__Remove(fields);
                            result = imapMessageCollection;
                            break;
                        }
                    }
                }
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
            return result;
        }

        /// <summary>
        /// Changes flags on messages with STORE or UID STORE. Recent is rejected because only the
        /// server assigns it. Keywords are checked by ImapHelpers.ValidateKeywords before any lock
        /// is taken.
        /// </summary>
        public void SetMessageFlags(ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags, params string[] keywords) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            if ((flags & ImapMessageFlags.Recent) != ImapMessageFlags.None) {
                throw new ArgumentException("The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.", "flags");
            }
            ImapHelpers.ValidateKeywords(keywords);
            SetMessageFlagsInternal(messageSet, action, flags, keywords);
        }

        private void SetMessageFlagsInternal(ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags, string[] keywords) {
            // An empty set returns without sending a command and without the selected-folder
            // check.
            if (messageSet.RangeCount == 0x0) {
                return;
            }
            LockOperation();
            try {
                EnsureAuthenticated();
                if (currentFolder == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                StringBuilder stringBuilder = new StringBuilder("FLAGS");
                // The data item name becomes "-FLAGS" for Remove, "FLAGS" for Replace and "+FLAGS"
                // for any other action value. It is sent between the set text and the flag list
                // built by FormatFlagsWithKeywords.
                switch (action) {
                case ImapFlagAction.Remove:
                    stringBuilder.Insert(0x0, "-");
                    break;
                case ImapFlagAction.Replace:
                    break;
                default:
                    stringBuilder.Insert(0x0, "+");
                    break;
                }
                StringBuilder flagList = ImapHelpers.FormatFlagsWithKeywords(flags, keywords);
                uint validityId = (uint)currentFolder.ValidityId;
                StringBuilder setText = messageSet.BuildString(validityId);
                // messageSet.Kind alone chooses UID STORE over STORE. The set text is built
                // against the selected folder's validity ID.
                if (messageSet.Kind == CommandPriority.High) {
                    ExecuteCommand("UID STORE", new object[] {
                        setText,
                        stringBuilder,
                        flagList
                    });
                } else {
                    ExecuteCommand("STORE", new object[] {
                        setText,
                        stringBuilder,
                        flagList
                    });
                }
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
        }

        public ImapCopyResult CopyMessage(ImapMessageSet messageSet, string destinationFolder) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            if (destinationFolder == null) {
                throw new ArgumentNullException("destinationFolder");
            }
            if (destinationFolder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "destinationFolder");
            }
            return CopyMessageInternal(messageSet, destinationFolder);
        }

        /// <summary>
        /// Copies messages to destinationFolder with COPY or UID COPY, chosen by messageSet.Kind.
        /// An empty set returns null without sending a command. When UIDPLUS is not in both masks,
        /// a successful copy also returns null; when it is, the COPYUID response code is read into
        /// an ImapCopyResult.
        /// </summary>
        private ImapCopyResult CopyMessageInternal(ImapMessageSet messageSet, string destinationFolder) {
            if (messageSet.RangeCount == 0x0) {
                return null;
            }
            LockOperation();
            ImapCopyResult result;
            try {
                EnsureAuthenticated();
                if (currentFolder == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                uint sourceValidityId = (uint)currentFolder.ValidityId;
                StringBuilder setText = messageSet.BuildString(sourceValidityId);
                ImapResponse imapResponse;
                if (messageSet.Kind == CommandPriority.High) {
                    imapResponse = ExecuteCommand("UID COPY", new object[] {
                        setText,
                        ImapHelpers.EncodeMailboxName(destinationFolder)
                    });
                } else {
                    imapResponse = ExecuteCommand("COPY", new object[] {
                        setText,
                        ImapHelpers.EncodeMailboxName(destinationFolder)
                    });
                }
                if ((serverExtensions & enabledExtensions & ImapExtensions.UniqueIdPlus) == 0x0) {
                    result = null;
                } else {
                    ImapResponseLine copyLine = imapResponse.FindLine("OK", "COPYUID");
                    if (copyLine == null || copyLine.Parameters == null) {
                        throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "COPYUID"), ImapExceptionStatus.ServerProtocolViolation);
                    }
                    ResponseList parsed = ResponseList.Parse(copyLine.Parameters, imapResponse, encoding);
                    if (parsed.Count < 0x2) {
                        throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                    }
                    // The COPYUID parameters are read in order: the destination UIDVALIDITY, then
                    // the source UID set, then the target UID set. Each set is expanded with
                    // ImapHelpers.ParseUidSet. The source validity ID comes from the selected
                    // folder, not from the reply.
                    uint targetValidityId = ImapHelpers.ParseUInt(parsed.GetText(0x0), 0x0);
                    string sourceIds = parsed.GetText(0x1);
                    string targetIds = parsed.GetText(0x2);
                    uint[] sourceUids = ImapHelpers.ParseUidSet(sourceIds);
                    uint[] targetUids = ImapHelpers.ParseUidSet(targetIds);
                    result = new ImapCopyResult(sourceValidityId, targetValidityId, sourceUids, targetUids);
                }
            } catch (Exception e) {
                HandleException(e);
                throw;
            } finally {
                UnlockOperation();
            }
            return result;
        }

        /// <summary>
        /// Checks the folder and the message, then passes flags and keywords unchanged to
        /// StoreMessageCore. No keyword validation is done in this method.
        /// </summary>
        public string StoreMessage(string folder, MimeMessage message, ImapMessageFlags flags, params string[] keywords) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            if ((object)message == null) {
                throw new ArgumentNullException("message");
            }
            return StoreMessageCore(folder, message, flags, keywords);
        }
    }
}
