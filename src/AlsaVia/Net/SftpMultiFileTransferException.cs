using AlsaVia.FileSystem;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

using AlsaVia.Net;

namespace AlsaVia.Net
{
  /// <summary>
  /// Exception class for exceptions occurring during a multi-item file, subdirectory or directory tree transfer
  /// over SFTP.
  /// </summary>
  [Serializable]
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class SftpMultiFileTransferException: SftpException
  {
    /// <summary>
    /// Wraps an SftpException, keeping its message, status, transfer count and Data entries.
    /// </summary>
    internal SftpMultiFileTransferException(SftpException sftpException): base(sftpException) {}
    /// <summary>
    /// Required so the [Serializable] type can be deserialized.
    /// </summary>
    protected SftpMultiFileTransferException(SerializationInfo info, StreamingContext context): base(info, context) {}
  }
}
