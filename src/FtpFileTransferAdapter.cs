/*
 * Adapts an FTP client to the batch transfer base class, so that multi-file find, upload, download
 * and delete runs work through one FTP session. The base class calls the overrides here. Each
 * override turns a path into a server path relative to the cached current directory and then calls
 * the client. FtpException failures with ProtocolError status (and, for transfers,
 * OperationFailure) are rewrapped as BatchItemException, and other statuses propagate unchanged.
 * Listing a subdirectory changes into it and back again, so the server's working directory is
 * expected to stay equal to the cached CurrentDirectory between calls. Progress, problem and
 * operation notifications from the batch are forwarded to the client's event raisers.
 */
using AlsaVia.FileSystem;
using System;
using System.IO;
using AlsaVia.IO;
using AlsaVia.Net;

internal class FtpFileTransferAdapter : BaseFileTransferAdapter
{
    #region Fields

    private AlsaVia.Net.Ftp _ftp;
    /// <summary>
    /// Opaque caller value, handed back unchanged through ___ddNB.
    /// </summary>
    private object _state;

    /// <summary>
    /// Null until CurrentDirectory is first read; after that it holds the absolute, trimmed path
    /// reported by the server.
    /// </summary>
    private string _currentDirectory;        // Current remote directory (cached).

    /// <summary>
    /// Copied from the client settings once, in the constructor, so later settings changes do not
    /// affect this adapter; it picks the path resolution used in ___ddTAC.
    /// </summary>
    private bool _useLegacyPaths;

    /// <summary>
    /// Set by ___ddDBC; once true, GetItem no longer answers a request for the current directory
    /// without asking the server.
    /// </summary>
    private bool _refreshRequired;

    /// <summary>
    /// Static, so it is built once and shared by every adapter instance.
    /// </summary>
    private static char[] _invalidNameChars;

    #endregion


    #region Constructor

    public FtpFileTransferAdapter(AlsaVia.Net.Ftp ftp, object state)
    {
        _ftp = ftp;
        _state = state;
        _useLegacyPaths = _ftp.Settings.UseLegacyPaths;
    }


    #endregion


    #region Item collection methods

    public void ___ddRGC(TransferAction action, ___ddEAC source, string target, FileCopyType method, FileModeMode moveMode, LinkFollowMode linkMode, OverwriteMode existingFilesAction)
    {
        ___ddRGC(action, new ___ddHAC(source), target, method, moveMode, linkMode, existingFilesAction, null);
    }

    public FtpItemCollection ___ddV5C(___ddEAC source, LinkFollowMode linkMode)
    {
        // Runs a Find action with the method, move and overwrite modes all zero, then reads the
        // matches that the run left in ___ddUEC.
        ___ddRGC(TransferAction.Find, new ___ddHAC(source), null, 0, 0, linkMode, 0, null);
        FtpItemCollection items = new FtpItemCollection();
        items.UsePath = true;
        // Walks backwards, so the returned collection is in reverse order of ___ddUEC.
        for (int i = ___ddUEC.Count - 1; i >= 0; i--)
        {
            ___ddJAC entry = ___ddUEC[i].___ddPB;
            // For links the ___ddBEC value is taken instead of ___ddPB; the as cast yields null
            // for any value that is not an FtpItem.
            FtpItem item = (object)(entry.IsLink ? entry.___ddBEC : entry.___ddPB) as FtpItem;
            items.Add(item);
        }
        return items;
    }

    #endregion


    #region Overridden methods and properties

    protected override void ___ddDBC()
    {
        base.___ddDBC();
        _refreshRequired = true;
    }

