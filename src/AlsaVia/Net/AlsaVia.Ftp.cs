/*
 * Works out what a remote FTP path is and carries out uploads, downloads and direct
 * server-to-server copies. To classify a path it tries MLST first, then MDTM and SIZE, then a CWD
 * round trip. Whether MDTM and SIZE also answer for directories is probed into ___ddQ9C and
 * ___ddP9C, and GetItemInfo, FileExistsCore and DirectoryExistsCore all reuse those results. Each
 * transfer builds a data object in ___ddPP, wraps it in a ThrottledStream held in ___ddS8C, and
 * moves bytes through the shared buffer ___ddO8C. After every block it checks ___ddX8C under the
 * ___ddSV lock for an abort, and reports progress through the batch info.
 */
#pragma warning restore
using System;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Text.RegularExpressions;
using System.Net.Sockets;

namespace AlsaVia.Net
{
    /// <summary>
    /// Represents an FTP client.
    /// </summary>
    public partial class Ftp : ClientConnector, IFileTransferClient, ___ddAXC, IDisposable
    {
		/// <summary>
		/// Builds an FtpItem for one path. MLST is tried first when ___ddAFD is set; otherwise, or
		/// when MLST is refused, it falls back to MDTM and SIZE probes whose meaning depends on the
		/// cached support states, and finally to a CWD test. When throwOnError is false, a path
		/// that turns out missing gives null instead of an exception; other failures still throw.
		/// </summary>
		internal FtpItem GetItemInfo(string path, bool throwOnError)
        {
            // Stays null until some command has been read, so the later checks on the last reply
            // only act when at least one command actually ran.
            FtpResponse response = null;
            if (this.___ddAFD)
            {
                this.___ddE1C("MLST " + this.___ddO4C(path));
                response = ___ddO1C(0);
                // Codes 250, 550 and 501 are handled explicitly. A 500 and the one 550 text below
                // fall through to the probing path, and every other code throws whatever
                // throwOnError says.
                switch (response.Code)
                {
                    case 250:
                        // The fact line is pulled from the raw reply. The parser may return null,
                        // and in that case null is returned as is, even when throwOnError is true.
                        string fact = ___ddQ1C.___ddP4C(response.Raw);
                        FtpItem item = FtpItem.___ddE7(fact, FtpListingType.MachineProcessingList, this.___ddD8C);
                        if (item != null)
                            item.___ddQ4C(path, GetPathSeparators());
                        return item;
                    case 550:
                        // This exact 550 text is not read as "not found"; it drops to the
                        // MDTM/SIZE probing below.
                        if (response.Description == "Can't check for file existence")
                            break;
                        if (!throwOnError)
                            return null;
                        throw new FtpException(response);
                    case 501:
                        if (!throwOnError)
                            return null;
                        throw new FtpException(response);
                    case 500:
                        break;
                    default:
                        throw new FtpException(response);
                }
            }
            // SIZE counts bytes under the current TYPE, so the connection is switched to binary
            // before the probes run.
            if (this.___ddE9C != (int)AlsaVia.Net.FtpTransferType.Binary)
                this.___ddE2C(FtpTransferType.Binary);
            this.DetectMdtmSupport();
            this.DetectSizeSupport();
            // Both states start at ___ddYG. Any state still at ___ddYG after the probes sends the
            // path to the CWD fallback.
            ___ddVG isFile = ___ddVG.___ddYG;
            ___ddVG exists = ___ddVG.___ddYG;
            long size = 0;
            DateTime? modified = null;
            // MDTM is skipped when the probe on "." got a 500 and ___ddQ9C was set to ___ddAH.
            if (this.___ddQ9C != ___ddZG.___ddAH)
            {
                this.___ddE1C("MDTM " + path);
                response = ___ddO1C(0);
                // A 2xx proves the path exists. It also proves a file only when ___ddQ9C is
                // ___ddWG, the state given when MDTM on the current directory failed with 550 or
                // 553. On failure the same state marks the path as not a file, while ___ddXG,
                // where directories are answered too, marks it missing.
                if (response.Group == 2)
                {
                    if (this.___ddQ9C == ___ddZG.___ddWG)
                        isFile = ___ddVG.___ddXG;
                    exists = ___ddVG.___ddXG;
                    modified = ___ddQ1C.___ddT4C(response.Raw);
                }
                else
                    if (this.___ddQ9C == ___ddZG.___ddWG)
                        isFile = ___ddVG.___ddWG;
                    else if (this.___ddQ9C == ___ddZG.___ddXG)
                        exists = ___ddVG.___ddWG;
            }
            // SIZE runs only if MDTM has not already shown the path missing and SIZE was not found
            // unsupported. Its result is read the same way as MDTM's, and on success it also
            // supplies the byte count.
            if (exists != ___ddVG.___ddWG && this.___ddP9C != ___ddZG.___ddAH)
            {
                this.___ddE1C("SIZE " + path);
                response = ___ddO1C(0);
                if (response.Group == 2)
                {
                    if (this.___ddP9C == ___ddZG.___ddWG)
                        isFile = ___ddVG.___ddXG;
                    exists = ___ddVG.___ddXG;
                    size = ___ddQ1C.___ddU2C(response.Raw);
                }
                else
                    if (this.___ddP9C == ___ddZG.___ddWG)
                        isFile = ___ddVG.___ddWG;
                    else if (this.___ddP9C == ___ddZG.___ddXG)
                        exists = ___ddVG.___ddWG;
            }
            // response is whichever reply came last: SIZE, MDTM, or the fallen-through MLST reply
            // when both probes were skipped. These two 550 texts settle existence directly.
            if (exists == ___ddVG.___ddYG && response != null && response.Code == 550)
            {
                if (response.Description == "Can't check for file existence")
                    exists = ___ddVG.___ddWG;
                else if (response.Description == "I can only retrieve regular files")
                    exists = ___ddVG.___ddXG;
            }
            // Worked case: both probes on "." gave 550, so both states are ___ddWG. MDTM and SIZE
            // then fail on a directory, leaving isFile at ___ddWG and exists at ___ddYG. CWD
            // succeeds, and the result is a directory item.
            if (exists == ___ddVG.___ddYG || isFile == ___ddVG.___ddYG)
            {
                if (this.IsDirectoryByCwd(path))
                {
                    exists = ___ddVG.___ddXG;
                    isFile = ___ddVG.___ddWG;
                }
                else if (isFile == ___ddVG.___ddWG)
                    exists = ___ddVG.___ddWG;
                else if (exists == ___ddVG.___ddXG)
                    isFile = ___ddVG.___ddXG;
            }
            // A missing path is reported only when some reply exists to put in the exception.
            if (exists == ___ddVG.___ddWG && response != null)
            {
                if (throwOnError)
                    throw new FtpException(response);
                return null;
            }
            if (exists == ___ddVG.___ddXG && isFile != ___ddVG.___ddYG)
            {
                // Clears a byte count that SIZE may have set before CWD showed the path to be a
                // directory.
                if (isFile == ___ddVG.___ddWG)
                    size = 0L;
                FtpItem result = new FtpItem(default(___ddPQD), path, path, size, isFile == ___ddVG.___ddWG ? FtpItemType.Directory : FtpItemType.File, false, modified, null, null, null, null, null);
                result.___ddQ4C(path, GetPathSeparators());
                return result;
            }
            // Reached when existence or type stays undecided. For example, MLST is unavailable,
            // MDTM and SIZE were both found unsupported, and CWD into the path fails.
            throw new FtpException("It is not easily possible to determine whether a file or directory exists at this server. Multi-file operations will not work.", FtpExceptionStatus.OperationFailure);
        }

