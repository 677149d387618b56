/*
 * Wraps a batch transfer's internal problem and progress records in public event-argument types,
 * and defines the SFTP packet classes that are sent and parsed. The event-argument classes keep a
 * reference to an internal record and read from it when a property is accessed. They turn internal
 * enums and nullable file data into public values, using -1 or DateTime.MinValue when a value is
 * absent. Outgoing request classes take their fields in the constructor and emit them in Write
 * through SftpMessageWriter: first the packet type byte, then, for every request except the init
 * packet, the request id. Incoming reply classes parse a received buffer in their constructor with
 * SftpMessageReader and throw InvalidOperationException when the leading type byte does not match.
 * Every message overrides ToString to give a trace line formatted with the invariant culture.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.Serialization;
using AlsaVia.IO;
using AlsaVia.Net;

namespace AlsaVia.Net
{
  /// <summary>
  /// Gives event handlers a view of one BatchTransferProblem. Setting Action or NewName writes into
  /// that same record, so a handler's choice stays visible to any code holding the problem object
  /// after the event returns. Exception builds a new SftpBatchTransferException on each access, and
  /// ProblemType reads through it.
  /// </summary>
  [Serializable()]
  public class SftpBatchTransferProblemDetectedEventArgs : EventArgs
  { //internal constructor
    /// <summary>
    /// The record is stored by reference, so the properties show any later changes made to it.
    /// </summary>
    internal SftpBatchTransferProblemDetectedEventArgs(BatchTransferProblem problem)
    { this.problem = problem;
    }
    /// <summary>
    /// Assigned only in the constructor; every property reads or writes through it.
    /// </summary>
    private BatchTransferProblem problem;
    ///<summary>Indicates Upload or Download.</summary>
    public SftpTransferState State
    { get
      { switch (problem.Action)
        { case TransferAction.Upload:
            return( SftpTransferState.Uploading );
          case TransferAction.Download:
            return( SftpTransferState.Downloading );
          // Any action other than Upload or Download maps to None instead of throwing.
          default:
            return( SftpTransferState.None );
        }
      }
    }
    ///<summary>Indicates the problem.</summary>
    public SftpBatchTransferException Exception
    { get
      { return( new SftpBatchTransferException((SftpException)problem.Error) );
      }
    }
    ///<summary>Full path to remote file which caused problem transfering.</summary>
    public string RemotePath
    { get
      { return( problem.RemotePath );
      }
    }
    ///<summary>Length of remote file.</summary>
    public long RemoteFileLength
    { get
      { if( problem.RemoteItem != null )
          return( problem.RemoteItem.Length );
        // -1 is returned only when RemoteItem is null, so callers can tell it apart from a real
        // zero-length file.
        return( -1 );
      }
    }
    ///<summary>Last modified date/time of remote file.</summary>
    public DateTime RemoteFileModified
    { get
      { if( problem.RemoteItem != null )
        { if( problem.RemoteItem.LastWriteTime != null )
            return( problem.RemoteItem.LastWriteTime.Value );
        }
        // DateTime.MinValue covers two cases that are not told apart: a null remote item, and an
        // item whose nullable LastWriteTime has no value.
        return( DateTime.MinValue );
      }
    }
    ///<summary>Full path to local file which caused problem transfering.</summary>
    public string LocalPath
    { get
      { return( problem.LocalPath );
      }
    }
    ///<summary>Length of local file.</summary>
    public long LocalFileLength
    { get
      { if( problem.LocalItem != null )
          return( ((FileItemBase)problem.LocalItem).Length );
        // LocalItem is cast to FileItemBase to reach Length. LocalFileModified uses the same cast,
        // and -1 here follows the RemoteFileLength rule.
        return( -1 );
      }
    }
    ///<summary>Last modified date/time of local file.</summary>
    public DateTime LocalFileModified
    { get
      { if( problem.LocalItem != null )
        { if( ((FileItemBase)problem.LocalItem).LastWriteTime != null )
            return( ((FileItemBase)problem.LocalItem).LastWriteTime.Value );
        }
        // As with the remote side, a null item and a null LastWriteTime both give
        // DateTime.MinValue.
        return( DateTime.MinValue );
      }
    }
    ///<summary>Problem type.</summary>
    public SftpBatchTransferProblemType ProblemType
    { get
      { return( Exception.ProblemType );
      }
    }
    ///<summary>Indicates the possible actions.</summary>
    public SftpBatchTransferAction PossibleActions
    { get
      { return( (SftpBatchTransferAction)problem.PossibleActions );
      }
    }
    ///<summary>Retry or Skip the transfer.</summary>
    public SftpBatchTransferAction Action
    { get
      { return( (SftpBatchTransferAction)problem.SelectedAction );
      }
      // The public enum is converted to BatchTransferAction by its numeric value, and the value's
      // name is passed to ValidateAction as a second argument.
      set
      { problem.ValidateAction((BatchTransferAction)value,value.ToString());
        // Validation runs before the assignment, so if ValidateAction throws, SelectedAction keeps
        // its previous value.
        problem.SelectedAction = (BatchTransferAction)value;
      }
    }
    ///<summary>This member is ignored unless Action is SftpBatchTransferAction.RenameRemote.<br />
    ///If a value is assigned to NewName and Action is set to SftpBatchTransferAction.RenameRemote, the remote file will be renamed with the new name before the transfer is reattempted.<br />
    ///The value of NewName can contain only the leading path information, the new item name, or both.<br />
    ///If it contains only the leading path information, the existing item name is preserved. If it contains only a new item name, the leading path information is preserved from the existing item.<br />
    ///If it contains both, the existing leading path and item name are replaced.
    ///</summary>
    public string NewName
    { get
      { return( problem.NewName );
      }
      // The new name is validated before it is stored. Per the summary, it only takes effect
      // together with Action set to RenameRemote.
      set
      { problem.ValidateNewName(value);
        // If ValidateNewName throws, the previous NewName is kept.
        problem.NewName = value;
      }
    }
    /// <summary>Indicates if the specified action is valid.</summary>
    public bool IsActionPossible(SftpBatchTransferAction action)
    { return( problem.IsActionPossible((BatchTransferAction)action) );
    }
  }

  /// <summary>
  /// Turns a TransferProgressChangedEventArgs from source/target terms into remote/local terms
  /// according to the transfer direction, and adds the batch operation.
  /// </summary>
  [Serializable()]
  public class SftpBatchTransferProgressEventArgs : EventArgs
  { //internal constructor
    /// <summary>
    /// Both arguments are kept by reference and read later by the properties.
    /// </summary>
    internal SftpBatchTransferProgressEventArgs(SftpBatchTransferOperation operation, TransferProgressChangedEventArgs args)
    { progress = args;
      this.operation = operation;
    }
    private TransferProgressChangedEventArgs progress;
    /// <summary>
    /// Reported as given. ProcessedPercentage also converts it to TransferOperationKind by numeric
    /// value.
    /// </summary>
    private SftpBatchTransferOperation operation;
    /// <summary>Indicates Upload or Download.</summary>
    public SftpTransferState State
    { get
      { switch( progress.Action )
        { case TransferAction.Upload:
            return( SftpTransferState.Uploading );
          case TransferAction.Download:
            return( SftpTransferState.Downloading );
          default:
            // Same mapping as in the problem arguments: an unknown action reports None.
            return( SftpTransferState.None );
        }
      }
    }
    ///<summary>Gets which transfer operation is being performed.</summary>
    public SftpBatchTransferOperation Operation
    { get
      { return( operation );
      }
    }

    ///<summary>Full path to the remote file being transfered, or String.Empty.</summary>
    public string RemotePath
    { get
      { if( progress.Action != TransferAction.Upload )
          return( progress.SourceItem.Path );
        // During an upload the remote file is the target, so TargetPath is returned. Any other
        // action, download included, treats the source item as the remote side. Example: uploading
        // a local file to /out/a.txt gives /out/a.txt here and the local source path in LocalPath.
        return( progress.TargetPath );
      }
    }
    ///<summary>Full path to the local file being transfered, or String.Empty.</summary>
    public string LocalPath
    { get
      { if( progress.Action != TransferAction.Upload )
          return( progress.TargetPath );
        // Mirror of RemotePath: the local path is the source only during an upload.
        return( progress.SourceItem.Path );
      }
    }
    ///<summary>Length of the current file being transferred, or -1.</summary>
    public long CurrentFileLength
    { get
      { if( !progress.SourceItem.IsFile )
          return( -1 );
        // -1 is returned when the source item is not a file. Otherwise the source item's Length is
        // reported for either direction.
        return( progress.SourceItem.Length );
      }
    }
    ///<summary>Last modified data/time of the current file being transferred, or DateTime.MinValue.</summary>
    public DateTime CurrentFileModified
    { get
      { if( progress.SourceItem.LastWriteTime == null )
          return( DateTime.MinValue );
        // LastWriteTime is nullable; a missing value gives DateTime.MinValue.
        return( progress.SourceItem.LastWriteTime.Value );
      }
    }
    ///<summary>Gets the total number of files to be processed.</summary>
    public int FilesTotal
    { get
      { return( progress.FilesTotal );
      }
    }
    ///<summary>Gets the total number of files which have been processed.</summary>
    public int FilesProcessed
    { get
      { return( progress.FilesProcessed );
      }
    }
    ///<summary>Gets the total number of files which have been transferred.</summary>
    public int FilesTransferred
    { get
      { return( progress.FilesTransferred );
      }
    }
    ///<summary>Gets the total number of bytes to be transferred.</summary>
    public long BytesTotal
    { get
      { return( progress.BytesTotal );
      }
    }
    ///<summary>Gets a percentage (0-100) of the transfer which has been processed.<br />Processing includes not only the transfer, but the overhead checking file and folder information as well.</summary>
    public int ProcessedPercentage
    { get
      { return( BatchTransferHelper.GetProcessedPercentage(progress.Action,(TransferOperationKind)operation,progress.ProgressPercentage) );
      }
    }
  }

  #region internal events args class
  /// <summary>
  /// Passes an opaque key straight to ActionRequiredEventArgs. Only code in this assembly can
  /// construct it.
  /// </summary>
  [Serializable()]
  public class SftpActionRequiredEventArgs : ActionRequiredEventArgs
  { internal SftpActionRequiredEventArgs(object key) : base(key) {}
  }

  /// <summary>
  /// The first constructor takes a ready-made key.
  /// </summary>
  [Serializable()]
  public class SftpSearchingEventArgs : SearchingEventArgs
  { internal SftpSearchingEventArgs(object key) : base(key) {}
    /// <summary>
    /// Builds the key from the searching state and directory through BatchTransferHelper, instead
    /// of taking it from the caller.
    /// </summary>
    internal SftpSearchingEventArgs(SearchingState state,SearchDirectory directory) : base(BatchTransferHelper.CreateSearchingKey(state,directory)) {}
  }
  #endregion

  #region exceptions
  /// <summary>
  /// Wraps an existing SftpException by passing it to the base constructor, and is hidden from
  /// designers and editor listings. The protected constructor is the one used when this
  /// [Serializable] exception is deserialized.
  /// </summary>
  [Serializable()]
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class SftpBatchTransferException : SftpException
  {
    //internal constructor
    internal SftpBatchTransferException(SftpException ex) : base(ex) {}
    //allow serialization
    #pragma warning disable 1591
    protected SftpBatchTransferException (SerializationInfo info, StreamingContext context) : base(info,context) { }
    #pragma warning restore 1591
  }
  #endregion
}

/// <summary>
/// The client's opening SSH_FXP_INIT packet: a type byte and the requested protocol version, with
/// no request id.
/// </summary>
internal class SftpInitMessage : SftpMessage
{
  /// <summary>
  /// The wire order is fixed: type byte first, then the version as a uint32.
  /// </summary>
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)1);
    SftpMessage.Write(writer,version);
  }
  /// <summary>
  /// The int is stored as uint, so a version of 3 goes on the wire as the uint32 value 3.
  /// </summary>
  public SftpInitMessage(int version)
  { this.version = (uint)version;
  }
  private readonly uint version;
  /// <summary>
  /// Example output: "SSH_FXP_INIT (3)".
  /// </summary>
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_INIT ({0})",version) );
  }
}

/// <summary>
/// The server's SSH_FXP_VERSION reply: the negotiated protocol version plus any extension name/data
/// pairs.
/// </summary>
internal class SftpVersionMessage : SftpMessage
{
  /// <summary>
  /// Maps extension name to data string. Because the Hashtable indexer returns null for a missing
  /// key, GetExtensionData yields null for a name the server did not send.
  /// </summary>
  private readonly Hashtable extensions = new Hashtable();
  public SftpVersionMessage(byte[] buffer,int offset,int count,System.Text.Encoding encoding)
  { var m = new SftpMessageReader(buffer,offset,count,encoding);

    // The type byte must be read first, since every later field comes after it.
    var type = m.ReadByte();//ssh_msg_type
    if( type != (byte)2 )//ssh_fxp_version
    { throw new InvalidOperationException( "Invalid message." );
    }

    // Read as a uint32 and cast to int; for ordinary version numbers such as 3 or 6 the value is
    // unchanged.
    version = (int)m.ReadUInt32();
    // Everything after the version is read as name/data string pairs until the buffer runs out. A
    // reply with no extensions leaves the table empty, and a repeated name makes Hashtable.Add
    // throw ArgumentException, so the packet fails to parse.
    while( m.Remaining > 0 )
    { var name = m.ReadString();
      var data = m.ReadString();
      extensions.Add(name,data);
    }
  }
  #region properties
  private int version;
  /// <summary>
  /// The parser never sets this, so it keeps its default until other code assigns FilenameEncoding.
  /// </summary>
  private SftpFilenameEncoding filenameEncoding;
  ///<summary>SSH_FXP_VERSION packed protocol version.</summary>
  public int Version
  { get
    { return( version );
    }
  }
  ///<summary>Encoding to be used to transfer strings.</summary>
  public SftpFilenameEncoding FilenameEncoding
  { get
    { return( filenameEncoding );
    }
    set { filenameEncoding = value; }
  }
  #endregion
  ///<summary>Gets the list of extensions.</summary>
  public string[] GetExtensionNames()
  { string[] list = new string[extensions.Keys.Count];
    // The order in which a Hashtable lists its keys is not the order the server sent them, so the
    // returned names carry no meaningful order.
    extensions.Keys.CopyTo(list,0);
    return( list );
  }
  ///<summary>Gets the data for the specified extension.</summary>
  public string GetExtensionData(string name)
  { return( extensions[name] as string );
  }
  #region overrides
  /// <summary>
  /// The plural suffix depends on the count: 1 gives "1 extension", while 0 or 2 give "extensions".
  /// </summary>
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_VERSION ({0}, {1} extension{2})",version,extensions.Count,extensions.Count!=1 ? "s" : "" ) );
  }
  #endregion
}

/// <summary>
/// A parsed SSH_FXP_STATUS reply, carrying the id of the request it answers and a status code.
/// </summary>
internal class SftpStatusMessage : SftpMessage
{
  /// <summary>Message from received packet.</summary>
  public SftpStatusMessage(byte[] buffer,int offset,int count,System.Text.Encoding encoding)
  { var m = new SftpMessageReader(buffer,offset,count,encoding);

    var type = m.ReadByte();//ssh_msg_type
    if( type != (byte)101 )//ssh_fxp_status
    { throw new InvalidOperationException( "Invalid message." );
    }

    // The id echoes the one sent in the request, so the reply can be matched to it.
    this.requestId = m.ReadUInt32();//uint32                    id
    this.statusCode = m.ReadUInt32();//uint32                    statusnum
    // The message string is optional here: a packet that ends after the status code gets an empty
    // message instead of reading past the end. Any bytes after the message string are left unread.
    if( m.Remaining > 0 )
      this.message = m.ReadString();               //string    message
    else
      this.message = "";                       //(empty)   message
  }
  #region properties
  private uint requestId;
  ///<summary>Request identifier.</summary>
  public uint RequestId
  { get
    { return( requestId );
    }
  }
  /// <summary>
  /// Kept as the raw uint32 from the packet, without mapping it to an enum.
  /// </summary>
  private uint statusCode;
  ///<summary>SSH_FXP_STATUS status code.</summary>
  public uint StatusCode
  { get
    { return( statusCode );
    }
  }
  private string message;
  ///<summary>SSH_FXP_STATUS message.</summary>
  public string Message
  { get
    { return( message );
    }
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_STATUS ({0}, {1}, '{2}')",requestId,statusCode,message) );
  }
  #endregion
}

/// <summary>
/// A parsed SSH_FXP_HANDLE reply, which returns the server's handle for an opened file or
/// directory.
/// </summary>
internal class SftpHandleMessage : SftpMessage
{
  /// <summary>Message from received packet.</summary>
  public SftpHandleMessage(byte[] buffer,int offset,int count,System.Text.Encoding encoding)
  { var m = new SftpMessageReader(buffer,offset,count,encoding);

    var type = m.ReadByte();//ssh_msg_type
    if( type != (byte)102 )//ssh_fxp_handle
    { throw new InvalidOperationException( "Invalid message." );
    }

    this.requestId = m.ReadUInt32();//uint32                id
    // The handle is read as raw bytes and is opaque to the client. The read, write, fstat,
    // fsetstat and readdir requests in this file all take such a handle.
    this.handle = m.ReadBytes();//string                handle
  }
  #region properties
  private uint requestId;
  ///<summary>Request identifier.</summary>
  public uint RequestId
  { get
    { return( requestId );
    }
  }
  private byte[] handle;
  ///<summary>Handle returned by the server.</summary>
  public byte[] Handle
  { get
    { return( handle );
    }
  }
  #endregion
  #region overrides
  /// <summary>
  /// Handles are binary, so the trace shows them in hex instead of as text.
  /// </summary>
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_HANDLE ({0}, 0x{1})",requestId,ToHex(handle)) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_DATA reply. Built either from a received packet or, through the second constructor,
/// from just a byte count.
/// </summary>
internal class SftpDataMessage : SftpMessage
{
  /// <summary>Message from received packet.</summary>
  public SftpDataMessage(byte[] buffer,int offset,int count,System.Text.Encoding encoding)
  { var m = new SftpMessageReader(buffer,offset,count,encoding);

    var type = m.ReadByte();//ssh_msg_type
    if( type != (byte)103 )//ssh_fxp_data
    { throw new InvalidOperationException( "Invalid message." );
    }

    this.requestId = m.ReadUInt32();//uint32                id
    // The payload is read as a length-prefixed byte string.
    this.data  = m.ReadBytes();//byte[]                data
      // For parsed packets Length always equals the payload size.
      length                   = data.Length;
  }
  #region properties
  private uint requestId;
  ///<summary>Request identifier.</summary>
  public uint RequestId
  { get
    { return( requestId );
    }
  }
  private byte[] data;
  ///<summary>Data returned by the server.</summary>
  public byte[] Data
  { get
    { return( data );
    }
  }
  /// <summary>
  /// Stored apart from data because the count-only constructor records a length with no payload. In
  /// that case Data stays null while Length still reports the count.
  /// </summary>
  private int length;
  ///<summary>The total number of bytes in data.</summary>
  public int Length
  { get
    { return( length );
    }
  }
  #endregion
  #region ctor
  //data message holding only a byte count
  public SftpDataMessage(uint requestId,int length)
  { this.requestId = requestId;
      // Example: new SftpDataMessage(7, 32768) reports 32768 bytes, and Data is null.
      this.length      = length;
  }
  #endregion
  #region overrides
  /// <summary>
  /// Uses "byte" only when the length is exactly 1.
  /// </summary>
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_DATA ({0}, {1} byte{2})",requestId,length,length!=1 ? "s" : "" ) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_OPENDIR request; the server answers with a handle that later readdir requests use.
/// </summary>
internal class SftpOpenDirMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)11);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,path);
  }
  #region properties
  private uint requestId;
  private string path;
  #endregion
  #region ctor
  //open directory request
  public SftpOpenDirMessage(uint requestId,string path)
  { this.requestId = requestId;
      this.path  = path;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_OPENDIR ({0}, '{1}')",requestId, path) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_REMOVE request for a single file.
/// </summary>
internal class SftpRemoveMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)13);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,filename);
  }
  #region properties
  private uint requestId;
  private string filename;
  #endregion
  #region ctor
  //remove request
  public SftpRemoveMessage(uint requestId,string path)
  { this.requestId = requestId;
      // The constructor's path argument is stored as filename.
      filename  = path;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_REMOVE ({0}, '{1}')",requestId, filename) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_RENAME request.
/// </summary>
internal class SftpRenameMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { //id=requestId, oldpath=oldPath, newpath=newPath
    SftpMessage.Write(writer,(byte)18);
    SftpMessage.Write(writer,requestId);
    // The old path must come before the new path; swapping the two writes would rename in the
    // opposite direction.
    SftpMessage.Write(writer,oldPath);
    SftpMessage.Write(writer,newPath);
  }
  #region properties
  private uint requestId;
  private string newPath;
  private string oldPath;
  #endregion
  #region ctor
  /// <summary>Create a rename message.</summary>
  public SftpRenameMessage(uint requestId,string oldPath,string newPath)
  { this.requestId = requestId;
      this.oldPath = oldPath;
      this.newPath = newPath;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_RENAME ({0}, '{1}', '{2}')",requestId,oldPath, newPath) );
  }
  #endregion
}

/// <summary>
/// Sends a rename as an SSH_FXP_EXTENDED request named by ExtensionName. The server lists the
/// extensions it supports in SSH_FXP_VERSION, which GetExtensionNames exposes.
/// </summary>
internal class SftpPosixRenameMessage : SftpMessage
{
  /// <summary>Supported "posix-rename@openssh.com" opcode.</summary>
  public const string ExtensionName = "posix-rename@openssh.com";
  public override void Write(SftpMessageWriter writer)
  { //id=requestId, oldpath=oldPath, newpath=newPath
    SftpMessage.Write(writer,(byte)200);
    SftpMessage.Write(writer,requestId);
    // Unlike SftpRenameMessage, the extension name string sits between the request id and the two
    // paths.
    SftpMessage.Write(writer,ExtensionName);
    SftpMessage.Write(writer,oldPath);
    SftpMessage.Write(writer,newPath);
  }
  #region properties
  private uint requestId;
  private string newPath;
  private string oldPath;
  #endregion
  #region ctor
  /// <summary>Create a posix-rename@openssh.com extension message.</summary>
  public SftpPosixRenameMessage(uint requestId,string oldPath,string newPath)
  { this.requestId = requestId;
      this.oldPath = oldPath;
      this.newPath = newPath;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_EXTENDED ({0}, '{1}', '{2}', '{3}')",requestId,ExtensionName, oldPath, newPath) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_MKDIR request.
/// </summary>
internal class SftpMakeDirMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)14);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,path);
    // The attributes are a fresh SftpAttributes made in the constructor, because this request
    // takes no attributes from the caller. The stored version message is passed along to
    // SftpAttributes.Write.
    attributes.Write(writer,versionMessage);
  }
  #region properties
  private SftpVersionMessage versionMessage;
  private uint requestId;
  private string path;
  private SftpAttributes attributes;
  #endregion
  #region ctor
  public SftpMakeDirMessage(uint requestId,string path,SftpVersionMessage version)
  { versionMessage = version;
    this.requestId = requestId;
    this.path  = path;
    attributes = new SftpAttributes();
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_MKDIR ({0}, '{1}')",requestId, path) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_RMDIR request for a directory path.
/// </summary>
internal class SftpRemoveDirMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)15);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,path);
  }
  #region properties
  private uint requestId;
  private string path;
  #endregion
  #region ctor
  //rmdir request
  public SftpRemoveDirMessage(uint requestId,string path)
  { this.requestId = requestId;
      this.path  = path;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_RMDIR ({0}, '{1}')",requestId, path) );
  }
  #endregion
}

/// <summary>
/// Builds SSH_FXP_STAT or SSH_FXP_LSTAT, depending on followLinks.
/// </summary>
internal class SftpStatMessage : SftpMessage
{
  /// <summary>
  /// STAT describes the target a symbolic link points to, while LSTAT describes the link itself.
  /// </summary>
  public override void Write(SftpMessageWriter writer)
  { if( followLinks )
      SftpMessage.Write(writer,(byte)17);//stat
    else
      SftpMessage.Write(writer,(byte)7);//lstat
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,path);
    // The attribute-flags field is written only when the protocol version is above 3. For example,
    // version 3 sends type, id and path, and version 4 also sends the uint32 flags.
    if( version > 3 )
      SftpMessage.Write(writer,(uint)flags);
  }
  #region properties
  private int  version;
  private bool followLinks;
  private uint requestId;
  private string path;
  private SftpAttributeFlags flags;
  #endregion
  #region ctor
  /// <summary>Create a stat request message.</summary>
  public SftpStatMessage(uint requestId,string path,bool followLinks,SftpAttributeFlags flags,int version)
  { this.version = version;
    this.requestId = requestId;
      this.path  = path;
      this.followLinks = followLinks;
      this.flags = flags;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( followLinks ? string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_STAT ({0}, '{1}')",requestId, path) : string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_LSTAT ({0}, '{1}')",requestId, path) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_FSTAT request on an already opened handle instead of a path.
/// </summary>
internal class SftpFStatMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)8);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,handle,false);
    // Same version rule as SftpStatMessage: flags are sent only when the version is above 3.
    if( version > 3 )
      SftpMessage.Write(writer,(uint)flags);
  }
  #region properties
  private int version;
  private uint requestId;
  private byte[] handle;
  private SftpAttributeFlags flags;
  #endregion
  #region ctor
  //fstat request
  public SftpFStatMessage(uint requestId,byte[] handle,SftpAttributeFlags flags,int version)
  { this.version = version;
    this.requestId = requestId;
    this.handle = handle;
    this.flags = flags;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_FSTAT ({0}, 0x{1})",requestId,ToHex(handle)) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_READDIR request on a handle from SftpOpenDirMessage.
/// </summary>
internal class SftpReadDirMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)12);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,handle,false);
  }
  #region properties
  private uint requestId;
  private byte[] handle;
  #endregion
  #region ctor
  public SftpReadDirMessage(uint requestId,byte[] handle)
  { this.requestId = requestId;
    this.handle = handle;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_READDIR ({0}, 0x{1})",requestId,ToHex(handle)) );
  }
  #endregion
}

/// <summary>
/// A parsed SSH_FXP_NAME reply: a request id and a counted list of items.
/// </summary>
internal class SftpNameMessage : SftpMessage
{
  /// <summary>Message from received packet.</summary>
  public SftpNameMessage(byte[] buffer,int offset,int count,System.Text.Encoding encoding,int version,bool parseLongName)
  { var m = new SftpMessageReader(buffer,offset,count,encoding);

    var type = m.ReadByte();//ssh_msg_type
    if( type != (byte)104 )//ssh_fxp_name
    { throw new InvalidOperationException( "Invalid message." );
    }

    this.requestId = m.ReadUInt32();
    // The count says how many item records follow in the packet.
    var itemCount = m.ReadUInt32();            //uint32                id and count
    var list = new ArrayList();
    // Every SftpItem reads its own bytes from the shared reader, so items must be parsed one after
    // another in order. The version and parseLongName are passed through to each item.
    for( int p=0; p < itemCount; p++ )
    { var item = new SftpItem(m,version,parseLongName);
      list.Add(item);
    }
    // A count of zero gives an empty array, not null.
    items = (SftpItem[])list.ToArray(typeof(SftpItem));
  }
  #region properties
  private uint requestId;
  ///<summary>Request identifier.</summary>
  public uint RequestId
  { get
    { return( requestId );
    }
  }
  private SftpItem[] items;
  public SftpItem[] Items
  { get
    { return( items );
    }
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_NAME ({0}, {1} item{2})",requestId,items.Length,items.Length!=1 ? "s" : "") );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_READLINK request asking the server for a link's target.
/// </summary>
internal class SftpReadLinkMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)19);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,path);
  }
  #region properties
  private uint requestId;
  private string path;
  #endregion
  #region ctor
  //readlink request
  public SftpReadLinkMessage(uint requestId,string path)
  { this.requestId = requestId;
      this.path  = path;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_READLINK ({0}, '{1}')",requestId, path) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_REALPATH request asking the server to resolve a path.
/// </summary>
internal class SftpRealPathMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)16);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,path);
  }
  #region properties
  private uint requestId;
  private string path;
  #endregion
  #region ctor
  //realpath request
  public SftpRealPathMessage(uint requestId,string path)
  { this.requestId = requestId;
      this.path  = path;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_REALPATH ({0}, '{1}')",requestId, path) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_SETSTAT request that applies caller-supplied attributes to a path.
/// </summary>
internal class SftpSetStatMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)9);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,path);
    // Unlike mkdir and open, the attributes here come from the caller and are written after the
    // path.
    attributes.Write(writer,versionMessage);
  }
  #region properties
  private SftpVersionMessage versionMessage;
  private uint requestId;
  private string path;
  private SftpAttributes attributes;
  #endregion
  #region ctor
  public SftpSetStatMessage(uint requestId,string path,SftpAttributes attributes,SftpVersionMessage version)
  { versionMessage = version;
    this.requestId = requestId;
    this.path  = path;
    this.attributes = attributes;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_SETSTAT ({0}, '{1}')",requestId, path) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_FSETSTAT request: like setstat, but it addresses an open handle.
/// </summary>
internal class SftpFSetStatMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)10);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,handle,false);
    attributes.Write(writer,versionMessage);
  }
  #region properties
  private SftpVersionMessage versionMessage;
  private uint requestId;
  private byte[] handle;
  private SftpAttributes attributes;
  #endregion
  #region ctor
  //fsetstat request
  public SftpFSetStatMessage(uint requestId,byte[] handle,SftpAttributes attributes,SftpVersionMessage version)
  { versionMessage = version;
    this.requestId = requestId;
    this.handle = handle;
    this.attributes = attributes;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_FSETSTAT ({0}, 0x{1})",requestId,ToHex(handle)) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_OPEN request for a file.
/// </summary>
internal class SftpOpenMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)3);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,filename);
    // The open flags are written as a uint32 after the file name.
    SftpMessage.Write(writer,openFlags);
    // Attributes always come from a new SftpAttributes, since the constructor accepts none.
    attributes.Write(writer,versionMessage);
  }
  #region properties
  private SftpVersionMessage versionMessage;
  private uint requestId;
  private string filename;
  /// <summary>
  /// Holds the SftpOpenFlags value converted to its numeric form.
  /// </summary>
  private uint openFlags;//flags
  private SftpAttributes attributes;
  #endregion
  #region ctor
  public SftpOpenMessage(uint requestId,string filename,SftpOpenFlags flags,SftpVersionMessage version)
  { versionMessage = version;
    this.requestId = requestId;
    this.filename  = filename;
    openFlags = (uint)flags;
    attributes  = new SftpAttributes();
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_OPEN ({0}, '{1}', {2})",requestId,filename, openFlags) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_READ request for up to length bytes starting at offset in an open file.
/// </summary>
internal class SftpReadMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)5);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,handle,false);
    // The offset is a 64-bit value, so files larger than 4 GB can be addressed.
    SftpMessage.Write(writer,offset);
    SftpMessage.Write(writer,length);
  }
  #region properties
  private uint requestId;
  private byte[] handle;
  private long offset;
  private uint length;
  #endregion
  #region ctor
  public SftpReadMessage(uint requestId,byte[] handle,long offset,int length)
  { this.requestId = requestId;
    this.handle = handle; 
    this.offset = offset;
    // Stored as uint to match the uint32 length field on the wire.
    this.length  = (uint)length;
  }
  #endregion
  #region overrides
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_READ ({0}, 0x{1}, {2}, {3})",requestId,ToHex(handle),offset, length) );
  }
  #endregion
}

/// <summary>
/// An SSH_FXP_WRITE request that sends a slice of a caller's buffer to an offset in an open file.
/// </summary>
internal class SftpWriteMessage : SftpMessage
{
  public override void Write(SftpMessageWriter writer)
  { SftpMessage.Write(writer,(byte)6);
    SftpMessage.Write(writer,requestId);
    SftpMessage.Write(writer,handle,false);
    SftpMessage.Write(writer,offset);
    // Only count bytes from bufferOffset are sent. For example, offset 100 and count 512 send
    // buffer[100..611].
    SftpMessage.Write(writer,buffer,bufferOffset,count,false);
  }
  #region properties
  private uint requestId;
  private byte[] handle;
  private long offset;
  private byte[] buffer;
  private int bufferOffset;
  private int count;
  #endregion
  #region ctor
  public SftpWriteMessage(uint requestId,byte[] handle,long offset,byte[] buffer,int bufferOffset,int count)
  { this.requestId = requestId;
    this.handle = handle; 
    this.offset = offset;
    // The buffer is kept by reference, not copied, so its bytes must stay unchanged until Write
    // has run.
    this.buffer = buffer; 
    this.bufferOffset  = bufferOffset;
    this.count  = count;
  }
  #endregion
  #region overrides
  /// <summary>
  /// The trace shows the byte count, not the payload.
  /// </summary>
  public override string ToString()
  { return( string.Format(System.Globalization.CultureInfo.InvariantCulture,"SSH_FXP_WRITE ({0}, 0x{1}, {2}, {3} byte{4})",requestId,ToHex(handle),offset, count,count!=1 ? "s" : "") );
  }
  #endregion
}