    /// <summary>
    /// Queried from the server on first use only; every later path conversion compares against this
    /// cached value.
    /// </summary>
    private string CurrentDirectory
    {
        get
        {
            if (_currentDirectory == null)
            {
                _currentDirectory = _ftp.___ddW4C();
                if (string.IsNullOrEmpty(_currentDirectory))
                {
                    throw new FtpException("Unable to determine current directory.", FtpExceptionStatus.ServerProtocolViolation);
                }
                if (!IsAbsolutePath(_currentDirectory))
                {
                    throw new FtpException(
                                           "Server reports current directory as a relative path. " +
                                           "Multi-file operations cannot be used with this server. " +
                                           "Changing directory to an absolute path first could help to solve this problem.",
                                           FtpExceptionStatus.ServerProtocolViolation
                                          );
                }
                // Example: "/home/user/" is stored as "/home/user", while "/" stays "/".
                _currentDirectory = TrimTrailingSeparators(_currentDirectory);
            }
            return _currentDirectory;
        }
    }

    /// <summary>
    /// Accepts either separator as the root. The string must be non-empty; CurrentDirectory checks
    /// for empty before calling this.
    /// </summary>
    private bool IsAbsolutePath(string path)
    {
        return path[0] == ___ddFGC || path[0] == ___ddXGC;
    }

    /// <summary>
    /// Strips every trailing '/' and '\'; if nothing remains, the root "/" is returned. Examples:
    /// "a/b\" gives "a/b", "//" gives "/", and an empty string also gives "/".
    /// </summary>
    private string TrimTrailingSeparators(string path)
    {
        path = path.TrimEnd(___ddFGC, ___ddXGC);
        if (path.Length == 0)
        {
            path = ___ddFGC.ToString();
        }
        return path;
    }

    protected override char ___ddFGC
    {
        get { return '/'; }
    }

    protected override char ___ddXGC
    {
        get { return '\\'; }
    }

    /// <summary>
    /// Starts from the client's own list of invalid characters and appends wildcard, drive and both
    /// separator characters.
    /// </summary>
    protected override char[] ___ddCJC
    {
        get
        {
            if (_invalidNameChars == null)
            {
                int count = Ftp.___ddCAD.Length;
                _invalidNameChars = new char[count + 5];
                Array.Copy(Ftp.___ddCAD, 0, _invalidNameChars, 0, count);
                _invalidNameChars[count] = '*';
                _invalidNameChars[count + 1] = '?';
                _invalidNameChars[count + 2] = ':';
                _invalidNameChars[count + 3] = '/';
                _invalidNameChars[count + 4] = '\\';
            }
            return _invalidNameChars;
        }
    }

    protected override bool ___ddSFC
    {
        get { return _useLegacyPaths; }
    }

    protected override bool ___ddHHC
    {
        get { return true; }
    }

    protected override TimeComparisonGranularity ___ddWHC
    {
        get { return _ftp.Settings.TimeComparisonGranularity; }
    }

    /// <summary>
    /// Returns 0, 1 or 2 for CRC, MD5 or SHA1 when the preferred method is both supported by the
    /// server and enabled. Otherwise it falls back to the strongest available method, and it
    /// returns -1 when none is available. Example: preferred Crc, server offers MD5 and SHA1, so
    /// the result is 2. This getter never returns null.
    /// </summary>
    protected override int? ___ddQE
    {
        get
        {
            // Only methods present in both flag sets count.
            FtpExtensions extensions = _ftp.SupportedExtensions & _ftp.EnabledExtensions;
            switch (_ftp.Settings.PreferredChecksumType)
            {
                case FtpChecksumType.Crc:
                    if ((extensions & FtpExtensions.CrcChecksum) != 0)
                        return 0;
                    break;
                case FtpChecksumType.MD5:
                    if ((extensions & FtpExtensions.MD5Hash) != 0)
                        return 1;
                    break;
                case FtpChecksumType.SHA1:
                    if ((extensions & FtpExtensions.SHA1Hash) != 0)
                        return 2;
                    break;
                default:
                    throw new InvalidOperationException(string.Format("PreferredChecksumType has an usupported value '{0}'.", _ftp.Settings.PreferredChecksumType));
            }
            if ((extensions & FtpExtensions.SHA1Hash) != 0)
                return 2;
            if ((extensions & FtpExtensions.MD5Hash) != 0)
                return 1;
            if ((extensions & FtpExtensions.CrcChecksum) != 0)
                return 0;
            return -1;
        }
    }

