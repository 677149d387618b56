/*
 * Builds SFTP exceptions that keep every detail in the inherited Data dictionary under string keys
 * instead of fields, and the public properties read those entries back with a type check and a
 * fallback. Wrapping constructors copy the detail entries of an inner SftpException, the SSH
 * constructor maps an SSH status onto an SFTP status, and the protocol constructors turn a numeric
 * status code into a message and an SftpErrorCode. Every constructor except the serialization one
 * ends up calling SetNetConnectionExceptionStatus after SftpStatus is stored, because that method
 * reads Status to fill the "Status" entry.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Runtime.Serialization;

using AlsaVia.FileSystem;
using AlsaVia.Net;

namespace AlsaVia.Net
{
  [System.Serializable]
  public class SftpException: NetConnectionException
  {
    protected SftpException(SerializationInfo info, StreamingContext context): base(info, context) {}
    public SftpException(): this("Unclassifiable SFTP error.", null, SftpExceptionStatus.UnclassifiableError) {}
    public SftpException(string message): this(message, null, SftpExceptionStatus.UnclassifiableError) {}
    public SftpException(string message, SftpExceptionStatus status): this(message, null, status) {}
    /// <summary>
    /// Keeps the wrapped exception's message, status and transferred count, and makes it the inner
    /// exception.
    /// </summary>
    internal SftpException(SftpException sftpException): this(sftpException, sftpException.Message) {}
    internal SftpException(SftpException sftpException, string message): this(sftpException, message, sftpException.Status) {}
    internal SftpException(SftpException sftpException, string message, SftpExceptionStatus status):
        this(message, sftpException, status, sftpException.Transferred) {}
    /// <summary>
    /// Copies the six detail entries from the wrapped exception as they are, then writes
    /// Transferred and SftpStatus from the arguments, so a caller-given status overrides the inner
    /// one.
    /// </summary>
    internal SftpException(string message, SftpException sftpException, SftpExceptionStatus status, long transferred):
        base(message, sftpException)
    {
      if(sftpException!=null)
      {
        Data["ProtocolCode"]=sftpException.Data["ProtocolCode"];
        Data["ProtocolMessage"]=sftpException.Data["ProtocolMessage"];
        Data["SftpCode"]=sftpException.Data["SftpCode"];
        Data["RemotePath"]=sftpException.Data["RemotePath"];
        Data["LocalPath"]=sftpException.Data["LocalPath"];
        Data["ProblemType"]=sftpException.Data["ProblemType"];
      }
      // Stored as a long so the Transferred property's type check matches; any other boxed type
      // would read back as 0.
      Data["Transferred"]=transferred;
      Data["SftpStatus"]=status;
      // Must come after SftpStatus is written, since the mapping reads Status.
      SetNetConnectionExceptionStatus();
    }
    /// <summary>
    /// Copies no Data from the SSH exception, so Transferred reads 0 and Code reads UnknownError.
    /// Only ConnectFailure, ConnectionClosed and Timeout keep their meaning;
    /// ProxyNameResolutionFailure and AsyncError become UnclassifiableError even though
    /// SftpExceptionStatus has members with those names.
    /// </summary>
    internal SftpException(SshException sshException): base(sshException.Message, sshException)
    {
      SftpExceptionStatus status;
      switch(sshException.Status)
      {
        case SshExceptionStatus.ConnectFailure:
          status=SftpExceptionStatus.ConnectFailure;
          break;
        case SshExceptionStatus.ConnectionClosed:
          status=SftpExceptionStatus.ConnectionClosed;
          break;
        case SshExceptionStatus.Timeout:
          status=SftpExceptionStatus.Timeout;
          break;
        case SshExceptionStatus.ProxyNameResolutionFailure:
        case SshExceptionStatus.AsyncError:
        case SshExceptionStatus.UnclassifiableError:
        default:
          status=SftpExceptionStatus.UnclassifiableError;
          break;
      }
      Data["SftpStatus"]=status;
      SetNetConnectionExceptionStatus();
    }
    public SftpException(string message, System.Exception innerException):
        this(message, innerException, SftpExceptionStatus.UnclassifiableError) {}
    public SftpException(string message, System.Exception innerException, SftpExceptionStatus status): base(message, innerException)
    {
      Data["SftpStatus"]=status;
      SetNetConnectionExceptionStatus();
    }
    internal SftpException(SocketException socketException, SftpExceptionStatus status):
        this(DnsHelper.GetSocketErrorMessage(socketException), socketException, status) {}
    internal SftpException(SftpStatusPacket sftpStatus): this(sftpStatus.StatusCode, sftpStatus.ErrorMessage) {}
    /// <summary>
    /// For a server status such as code 2 with text "File not found." the message becomes "No such
    /// file; File not found." with SftpStatus ProtocolError. ProtocolCode is stored as an
    /// invariant-culture string, not a number.
    /// </summary>
    internal SftpException(uint protocolCode, string protocolMessage): base(GetMessage(protocolCode, protocolMessage))
    {
      Data["SftpStatus"]=SftpExceptionStatus.ProtocolError;
      Data["SftpCode"]=GetSftpErrorCode(protocolCode);
      Data["ProtocolCode"]=protocolCode.ToString(CultureInfo.InvariantCulture);
      Data["ProtocolMessage"]=protocolMessage;
      SetNetConnectionExceptionStatus();
    }
    /// <summary>
    /// A TransferAborted issue forces OperationAborted; any other issue keeps the inner status. The
    /// path and problem entries set here overwrite those copied from the inner exception by the
    /// chained constructor.
    /// </summary>
    internal SftpException(string message, SftpException sftpException, FileTransferIssueType transferProblemType,
        string remotePath, string localPath):
        this(sftpException, message, transferProblemType==FileTransferIssueType.TransferAborted?
        SftpExceptionStatus.OperationAborted: sftpException.Status)
    {
      Data["RemotePath"]=remotePath;
      Data["LocalPath"]=localPath;
      Data["ProblemType"]=transferProblemType;
    }
    /// <summary>
    /// The same as the previous constructor for a non-SFTP cause, except that any issue other than
    /// TransferAborted gives UnclassifiableError because there is no inner SFTP status to keep.
    /// </summary>
    internal SftpException(string message, System.Exception exception, FileTransferIssueType transferProblemType,
        string remotePath, string localPath):
        this(message, exception, transferProblemType==FileTransferIssueType.TransferAborted?
        SftpExceptionStatus.OperationAborted: SftpExceptionStatus.UnclassifiableError)
    {
      Data["RemotePath"]=remotePath;
      Data["LocalPath"]=localPath;
      Data["ProblemType"]=transferProblemType;
    }
    /// <summary>
    /// Falls back to UnclassifiableError when the entry is missing or not an SftpExceptionStatus.
    /// </summary>
    public SftpExceptionStatus Status
    {
      get
      {
        object status=Data["SftpStatus"];
        return status is SftpExceptionStatus? (SftpExceptionStatus)status: SftpExceptionStatus.UnclassifiableError;
      }
    }
    /// <summary>
    /// Set only by the protocol-code constructor or copied from a wrapped exception; otherwise
    /// UnknownError.
    /// </summary>
    public SftpErrorCode Code
    {
      get
      {
        object errorCode=Data["SftpCode"];
        return errorCode is SftpErrorCode? (SftpErrorCode)errorCode: SftpErrorCode.UnknownError;
      }
    }
    public long Transferred
    {
      get
      {
        object transferred=Data["Transferred"];
        return transferred is long? (long)transferred: 0;
      }
    }
    public string RemotePath
    {
      get { return Data["RemotePath"] as string; }
    }
    public string LocalPath
    {
      get { return Data["LocalPath"] as string; }
    }
    /// <summary>
    /// The entry holds a FileTransferIssueType; when none is stored, the default
    /// SftpBatchTransferProblemType is returned.
    /// </summary>
    public SftpBatchTransferProblemType ProblemType
    {
      get
      {
        object transferProblemType=Data["ProblemType"];
        return transferProblemType is FileTransferIssueType? (SftpBatchTransferProblemType)transferProblemType:
            default(SftpBatchTransferProblemType);
      }
    }
    /// <summary>
    /// Adds transfer context to an existing exception. Unlike the transfer constructors, it leaves
    /// Status untouched even for TransferAborted.
    /// </summary>
    internal void SetTransferIssue(FileTransferIssueType transferProblemType, string remotePath, string localPath)
    {
      Data["RemotePath"]=remotePath;
      Data["LocalPath"]=localPath;
      Data["ProblemType"]=transferProblemType;
    }
    /// <summary>
    /// Translates Status into the general connection status stored under "Status", separate from
    /// "SftpStatus". Both name-resolution statuses become NameResolutionFailure, and any value not
    /// listed becomes UnclassifiableError.
    /// </summary>
    private void SetNetConnectionExceptionStatus()
    {
      NetConnectionExceptionStatus netConnectionExceptionStatus;
      switch(Status)
      {
        case SftpExceptionStatus.ConnectFailure:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.ConnectFailure;
          break;
        case SftpExceptionStatus.ConnectionClosed:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.ConnectionClosed;
          break;
        case SftpExceptionStatus.SocketError:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.SocketError;
          break;
        case SftpExceptionStatus.ProtocolError:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.ProtocolError;
          break;
        case SftpExceptionStatus.NameResolutionFailure:
        case SftpExceptionStatus.ProxyNameResolutionFailure:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.NameResolutionFailure;
          break;
        case SftpExceptionStatus.OperationAborted:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.OperationAborted;
          break;
        case SftpExceptionStatus.UnclassifiableError:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.UnclassifiableError;
          break;
        case SftpExceptionStatus.ServerProtocolViolation:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.ServerProtocolViolation;
          break;
        case SftpExceptionStatus.Timeout:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.Timeout;
          break;
        case SftpExceptionStatus.AsyncError:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.AsyncError;
          break;
        case SftpExceptionStatus.OperationFailure:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.OperationFailure;
          break;
        default:
          netConnectionExceptionStatus=NetConnectionExceptionStatus.UnclassifiableError;
          break;
      }
      Data["Status"]=netConnectionExceptionStatus;
    }
    /// <summary>
    /// Codes 1 to 13 get fixed text and any other code gets "Error" plus the number. Trailing
    /// periods on the server text are trimmed so the result ends in exactly one, e.g. code 3 with
    /// "Access denied." gives "Permission denied; Access denied.", and code 42 with null gives
    /// "Error 42.".
    /// </summary>
    private static string GetMessage(uint protocolCode, string protocolMessage)
    {
      string message;
      switch(protocolCode)
      {
        case 1:
          message="End of file";
          break;
        case 2:
          message="No such file";
          break;
        case 3:
          message="Permission denied";
          break;
        case 4:
          message="Failure";
          break;
        case 5:
          message="Bad message";
          break;
        case 6:
          message="No connection";
          break;
        case 7:
          message="Connection lost";
          break;
        case 8:
          message="Unsupported operation";
          break;
        case 9:
          message="Invalid handle";
          break;
        case 10:
          message="No such path";
          break;
        case 11:
          message="File already exists";
          break;
        case 12:
          message="Write protected";
          break;
        case 13:
          message="No media";
          break;
        default:
          message="Error "+protocolCode;
          break;
      }
      return String.IsNullOrEmpty(protocolMessage)?
          message+".":
          String.Format(CultureInfo.InvariantCulture, "{0}; {1}.", message, protocolMessage.TrimEnd('.'));
    }
    /// <summary>
    /// Folds some codes onto others before the lookup: 10 becomes 2, and 9, 11, 12 and 13 become 4.
    /// For example, code 11 yields the SftpErrorCode with value 4 if that value is defined.
    /// </summary>
    private static SftpErrorCode GetSftpErrorCode(uint protocolCode)
    {
      switch(protocolCode)
      {
        case 10:
          protocolCode=2;
          break;
        case 9:
        case 11:
        case 12:
        case 13:
          protocolCode=4;
          break;
      }
      // The range check keeps the cast to int from producing a negative value for large unsigned
      // codes; codes with no matching enum member give UnknownError.
      return protocolCode<=Int32.MaxValue && Enum.IsDefined(typeof(SftpErrorCode), (int)protocolCode)?
          (SftpErrorCode)protocolCode: SftpErrorCode.UnknownError;
    }
  }
}