        /// <summary>
        /// Probes the command on "." and maps the reply to a state. A 2xx or "Mailbox Not Found."
        /// gives ___ddXG. A 550 or 553 gives ___ddWG, and a 500 gives ___ddAH. Any other reply
        /// returns ___ddYG, so the probe is repeated on the next call.
        /// </summary>
        private ___ddZG DetectCommandSupport(string command)
        {
            this.___ddE1C(command + " .");
            FtpResponse response = this.___ddO1C(0);
            if (response.Group == 2)
                return ___ddZG.___ddXG;
            if (response.Description.Equals("Mailbox Not Found.", StringComparison.Ordinal))
                return ___ddZG.___ddXG;
            if (response.Code == 550)
            {
                // Some servers refuse "." itself with this text, so the probe is retried on the
                // absolute working directory before the 550 is accepted.
                if (response.Description.IndexOf("no such file or directory", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    this.___ddE1C("PWD");
                    response = this.___ddO1C(0);
                    // A 230 on PWD carries no path; GetCurrentDirectoryCore treats it the same
                    // way.
                    if (response.Group == 2 && response.Code != 230)
                    {
                        string currentPath = ___ddQ1C.___ddL4C(response.Raw);
                        // Only paths rooted at '/' are retried. An empty or relative path keeps
                        // the plain 550 result.
                        if (currentPath != null && currentPath.Length > 0 && currentPath[0] == '/')
                        {
                            this.___ddE1C(command + " " + currentPath);
                            response = this.___ddO1C(0);
                            if (response.Group == 2)
                                return ___ddZG.___ddXG;
                            // The absolute path failed as well, so the command is treated as
                            // answering for files only, like any other 550 on ".".
                            return ___ddZG.___ddWG;
                        }
                    }
                }
                return ___ddZG.___ddWG;
            }
            if (response.Code == 553)
                return ___ddZG.___ddWG;
            if (response.Code == 500)
                return ___ddZG.___ddAH;
            return ___ddZG.___ddYG;
        }

        /// <summary>
        /// Probes only while the state is ___ddYG, so a decided state is cached in ___ddP9C for
        /// later calls.
        /// </summary>
        private void DetectSizeSupport()
        {
            if (this.___ddP9C == ___ddZG.___ddYG)
                this.___ddP9C = DetectCommandSupport("SIZE");
        }

        /// <summary>
        /// Same caching rule as DetectSizeSupport, with the result stored in ___ddQ9C.
        /// </summary>
        private void DetectMdtmSupport()
        {
            if (this.___ddQ9C == ___ddZG.___ddYG)
                this.___ddQ9C = DetectCommandSupport("MDTM");
        }

        /// <summary>
        /// Tests a path by changing into it and straight back. If the second CWD fails the session
        /// is left in another directory, so it throws rather than return. A null current directory,
        /// from a 230 reply to PWD, gives false without trying CWD.
        /// </summary>
        private bool IsDirectoryByCwd(string path)
        {
            string currentPath = this.GetCurrentDirectoryCore();
            if (currentPath == null)
                return false;
            // An exact ordinal match is taken as a directory with no CWD. "/a/" against "/a" does
            // not match and goes through CWD.
            if (currentPath.Equals(path, StringComparison.Ordinal))
                return true;
            this.___ddE1C("CWD " + path);
            FtpResponse response = this.___ddO1C(0);
            if (response.Group != 2)
                return false;
            this.___ddE1C("CWD " + currentPath);
            response = this.___ddO1C(0);
            if (response.Group != 2)
                throw new FtpException("Cannot change working directory back to the original location.", FtpExceptionStatus.OperationFailure, response);
            return true;
        }

        /// <summary>
        /// Returns null for a 230 reply and throws on any other non-2xx reply or unparsable text.
        /// The suffix after the quoted path is what detects the AS/400-style reply.
        /// </summary>
        internal string GetCurrentDirectoryCore()
        {
            this.___ddE1C("PWD");
            FtpResponse response = this.___ddO1C(0);
            if (response.Group != 2)
                throw new FtpException(response);
            if (response.Code == 230)
                return null;
            string path = ___ddQ1C.___ddL4C(response.Raw, out string suffix);
            if (path == null)
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.ServerProtocolViolation);
            // The suffix must match exactly, including the leading space and the final period.
            if (suffix.Equals(" is current library.", StringComparison.Ordinal) && !this.___ddD8C.DisableImplicitAs400NameFormat)
                path = this.ApplyAs400Workaround();
            return path;
        }

