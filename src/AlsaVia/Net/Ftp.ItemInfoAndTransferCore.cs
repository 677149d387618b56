/*
 * Resolves what a remote path is and moves file data over FTP for the Ftp session. GetItemInfo
 * asks MLST first. When MLST is unavailable it combines MDTM, SIZE and a CWD round trip, whose
 * support levels are probed once and cached in mdtmSupport and sizeSupport; the same probes back
 * QueryFileExists and QueryDirectoryExists. CopyToAnotherServer locks both sessions, has one
 * server connect its data channel to the other, and polls both control channels until each reply
 * is final. UploadStreamCore and DownloadStreamCore wrap dataConnection in a ThrottledStream, pump
 * transferBuffer in a loop that checks abortRequested under syncLock, and report progress through
 * the CommandCompletion.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    public partial class Ftp : NetConnection, IDisposable, IFtpSession, IFtpClient
    {
        /// <summary>
        /// Returns an FtpItem for path, or null when the item is missing and throwIfMissing is
        /// false. It uses MLST when supported. A 500 reply, or a 550 with the exact text checked
        /// below, is not taken as an answer about the path, and the method falls through to the
        /// MDTM and SIZE probes.
        /// </summary>
        internal FtpItem GetItemInfo(string path, bool throwIfMissing)
        {
            // Keeps the last reply received, so the 550 text check and the final missing-item
            // check read whichever command answered last.
            FtpResponse ftpResponse = null;
            // MLST gives type, size and time in one reply, so it is tried before any other probe.
            if (MlstSupported)
            {
                WriteCommand("MLST " + QuotePath(path));
                ftpResponse = ReadResponse(0);
                if (ftpResponse.Code != 500 && !(ftpResponse.Code == 550 && ftpResponse.Description == "Can't check for file existence"))
                {
                    // Both 550 and 501 count as a missing item here.
                    if (ftpResponse.Code == 550 || ftpResponse.Code == 501)
                    {
                        if (!throwIfMissing)
                        {
                            return null;
                        }
                        throw new FtpException(ftpResponse);
                    }
                    else
                    {
                        if (ftpResponse.Code != 250)
                        {
                            throw new FtpException(ftpResponse);
                        }
                        // The facts line is taken from the raw 250 reply and parsed as a machine
                        // listing. A null item is returned as is, without an exception.
                        string facts = FtpResponseParser.ParseMachineListing(ftpResponse.Raw);
                        FtpItem ftpItem = FtpItem.ParseCore(facts, FtpListingType.MachineProcessingList, activeSettings);
                        if (ftpItem != null)
                        {
                            // The directory and name parts are set from the path as given, split
                            // on the separators from GetPathSeparators.
                            ftpItem.SplitPathWithSeparators(path, GetPathSeparators());
                        }
                        return ftpItem;
                    }
                }
            }
            // Binary type is set first whenever currentTransferType is not 1, so the SIZE reply
            // below is given under binary type.
            if (currentTransferType != 1)
            {
                SetTransferType(FtpTransferType.Binary);
            }
            // Each probe runs only while its level is Unknown. The MDTM level must be known first
            // because the SIZE branch below also reads it.
            EnsureMdtmSupportDetected();
            EnsureSizeSupportDetected();
            // isFile and exists use ConnectionMode as three-way flags: Passive means undecided,
            // Active means yes and Idle means no. Both start undecided.
            ConnectionMode isFile = ConnectionMode.Passive;
            ConnectionMode exists = ConnectionMode.Passive;
            // size stays 0 unless SIZE succeeds. modified stays null unless MDTM succeeds and its
            // time parses.
            long size = 0L;
            DateTime? modified = null;
            if (mdtmSupport != SupportLevel.Unsupported)
            {
                WriteCommand("MDTM " + path);
                ftpResponse = ReadResponse(0);
                // Any 2xx reply to MDTM means the path exists. It also proves a file only when
                // MDTM is at FilesOnly, the level at which it answers for files alone.
                if (ftpResponse.Group == 2)
                {
                    if (mdtmSupport == SupportLevel.FilesOnly)
                    {
                        isFile = ConnectionMode.Active;
                    }
                    exists = ConnectionMode.Active;
                    // A time that fails to parse leaves modified null but does not undo the
                    // finding that the path exists.
                    FtpResponseParser.TryParseModifiedTime(ftpResponse.Raw, out modified);
                }
                else if (mdtmSupport == SupportLevel.FilesOnly)
                {
                    // A failed MDTM at FilesOnly only rules out a file. Whether the path exists is
                    // still undecided.
                    isFile = ConnectionMode.Idle;
                }
                else if (mdtmSupport == SupportLevel.AllItems)
                {
                    // A failed MDTM at AllItems means the path is missing, so the SIZE probe below
                    // is skipped.
                    exists = ConnectionMode.Idle;
                }
            }
            // SIZE is sent only when existence is not yet ruled out and SIZE is not known to be
            // unsupported.
            if (exists != ConnectionMode.Idle && sizeSupport != SupportLevel.Unsupported)
            {
                WriteCommand("SIZE " + path);
                ftpResponse = ReadResponse(0);
                if (ftpResponse.Group == 2)
                {
                    if (sizeSupport == SupportLevel.FilesOnly)
                    {
                        isFile = ConnectionMode.Active;
                    }
                    exists = ConnectionMode.Active;
                    size = FtpResponseParser.ParseFileSize(ftpResponse.Raw);
                }
                else if (sizeSupport == SupportLevel.FilesOnly)
                {
                    // SIZE failed at FilesOnly. If MDTM at AllItems succeeded, or nothing has shown
                    // the item exists, it is not a file. If MDTM at FilesOnly already said it
                    // exists, the kind is left unknown.
                    if (mdtmSupport == SupportLevel.AllItems || exists != ConnectionMode.Active)
                    {
                        isFile = ConnectionMode.Idle;
                    }
                    else
                    {
                        isFile = ConnectionMode.Passive;
                    }
                }
                else if (sizeSupport == SupportLevel.AllItems)
                {
                    // At AllItems a failed SIZE marks the path missing, whatever MDTM reported.
                    exists = ConnectionMode.Idle;
                }
            }
            // When existence is still undecided, the text of a last 550 reply can settle it. The
            // first exact description means missing, and the second means the item exists.
            if (exists == ConnectionMode.Passive && ftpResponse != null && ftpResponse.Code == 550)
            {
                if (ftpResponse.Description == "Can't check for file existence")
                {
                    exists = ConnectionMode.Idle;
                }
                else if (ftpResponse.Description == "I can only retrieve regular files")
                {
                    exists = ConnectionMode.Active;
                }
            }
            // A CWD round trip settles anything still undecided. For example, suppose MDTM at
            // FilesOnly fails (isFile no) and SIZE is Unsupported. If CWD into the path then
            // fails, exists becomes no and the item is reported missing. If exists is yes and CWD
            // fails, the item is taken as a file.
            if (exists == ConnectionMode.Passive || isFile == ConnectionMode.Passive)
            {
                if (IsDirectoryByCwd(path))
                {
                    exists = ConnectionMode.Active;
                    isFile = ConnectionMode.Idle;
                }
                else if (isFile == ConnectionMode.Idle)
                {
                    exists = ConnectionMode.Idle;
                }
                else if (exists == ConnectionMode.Active)
                {
                    isFile = ConnectionMode.Active;
                }
            }
            // A missing item throws with the last reply attached, or returns null when
            // throwIfMissing is false.
            if (exists == ConnectionMode.Idle && ftpResponse != null)
            {
                if (throwIfMissing)
                {
                    throw new FtpException(ftpResponse);
                }
                return null;
            }
            else
            {
                // Reaching here with existence not yes, or with the kind still undecided, means
                // the probes could not decide. This is reported as an OperationFailure.
                if (exists != ConnectionMode.Active || isFile == ConnectionMode.Passive)
                {
                    throw new FtpException("It is not easily possible to determine whether a file or directory exists at this server. Multi-file operations will not work.", FtpExceptionStatus.OperationFailure);
                }
                // Directories are reported with size 0, whatever any SIZE reply said.
                if (isFile == ConnectionMode.Idle)
                {
                    size = 0L;
                }
                // By this point isFile is either yes or no, which picks File or Directory. path is
                // passed as both of the first two string arguments.
                FtpItem ftpItem2 = new FtpItem(FtpItemType2.NameOnly, path, path, size, (isFile != ConnectionMode.Idle) ? FtpItemType.File : FtpItemType.Directory, false, modified, null, null, null, null, null);
                ftpItem2.SplitPathWithSeparators(path, GetPathSeparators());
                return ftpItem2;
            }
        }

        /// <summary>
        /// Probes how a server answers the command for the path ".". The result is AllItems when it
        /// answers for any item, FilesOnly when it answers only for files, Unsupported when it is
        /// unsupported, and Unknown when still undecided.
        /// </summary>
        private SupportLevel DetectSupportLevel(string command)
        {
            // Probing "." asks about the current directory, so only a server that also answers for
            // directories gives 2xx here.
            WriteCommand(command + " .");
            FtpResponse ftpResponse = ReadResponse(0);
            if (ftpResponse.Group == 2)
            {
                return SupportLevel.AllItems;
            }
            // This exact text is taken as success (AllItems). It is matched ordinally, so case
            // matters.
            if (ftpResponse.Description.Equals("Mailbox Not Found.", StringComparison.Ordinal))
            {
                return SupportLevel.AllItems;
            }
            if (ftpResponse.Code == 550 || ftpResponse.Code == 451)
            {
                // "No such file" for "." may just mean the server cannot resolve relative names.
                // The absolute current directory from PWD is retried. Success then means
                // directories are answered too, and failure means files only.
                if (ftpResponse.Description.IndexOf("no such file or directory", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    WriteCommand("PWD");
                    ftpResponse = ReadResponse(0);
                    // A 230 reply is excluded even though it is in group 2. This matches
                    // GetCurrentDirectoryCore, which treats 230 as having no directory.
                    if (ftpResponse.Group == 2 && ftpResponse.Code != 230)
                    {
                        string text = FtpResponseParser.ParseQuoted(ftpResponse.Raw);
                        // Only an absolute path, starting with '/', is retried. Otherwise the
                        // result stays FilesOnly.
                        if (text != null && text.Length > 0 && text[0] == '/')
                        {
                            WriteCommand(command + " " + text);
                            ftpResponse = ReadResponse(0);
                            if (ftpResponse.Group == 2)
                            {
                                return SupportLevel.AllItems;
                            }
                            return SupportLevel.FilesOnly;
                        }
                    }
                }
                return SupportLevel.FilesOnly;
            }
            // A 553 whose text contains "cannot read" in any case is also read as FilesOnly.
            if (ftpResponse.Code == 553 && ftpResponse.Description.IndexOf("cannot read", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return SupportLevel.FilesOnly;
            }
            // A 500 reply marks the command unsupported. Since Unsupported is not Unknown, the
            // Ensure methods never probe it again.
            if (ftpResponse.Code == 500)
            {
                return SupportLevel.Unsupported;
            }
            // Any other reply leaves the level undecided (Unknown), so detection runs again on the
            // next call.
            return SupportLevel.Unknown;
        }

        /// <summary>
        /// Runs detection only while the level is still Unknown, so a server is probed once it has
        /// given a clear answer.
        /// </summary>
        private void EnsureSizeSupportDetected()
        {
            if (sizeSupport == SupportLevel.Unknown)
            {
                sizeSupport = DetectSupportLevel("SIZE");
            }
        }

        /// <summary>
        /// Runs the same one-time probe as for SIZE, storing the result in mdtmSupport.
        /// </summary>
        private void EnsureMdtmSupportDetected()
        {
            if (mdtmSupport == SupportLevel.Unknown)
            {
                mdtmSupport = DetectSupportLevel("MDTM");
            }
        }

        /// <summary>
        /// Tests whether path is a directory by changing into it and back. It returns false when
        /// PWD gives no directory (a 230 reply), and true without any CWD when path equals the
        /// current directory exactly, compared ordinally.
        /// </summary>
        private bool IsDirectoryByCwd(string path)
        {
            string currentDirectory = GetCurrentDirectoryCore();
            if (currentDirectory == null)
            {
                return false;
            }
            if (currentDirectory.Equals(path, StringComparison.Ordinal))
            {
                return true;
            }
            // CWD into path is the actual test. When it fails, false is returned and no return CWD
            // is sent.
            WriteCommand("CWD " + path);
            FtpResponse ftpResponse = ReadResponse(0);
            if (ftpResponse.Group != 2)
            {
                return false;
            }
            // The saved directory is restored so the session keeps its working directory. Failing
            // to get back throws rather than returning a result, because the session would
            // otherwise be left elsewhere.
            WriteCommand("CWD " + currentDirectory);
            ftpResponse = ReadResponse(0);
            if (ftpResponse.Group != 2)
            {
                throw new FtpException("Cannot change working directory back to the original location.", FtpExceptionStatus.OperationFailure, ftpResponse);
            }
            return true;
        }

        /// <summary>
        /// Sends PWD and returns the quoted directory from the reply. A non-2xx reply throws, a 230
        /// reply returns null, and a reply without a quoted part throws as a protocol violation.
        /// </summary>
        internal string GetCurrentDirectoryCore()
        {
            WriteCommand("PWD");
            FtpResponse ftpResponse = ReadResponse(0);
            if (ftpResponse.Group != 2)
            {
                throw new FtpException(ftpResponse);
            }
            if (ftpResponse.Code == 230)
            {
                return null;
            }
            string remainder;
            string text = FtpResponseParser.ParseQuotedWithRemainder(ftpResponse.Raw, out remainder);
            if (text == null)
            {
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.ServerProtocolViolation);
            }
            // When the text after the quoted name is exactly " is current library." and
            // DisableImplicitAs400NameFormat is off, the AS/400 workaround supplies the result
            // instead.
            if (remainder.Equals(" is current library.", StringComparison.Ordinal) && !activeSettings.DisableImplicitAs400NameFormat)
            {
                text = ApplyAs400Workaround();
            }
            return text;
        }

        /// <summary>
        /// Switches to the AS/400 naming format, sends SITE NAMEFMT 1 and CWD /, then returns the
        /// directory from a new PWD. The SITE and CWD replies are read but not checked; only the
        /// PWD reply must be 2xx and contain a quoted path.
        /// </summary>
        private string ApplyAs400Workaround()
        {
            WriteLog(LogLevel.Info, "Info", "Applying AS/400 workaround.", new object[0]);
            // namingFormat is set before any command is sent, so it stays As400 even if a later
            // step throws.
            namingFormat = FtpNamingFormat.As400;
            WriteCommand("SITE NAMEFMT 1");
            ReadResponse(0);
            WriteCommand("CWD /");
            ReadResponse(0);
            WriteCommand("PWD");
            FtpResponse ftpResponse = ReadResponse(0);
            if (ftpResponse.Group != 2)
            {
                throw new FtpException(ftpResponse);
            }
            string text = FtpResponseParser.ParseQuoted(ftpResponse.Raw);
            if (text == null)
            {
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.ServerProtocolViolation);
            }
            return text;
        }

        /// <summary>
        /// Returns the byte size of a remote file. Binary type is forced first, and ReadResponse(2) is
        /// passed the expected reply group for SIZE.
        /// </summary>
        private long GetFileSizeCore(string path)
        {
            if (currentTransferType != 1)
            {
                SetTransferType(FtpTransferType.Binary);
            }
            WriteCommand("SIZE " + path);
            string raw = ReadResponse(2).Raw;
            return FtpResponseParser.ParseFileSize(raw);
        }

        /// <summary>
        /// Answers whether path is of itemType using the MLST type fact. It returns null when MLST
        /// is unsupported or the reply is not 250, so callers fall back to other probes. true or
        /// false comes only from a 250 reply.
        /// </summary>
        private bool? CheckItemTypeByMlst(string path, FtpItemType itemType)
        {
            if (!MlstSupported)
            {
                return null;
            }
            WriteCommand("MLST " + QuotePath(path));
            FtpResponse ftpResponse = ReadResponse(0);
            if (ftpResponse.Code == 250)
            {
                string facts = FtpResponseParser.ParseMachineListing(ftpResponse.Raw);
                // The type fact decides the answer. For example, "cdir" with itemType Directory
                // gives true, and "file" with itemType Directory gives false. A type starting with
                // "os." counts as a file. No type fact, or any other value, gives false.
                string type = ListingParser.GetMlsdTypeFact(facts);
                if (type == null)
                {
                    return new bool?(false);
                }
                if (!(type == "dir") && !(type == "cdir") && !(type == "pdir"))
                {
                    if (type == "file")
                    {
                        return new bool?(itemType == FtpItemType.File);
                    }
                }
                else
                {
                    return new bool?(itemType == FtpItemType.Directory);
                }
                if (type.StartsWith("os.", StringComparison.Ordinal))
                {
                    return new bool?(itemType == FtpItemType.File);
                }
                return new bool?(false);
            }
            int code = ftpResponse.Code;
            if (code != 500)
            {
                if (code == 550)
                {
                    if (ftpResponse.Description == "Can't check for file existence")
                    {
                        return null;
                    }
                }
            }
            else
            {
                string description = ftpResponse.Description;
                int index = description.IndexOf("command unrecognized", StringComparison.Ordinal);
                if (index >= 0)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns whether path is an existing file. MLST's answer is used when it gives one.
        /// Otherwise SIZE decides, with a CWD check when SIZE also answers for directories.
        /// </summary>
        private bool QueryFileExists(string path)
        {
            bool? nullable = CheckItemTypeByMlst(path, FtpItemType.File);
            if (nullable != null)
            {
                return nullable.Value;
            }
            if (currentTransferType != 1)
            {
                SetTransferType(FtpTransferType.Binary);
            }
            EnsureSizeSupportDetected();
            WriteCommand("SIZE " + path);
            FtpResponse ftpResponse = ReadResponse(0);
            // A 2xx reply while SIZE is still undecided (Unknown or Unsupported) reaches the checks
            // below and returns false.
            if (ftpResponse.Group == 2)
            {
                // At FilesOnly, a 2xx SIZE reply can only come from a file.
                if (sizeSupport == SupportLevel.FilesOnly)
                {
                    return true;
                }
                if (sizeSupport == SupportLevel.AllItems)
                {
                    // At AllItems, SIZE also succeeds for directories, so a path that CWD can
                    // enter is not a file.
                    return !IsDirectoryByCwd(path);
                }
            }
            // A 500 reply throws instead of returning false, so an unsupported command is not
            // reported as a missing file.
            if (ftpResponse.Code == 500)
            {
                throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailure, ftpResponse);
            }
            return false;
        }

        /// <summary>
        /// Returns whether path is an existing directory. MLST's answer is used when available.
        /// With MDTM at AllItems and SIZE at FilesOnly, that pair decides. Every other case,
        /// including a 500 to either command, falls back to IsDirectoryByCwd.
        /// </summary>
        private bool QueryDirectoryExists(string path)
        {
            bool? nullable = CheckItemTypeByMlst(path, FtpItemType.Directory);
            if (nullable != null)
            {
                return nullable.Value;
            }
            if (currentTransferType != 1)
            {
                SetTransferType(FtpTransferType.Binary);
            }
            EnsureMdtmSupportDetected();
            EnsureSizeSupportDetected();
            // The pair works because MDTM answers for every existing item while SIZE answers only
            // for files. For example, MDTM 2xx then SIZE 550 means the item exists and is not a
            // file, giving true. MDTM 550 gives false, and MDTM 2xx then SIZE 2xx means a file,
            // also false.
            if (mdtmSupport == SupportLevel.AllItems && sizeSupport == SupportLevel.FilesOnly)
            {
                WriteCommand("MDTM " + path);
                FtpResponse ftpResponse = ReadResponse(0);
                if (ftpResponse.Code != 500)
                {
                    if (ftpResponse.Group != 2)
                    {
                        return false;
                    }
                    WriteCommand("SIZE " + path);
                    ftpResponse = ReadResponse(0);
                    if (ftpResponse.Group == 2)
                    {
                        return false;
                    }
                    if (ftpResponse.Code != 500)
                    {
                        return true;
                    }
                }
            }
            return IsDirectoryByCwd(path);
        }

        /// <summary>
        /// XCopy takes precedence over Recursive when both flags are set. With neither flag, the
        /// mode is SearchMode.Backward.
        /// </summary>
        private static SearchMode GetSearchMode(FtpMultiFileTransferOptions options)
        {
            if ((options & FtpMultiFileTransferOptions.XCopy) == FtpMultiFileTransferOptions.XCopy)
            {
                return SearchMode.RecurseBackward;
            }
            if ((options & FtpMultiFileTransferOptions.Recursive) == FtpMultiFileTransferOptions.Recursive)
            {
                return SearchMode.Recurse;
            }
            return SearchMode.Backward;
        }

        /// <summary>
        /// Both '/' and '\\' are treated as separators, and a new array is returned on every call.
        /// </summary>
        private char[] GetPathSeparators()
        {
            return new char[]
            {
                '/',
                '\\'
            };
        }

        /// <summary>
        /// All four completion helpers pass the same separators to the CommandCompletion factories,
        /// so transfer, stream and remote-item paths are split alike.
        /// </summary>
        private CommandCompletion CreateTransferCompletion(FileTransferType transferAction, string sourcePath, string targetPath)
        {
            return CommandCompletion.CreateTransfer(transferAction, sourcePath, targetPath, GetPathSeparators());
        }

        private CommandCompletion CreateStreamTransferCompletion(FileTransferType transferAction, string path, Stream stream)
        {
            return CommandCompletion.CreateFromStream(transferAction, path, stream, GetPathSeparators());
        }

        private CommandCompletion CreatePathCompletion(string path)
        {
            return CommandCompletion.CreateRemoteItem(path, GetPathSeparators());
        }

        /// <summary>
        /// Uses the Uncounted remote-item factory, unlike CreatePathCompletion.
        /// </summary>
        private CommandCompletion CreateAlternatePathCompletion(string path)
        {
            return CommandCompletion.CreateRemoteItemUncounted(path, GetPathSeparators());
        }

        /// <summary>
        /// Copies a file directly from this server to destinationServer. A null destination throws
        /// ArgumentNullException. Both paths are checked with ValidatePath against
        /// Ftp.InvalidPathChars before any command is sent.
        /// </summary>
        [MethodStyle]
        public void CopyToAnotherServer(Ftp destinationServer, string sourcePath, string destinationPath)
        {
            if (destinationServer == null)
            {
                throw new ArgumentNullException("destinationServer");
            }
            ValidatePath(sourcePath, "sourcePath", Ftp.InvalidPathChars);
            ValidatePath(destinationPath, "destinationPath", Ftp.InvalidPathChars);
            CopyToAnotherServerCore(destinationServer, sourcePath, destinationPath);
        }

        /// <summary>
        /// Runs under both sessions' locks. EnterOperation is paired with LeaveOperation in finally blocks so
        /// that neither session stays locked, even on failure.
        /// </summary>
        private void CopyToAnotherServerCore(Ftp destination, string sourcePath, string destinationPath)
        {
            EnterOperation();
            try
            {
                EnsureConnected();
                // The destination lock is taken second and released first, nested inside this
                // session's lock.
                destination.EnterOperation();
                try
                {
                    destination.EnsureConnected();
                    TransferBetweenServers(sourcePath, destinationPath, this, destination);
                }
                finally
                {
                    destination.LeaveOperation();
                }
            }
            catch (Exception exception)
            {
                // Only failures on this session are passed to HandleError. The destination's own
                // handling is not invoked here.
                HandleError(exception);
                throw;
            }
            finally
            {
                LeaveOperation();
            }
        }

        /// <summary>
        /// Sends SSCN ON or OFF only when the wanted state differs from the cached one, so repeated
        /// calls send nothing. It throws when SSCN is not both supported and enabled for this
        /// session.
        /// </summary>
        private void SetSecureServerToServer(bool enable)
        {
            if (enable != secureServerToServer)
            {
                if ((SupportedExtensions & EnabledExtensions & FtpExtensions.SetSecuredClientNegotiation) == 0)
                {
                    throw new FtpException("One or both servers do not support secure server-to-server transfers.", FtpExceptionStatus.OperationFailure);
                }
                if (enable)
                {
                    WriteCommand("SSCN ON");
                }
                else
                {
                    WriteCommand("SSCN OFF");
                }
                ReadResponse(2);
                // The cached state is updated only after the server accepts the command, because
                // ReadResponse(2) does not return for a rejected command.
                secureServerToServer = enable;
            }
        }

        /// <summary>
        /// Runs a server-to-server copy. One server opens a passive data port, the other is told by
        /// PORT to connect to it, then the source gets RETR and the destination gets STOR. The
        /// source's Passive setting picks which side listens. The source's transfer type and mode
        /// are applied to both sessions first.
        /// </summary>
        private static void TransferBetweenServers(string sourcePath, string destinationPath, Ftp source, Ftp destination)
        {
            bool passive = source.Passive;
            // Protection is used only when the source secures its data channel and both control
            // connections are secured.
            bool secure = source.dataChannelSecured && source.isSecured && destination.isSecured;
            FtpTransferType type = source.transferType;
            if (source.currentTransferType != (int)type)
            {
                source.SetTransferType(type);
            }
            if (destination.currentTransferType != (int)type)
            {
                destination.SetTransferType(type);
            }
            FtpTransferMode mode = source.transferMode;
            if (source.activeTransferMode != mode)
            {
                source.SetTransferMode(mode);
            }
            if (destination.activeTransferMode != mode)
            {
                destination.SetTransferMode(mode);
            }
            if (secure)
            {
                // The two sides get opposite SSCN states: the source gets the value of passive and
                // the destination its inverse.
                source.SetSecureServerToServer(passive);
                destination.SetSecureServerToServer(!passive);
                source.SetProtectedTransfer(secure);
                destination.SetProtectedTransfer(secure);
            }
            else
            {
                source.SetSecureServerToServer(false);
                destination.SetSecureServerToServer(false);
                // Protection is switched off only on sessions whose control connection is secured.
                if (source.isSecured)
                {
                    source.SetProtectedTransfer(false);
                }
                if (destination.isSecured)
                {
                    destination.SetProtectedTransfer(false);
                }
            }
            FtpResponse destinationResponse;
            FtpResponse sourceResponse;
            if (passive)
            {
                // Source is passive. Its reply to the passive command gives an endpoint, parsed
                // with the destination's remote endpoint, which is sent to the destination as a
                // PORT or extended command. STOR must answer 1xx before RETR is sent, so the
                // destination is waiting when the source starts.
                string command = source.GetPassiveCommand(out IPEndPoint _, out bool extended);
                source.WriteCommand(command);
                sourceResponse = source.ReadResponse(2);
                EndPoint remoteEp = FtpResponseParser.ParsePassiveEndPoint(destination.RemoteEndPoint, command, sourceResponse.Raw);
                destination.WriteCommand(FtpResponseParser.GetPortCommand(remoteEp, extended));
                destination.ReadResponse(2);
                destination.WriteCommand("STOR " + destinationPath);
                destinationResponse = destination.ReadResponse(1);
                source.WriteCommand("RETR " + sourcePath);
                sourceResponse = source.ReadResponse(0);
                // RETR may answer 1xx (started) or 2xx (already complete); any other reply throws.
                if (sourceResponse.Group != 1 && sourceResponse.Group != 2)
                {
                    throw new FtpException(sourceResponse);
                }
            }
            else
            {
                // Destination is passive, so the roles swap. RETR is sent first and must answer
                // 1xx, and then STOR may answer 1xx or 2xx.
                string command2 = destination.GetPassiveCommand(out IPEndPoint _, out bool extended2);
                destination.WriteCommand(command2);
                destinationResponse = destination.ReadResponse(2);
                EndPoint remoteEp2 = FtpResponseParser.ParsePassiveEndPoint(source.RemoteEndPoint, command2, destinationResponse.Raw);
                source.WriteCommand(FtpResponseParser.GetPortCommand(remoteEp2, extended2));
                source.ReadResponse(2);
                source.WriteCommand("RETR " + sourcePath);
                sourceResponse = source.ReadResponse(1);
                destination.WriteCommand("STOR " + destinationPath);
                destinationResponse = destination.ReadResponse(0);
                if (destinationResponse.Group != 1 && destinationResponse.Group != 2)
                {
                    throw new FtpException(destinationResponse);
                }
            }
            // The loop below polls each control channel while its last reply is 1xx, sleeping 10
            // ms per round, and ends once neither is 1xx. A null read changes nothing for that
            // round. After an ABOR, the first source reply is consumed without replacing
            // sourceResponse, which abortReplySkipped records.
            bool abortPending = false;
            bool abortSent = false;
            bool abortReplySkipped = false;
            int abortStart = 0;
            for (;;)
            {
                if (sourceResponse.Group == 1 || (abortSent && !abortReplySkipped))
                {
                    FtpResponse response = source.controlChannel.ReadResponse();
                    if (response != null)
                    {
                        // Any reply read puts the session back in the Ready state.
                        source.SetState(FtpState.Ready);
                        if (abortSent && !abortReplySkipped)
                        {
                            abortReplySkipped = true;
                        }
                        else
                        {
                            sourceResponse = response;
                        }
                    }
                }
                if (destinationResponse.Group == 1)
                {
                    FtpResponse response2 = destination.controlChannel.ReadResponse();
                    if (response2 != null)
                    {
                        destination.SetState(FtpState.Ready);
                        destinationResponse = response2;
                    }
                }
                if (sourceResponse.Group != 1 && destinationResponse.Group != 1)
                {
                    break;
                }
                // abortRequested is checked under syncLock until an abort is seen. After that,
                // only abortTimeout is enforced, in TickCount milliseconds. For example, with
                // abortStart 5000 and abortTimeout 30000, the exception is thrown once TickCount
                // passes 35000.
                if (!abortPending)
                {
                    lock (source.syncLock)
                    {
                        if (source.abortRequested)
                        {
                            // With DoNotSendAbort set, no ABOR goes out, but the timeout still
                            // starts.
                            if (!source.Settings.DoNotSendAbort)
                            {
                                source.SendAbort();
                                abortSent = true;
                            }
                            abortPending = true;
                            abortStart = Environment.TickCount;
                        }
                    }
                }
                else
                {
                    int elapsed = Environment.TickCount - abortStart;
                    if (elapsed > source.abortTimeout)
                    {
                        throw new FtpException("Abort timeout exceeded.", FtpExceptionStatus.OperationAborted);
                    }
                }
                Thread.Sleep(10);
            }
            // The destination must end with 2xx. A non-2xx source reply is ignored only when the
            // reply after ABOR was skipped.
            if (destinationResponse.Group != 2)
            {
                throw new FtpException(destinationResponse);
            }
            if (sourceResponse.Group != 2 && !abortReplySkipped)
            {
                throw new FtpException(sourceResponse);
            }
        }

        /// <summary>
        /// Opens localPath for reading, seeks to localOffset and uploads through UploadStreamCore.
        /// When RestoreDateTime includes LastWriteTime, it then copies the local last-write time to
        /// remotePath. For a locking completion, the lock is taken here and the completion's
        /// locking is turned off so UploadStreamCore does not take it again; both are restored in
        /// finally.
        /// </summary>
        internal TransferResult UploadFileCore(string command, string remotePath, string localPath, long restartOffset, long localOffset, long length, CommandCompletion completion)
        {
            bool locking = completion.IsLocking;
            if (locking)
            {
                completion.SetLocking(false);
                EnterOperation();
            }
            FileStream fileStream = null;
            TransferResult result;
            try
            {
                try
                {
                    // Only failures opening or seeking the file go through HandleError here;
                    // UploadStreamCore handles its own failures.
                    fileStream = LocalFileHelper.CreateCheckedFileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read, new LocalFileHelper.ExceptionFactory(CreateException));
                    if (localOffset > 0L)
                    {
                        fileStream.Seek(localOffset, SeekOrigin.Begin);
                    }
                }
                catch (Exception exception)
                {
                    HandleError(exception);
                    throw;
                }
                TransferResult uploadResult = UploadStreamCore(command, remotePath, fileStream, restartOffset, length, completion);
                // The file is closed and the field nulled before the timestamp is set, so the
                // finally block does not close it again.
                fileStream.Close();
                fileStream = null;
                if ((activeSettings.RestoreDateTime & FileItemDateTimeType.LastWriteTime) != FileItemDateTimeType.None)
                {
                    // The completion's item is used when it is a LocalFileItem; otherwise one is
                    // made from localPath. No remote time is set when LastWriteTime is null.
                    LocalFileItem localFileItem = completion.Item as LocalFileItem;
                    if (localFileItem == null)
                    {
                        localFileItem = new LocalFileItem(localPath);
                    }
                    DateTime? lastWriteTime = ((FileItem)localFileItem).LastWriteTime;
                    if (lastWriteTime != null)
                    {
                        SetFileDateTimeCore(remotePath, ((FileItem)localFileItem).LastWriteTime.Value, true);
                    }
                }
                result = uploadResult;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (locking)
                {
                    completion.SetLocking(true);
                    LeaveOperation();
                }
            }
            return result;
        }

        /// <summary>
        /// Uploads from source to remotePath and returns the data connection's response with the
        /// byte count. The copy stops at end of input, after maxLength bytes when maxLength is
        /// non-negative, or on abortRequested. Setup failures release the lock taken here before
        /// HandleError and rethrow.
        /// </summary>
        internal TransferResult UploadStreamCore(string command, string remotePath, Stream source, long restartOffset, long maxLength, CommandCompletion completion)
        {
            if (completion.IsLocking)
            {
                EnterOperation();
            }
            long bytesTotal;
            try
            {
                EnsureConnected();
                // STOU is sent without a path; any other command gets remotePath appended.
                if (command != "STOU")
                {
                    command = command + " " + remotePath;
                }
                // For a single operation, the total is the stream's remaining bytes when it can
                // seek and percentage progress is enabled; otherwise maxLength, which may be
                // negative. Multi-file operations always use the remaining length.
                if (completion.IsForSingleOperation)
                {
                    if (source.CanSeek && !activeSettings.DisableProgressPercentage)
                    {
                        bytesTotal = source.Length - source.Position;
                    }
                    else
                    {
                        bytesTotal = maxLength;
                    }
                }
                else
                {
                    bytesTotal = source.Length - source.Position;
                }
                // A non-negative maxLength caps the total. For example, a seekable 10,000-byte
                // stream at position 2,000 with maxLength 5,000 gives min(8,000, 5,000) = 5,000.
                if (maxLength >= 0L)
                {
                    bytesTotal = Math.Min(bytesTotal, maxLength);
                }
                completion.CurrentFileBytesTotal = bytesTotal;
                if (completion.IsForSingleOperation)
                {
                    completion.BytesTotal = bytesTotal;
                    completion.UserState = ((asyncOperation != null) ? ((IAsyncResult)asyncOperation).AsyncState : null);
                    RaiseTransferProgress(FileTransferProgressState.InitializingTransfer, completion);
                }
                // The upload stream wraps the previous dataConnection so that a Block-mode connection
                // can be reused. Both speed limits are passed to the buffered wrapper.
                dataConnection = new FtpUploadStream(completion.IsLocking, this, dataConnection, command, restartOffset, remotePath);
                bufferedStream = new ThrottledStream(dataConnection);
                bufferedStream.ReadBytesPerSecond = downloadSpeedLimit;
                bufferedStream.WriteBytesPerSecond = uploadSpeedLimit;
                OpenDataConnection(command, false, dataConnection, completion, restartOffset, FtpTransferState.Uploading);
            }
            catch (Exception exception)
            {
                if (completion.IsLocking)
                {
                    LeaveOperation();
                }
                HandleError(exception);
                throw;
            }
            long transferred = 0L;
            bool succeeded = false;
            TransferResult result;
            try
            {
                bool aborted = false;
                long lastTime = 0L;
                long lastReported = 0L;
                if (activeTransferMode == FtpTransferMode.Zlib)
                {
                    Compression2.EncodingCodec codec = new Compression2.EncodingCodec(activeSettings.CompressionLevel);
                    // The compressor is driven as a state machine. Start wants input: a
                    // zero-length read signals CodecMode.Chained, which ends the stream. Middle has output,
                    // which is gathered until the send buffer is full.
                    byte[] input = new byte[49152];
                    int pending = 0;
                    int tickCount = Environment.TickCount;
                    for (;;)
                    {
                        Compression2.CodecState state = codec.State;
                        if (state == Compression2.CodecState.Start)
                        {
                            if (transferred != lastReported)
                            {
                                ReportTransferred(false, transferred, completion, ref lastReported, ref lastTime, ref tickCount);
                            }
                            // Each read asks for at most the input buffer size, reduced to the
                            // bytes left under maxLength. For example, maxLength 100,000 with
                            // 98,304 already read asks for 1,696. Once transferred equals
                            // maxLength the count is 0, no read happens, and the codec is told to
                            // finish.
                            int count = input.Length;
                            if (maxLength >= 0L)
                            {
                                count = (int)Math.Min(maxLength - transferred, count);
                            }
                            if (count != 0)
                            {
                                count = source.Read(input, 0, count);
                            }
                            transferred += count;
                            if (count == 0)
                            {
                                codec.TransformBlock(input, 0, 0, Compression2.CodecMode.Chained);
                            }
                            else
                            {
                                codec.TransformBlock(input, 0, count, Compression2.CodecMode.None);
                            }
                            continue;
                        }
                        if (state == Compression2.CodecState.Middle)
                        {
                            // Output is appended after the pending bytes in transferBuffer, up to
                            // sendBufferLength.
                            pending += codec.GetOutputSize(transferBuffer, pending, sendBufferLength - pending);
                            if (pending < sendBufferLength)
                            {
                                continue;
                            }
                        }
                        // Reached when the send buffer is full or the codec is in neither Start
                        // nor Middle. With nothing pending the upload is complete; otherwise the
                        // buffer is flushed and the loop repeats.
                        if (pending <= 0)
                        {
                            ReportTransferred(true, transferred, completion, ref lastReported, ref lastTime, ref tickCount);
                            break;
                        }
                        bufferedStream.Write(transferBuffer, 0, pending);
                        pending = 0;
                        KeepAliveDuringTransfer();
                        // abortRequested is read under syncLock after each write, and the lock is
                        // released only if Monitor.Enter took it.
                        object lockObject = syncLock;
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(lockObject, ref lockTaken);
                            if (abortRequested)
                            {
                                aborted = true;
                                break;
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(lockObject);
                            }
                        }
                    }
                }
                else
                {
                    int tickCount2 = Environment.TickCount;
                    int count2;
                    for (;;)
                    {
                        // Each pass reads up to sendBufferLength bytes, fewer when maxLength
                        // leaves less. A zero count, from end of input or a reached limit, ends
                        // the loop with a final progress report.
                        count2 = sendBufferLength;
                        if (maxLength >= 0L)
                        {
                            count2 = (int)Math.Min(maxLength - transferred, count2);
                        }
                        if (count2 != 0)
                        {
                            count2 = source.Read(transferBuffer, 0, count2);
                        }
                        if (count2 == 0)
                        {
                            ReportTransferred(true, transferred, completion, ref lastReported, ref lastTime, ref tickCount2);
                            break;
                        }
                        bufferedStream.Write(transferBuffer, 0, count2);
                        transferred += count2;
                        KeepAliveDuringTransfer();
                        if (count2 > 0)
                        {
                            ReportTransferred(false, transferred, completion, ref lastReported, ref lastTime, ref tickCount2);
                        }
                        object lockObject2 = syncLock;
                        bool lockTaken2 = false;
                        try
                        {
                            Monitor.Enter(lockObject2, ref lockTaken2);
                            if (abortRequested)
                            {
                                aborted = true;
                                break;
                            }
                        }
                        finally
                        {
                            if (lockTaken2)
                            {
                                Monitor.Exit(lockObject2);
                            }
                        }
                    }
                }
                // An abort throws with the number of bytes sent so far attached.
                if (aborted)
                {
                    throw new FtpException("The operation was aborted.", null, FtpExceptionStatus.OperationAborted, transferred);
                }
                succeeded = true;
                result = new TransferResult(dataConnection.Response, transferred);
            }
            catch (Exception exception2)
            {
                HandleError(exception2);
                throw;
            }
            finally
            {
                // Outside Block mode, dataConnection is dropped after each transfer. The throttled
                // wrapper is closed either way.
                if (activeTransferMode != FtpTransferMode.Block)
                {
                    dataConnection = null;
                }
                if (bufferedStream != null)
                {
                    bufferedStream.Close();
                }
                // Completion totals are updated only for a successful single operation, and then
                // TransferComplete is raised.
                if (succeeded && completion.IsForSingleOperation)
                {
                    completion.FilesProcessed += 1;
                    completion.FilesTransferred += 1;
                    completion.BytesProcessed += transferred;
                    RaiseTransferProgress(FileTransferProgressState.TransferComplete, completion);
                }
            }
            return result;
        }

        /// <summary>
        /// Downloads the reply to command into target and returns the bytes written. For a single
        /// download of unknown size, under binary type with percentage progress on, SIZE is asked
        /// first and the result stored on the item. Multi-file operations take the size from the
        /// item. The restart offset is subtracted from a positive size, clamped at 0.
        /// </summary>
        private long DownloadStreamCore(string command, bool isListing, Stream target, long restartOffset, string remotePath, CommandCompletion completion)
        {
            long transferred = 0L;
            bool succeeded = false;

            try
            {
                // When target is a listing stream, its Aborted flag can end the copy early.
                FtpListingStream listingStream = target as FtpListingStream;
                try
                {
                    long size = -1L;
                    if (completion.IsForSingleOperation)
                    {
                        if (completion.IsDownload && remotePath != null)
                        {
                            if (transferType == FtpTransferType.Binary && IsSizeUnknown(completion) && !activeSettings.DisableProgressPercentage)
                            {
                                // The requested transfer type is applied before SIZE, so the size
                                // is given under the type of the coming download.
                                if (currentTransferType != (int)transferType)
                                {
                                    SetTransferType(transferType);
                                }
                                WriteCommand("SIZE " + remotePath);
                                FtpResponse ftpResponse = ReadResponse(0);
                                if (ftpResponse.Group == 2)
                                {
                                    size = FtpResponseParser.ParseFileSize(ftpResponse.Raw);
                                    ((SizedItem)(object)completion.Item).SetLength(size);
                                }
                            }
                        }
                    }
                    else
                    {
                        size = completion.Item.Length;
                    }
                    // For example, size 10,000 with restartOffset 4,000 gives 6,000 to transfer,
                    // and restartOffset 12,000 gives 0. A size of -1 or 0 is left unchanged.
                    if (size > 0L)
                    {
                        size -= restartOffset;
                        size = Math.Max(0L, size);
                    }
                    completion.CurrentFileBytesTotal = size;
                    if (completion.IsForSingleOperation && completion.IsDownload)
                    {
                        completion.BytesTotal = size;
                        completion.UserState = ((asyncOperation != null) ? ((IAsyncResult)asyncOperation).AsyncState : null);
                        RaiseTransferProgress(FileTransferProgressState.InitializingTransfer, completion);
                    }
                    dataConnection = new FtpDownloadStream(completion.IsLocking, this, dataConnection, command, restartOffset);
                    bufferedStream = new ThrottledStream(dataConnection);
                    bufferedStream.ReadBytesPerSecond = downloadSpeedLimit;
                    bufferedStream.WriteBytesPerSecond = uploadSpeedLimit;
                    OpenDataConnection(command, isListing, dataConnection, completion, restartOffset, FtpTransferState.Downloading);
                }
                catch (Exception ex)
                {
                    if (completion.IsLocking)
                    {
                        LeaveOperation();
                    }
                    HandleError(ex);
                    throw;
                }
                try
                {
                    Stream stream = bufferedStream;
                    // In Zlib mode the throttled stream is read through a CodecStream, so the data
                    // from the connection passes through the codec before it reaches target.
                    if (activeTransferMode == FtpTransferMode.Zlib)
                    {
                        stream = new CodecStream(stream, false);
                    }
                    bool aborted = false;
                    long lastTime = 0L;
                    int tickCount = Environment.TickCount;
                    long lastReported = 0L;
                    for (;;)
                    {
                        // Each read fills up to MaxBufferSize bytes of transferBuffer. A zero
                        // count means the stream has ended and triggers the final progress report.
                        int count = stream.Read(transferBuffer, 0, MaxBufferSize);
                        if (count == 0)
                        {
                            ReportTransferred(true, transferred, completion, ref lastReported, ref lastTime, ref tickCount);
                            break;
                        }
                        target.Write(transferBuffer, 0, count);
                        transferred += count;
                        KeepAliveDuringTransfer();
                        ReportTransferred(false, transferred, completion, ref lastReported, ref lastTime, ref tickCount);
                        // Unlike abortRequested, this stop raises no exception and returns the
                        // bytes copied so far.
                        if (listingStream != null && listingStream.Aborted)
                        {
                            break;
                        }

                        object lockObject = syncLock;
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(lockObject, ref lockTaken);
                            if (abortRequested)
                            {
                                aborted = true;
                                break;
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(lockObject);
                            }
                        }
                    }
                    // An abort throws with the number of bytes received so far attached.
                    if (aborted)
                    {
                        throw new FtpException("The operation was aborted.", null, FtpExceptionStatus.OperationAborted, transferred);
                    }
                    succeeded = true;
                    return transferred;
                }
                finally
                {
                    // As in uploads, the connection is kept only in Block mode, and the throttled
                    // wrapper is always closed.
                    if (activeTransferMode != FtpTransferMode.Block)
                    {
                        dataConnection = null;
                    }
                    if (bufferedStream != null)
                    {
                        bufferedStream.Close();
                    }
                }
            }
            catch (Exception ex3)
            {
                HandleError(ex3);
                throw;
            }
            finally
            {
                // Totals are updated and TransferComplete raised only for a successful single
                // download.
                if (succeeded && completion.IsForSingleOperation && completion.IsDownload)
                {
                    completion.FilesProcessed++;
                    completion.FilesTransferred++;
                    completion.BytesProcessed += transferred;
                    RaiseTransferProgress(FileTransferProgressState.TransferComplete, completion);
                }
            }
        }

        /// <summary>
        /// flag is passed to CommandCompletion.CreateIdle to build the completion for
        /// ExecuteCommand.
        /// </summary>
        private FtpResponse SendCommand(string command, bool flag)
        {
            return ExecuteCommand(command, CommandCompletion.CreateIdle(flag));
        }
    }
}