    protected override bool ___ddBHC
    {
        get { return _ftp.Settings.RecheckItemExistence; }
    }

    protected override bool ___ddTCC()
    {
        return _ftp.___ddRHD;
    }

    protected override string ___ddTAC(string path)
    {
        if (___ddSFC)
        {
            return ___ddS.___ddPG(path, ___ddYDC, true, true);
        }
        else
        {
            return ___ddS.___ddOG(path, CurrentDirectory, ___ddYDC, true, false);
        }
    }

    /// <summary>
    /// Shortens a path so that it is sent relative to the current directory where possible. With
    /// current directory "/home/u": "./a/" gives "a", "./" gives ".", "/home/u/x" gives "x",
    /// "/home/u" stays "/home/u", and "/home/user2" is left alone because the next character is not
    /// a separator. With current directory "/", any path starting with "/" loses its leading
    /// separators, except "/" itself.
    /// </summary>
    private string ToServerPath(string path)
    {
        if (path.Length == 0)
        {
            return path;
        }

        // Any path starting with '.', including "..", skips the current-directory check below.
        if (path[0] == '.')
        {
            if (path.Length > 1 && (path[1] == ___ddFGC || path[1] == ___ddXGC))
            {
                string rest = path.Remove(0, 2).TrimStart(___ddFGC, ___ddXGC);
                if (rest.Length != 0)
                {
                    path = rest;
                }
                else
                {
                    path = ".";
                }
            }
        }
        else if (path.StartsWith(CurrentDirectory, StringComparison.Ordinal) &&
                 (path.Length == CurrentDirectory.Length || CurrentDirectory.Length == 1 ||
                  path[CurrentDirectory.Length] == ___ddFGC || path[CurrentDirectory.Length] == ___ddXGC))
        {
            string rest = path.Remove(0, CurrentDirectory.Length).TrimStart(___ddFGC, ___ddXGC);
            if (rest.Length != 0)
            {
                path = rest;
            }
        }

        return TrimTrailingSeparators(path);
    }

    protected override void ___ddJBC()
    {
        _ftp.___ddKBD();
    }

    /// <summary>
    /// Yields a new FtpException only when the inner exception is an FtpException with
    /// OperationAborted status; for anything else, including null, it returns null.
    /// </summary>
    protected override Exception ___ddUCC(Exception error)
    {
        if (error == null)
        {
            return null;
        }

        FtpException ftpError = error.InnerException as FtpException;
        if (ftpError != null && ftpError.Status == FtpExceptionStatus.OperationAborted)
        {
            return new FtpException(ftpError);
        }

        return null;
    }

    /// <summary>
    /// Compares a local and a remote file by checksum, using the method chosen by ___ddQE.
    /// </summary>
    protected override bool ___ddJCC(___ddJAC localItem, ___ddJAC remoteItem)
    {
        int? checksumType = ___ddQE;
        if (checksumType == null)
        {
            throw new InvalidOperationException("Checksums are not supported by this component.");
        }

        checksumType = ___ddQE;
        if (checksumType < 0)
        {
            throw new BatchItemException(string.Format("Cannot calculate checksum of remote file ('{0}') - The server doesn't support any available checksum method.", remoteItem.Path), null);
        }

        // The numeric code is cast straight to FtpChecksumType and used for both the local and the
        // remote calculation.
        FtpChecksumType type = (FtpChecksumType)___ddQE.Value;
        // Stays true until the local checksum succeeds, so the error message below names the file
        // whose checksum failed.
        bool isLocal = true;
        Exception error = null;
        try
        {
            string localChecksum = AlsaVia.Net.Ftp.CalculateLocalChecksum(type, localItem.Path);
            isLocal = false;
            string remoteChecksum = _ftp.___ddS7C(type, remoteItem.Path, 0, -1, false);
            // String == is ordinal, so both checksums must match character for character,
            // including letter case.
            return localChecksum == remoteChecksum;
        }
        catch (FileNotFoundException ex)
        {
            error = ex;
        }
        catch (FtpException ex)
        {
            error = ex;
        }

        // Reached only after one of the two catches above.
        throw new BatchItemException(string.Format("Cannot calculate checksum of {0} file ('{1}').", isLocal ? "local" : "remote", isLocal ? localItem.Path : remoteItem.Path), error);
    }

