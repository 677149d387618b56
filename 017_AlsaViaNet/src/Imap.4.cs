using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;

using AlsaVia.Mime;

namespace AlsaVia.Net {
    public partial class Imap : ClientConnector, global::___ddAXC, IDisposable {
        /// <summary>
        /// Only GSSAPI with a caller-supplied provider is allowed here. No user name or password is
        /// sent.
        /// </summary>
        private void LoginInternal(GssApiProvider provider) {
            ___ddZ2C();
            try {
                ___ddA3C();
                // Logging in a second time on the same session is refused.
                if (___ddA9C) {
                    throw new InvalidOperationException("Already authenticated.");
                }
                if (Array.IndexOf(___ddN5D, ImapAuthentication.GssApi, 0, ___ddN5D.Length) < 0) {
                    throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", ImapAuthentication.GssApi), ImapExceptionStatus.OperationFailure);
                }
                ___ddV3D(null, null, ImapAuthentication.GssApi, provider);
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
        }

        public void Login(string userName, string password, ImapAuthentication method) {
            if (userName == null) {
                throw new ArgumentNullException("userName");
            }
            // Names made only of whitespace are rejected like empty ones, and passwords likewise
            // below.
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

        private void LoginInternal(string userName, string password, ImapAuthentication method) {
            ___ddZ2C();
            try {
                ___ddA3C();
                if (___ddA9C) {
                    throw new InvalidOperationException("Already authenticated.");
                }
                if (method == ImapAuthentication.Auto) {
                    // Auto picks the first method in a fixed order: CRAM-MD5, DIGEST-MD5, PLAIN,
                    // LOGIN, clear text, GSSAPI, NTLM. The two MD5 methods are tried only when
                    // ___ddC8.___ddCZA is false.
                    if (!___ddC8.___ddCZA && Array.IndexOf(___ddN5D, ImapAuthentication.CramMD5, 0, ___ddN5D.Length) >= 0) {
                        ___ddV3D(userName, password, ImapAuthentication.CramMD5, null);
                    } else if (!___ddC8.___ddCZA && Array.IndexOf(___ddN5D, ImapAuthentication.DigestMD5, 0, ___ddN5D.Length) >= 0) {
                        ___ddV3D(userName, password, ImapAuthentication.DigestMD5, null);
                    } else if (Array.IndexOf(___ddN5D, ImapAuthentication.Plain, 0, ___ddN5D.Length) >= 0 && (___ddT5D == null || ___ddT5D.IndexOf("QQMail") < 0)) {
                        ___ddV3D(userName, password, ImapAuthentication.Plain, null);
                    } else if (Array.IndexOf(___ddN5D, ImapAuthentication.Login, 0, ___ddN5D.Length) >= 0) {
                        ___ddV3D(userName, password, ImapAuthentication.Login, null);
                    } else if (Array.IndexOf(___ddN5D, ImapAuthentication.ClearText, 0, ___ddN5D.Length) >= 0) {
                        ___ddV3D(userName, password, ImapAuthentication.ClearText, null);
                    } else if (Array.IndexOf(___ddN5D, ImapAuthentication.GssApi, 0, ___ddN5D.Length) >= 0 && ___ddS.___ddDK(userName)) {
                        ___ddV3D(userName, password, ImapAuthentication.GssApi, null);
                    } else {
                        // If nothing matches, including NTLM, login fails and the caller is told
                        // to try TLS/SSL. Plaintext methods may be advertised only on a secure
                        // connection.
                        if (Array.IndexOf(___ddN5D, ImapAuthentication.Ntlm, 0, ___ddN5D.Length) < 0 || !___ddS.___ddDK(userName)) {
                            throw new ImapException("None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.", ImapExceptionStatus.OperationFailure);
                        }
                        ___ddV3D(userName, password, ImapAuthentication.Ntlm, null);
                    }
                } else {
                    if (Array.IndexOf(___ddN5D, method, 0, ___ddN5D.Length) < 0) {
                        throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.", method), ImapExceptionStatus.OperationFailure);
                    }
                    ___ddV3D(userName, password, method, null);
                }
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
        }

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
            // For OAuth 2.0 the token is passed in the password slot and the user name is null.
            LoginInternal(null, token, method);
        }

        public bool CheckForUpdates(int duration) {
            if (duration < 1) {
                throw ___ddU.___ddQG("duration", duration, "Argument is out of range of valid values.");
            }
            return CheckForUpdatesInternal(duration);
        }

        private bool CheckForUpdatesInternal(int duration) {
            ___ddZ2C();
            bool result;
            try {
                ___ddG2D();
                // Durations under 10 ms send a single NOOP and report whether anything is pending,
                // with no IDLE or polling loop.
                if (duration < 10) {
                    ___ddAJD("NOOP", new object[0x0]);
                    return ___ddR5D.Count > 0x0;
                }
                result = false;
                // The deadline rests on Environment.TickCount, which wraps after about 24.9 days
                // of uptime. Near the wrap, num can come out negative, and then the loops below
                // end at once.
                int num = Environment.TickCount + duration;
                // Polling with NOOP is used unless IDLE is present in both capability masks,
                // ___ddD9C and ___ddJ8C.
                if ((___ddD9C & ___ddJ8C & ImapExtensions.ImapIdle) == 0x0) {
                    do {
                        ___ddAJD("NOOP", new object[0x0]);
                        result |= ___ddR5D.Count > 0x0;
                        ___ddS1D();
                        bool flag = false;
                        try {
                            Monitor.Enter(___ddSV, ref flag);
                            // The flag is read under the ___ddSV lock so another thread can end
                            // the wait early. Breaking here skips the final NOOP below.
                            if (___ddX8C) {
                                break;
                            }
                        } finally {
                            if (flag) {
                                Monitor.Exit(___ddSV);
                            }
                        }
                        // Each sleep is capped at 5000 ms (0x1388) and never goes below zero. This
                        // keeps the flag checks at least five seconds apart. For example, 12000 ms
                        // left gives sleeps of 5000, 5000 and 2000.
                        int num2 = Math.Max(0x0, Math.Min(0x1388, num - Environment.TickCount));
                        Thread.Sleep(num2);
                    } while (Environment.TickCount < num);
                    // One last NOOP after the deadline catches updates that arrived during the
                    // final sleep, unless the loop was cut short.
                    if (!___ddX8C) {
                        ___ddAJD("NOOP", new object[0x0]);
                        result |= ___ddR5D.Count > 0x0;
                        ___ddS1D();
                    }
                } else {
                    // A NOOP before IDLE drains updates already queued. ___ddS1D runs only when
                    // there is something to dispatch.
                    ___ddAJD("NOOP", new object[0x0]);
                    if (___ddR5D.Count > 0x0) {
                        ___ddS1D();
                    }
                    string text = "IDLE";
                    string arg = ___ddE1C(text, new object[0x0]);
                    // The boolean argument is true here and in the poll below, and false on the
                    // DONE read. It appears to tell whether an IDLE continuation is expected
                    // instead of a tagged completion.
                    ImapResponse imapResponse = ___ddO1C(text, ___ddD2D.___ddF2D, arg, true);
                    ___ddWWD(text, imapResponse);
                    result |= (___ddR5D.Count > 0x0);
                    ___ddS1D();
                    while (Environment.TickCount < num) {
                        bool flag2 = false;
                        try {
                            Monitor.Enter(___ddSV, ref flag2);
                            if (___ddX8C) {
                                // ___ddL5D records that the wait was cut short. The finally block
                                // always clears it.
                                ___ddL5D = true;
                                break;
                            }
                        } finally {
                            if (flag2) {
                                Monitor.Exit(___ddSV);
                            }
                        }
                        // A null response means nothing arrived in this poll. The 1 ms sleep then
                        // keeps the loop from spinning hot.
                        imapResponse = ___ddO1C(text, ___ddD2D.___ddCHD, arg, true);
                        if (imapResponse != null) {
                            ___ddWWD(text, imapResponse);
                            result |= ___ddR5D.Count > 0x0;
                            ___ddS1D();
                        }
                        Thread.Sleep(0x1);
                        ___ddC1C();
                    }
                    // DONE must be sent before any other command can run on this connection. The
                    // tagged reply to IDLE is then read and handled like any other.
                    ___ddM2D("DONE");
                    imapResponse = ___ddO1C(text, ___ddD2D.___ddJK, arg, false);
                    ___ddWWD(text, imapResponse);
                    result |= ___ddR5D.Count > 0x0;
                    ___ddS1D();
                }
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddL5D = false;
                ___ddB2C();
            }
            return result;
        }

        public bool FolderExists(string folder) {
            // Wildcard characters are rejected because a lookup would then match a pattern instead
            // of one folder.
            if (folder != null && folder.IndexOfAny(___ddK5D) >= 0x0) {
                throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");
            }
            return FolderExistsInternal(folder);
        }

        private bool FolderExistsInternal(string folder) {
            ___ddZ2C();
            bool result;
            try {
                ___ddG2D();
                // Null, empty, "\" or "/" stand for the root, which is always reported as existing
                // without a round trip.
                if (folder == null || folder.Length == 0x0 || folder == "\\" || folder == "/") {
                    result = true;
                } else {
                    ImapFolder imapFolder = ___ddY3D(folder, false);
                    result = (imapFolder != null);
                }
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
            return result;
        }

        public ImapFolderCollection GetFolderList(string folder, ImapFolderListMode mode, bool recursive) {
            return GetFolderListInternal(folder, mode, recursive);
        }

        private ImapFolderCollection GetFolderListInternal(string folder, ImapFolderListMode mode, bool recursive) {
            ___ddZ2C();
            try {
                ___ddG2D();
                // The root maps to "*" for the whole tree or "%" for one level.
                if (folder == null || folder.Length == 0x0 || folder == "\\" || folder == "/") {
                    folder = (recursive ? "*" : "%");
                } else if (folder.IndexOfAny(___ddK5D) < 0x0) {
                    ImapFolder imapFolder = ___ddY3D(folder, true);
                    if (imapFolder == null) {
                        throw new ImapException("Folder not found.", ImapExceptionStatus.OperationFailure);
                    }
                    folder = imapFolder.Name;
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
                string text;
                if (mode == ImapFolderListMode.Subscribed) {
                    text = "LSUB";
                } else if ((___ddD9C & ___ddJ8C & ImapExtensions.GmailExtensions) != 0x0) {
                    text = "XLIST";
                } else {
                    text = "LIST";
                }
                ImapResponse imapResponse = ___ddAJD(text, new object[] {
                    "",
                    ___ddP1D.___ddT2D(folder)
                });
                ImapFolderCollection imapFolderCollection = new ImapFolderCollection();
                foreach (ImapResponseLine imapResponseLine in imapResponse.___ddW1D()) {
                    // Only untagged lines carrying the command name become folders. Other untagged
                    // data is ignored.
                    if (imapResponseLine.Code == text) {
                        ___ddY1D parsed = ___ddY1D.___ddE7(imapResponseLine.Parameters, imapResponse, ___ddO7);
                        ImapFolder imapFolder2 = ImapFolder.___ddU2D(parsed, text);
                        imapFolderCollection.___ddZRD(imapFolder2);
                    }
                }
                return imapFolderCollection;
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
        }

        public void UnselectFolder(bool purgeDeleted) {
            UnselectFolderInternal(purgeDeleted);
        }

        private void UnselectFolderInternal(bool purgeDeleted) {
            ___ddZ2C();
            try {
                ___ddG2D();
                if (___ddQ5D == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                // CLOSE expunges deleted messages on the server. Without a purge, the selection is
                // only dropped locally and no command is sent.
                if (purgeDeleted) {
                    ___ddAJD("CLOSE", new object[0x0]);
                }
                ___ddQ5D = null;
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
        }

        public void SelectFolder(string folder, bool readOnly) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            SelectFolderInternal(folder, readOnly);
        }

        private void SelectFolderInternal(string folder, bool readOnly) {
            ___ddZ2C();
            try {
                ___ddG2D();
                string encodedFolder = ___ddP1D.___ddT2D(folder);
                StringBuilder stringBuilder = new StringBuilder("(UNSEEN)");
                // STATUS (UNSEEN) is fetched before SELECT, because the unseen count is taken from
                // STATUS and not from the SELECT reply.
                ImapResponse imapResponse = ___ddAJD("STATUS", new object[] {
                    encodedFolder,
                    stringBuilder
                });
                ImapResponseLine statusLine = imapResponse.___ddR2D("STATUS", null);
                // The old selection is cleared first, so a failed SELECT leaves no folder
                // selected.
                ___ddQ5D = null;
                string text = readOnly ? "EXAMINE" : "SELECT";
                string arg = ___ddE1C(text, new object[] {
                    encodedFolder
                });
                ImapResponse imapResponse2 = ___ddO1C(text, ___ddD2D.___ddJK, arg, false);
                if (imapResponse2.Code == ImapResponseCode.OK) {
                    // The server can force read-only access with a READ-ONLY code even when SELECT
                    // was asked for.
                    readOnly |= (imapResponse2.___ddR2D("OK", "READ-ONLY") != null);
                    ___ddQ5D = new ImapFolder(folder, readOnly, true);
                    if (statusLine != null && statusLine.Parameters != null) {
                        ___ddY1D parsed = ___ddY1D.___ddE7(statusLine.Parameters, imapResponse, ___ddO7);
                        ___ddQ5D.___ddC4D(parsed);
                    }
                }
                // The response is handled after the folder state is set, so a failure reply raises
                // here with ___ddQ5D still null.
                ___ddWWD(text, imapResponse2);
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
        }

        public void CreateFolder(string folder) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            ___ddD4D("CREATE", new object[] {
                ___ddP1D.___ddT2D(folder)
            });
        }

        public void DeleteFolder(string folder) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            ___ddD4D("DELETE", new object[] {
                ___ddP1D.___ddT2D(folder)
            });
        }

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
            ___ddD4D("RENAME", new object[] {
                ___ddP1D.___ddT2D(folder),
                ___ddP1D.___ddT2D(newFolderName)
            });
        }

        public void Subscribe(string folder) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            ___ddD4D("SUBSCRIBE", new object[] {
                ___ddP1D.___ddT2D(folder)
            });
        }

        public void Unsubscribe(string folder) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            ___ddD4D("UNSUBSCRIBE", new object[] {
                ___ddP1D.___ddT2D(folder)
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

        private ImapFolder GetFolderInfoInternal(string folder) {
            StringBuilder stringBuilder = new StringBuilder("(MESSAGES RECENT UNSEEN UIDNEXT UIDVALIDITY)");
            ImapResponse imapResponse = ___ddD4D("STATUS", new object[] {
                ___ddP1D.___ddT2D(folder),
                stringBuilder
            });
            ImapResponseLine statusLine = imapResponse.___ddR2D("STATUS", null);
            // A STATUS reply with no STATUS line breaks the protocol and is reported as such
            // rather than returning an empty folder.
            if (statusLine == null || statusLine.Parameters == null) {
                throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "STATUS"), ImapExceptionStatus.ServerProtocolViolation);
            }
            ___ddY1D parsed = ___ddY1D.___ddE7(statusLine.Parameters, imapResponse, ___ddO7);
            ImapFolder result = ImapFolder.___ddF4D(folder, parsed);
            return result;
        }

        public void RequestCheckpoint() {
            RequestCheckpointInternal();
        }

        private void RequestCheckpointInternal() {
            ___ddZ2C();
            try {
                ___ddG2D();
                if (___ddQ5D == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                ___ddAJD("CHECK", new object[0x0]);
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
        }

        public void Purge(ImapMessageSet messageSet) {
            // ___ddL9D marks a set that stands for all messages. Such a set and null both mean a
            // plain EXPUNGE of every deleted message in the folder.
            if (messageSet != null && !messageSet.___ddL9D) {
                if (!messageSet.IsUniqueIdSet) {
                    throw new ArgumentException("Purge method only accepts message sets based on unique IDs.", "messageSet");
                }
                // Expunging only chosen UIDs needs UID EXPUNGE from the UIDPLUS extension.
                if ((___ddD9C & ___ddJ8C & ImapExtensions.UidPlus) == 0x0) {
                    throw new InvalidOperationException("Purge method can only accept message sets on servers that support the UIDPLUS extension.");
                }
            }
            PurgeInternal(messageSet);
        }

        private void PurgeInternal(ImapMessageSet messageSet) {
            ___ddZ2C();
            try {
                ___ddG2D();
                if (___ddQ5D == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                if (messageSet == null || messageSet.___ddL9D) {
                    ___ddAJD("EXPUNGE", new object[0x0]);
                } else {
                    ___ddAJD("UID", new object[] {
                        "EXPUNGE",
                        messageSet
                    });
                }
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
        }

        private ImapMessageCollection GetMessageListInternal(ImapMessageSet messageSet, int fields, bool fetchOption, long partOffset, int partLength) {
            if (fields == 0x0) {
                throw new ArgumentException("No fields specified.", "fields");
            }
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            // An empty set returns at once, without taking the lock or talking to the server.
            if (messageSet.___ddY5D == 0x0) {
                return new ImapMessageCollection();
            }
            ___ddZ2C();
            ImapMessageCollection result;
            try {
                ___ddG2D();
                if (___ddQ5D == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                // A folder that looks empty is re-checked with a NOOP, since new arrivals are only
                // seen through untagged updates.
                if (___ddQ5D.TotalMessageCount == 0x0) {
                    ___ddAJD("NOOP", new object[0x0]);
                    if (___ddQ5D.TotalMessageCount == 0x0) {
                        return new ImapMessageCollection();
                    }
                }
                // The folder's validity ID is stored as a uint and kept with each fetched set so
                // that UIDs can be tied to it.
                uint num = (uint)___ddQ5D.ValidityId;
                string text;
                // If offset is zero or less and either value is negative, the partial fetch is
                // turned off. Otherwise the range is "offset.length". A negative length means up
                // to int.MaxValue, so offset 100 with length -1 gives "100.2147483647".
                if (partOffset <= 0x0L && (partLength < 0x0 || partOffset < 0x0L)) {
                    partOffset = -1L;
                    partLength = -1;
                    text = null;
                } else {
                    if (partLength >= 0x0) {
                        text = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", partOffset, partLength);
                    } else {
                        text = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", partOffset, int.MaxValue);
                    }
                }
                ImapMessageCollection imapMessageCollection = new ImapMessageCollection();
                ___ddJ4D(imapMessageCollection, messageSet, fields, num, fetchOption, text, partOffset);
                ___ddK4D(imapMessageCollection, fields);
                result = imapMessageCollection;
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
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

        private ImapMessageCollection SearchInternal(ImapMessageSet messageSet, ImapListFields fields, ImapSearchParameter[] parameters) {
            global::___ddV2D setType;
            if ((fields & ImapListFields.UniqueId) == ImapListFields.UniqueId) {
                setType = global::___ddV2D.___ddW2D;
            } else {
                setType = global::___ddV2D.___ddL4D;
            }
            ___ddZ2C();
            ImapMessageCollection result;
            try {
                ___ddG2D();
                if (messageSet.___ddY5D == 0) {
                    result = new ImapMessageCollection();
                } else {
                    if (___ddQ5D == null) {
                        throw new InvalidOperationException("No folder is selected.");
                    }
                    uint num = (uint)___ddQ5D.ValidityId;
                    bool flag = true;
                    bool flag2 = true;
                    for (int i = 0x0; i < parameters.Length; i++) {
                        if (parameters[i] != null) {
                            flag2 = false;
                            // flag stays true only while every criterion fits without a charset.
                            // Once one needs the current encoding, the CHARSET clause is added.
                            if (!parameters[i].___ddN4D(___ddO7, ref flag)) {
                                throw new ArgumentException("The specified criteria contains characters that cannot be encoded using the current encoding.", "parameters");
                            }
                        }
                    }
                    // If every parameter is null, the result is an empty collection and no SEARCH
                    // is sent.
                    if (flag2) {
                        result = new ImapMessageCollection();
                    } else {
                        ArrayList arrayList = new ArrayList();
                        if (!flag) {
                            arrayList.Add("CHARSET");
                            arrayList.Add(___ddO7.WebName.ToUpper(CultureInfo.InvariantCulture));
                        }
                        // A set standing for all messages adds no set argument, so the search
                        // spans the whole folder.
                        if (!(messageSet.___ddL9D)) {
                            if (messageSet.___ddA5 == global::___ddV2D.___ddW2D) {
                                arrayList.Add("UID");
                            }
                            arrayList.Add(messageSet.___ddX2D(num));
                        }
                        // Criteria are written a little differently when the greeting says the
                        // server is Microsoft Exchange. ___ddT5D must not be null here.
                        bool flag3 = ___ddT5D.IndexOf("The Microsoft Exchange") >= 0x0;
                        for (int j = 0x0; j < parameters.Length; j++) {
                            if (parameters[j] != null) {
                                parameters[j].___ddO4D(arrayList, flag3);
                            }
                        }
                        ImapResponse imapResponse;
                        if (setType == global::___ddV2D.___ddW2D) {
                            imapResponse = ___ddAJD("UID SEARCH", arrayList.ToArray());
                        } else {
                            imapResponse = ___ddAJD("SEARCH", arrayList.ToArray());
                        }
                        ImapMessageCollection imapMessageCollection = new ImapMessageCollection();
                        ArrayList arrayList2 = new ArrayList();
                        ImapMessageSet imapMessageSet = new ImapMessageSet(setType, num);
                        foreach (ImapResponseLine imapResponseLine in imapResponse.___ddW1D()) {
                            if (imapResponseLine.Code == "SEARCH") {
                                string[] array = imapResponseLine.Parameters.Split(' ');
                                for (int k = 0x0; k < array.Length; k++) {
                                    string text2 = array[k];
                                    if (text2.Length != 0x0) {
                                        uint num2 = ___ddP1D.___ddE3D(___ddY1D.___ddOJA(text2, ___ddNV.___ddBW), 0x0);
                                        // A zero or unparsable ID is treated as a parse error,
                                        // since message numbers and UIDs start at 1.
                                        if (num2 == 0x0) {
                                            throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                                        }
                                        ImapMessageInfo messageInfo;
                                        switch (fields) {
                                        case ImapListFields.SequenceNumber:
                                            // Sequence numbers above int.MaxValue cannot fit
                                            // ImapMessageInfo, so they are rejected.
                                            if (num2 > int.MaxValue) {
                                                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                                            }
                                            messageInfo = new ImapMessageInfo((int)num2, fields);
                                            imapMessageCollection.Add(messageInfo);
                                            break;
                                        case ImapListFields.UniqueId:
                                            messageInfo = new ImapMessageInfo(0x0, fields);
                                            messageInfo.___ddC2D("UID", ImapMessageSet.___ddF3D(num, num2), true);
                                            imapMessageCollection.Add(messageInfo);
                                            break;
                                        default:
                                            imapMessageSet.___ddZRD(num2);
                                            // For other field sets, matches are grouped into sets
                                            // of at most 65 IDs (0x40 plus the one just added).
                                            // Each group is fetched separately to keep command
                                            // lines short.
                                            if (imapMessageSet.___ddY5D > 0x40) {
                                                imapMessageSet.___ddP4D();
                                                arrayList2.Add(imapMessageSet);
                                                imapMessageSet = new ImapMessageSet(setType, num);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // The partly filled last group is closed and queued too, or its messages
                        // would be lost.
                        if (imapMessageSet.___ddY5D > 0x0) {
                            imapMessageSet.___ddP4D();
                            arrayList2.Add(imapMessageSet);
                            imapMessageSet = null;
                        }
                        // Requests for only numbers or only UIDs are answered from SEARCH alone.
                        // Any other field set needs a FETCH for each group.
                        switch (fields) {
                        case ImapListFields.SequenceNumber:
                        case ImapListFields.UniqueId:
                            imapMessageCollection.___ddQ4D(fields);
                            result = imapMessageCollection;
                            break;
                        default:
                            foreach (ImapMessageSet subset in arrayList2) {
                                ___ddJ4D(imapMessageCollection, subset, (int)fields, num, true, null, -0x1L);
                            }
                            ___ddK4D(imapMessageCollection, (int)fields);
                            imapMessageCollection.___ddQ4D(fields);
                            result = imapMessageCollection;
                            break;
                        }
                    }
                }
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
            return result;
        }

        public void SetMessageFlags(ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags, params string[] keywords) {
            if (messageSet == null) {
                throw new ArgumentNullException("messageSet");
            }
            // Recent is controlled by the server, so any try to change it is refused whatever the
            // action.
            if ((flags & ImapMessageFlags.Recent) != ImapMessageFlags.None) {
                throw new ArgumentException("The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.", "flags");
            }
            ___ddP1D.___ddH3D(keywords);
            SetMessageFlagsInternal(messageSet, action, flags, keywords);
        }

        private void SetMessageFlagsInternal(ImapMessageSet messageSet, ImapFlagAction action, ImapMessageFlags flags, string[] keywords) {
            if (messageSet.___ddY5D == 0x0) {
                return;
            }
            ___ddZ2C();
            try {
                ___ddG2D();
                if (___ddQ5D == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                StringBuilder stringBuilder = new StringBuilder("FLAGS");
                // "+FLAGS" adds, "-FLAGS" removes and a bare "FLAGS" replaces. An action that is
                // not recognized falls back to adding.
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
                StringBuilder flagList = ___ddP1D.___ddK3D(flags, keywords);
                uint num = (uint)___ddQ5D.ValidityId;
                StringBuilder setText = messageSet.___ddX2D(num);
                if (messageSet.___ddA5 == global::___ddV2D.___ddW2D) {
                    ___ddAJD("UID STORE", new object[] {
                        setText,
                        stringBuilder,
                        flagList
                    });
                } else {
                    ___ddAJD("STORE", new object[] {
                        setText,
                        stringBuilder,
                        flagList
                    });
                }
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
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

        private ImapCopyResult CopyMessageInternal(ImapMessageSet messageSet, string destinationFolder) {
            // An empty set sends no command and returns null, the same result as a server without
            // UIDPLUS.
            if (messageSet.___ddY5D == 0x0) {
                return null;
            }
            ___ddZ2C();
            ImapCopyResult result;
            try {
                ___ddG2D();
                if (___ddQ5D == null) {
                    throw new InvalidOperationException("No folder is selected.");
                }
                uint num = (uint)___ddQ5D.ValidityId;
                StringBuilder setText = messageSet.___ddX2D(num);
                ImapResponse imapResponse;
                if (messageSet.___ddA5 == global::___ddV2D.___ddW2D) {
                    imapResponse = ___ddAJD("UID COPY", new object[] {
                        setText,
                        ___ddP1D.___ddT2D(destinationFolder)
                    });
                } else {
                    imapResponse = ___ddAJD("COPY", new object[] {
                        setText,
                        ___ddP1D.___ddT2D(destinationFolder)
                    });
                }
                // COPYUID is read only when UIDPLUS is supported. Without it the copy still
                // happens, but no UID mapping is returned.
                if ((___ddD9C & ___ddJ8C & ImapExtensions.UidPlus) == 0x0) {
                    result = null;
                } else {
                    ImapResponseLine copyLine = imapResponse.___ddR2D("OK", "COPYUID");
                    if (copyLine == null || copyLine.Parameters == null) {
                        throw new ImapException(string.Format(CultureInfo.InvariantCulture, "Missing expected '{0}' response.", "COPYUID"), ImapExceptionStatus.ServerProtocolViolation);
                    }
                    ___ddY1D parsed = ___ddY1D.___ddE7(copyLine.Parameters, imapResponse, ___ddO7);
                    // The check needs at least 2 parsed items, yet index 2 is read below for the
                    // target UIDs.
                    if (parsed.___ddY5D < 0x2) {
                        throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                    }
                    // COPYUID holds the destination validity ID, then the source UID set, then the
                    // target UID set. Their order matches, pairing each source message with its
                    // copy.
                    uint targetValidityId = ___ddP1D.___ddE3D(parsed.___ddC3D(0x0), 0x0);
                    string sourceIds = parsed.___ddC3D(0x1);
                    string targetIds = parsed.___ddC3D(0x2);
                    uint[] sourceUids = ___ddP1D.___ddT4D(sourceIds);
                    uint[] targetUids = ___ddP1D.___ddT4D(targetIds);
                    result = new ImapCopyResult(num, targetValidityId, sourceUids, targetUids);
                }
            } catch (Exception e) {
                ___ddF3C(e);
                throw;
            } finally {
                ___ddB2C();
            }
            return result;
        }

        public string StoreMessage(string folder, MimeMessage message, ImapMessageFlags flags, params string[] keywords) {
            if (folder == null) {
                throw new ArgumentNullException("folder");
            }
            if (folder.Length == 0x0) {
                throw new ArgumentException("String cannot have zero length.", "folder");
            }
            // The cast to object forces a reference null check, so no overloaded equality operator
            // on MimeMessage is used.
            if ((object)message == null) {
                throw new ArgumentNullException("message");
            }
            return ___ddU4D(folder, message, flags, keywords);
        }
    }
}