        /// <summary>
        /// Records the AS/400 mode in ___ddN9C, then sends SITE NAMEFMT 1 and CWD / in order, and
        /// reads the PWD again. The first two replies are read only to keep command and reply
        /// paired, so only the final PWD can throw here.
        /// </summary>
        private string ApplyAs400Workaround()
        {
            this.___ddQAC(AlsaVia.LogLevel.Debug, "Info", "Applying AS/400 workaround.");
            this.___ddN9C = ___ddC0C.___ddY4C;
            this.___ddE1C("SITE NAMEFMT 1");
            this.___ddO1C(0);
            this.___ddE1C("CWD /");
            this.___ddO1C(0);
            this.___ddE1C("PWD");
            FtpResponse response = this.___ddO1C(0);
            if (response.Group != 2)
                throw new FtpException(response);
            string path = ___ddQ1C.___ddL4C(response.Raw);
            if (path == null)
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "PWD"), FtpExceptionStatus.ServerProtocolViolation);
            return path;
        }

        /// <summary>
        /// Switches to binary so the SIZE count is in raw bytes, then parses the length from the
        /// raw reply text.
        /// </summary>
        private long GetFileLengthCore(string path)
        {
            if (this.___ddE9C != (int)FtpTransferType.Binary)
                this.___ddE2C(FtpTransferType.Binary);
            this.___ddE1C("SIZE " + path);
			string raw = this.___ddO1C(2).Raw;
			return ___ddQ1C.___ddU2C(raw);
        }

        /// <summary>
        /// Returns null whenever MLST cannot decide, meaning ___ddAFD is off or any code other than
        /// 250. Callers then fall back to probing. On a 250 it compares the type fact exactly with
        /// itemType.
        /// </summary>
        private bool? CheckItemTypeByMlst(string path, string itemType)
        {
            if (!this.___ddAFD)
                return null;
            this.___ddE1C("MLST " + this.___ddO4C(path));
            FtpResponse response = this.___ddO1C(0);
            switch (response.Code)
            {
                case 250:
                    string fact = ___ddQ1C.___ddP4C(response.Raw);
                    string type = ___ddZ4C.___ddA5C(fact);
                    return type == itemType;
                case 500:
                    if (response.Description.IndexOf("command unrecognized", StringComparison.Ordinal) >= 0)
                        return null;
                    break;
                case 550:
                    if (response.Description == "Can't check for file existence")
                        return null;
                    break;
            }
            return null;
        }

        /// <summary>
        /// Worked case: SIZE answers for directories (___ddXG), and SIZE on "docs" returns 213. No
        /// early return fires, so CWD into docs decides; if it succeeds the result is false.
        /// </summary>
        private bool FileExistsCore(string path)
        {
            bool? isFile = this.CheckItemTypeByMlst(path, "file");
            if (isFile != null)
                return isFile.Value;
            if (this.___ddE9C != (int)FtpTransferType.Binary)
                this.___ddE2C(FtpTransferType.Binary);
            this.DetectSizeSupport();
            this.___ddE1C("SIZE " + path);
            FtpResponse response = this.___ddO1C(0);
            // A 2xx counts as proof of a file only when SIZE was found to refuse directories.
            if (response.Group == 2 && this.___ddP9C == ___ddZG.___ddWG)
                return true;
            // A 550 or 553 reply means no file, without any CWD check.
            if (response.Code == 550 || response.Code == 553)
                return false;
            if (response.Code == 500)
                throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailure, response);
            // With ___ddWG, a non-2xx reply already rules out a file. Otherwise only a failed CWD
            // leaves it a file.
            return this.___ddP9C != ___ddZG.___ddWG && !this.IsDirectoryByCwd(path);
        }

        /// <summary>
        /// The MDTM/SIZE pair is used only when MDTM answers for directories and SIZE does not.
        /// MDTM success together with SIZE failure then means a directory. MDTM failure, or SIZE
        /// success, means no directory. A 500 from either command leaves the CWD test to decide.
        /// </summary>
        private bool DirectoryExistsCore(string path)
        {
            bool? isDirectory = this.CheckItemTypeByMlst(path, "dir");
            if (isDirectory != null)
                return isDirectory.Value;
            if (this.___ddE9C != (int)FtpTransferType.Binary)
                this.___ddE2C(FtpTransferType.Binary);
            this.DetectMdtmSupport();
            this.DetectSizeSupport();
            if (this.___ddQ9C == ___ddZG.___ddXG && this.___ddP9C == ___ddZG.___ddWG)
            {
                this.___ddE1C("MDTM " + path);
                FtpResponse response = this.___ddO1C(0);
                if (response.Code != 500)
                {
                    if (response.Group != 2)
                        return false;
                    this.___ddE1C("SIZE " + path);
                    response = this.___ddO1C(0);
                    if (response.Group == 2)
                        return false;
                    if (response.Code != 500)
                        return true;
                }
            }
            return this.IsDirectoryByCwd(path);
        }

        /// <summary>
        /// XCopy is checked first, so options holding both XCopy and Recursive give SubDirsFirst.
        /// </summary>
        private static AlsaVia.IO.SearchMode GetSearchMode(FtpBatchTransferOptions options) {
            if ((options & FtpBatchTransferOptions.XCopy) == FtpBatchTransferOptions.XCopy)
                return AlsaVia.IO.SearchMode.SubDirsFirst;
            if ((options & FtpBatchTransferOptions.Recursive) == FtpBatchTransferOptions.Recursive)
                return AlsaVia.IO.SearchMode.SubDirsAfter;
            return AlsaVia.IO.SearchMode.FilesAndFolders;
        }

        /// <summary>
        /// Both '/' and '\\' count as separators, and a new array is built on each call.
        /// </summary>
        private char[] GetPathSeparators() {
            return new char[] { '/', '\\' };
        }

        /// <summary>
        /// These helpers build ___ddC info objects through ___ddC's factories and always pass the
        /// same two separators.
        /// </summary>
        private ___ddC CreateTransferInfo(AlsaVia.IO.TransferAction action, string remotePath, string localPath) {
            return ___ddC.___ddJ(action, remotePath, localPath, this.GetPathSeparators());
        }

		private ___ddC CreateTransferInfo(AlsaVia.IO.TransferAction action, string remotePath, System.IO.Stream stream) {
			return ___ddC.___ddJ(action, remotePath, stream, this.GetPathSeparators());
		}

		private ___ddC CreatePathInfo(string path) {
            return ___ddC.___ddRD(path, this.GetPathSeparators());
        }

		private ___ddC CreateSearchInfo(string path) {
            return ___ddC.___ddSD(path, this.GetPathSeparators());
        }

        /// <summary>
        /// Copies a file from this FTP server directly to another FTP server.
        /// </summary>
        /// <param name="destinationServer">The FTP server to copy the files to.</param>
        /// <param name="sourcePath">The path of the file at this FTP server.</param>
        /// <param name="destinationPath">The path of the file at the opposite FTP server.</param>
        [___ddUG]
        public void CopyToAnotherServer(Ftp destinationServer, string sourcePath, string destinationPath)
        {
            // Arguments are checked before this client or the destination is touched.
            if (destinationServer == null)
                throw new ArgumentNullException("destinationServer");
            ___ddK4C(sourcePath, "sourcePath", ___ddCAD);
            ___ddK4C(destinationPath, "destinationPath", ___ddCAD);
            CopyToAnotherServerCore(destinationServer, sourcePath, destinationPath);
        }

        /// <summary>
        /// ___ddZ2C and ___ddA3C run on this client before the destination. The nested finally
        /// blocks call ___ddB2C in reverse order, destination first. Failures on either side go to
        /// this client's ___ddF3C and are rethrown.
        /// </summary>
        private void CopyToAnotherServerCore(Ftp destinationServer, string sourcePath, string destinationPath) {
            this.___ddZ2C();
            try {
                this.___ddA3C();
                destinationServer.___ddZ2C();
                try {
                    destinationServer.___ddA3C();
                    TransferBetweenServers(sourcePath, destinationPath, this, destinationServer);
                }
                finally {
                    destinationServer.___ddB2C();
                }
            }
            catch (Exception ex) {
                ___ddF3C(ex);
                throw;
            }
            finally {
                this.___ddB2C();
            }
        }

        /// <summary>
        /// Does nothing when ___ddH9C already equals enable. The extension check needs
        /// ServerSiteTransfers in both SupportedExtensions and EnabledExtensions of this client.
        /// ___ddH9C is updated only after the reply has been read, so a failed reply leaves it as
        /// it was.
        /// </summary>
        private void SetSecureServerTransfer(bool enable) {
            if (enable == this.___ddH9C)
                return;
            if (((long)this.SupportedExtensions & (long)this.EnabledExtensions & (long)FtpExtensions.ServerSiteTransfers) == 0L)
                throw new FtpException("One or both servers do not support secure server-to-server transfers.", FtpExceptionStatus.OperationFailure);
            if (enable)
                this.___ddE1C("SSCN ON");
            else
                this.___ddE1C("SSCN OFF");
            this.___ddO1C(2);
            this.___ddH9C = enable;
        }

        /// <summary>
        /// The source client's Passive, transfer type and mode settings apply to both connections.
        /// Secure copying needs ___ddR8C on the source and ___ddU9C on both clients.
        /// </summary>
        private static void TransferBetweenServers(string sourcePath, string destinationPath, Ftp source, Ftp destination) {
            bool passive = source.Passive;
            bool secure = source.___ddR8C && source.___ddU9C && destination.___ddU9C;
            FtpTransferType transferType = source.___ddY7C;
            if (source.___ddE9C != (int)transferType)
                source.___ddE2C(transferType);
            if (destination.___ddE9C != (int)transferType)
                destination.___ddE2C(transferType);
            FtpTransferMode transferMode = source.___ddZ7C;
            if (source.___ddF9C != transferMode)
                source.___ddF2C(transferMode);
            if (destination.___ddF9C != transferMode)
                destination.___ddF2C(transferMode);
            if (secure) {
                // With passive true the source gets SSCN ON and the destination SSCN OFF; false
                // reverses this. In every case exactly one side has it on.
                source.SetSecureServerTransfer(passive);
                destination.SetSecureServerTransfer(!passive);
                source.___ddC2C(secure);
                destination.___ddC2C(secure);
            }
            else {
                // In the non-secure case SSCN is turned off on both, and ___ddC2C(false) is called
                // only on clients with ___ddU9C set.
                source.SetSecureServerTransfer(false);
                destination.SetSecureServerTransfer(false);
                if (source.___ddU9C)
                    source.___ddC2C(false);
                if (destination.___ddU9C)
                    destination.___ddC2C(false);
            }
            FtpResponse destinationResponse, sourceResponse;
            System.Net.EndPoint sourceEndPoint, destinationEndPoint;
            // The side that receives the other's PASV address gets its transfer command first.
            // Here that is STOR to the destination, and in the other branch it is RETR to the
            // source. The second command may return 1xx or 2xx; anything else throws.
            if (passive) {
                source.___ddE1C("PASV");
                sourceResponse = source.___ddO1C(2);
                sourceEndPoint = ___ddQ1C.___ddT1C(destination.RemoteEndPoint, "PASV", sourceResponse.Raw);
                destination.___ddE1C(___ddQ1C.___ddR1C(sourceEndPoint));
                destination.___ddO1C(2);
                destination.___ddE1C("STOR " + destinationPath);
                destinationResponse = destination.___ddO1C(1);
                source.___ddE1C("RETR " + sourcePath);
                sourceResponse = source.___ddO1C(0);
                if (sourceResponse.Group != 1 && sourceResponse.Group != 2)
                    throw new FtpException(sourceResponse);
            }
            else {
                destination.___ddE1C("PASV");
                destinationResponse = destination.___ddO1C(2);
                destinationEndPoint = ___ddQ1C.___ddT1C(source.RemoteEndPoint, "PASV", destinationResponse.Raw);
                source.___ddE1C(___ddQ1C.___ddR1C(destinationEndPoint));
                source.___ddO1C(2);
                source.___ddE1C("RETR " + sourcePath);
                sourceResponse = source.___ddO1C(1);
                destination.___ddE1C("STOR " + destinationPath);
                destinationResponse = destination.___ddO1C(0);
                if (destinationResponse.Group != 1 && destinationResponse.Group != 2)
                    throw new FtpException(destinationResponse);
            }
            // Polls both control connections every 10 ms until neither holds a 1xx reply. Once an
            // abort is sent, the next source reply is consumed as its acknowledgement and does not
            // replace sourceResponse, so the loop keeps reading the source for the final reply.
            bool abortRequested = false;
            bool abortSent = false, abortAcknowledged = false;
            int abortTime = 0;
            FtpResponse sourceReply, destinationReply;
            bool lockTaken;
            int elapsed;
            object lockObject = default(object);
            while (true) {
                if (sourceResponse.Group == 1 || (abortSent && !abortAcknowledged)) {
                    sourceReply = source.___ddB8C.___ddYYC();
                    if (sourceReply != null) {
                        source.___ddW0C(AlsaVia.Net.FtpState.Ready);
                        if (abortSent && !abortAcknowledged)
                            abortAcknowledged = true;
                        else
                            sourceResponse = sourceReply;
                    }
                }
                if (destinationResponse.Group == 1) {
                    destinationReply = destination.___ddB8C.___ddYYC();
                    if (destinationReply != null) {
                        destination.___ddW0C(AlsaVia.Net.FtpState.Ready);
                        destinationResponse = destinationReply;
                    }
                }
                if (sourceResponse.Group != 1 && destinationResponse.Group != 1)
                    break;
                if (!abortRequested) {
                    lockTaken = false;
                    try {
                        // An abort request is read from the source client's ___ddX8C under its
                        // ___ddSV lock, and is acted on only once.
                        Monitor.Enter(lockObject = source.___ddSV, ref lockTaken);
                        if (source.___ddX8C) {
                            // With DoNotSendAbort set nothing is sent, but the abort timer still
                            // starts. The copy then fails with a timeout if the replies do not
                            // finish within ___ddF8C.
                            if (!source.Settings.DoNotSendAbort) {
                                source.___ddY1C();
                                abortSent = true;
                            }
                            abortRequested = true;
                            abortTime = Environment.TickCount;
                        }
                    }
                    finally {
                        if (lockTaken)
                            Monitor.Exit(lockObject);
                    }
                }
                else {
                    elapsed = Environment.TickCount - abortTime;
                    if (elapsed > source.___ddF8C)
                        throw new FtpException("Abort timeout exceeded.", FtpExceptionStatus.OperationAborted);
                }
                Thread.Sleep(10);
            }
            // The destination must finish with 2xx. A source failure is accepted only when it
            // followed an acknowledged abort.
            if (destinationResponse.Group != 2)
                throw new FtpException(destinationResponse);
            if (sourceResponse.Group != 2 && !abortAcknowledged)
                throw new FtpException(sourceResponse);
        }

        /// <summary>
        /// Opens the local file for reading, seeks to localOffset, and delegates to the stream
        /// overload. When ___ddGD is set, ___ddLD(false) and ___ddZ2C bracket the whole call, and
        /// ___ddLD(true) and ___ddB2C undo them in the finally, so the timestamp step is included.
        /// </summary>
        internal ___ddE5C UploadFile(string command, string remotePath, string localPath, long remoteOffset, long localOffset, long maxLength, ___ddC batchInfo) {
            bool ownsLock = batchInfo.___ddGD;
            if (ownsLock) {
                batchInfo.___ddLD(false);
                this.___ddZ2C();
            }
            System.IO.FileStream fileStream = null;
            ___ddE5C uploadResult;
            ___ddE5C result;
            try {
				try {
					fileStream = ___ddG.___ddGM(localPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, new ___ddG.___ddEM(this.___ddAGD));
					if (localOffset > 0L) {
						fileStream.Seek(localOffset, System.IO.SeekOrigin.Begin);
					}
				}
				catch (System.Exception ex) {
					this.___ddF3C(ex);
					throw;
				}
				// The stream is closed and nulled here so the finally does not close it a second
				// time.
				uploadResult = this.UploadFile(command, remotePath, fileStream, remoteOffset, maxLength, batchInfo);
				fileStream.Close();
				fileStream = null;
				// The remote time is set only when RestoreDateTime includes SetRemote. It comes
				// from the batch's LocalItem, or from a new LocalItem for the path, and is skipped
				// when there is no LastWriteTime.
				if ((this.___ddD8C.RestoreDateTime & FtpRestoreDateTimeMode.SetRemote) != FtpRestoreDateTimeMode.None) {
					AlsaVia.IO.LocalItem localItem = batchInfo.___ddPB as AlsaVia.IO.LocalItem;
					if (localItem == null) {
						localItem = new AlsaVia.IO.LocalItem(localPath);
					}
					DateTime? lastWriteTime = localItem.LastWriteTime;
					if (lastWriteTime.HasValue) {
						this.___ddG5C(remotePath, localItem.LastWriteTime.Value, true);
					}
				}
				result = uploadResult;
            }
            finally {
                if (fileStream != null)
                    fileStream.Close();
                if (ownsLock) {
                    batchInfo.___ddLD(true);
                    this.___ddB2C();
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the upload command and writes up to maxLength bytes of inputStream to the data
        /// connection. A negative maxLength means no limit. The optional Zlib compression changes
        /// the write loop. Aborts raise FtpException carrying the bytes sent. Completed batch
        /// transfers update the counters and raise the Ended progress event.
        /// </summary>
        internal ___ddE5C UploadFile(string command, string remotePath, System.IO.Stream inputStream, long remoteOffset, long maxLength, ___ddC batchInfo) {
            object lockObject = default(object);
            if (batchInfo.___ddGD)
                this.___ddZ2C();
            long length;
            try {
                this.___ddA3C();
                // STOU is sent bare; every other command gets the remote path appended.
                if (command != "STOU")
                    command = command + " " + remotePath;
                // For a batch transfer the remaining stream length is used only if the stream can
                // seek and progress reporting is on; otherwise maxLength is used. Outside batch
                // mode the stream must report its Length. Example: length 1000, position 200 and
                // maxLength 500 give 800, then 500 after the clamp.
                if (batchInfo.___ddFD) {
                    if (inputStream.CanSeek && !___ddD8C.DisableProgressReport)
                        length = inputStream.Length - inputStream.Position;
                    else
                        length = maxLength;
                }
                else
                    length = inputStream.Length - inputStream.Position;
                if (maxLength >= 0L)
                    length = Math.Min(length, maxLength);
                batchInfo.___ddTB = length;
                if (batchInfo.___ddFD) {
                    batchInfo.___ddRB = length;
                    batchInfo.___ddNB = this.___ddU8C == null ? null : ((IAsyncResult)this.___ddU8C).AsyncState;
                    this.___ddK0C(AlsaVia.IO.ProgressState.Started, batchInfo);
                }
                // The previous ___ddPP is passed into the new data object. It is then wrapped in a
                // ThrottledStream using the ___ddQ8C read and ___ddP8C write rates.
                ___ddPP = new ___ddJ3C(batchInfo.___ddGD, this, ___ddPP, command, remoteOffset, remotePath);
                ___ddS8C = new ThrottledStream(___ddPP);
                ___ddS8C.ReadBytesPerSecond = ___ddQ8C;
                ___ddS8C.WriteBytesPerSecond = ___ddP8C;
                this.___ddD3C(command, false, ___ddPP, batchInfo, remoteOffset, FtpTransferState.Uploading);
            }
			catch (System.Exception ex) {
				// Mirrors the ___ddGD check at entry, so ___ddB2C is called only when ___ddZ2C
				// was.
				if (batchInfo.___ddGD)
					this.___ddB2C();
				this.___ddF3C(ex);
				throw;
			}
			long transferred = 0L;
			bool completed = false;
			bool aborted;
			long reportedBytes, lastReported;
			int ticks;
			try {
				aborted = false;
				reportedBytes = 0;
				lastReported = 0;
				// The compressor is driven by its state. In ___ddYJC it is fed up to 49152 input
				// bytes, and a zero-byte read is fed with ___ddEKC instead of ___ddY0B. In
				// ___ddGKC its output fills ___ddO8C up to ___ddM8C bytes. The loop ends when no
				// output is pending outside those states.
				if (___ddF9C == FtpTransferMode.Zlib)
                {
                    ___ddRXC compressor = new ___ddRXC();
                    byte[] buffer = new byte[49152];
                    int pending = 0;
                    ticks = Environment.TickCount;
                    while (true)
                    {
                        if (compressor.___ddOB == ___ddXJC.___ddYJC)
                        {
                            // Progress is counted in uncompressed input bytes, and reported only
                            // when the count changed since the last report.
                            if (transferred - lastReported != 0L)
                                this.OnTransferProgress(false, transferred, batchInfo, ref lastReported, ref reportedBytes, ref ticks);
                            int count = buffer.Length;
                            // Worked limit: with maxLength 100000, reads are 49152, 49152, then
                            // 1696. After that count is 0, Read is skipped, and the end flag is
                            // fed.
                            if (maxLength >= 0L)
                                count = (int)Math.Min(maxLength - transferred, (long)count);
                            if (count > 0)
                                count = inputStream.Read(buffer, 0, count);
                            transferred += (long)count;
                            if (count == 0)
                                compressor.___ddDNC(buffer, 0, 0, ___ddCKC.___ddEKC);
                            else
                                compressor.___ddDNC(buffer, 0, count, ___ddCKC.___ddY0B);
                            continue;
                        }
                        if (compressor.___ddOB == ___ddXJC.___ddGKC)
                        {
                            pending += compressor.___ddTK(___ddO8C, pending, ___ddM8C - pending);
                            // Output builds up until ___ddO8C holds ___ddM8C bytes, so writes are
                            // full blocks except the last partial one.
                            if (pending < ___ddM8C)
                                continue;
                        }
                        if (pending > 0)
                        {
                            ___ddS8C.Write(___ddO8C, 0, pending);
                            pending = 0;
                            this.___ddC1C();
                            bool lockTaken = false;
                            try
                            {
                                Monitor.Enter(lockObject = ___ddSV, ref lockTaken);
                                if (___ddX8C)
                                {
                                    aborted = true;
                                    break;
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                    Monitor.Exit(lockObject);
                            }
                        }
                        else
                            break;
                    }
                    if (!aborted)
                        this.OnTransferProgress(true, transferred, batchInfo, ref lastReported, ref reportedBytes, ref ticks);
                }
                else
                {
                    ticks = Environment.TickCount;
                    while (true)
                    {
                        // Reads at most ___ddM8C bytes, or what is left of maxLength. Once the
                        // limit is reached count is 0, Read is skipped, and the final progress
                        // report ends the loop.
                        int count = ___ddM8C;
                        if (maxLength >= 0L)
                            count = (int)Math.Min(maxLength - transferred, (long)count);
                        if (count > 0)
                            count = inputStream.Read(___ddO8C, 0, count);
                        if (count == 0)
                        {
                            this.OnTransferProgress(true, transferred, batchInfo, ref lastReported, ref reportedBytes, ref ticks);
                            break;
                        }
                        else
                        {
							___ddS8C.Write(___ddO8C, 0, count);
							transferred += count;
							this.___ddC1C();
                            if (count > 0)
                                this.OnTransferProgress(false, transferred, batchInfo, ref lastReported, ref reportedBytes, ref ticks);
                            bool lockTaken = false;
                            try
                            {
                                // After each block the shared ___ddX8C flag is checked under
                                // ___ddSV. An abort leaves the loop and is raised as an exception
                                // after it.
                                Monitor.Enter(lockObject = ___ddSV, ref lockTaken);
                                if (___ddX8C)
                                {
                                    aborted = true;
                                    break;
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                    Monitor.Exit(lockObject);
                            }
                        }
                    }
                }
				if (aborted)
					throw new FtpException("The operation was aborted.", (FtpException)null, FtpExceptionStatus.OperationAborted, transferred);
				completed = true;
				// The result pairs ___ddPP.___ddKK with the number of input bytes read.
				return new ___ddE5C(this.___ddPP.___ddKK, transferred);
            }
            catch (System.Exception ex) {
                this.___ddF3C(ex);
                throw;
            }
            finally {
                // In Block mode ___ddPP is kept, and the next transfer passes it into its new data
                // object. In every other mode it is cleared.
                if (___ddF9C != FtpTransferMode.Block)
                    this.___ddPP = null;
                if (___ddS8C != null)
                    ___ddS8C.Close();
                // Counters and the Ended event are updated only after a completed batch transfer.
                if (completed && batchInfo.___ddFD) {
                    batchInfo.___ddVB++;
                    batchInfo.___ddWB++;
                    batchInfo.___ddYD += transferred;
                    this.___ddK0C(AlsaVia.IO.ProgressState.Ended, batchInfo);
                }
            }
        }

        /// <summary>
        /// Receives the data stream into outputStream and returns the number of bytes written.
        /// Setup failures release ___ddB2C when ___ddGD is set. Aborts throw with the count so far,
        /// while a cancel flag on a ___ddH5C output stops quietly and counts as completed.
        /// </summary>
        private long DownloadFile(string command, bool ascii, System.IO.Stream outputStream, long remoteOffset, string remotePath, ___ddC batchInfo) {
            object lockObject = default(object);
            long transferred = 0L;
            bool completed = false;
            try {
                ___ddH5C cancellableStream = outputStream as ___ddH5C;
                try {
                    long length = -1L;
                    if (batchInfo.___ddFD) {
                        // In batch mode the size is fetched with SIZE only for binary transfers
                        // with progress enabled and the other conditions met. A 2xx reply also
                        // stores the size on the batch item through ___ddK.
                        if (batchInfo.___ddAE && remotePath != null && this.___ddY7C == FtpTransferType.Binary && this.___ddH0C(batchInfo) && !this.___ddD8C.DisableProgressReport) {
                            if (this.___ddE9C != (int)this.___ddY7C)
                                this.___ddE2C(this.___ddY7C);
                            this.___ddE1C("SIZE " + remotePath);
							FtpResponse response = this.___ddO1C(0);
							if (response.Group == 2) {
								length = ___ddQ1C.___ddU2C(response.Raw);
								((___ddB)batchInfo.___ddPB).___ddK(length);
							}
                        }
                    }
                    else
                        length = batchInfo.___ddPB.Length;
                    // Only a positive length is adjusted, so -1 stays unknown and 0 stays 0. Size
                    // 1000 with offset 300 gives 700; offset 1200 gives 0.
                    if (length > 0L) {
                        length -= remoteOffset;
                        length = Math.Max(0L, length);
                    }
                    batchInfo.___ddTB = length;
                    // The Started event, like the Ended one, requires both ___ddFD and ___ddAE.
                    if (batchInfo.___ddFD && batchInfo.___ddAE) {
                        batchInfo.___ddRB = length;
                        batchInfo.___ddNB = this.___ddU8C == null ? null : ((IAsyncResult)this.___ddU8C).AsyncState;
                        this.___ddK0C(AlsaVia.IO.ProgressState.Started, batchInfo);
                    }
                    // Same setup as uploads: the previous ___ddPP is passed to the new data
                    // object, wrapped with throttling, and the command is started in Downloading
                    // state.
                    ___ddPP = new ___ddX1C(batchInfo.___ddGD, this, ___ddPP, command, remoteOffset);
                    ___ddS8C = new ThrottledStream(___ddPP);
                    ___ddS8C.ReadBytesPerSecond = ___ddQ8C;
                    ___ddS8C.WriteBytesPerSecond = ___ddP8C;
                    this.___ddD3C(command, ascii, ___ddPP, batchInfo, remoteOffset, FtpTransferState.Downloading);
                }
                catch (Exception setupError) {
                    if (batchInfo.___ddGD)
                        this.___ddB2C();
                    this.___ddF3C(setupError);
                    throw;
                }
                try {
                    System.IO.Stream dataStream = ___ddS8C;
                    // In Zlib mode the throttled stream is wrapped in ___ddE3C before reading.
                    if (___ddF9C == FtpTransferMode.Zlib)
                        dataStream = new ___ddE3C(dataStream, false);
                    int bytesRead;
                    bool aborted = false;
                    long reportedBytes = 0L, lastReported = 0L;
                    int ticks = Environment.TickCount;
                    while (true) {
                        // Reads at most ___ddX7C bytes into ___ddO8C. A zero-byte read marks the
                        // end of data and gives the final progress report.
                        bytesRead = dataStream.Read(___ddO8C, 0, ___ddX7C);
                        if (bytesRead == 0) {
                            this.OnTransferProgress(true, transferred, batchInfo, ref lastReported, ref reportedBytes, ref ticks);
                            break;
                        }
                        outputStream.Write(___ddO8C, 0, bytesRead);
                        transferred += bytesRead;
                        this.___ddC1C();
                        this.OnTransferProgress(false, transferred, batchInfo, ref lastReported, ref reportedBytes, ref ticks);
                        // A cancel flag on the output stream stops the loop without an exception.
                        // The bytes so far are returned and the transfer counts as completed.
                        if (cancellableStream != null && cancellableStream.___ddFGD) {
                            break;
                        }
                        bool lockTaken = false;
                        try {
                            Monitor.Enter(lockObject = ___ddSV, ref lockTaken);
                            if (___ddX8C) {
                                aborted = true;
                                break;
                            }
                        }
                        finally {
                            if (lockTaken)
                                Monitor.Exit(lockObject);
                        }
                    }
                    if (aborted) {
						throw new FtpException("The operation was aborted.", (FtpException)null, FtpExceptionStatus.OperationAborted, transferred);
					}
                    completed = true;
					return transferred;
                }
                finally {
                    // Same cleanup as uploads: ___ddPP is kept only in Block mode, and the
                    // throttled stream is closed.
                    if (___ddF9C != FtpTransferMode.Block)
                        this.___ddPP = null;
                    if (___ddS8C != null)
                        ___ddS8C.Close();
                }
            }
            catch (Exception ex) {
                this.___ddF3C(ex);
                throw;
            }
            finally {
                if (completed && batchInfo.___ddFD && batchInfo.___ddAE) {
                    batchInfo.___ddVB++;
                    batchInfo.___ddWB++;
                    batchInfo.___ddYD += transferred;
                    this.___ddK0C(AlsaVia.IO.ProgressState.Ended, batchInfo);
                }
            }
        }

        /// <summary>
        /// Delegates with false as the flag, which ___ddC.___ddTD turns into the info object passed
        /// to ___ddJ5C.
        /// </summary>
        private FtpResponse ExecuteDataCommand(string command) {
            return this.ExecuteDataCommand(command, false);
        }

        private FtpResponse ExecuteDataCommand(string command, bool flag) {
            return this.___ddJ5C(command, ___ddC.___ddTD(flag));
        }
    }
}