    protected override void ___ddQAC(string format, params object[] args)
    {
        // Every batch log line goes to the client log at Data level under the "Batch" category.
        _ftp.___ddQAC(LogLevel.Data, "Batch", format, args);
    }

    protected override ___ddJAC ___ddXBC(string path, bool resolveLinks, ___ddJAC parent)
    {
        return GetItem(path, parent, resolveLinks);
    }

    protected override ___ddJAC ___ddABC(string path, ___ddJAC parent)
    {
        return GetItem(path, parent, false);
    }

    /// <summary>
    /// Looks up one remote item; returns null when the server reports nothing for the path.
    /// </summary>
    private ___ddJAC GetItem(string path, ___ddJAC parent, bool resolveLinks)
    {
        try
        {
            string trimmedPath = TrimTrailingSeparators(path);
            // The current directory is answered locally, without a server call, until ___ddDBC has
            // set the refresh flag.
            if (!_refreshRequired && trimmedPath.Equals(CurrentDirectory, StringComparison.Ordinal))
            {
                return ___ddJAC.___ddOCC(path);
            }

            FtpItem item = _ftp.___ddN4C(ToServerPath(trimmedPath), resolveLinks);
            if (item == null)
            {
                return null;
            }

            // The relative path is built from the parent and the name reported by the server, not
            // from the requested path.
            string relativePath = ___ddCGC(parent, item.Name);
            item.___ddQ4C(path, relativePath);
            return new ___ddJAC(item, relativePath, path);
        }
        catch (FtpException ex)
        {
            if (ex.Status == FtpExceptionStatus.ProtocolError)
            {
                throw new BatchItemException(ex);
            }
            // Other statuses are rethrown with their original stack trace.
            throw;
        }
    }

    /// <summary>
    /// Lists a remote directory and returns the count of every listed item, whether or not it was
    /// added.
    /// </summary>
    protected override int ___ddRBC(___ddKAC directory, bool addItems)
    {
        bool directoryChanged = false;
        FtpItemCollection items;
        try
        {
            // "." is listed in place, without changing directory.
            if (directory.___ddUDC == ".")
            {
                items = _ftp.___ddP5C(null, ___ddVEC);
            }
            else
            {
                string serverPath = ToServerPath(directory.___ddUDC);
                // Equal only when the path is exactly the current directory, since ToServerPath
                // keeps that path whole; then no directory change is needed.
                bool changeDirectory = !serverPath.Equals(CurrentDirectory, StringComparison.Ordinal);
                if (changeDirectory)
                {
                    _ftp.___ddO7C(serverPath, true);
                }

                // The flag is true only while the listing runs, so the catch below knows to change
                // back to CurrentDirectory.
                directoryChanged = true;
                items = _ftp.___ddP5C(null, ___ddVEC);
                directoryChanged = false;

                if (changeDirectory)
                {
                    _ftp.___ddO7C(CurrentDirectory, true);
                }
            }
        }
        catch (FtpException ex)
        {
            if (ex.Status == FtpExceptionStatus.ProtocolError)
            {
                if (directoryChanged)
                {
                    _ftp.ChangeDirectory(CurrentDirectory);
                }

                string message = string.Format(___ddLGC, "Error when retrieving items from a remote directory ('{0}'). {1}", directory.___ddUDC, ex.Message);
                throw new BatchItemException(message, ex);
            }
            throw;
        }

        if (addItems)
        {
            for (int i = 0; i < items.Count; i++)
            {
                FtpItem item = items[i];
                string fullPath, relativePath;
                ___ddGGC(directory.___ddUDC, item.Name, out fullPath, out relativePath);
                // Directories and links are always added; files only when they match ___ddREC
                // under PartialWildcard matching.
                if (!item.IsFile || directory.___ddREC.___ddMAC(fullPath, ___ddWEC, FileSetMatchMode.PartialWildcard))
                {
                    item.___ddQ4C(fullPath, relativePath);
                    ___ddWCC(directory, new ___ddJAC(item, relativePath, fullPath));
                    string itemKind = "Item of an unknown type";
                    switch (item.Type)
                    {
                        case FtpItemType.File:
                            itemKind = "File";
                            break;
                        case FtpItemType.Directory:
                            itemKind = "Directory";
                            break;
                        case FtpItemType.Symlink:
                            itemKind = "Link";
                            break;
                    }
                    // Arguments are in path-then-kind order, while the format prints the kind
                    // first.
                    ___ddQAC(" - {1} added for processing ('{0}').", fullPath, itemKind);
                }
            }
        }

        return items.Count;
    }

    protected override Exception ___ddYAC(string message)
    {
        return new FtpException(message, FtpExceptionStatus.OperationFailure);
    }

    /// <summary>
    /// Wraps an error in an FtpException. The status becomes OperationAborted when user interaction
    /// was requested; otherwise it keeps the inner FtpException status, or uses OperationFailure
    /// for other errors.
    /// </summary>
    protected override Exception ___ddPBC(string message, Exception error, ActionRequiredReason reason)
    {
        FtpException result;
        FtpException ftpError = error as FtpException;
        if (ftpError != null)
        {
            result = new FtpException(ftpError, message, reason == ActionRequiredReason.UserInteractionRequested ? FtpExceptionStatus.OperationAborted : ftpError.Status);
        }
        else
        {
            result = new FtpException(message, error, reason == ActionRequiredReason.UserInteractionRequested ? FtpExceptionStatus.OperationAborted : FtpExceptionStatus.OperationFailure);
        }
        result.___ddVND(reason, ___ddVEC.___ddBB, ___ddVEC.___ddZA);
        return result;
    }

    /// <summary>
    /// Creates a remote directory; protocol errors become per-item BatchItemException failures.
    /// </summary>
    protected override void ___ddFCC(string path)
    {
        try
        {
            _ftp.___ddG6C(ToServerPath(path));
        }
        catch (FtpException ex)
        {
            if (ex.Status == FtpExceptionStatus.ProtocolError)
            {
                throw new BatchItemException(
                                   string.Format(___ddLGC, "Cannot create remote directory ('{0}'). {1}", path, ex.Message),
                                   ex
                                  );
            }
            throw;
        }
    }

    protected override long ___ddMCC(___ddJAC localItem, ___ddJAC remoteItem, string localPath, string remotePath, bool append)
    {
        // Delegates with both offsets set to zero.
        return ___ddMCC(localItem, remoteItem, localPath, remotePath, 0, 0);
    }

    protected override long ___ddMCC(___ddJAC localItem, ___ddJAC remoteItem, string localPath, string remotePath, long localOffset, long remoteOffset)
    {
        try
        {
            // The remote offset is passed before the local one; the method returns the Length of
            // the call's result.
            return _ftp.___ddF5C(_ftp.___ddH3C(), ToServerPath(remotePath), localPath, remoteOffset, localOffset, -1, ___ddVEC).Length;
        }
        catch (IOException ex)
        {
            // IOException here comes from reading the local source file.
            throw new BatchItemException(string.Format(___ddLGC, "Cannot read file ('{0}'). {1}", localPath, ex.Message), ex);
        }
        catch (FtpException ex)
        {
            if (ex.Status == FtpExceptionStatus.ProtocolError || ex.Status == FtpExceptionStatus.OperationFailure)
            {
                throw new BatchItemException(string.Format(___ddLGC, "Cannot upload file ('{0}'). {1}", localPath, ex.Message), ex);
            }
            throw;
        }
    }

    /// <summary>
    /// Delegates with both offsets set to zero.
    /// </summary>
    protected override long ___ddE(___ddJAC remoteItem, ___ddJAC localItem, string remotePath, string localPath, bool append)
    {
        return ___ddE(remoteItem, localItem, remotePath, localPath, 0, 0);
    }

    protected override long ___ddE(___ddJAC remoteItem, ___ddJAC localItem, string remotePath, string localPath, long remoteOffset, long localOffset)
    {
        try
        {
            return _ftp.___ddW5C(ToServerPath(remotePath), localPath, remoteOffset, localOffset, ___ddVEC);
        }
        catch (IOException ex)
        {
            // IOException here comes from writing the local target file.
            throw new BatchItemException(string.Format(___ddLGC, "Cannot write file ('{0}'). {1}", localPath, ex.Message), ex);
        }
        catch (FtpException ex)
        {
            if (ex.Status == FtpExceptionStatus.ProtocolError || ex.Status == FtpExceptionStatus.OperationFailure)
            {
                throw new BatchItemException(string.Format(___ddLGC, "Cannot download file ('{0}'). {1}", remotePath, ex.Message), ex);
            }
            throw;
        }
    }

    protected override void ___ddRCC(___ddJAC remoteItem, string path)
    {
        try
        {
            // Files and links share one delete call, and anything else goes through the other
            // call; the message wording depends only on IsFile.
            if (remoteItem.IsFile || remoteItem.IsLink)
            {
                _ftp.___ddL7C(ToServerPath(path), ___ddVEC);
            }
            else
            {
                _ftp.___ddP7C(ToServerPath(path), ___ddVEC);
            }
        }
        catch (FtpException ex)
        {
            if (ex.Status == FtpExceptionStatus.ProtocolError)
            {
                string message = string.Format(___ddLGC, "Cannot delete remote {2} ('{0}'). {1}", path, ex.Message, remoteItem.IsFile ? "file" : "directory");
                throw new BatchItemException(message, ex);
            }
            throw;
        }
    }

    /// <summary>
    /// Does nothing unless the client's ___ddTAD is true. Otherwise it raises the client's event
    /// and copies the chosen reaction, overwrite condition and new name back into problem before
    /// passing problem on.
    /// </summary>
    protected override void ___ddVCC(FileProblemArgs problem, ___ddJAC sourceItem, ___ddJAC targetItem)
    {
        if (_ftp.___ddTAD)
        {
            FtpActionRequiredEventArgs args = new FtpActionRequiredEventArgs(___ddY.___ddCG(problem));
            _ftp.___ddSAD(args);
            problem.___ddOE = ___ddY.___ddZF(args.Reaction, args.FileOverwriteCondition);
            problem.___ddKB = args.NewName;

            _ftp.___ddMAD(problem);
        }
    }

    /// <summary>
    /// The base handling runs first. The notification is forwarded only when ___ddLAD is set and
    /// the operation is not ___ddPC, and it relies on the value casting to
    /// FtpBatchTransferOperation.
    /// </summary>
    protected override void ___ddSAC(TransferOperation operation)
    {
        base.___ddSAC(operation);
        if (_ftp.___ddLAD && operation != TransferOperation.___ddPC)
        {
            _ftp.___ddR5C((FtpBatchTransferOperation)operation, ___ddVEC);
        }
    }

    protected override object ___ddNB
    {
        get { return _state; }
    }

    protected override bool ___ddNJC
    {
        get { return _ftp.___ddNJC; }
    }

    protected override bool ___ddOJC
    {
        get { return _ftp.___ddOJC; }
    }

    protected override bool ___ddPJC
    {
        get { return _ftp.___ddPJC; }
    }

    /// <summary>
    /// Each of these three hooks wraps the base class's data object in the matching FTP event
    /// arguments and hands it to the client.
    /// </summary>
    protected override void ___ddYCC(object data)
    {
        _ftp.___ddG0C(new FtpSearchingEventArgs(data));
    }

    protected override void ___ddADC(object data)
    {
        _ftp.___ddK0C(new FtpTransferProgressChangedEventArgs(data));
    }

    protected override void ___ddCDC(object data)
    {
        _ftp.___ddN0C(new FtpDeleteProgressChangedEventArgs(data));
    }

    #endregion
}
