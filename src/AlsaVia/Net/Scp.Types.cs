/*
 * Implements the SCP wire exchange over an SSH secure channel. Status codes travel as single
 * bytes, and control lines go out as text encoded with the owning Scp's Encoding. ScpChannel keeps
 * one receive buffer, so line parsing and raw file reads draw from the same byte stream without
 * losing bytes. ScpMessage holds one control line, checks which fields each command may carry, and
 * renders the line in wire form. Upload sends a file header, waits for a success byte, streams the
 * data, then sends and awaits success bytes. Download begins after the caller has already received
 * the header. The progress event args, remote path parser and settings hold data the transfers
 * report or use.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using AlsaVia.Net;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    internal class ScpChannel
    {
        /// <summary>
        /// Bounds the length of one control line: ReadUntil must find the delimiter within this
        /// many bytes or it throws ServerProtocolViolation.
        /// </summary>
        private const int ReceiveBufferSize = 2048;
        private readonly Scp _scp;
        private readonly SshSecureChannel _channel;
        private ChannelContext _context;
        private readonly byte[] _receiveBuffer;
        /// <summary>
        /// Counts the bytes at the start of _receiveBuffer that ReadUntil fetched but did not
        /// consume. ReceiveData drains these first, so file data that arrived together with a
        /// header line is not lost.
        /// </summary>
        private int _bufferedCount;

        #region Construction / destruction

        public ScpChannel(Scp scp, SshSecureChannel channel, ChannelContext context)
        {
            _scp = scp;
            _channel = channel;
            _context = context;
            _receiveBuffer = new byte[ReceiveBufferSize];
        }

        #endregion

        #region Utility methods

        private void SendData(byte[] buffer, int offset, int count)
        {
            _channel.Send(buffer, offset, count);
        }

        /// <summary>
        /// Serves buffered bytes before touching the channel and may return fewer than count. With
        /// 10 bytes buffered and count 4, it copies 4, shifts the other 6 to the front and returns
        /// 4. Only an empty buffer leads to a direct channel read into the caller's array.
        /// </summary>
        private int ReceiveData(byte[] buffer, int offset, int count)
        {
            _scp.ThrowIfDisposed();

            int num = Math.Min(_bufferedCount, count);
            if (num > 0)
            {
                Array.Copy(_receiveBuffer, 0, buffer, offset, num);
                _bufferedCount -= num;
                Array.Copy(_receiveBuffer, num, _receiveBuffer, 0, _bufferedCount);
                return num;
            }

            num = _channel.Receive(buffer, offset, count);
            return num;
        }

        /// <summary>
        /// Returns the decoded text before the delimiter and drops the delimiter itself. With "0644
        /// 12 a\n" buffered and delimiter ' ', it returns "0644" and leaves "12 a\n" at the front.
        /// The index variable resumes scanning where the last pass stopped, so bytes already
        /// checked are not rescanned after more data arrives.
        /// </summary>
        private string ReadUntil(char delimiter)
        {
            int index = 0;
            while (true)
            {
                for (int i = index; i < _bufferedCount; i++)
                {
                    if (_receiveBuffer[i] == delimiter)
                    {
                        string str = _scp.Encoding.GetString(_receiveBuffer, 0, i);
                        i++;
                        _bufferedCount -= i;
                        Array.Copy(_receiveBuffer, i, _receiveBuffer, 0, _bufferedCount);
                        return str;
                    }
                }

                index = _bufferedCount;
                int freeSpace = _receiveBuffer.Length - _bufferedCount;
                // A full buffer with no delimiter means the line is longer than ReceiveBufferSize
                // bytes.
                if (freeSpace == 0)
                {
                    throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
                }

                // A zero-byte receive means the channel closed mid-line, which is reported as a
                // closed connection.
                int received = _channel.Receive(_receiveBuffer, _bufferedCount, freeSpace);
                if (received == 0)
                {
                    _scp.LogFormatted(LogLevel.Debug, "Info", "Connection closed.", new object[0]);
                    throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
                }
                _bufferedCount += received;
            }
        }

        #endregion

        #region Commands and transfers

        public void SendCommand(ScpMessage message)
        {
            SendCommand(message, false);
        }

        /// <summary>
        /// Status commands go out as one byte equal to the command value, with no text after it.
        /// File, directory and time commands go out as the rendered line plus a newline. Any other
        /// command throws InvalidOperationException, which the SshException handler does not catch.
        /// </summary>
        public void SendCommand(ScpMessage message, bool flag)
        {
            _scp.ThrowIfDisposed();

            try
            {
                byte[] buffer;
                switch (message.Command)
                {
                    case ScpCommand.SetSuccess:
                    case ScpCommand.SetWarning:
                    case ScpCommand.SetFatalError:
                        {
                            byte[] destinationArray = new byte[] { (byte)message.Command };
                            SendData(destinationArray, 0, 1);
                            _scp.LogFormatted(LogLevel.Trace, "Command", ScpMessage.DescribeCommand(message.Command), new object[0]);
                            return;
                        }
                    case ScpCommand.CreateFile:
                    case ScpCommand.CreateDirectory:
                    case ScpCommand.FinishDirectory:
                    case ScpCommand.SetTime:
                        buffer = message.ToBytes(_scp.Encoding);
                        SendData(buffer, 0, buffer.Length);
                        _scp.LogFormatted(LogLevel.Trace, "Command", message.ToString(), new object[0]);
                        break;

                    default:
                        throw new InvalidOperationException("Invalid command.");
                }
            }
            catch (SshException)
            {
                if ((_channel.State != SshSecureChannelState.Eof) || (_channel.Available <= 0))
                {
                    throw;
                }
            }
        }

        internal ScpMessage ReceiveCommand()
        {
            return ReceiveCommand(false);
        }

        /// <summary>
        /// Reads the leading command byte through ReceiveData, so buffered bytes come first. A
        /// closed channel returns null only when allowClose is true and otherwise throws. Warning
        /// and fatal codes read their text up to the newline and throw it as a ProtocolError.
        /// Because of this, the method never returns a warning or error message.
        /// </summary>
        internal ScpMessage ReceiveCommand(bool allowClose)
        {
            byte[] buffer = new byte[1];
            int num = ReceiveData(buffer, 0, 1);
            if (num == 0)
            {
                _scp.LogFormatted(LogLevel.Debug, "Info", "Connection closed.", new object[0]);
                if (allowClose)
                {
                    return null;
                }
                throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
            }

            // Any byte value can be cast here. Values that match no case fall through to the final
            // log call and throw.
            ScpCommand command = (ScpCommand)buffer[0];
            switch (command)
            {
                case ScpCommand.SetSuccess:
                    _scp.LogFormatted(LogLevel.Trace, "Response", "{0}", new object[] { ScpMessage.DescribeCommand(command) });
                    return new ScpMessage(command);

                case ScpCommand.SetWarning:
                case ScpCommand.SetFatalError:
                    {
                        string message = ReadUntil('\n');
                        _scp.LogFormatted(LogLevel.Trace, "Response", "{0}{1}", new object[] { ScpMessage.DescribeCommand(command), message });
                        throw new ScpException(message, ScpExceptionStatus.ProtocolError);
                    }
                case ScpCommand.CreateFile:
                case ScpCommand.CreateDirectory:
                    {
                        // Parses a header such as "C0644 12 a.txt\n" into mode "0644", length 12
                        // and name "a.txt". The command byte has already been consumed.
                        string mode = ReadUntil(' ');
                        string lengthText = ReadUntil(' ');
                        long length;
                        if (!long.TryParse(lengthText, out length))
                        {
                            throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
                        }
                        string fileName = ReadUntil('\n');
                        ScpMessage fileMessage = new ScpMessage(command, mode, length, fileName);
                        _scp.LogFormatted(LogLevel.Trace, "Response", "{0}", new object[] { fileMessage });
                        return fileMessage;
                    }
                case ScpCommand.FinishDirectory:
                    ReadUntil('\n');
                    _scp.LogFormatted(LogLevel.Trace, "Response", "{0}", new object[] { ScpMessage.DescribeCommand(command) });
                    return new ScpMessage(command);

                // The time line has the form "T<mtime> <x> <atime> <x>\n". The second and fourth
                // fields are read and discarded.
                case ScpCommand.SetTime:
                    {
                        string modifiedText = ReadUntil(' ');
                        ReadUntil(' ');
                        string accessedText = ReadUntil(' ');
                        ReadUntil('\n');
                        // Parsing waits until the whole line is read, so a bad number leaves no
                        // half-read line behind in the buffer.
                        long modified;
                        if (!long.TryParse(modifiedText, out modified))
                        {
                            throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
                        }

                        long accessed;
                        if (!long.TryParse(accessedText, out accessed))
                        {
                            throw new ScpException("Unparsable server response.", ScpExceptionStatus.ServerProtocolViolation);
                        }

                        ScpMessage timeMessage = new ScpMessage(command, modified, accessed);
                        _scp.LogFormatted(LogLevel.Trace, "Response", "{0}", new object[] { timeMessage });
                        return timeMessage;
                    }
            }

            _scp.LogFormatted(LogLevel.Trace, "Response", "{0}", new object[] { ScpMessage.DescribeCommand(command) });
            throw new InvalidOperationException("Invalid command.");
        }

        /// <summary>
        /// Reads the source in 8 KB chunks. The header always carries mode 0644. With fileLength
        /// 20000, the reads are 8192, 8192 and 3616 bytes, and then the remaining count reaches 0
        /// and the loop ends without another read. A negative fileLength removes the cap, so the
        /// loop stops only when the stream returns 0. After the data, a success byte is sent and a
        /// success reply is required.
        /// </summary>
        internal long Upload(string localPath, string remotePath, string fileName, Stream source, long fileLength)
        {
            long num = 0L;
            byte[] buffer = new byte[8 * 1024];
            SendCommand(new ScpMessage(ScpCommand.CreateFile, "0644", fileLength, fileName));
            ScpMessage response = ReceiveCommand();
            if (response.Command != ScpCommand.SetSuccess)
            {
                throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
            }

            _scp.LogFormatted(LogLevel.Trace, "Info", "Uploading {0} bytes of data.", new object[] { fileLength });
            _scp.RaiseTransferProgress(ScpTransferState.Uploading, remotePath, localPath, false, 0L, 0, _context);

            // copy content
            while (true)
            {
                int length = buffer.Length;
                if (fileLength >= 0L)
                {
                    // The cast to int cannot overflow because the value is capped at the buffer
                    // length.
                    length = (int)Math.Min(fileLength - num, (long)length);
                }

                if (length > 0)
                {
                    length = source.Read(buffer, 0, length);
                    // With a known length, a stream that ends early throws. Bytes past fileLength
                    // are never read because each read is capped.
                    if (length == 0 && fileLength >= 0L)
                    {
                        throw new ScpException("Local file changed while uploading.", ScpExceptionStatus.OperationFailure);
                    }
                }

                if (length == 0)
                {
                    break;
                }

                SendData(buffer, 0, length);
                _scp.LogFormatted(LogLevel.Verbose, "Command", "({0} bytes)", new object[] { length });
                num += length;
                _scp.RaiseTransferProgress(ScpTransferState.Uploading, remotePath, localPath, false, num, length, _context);
            }

            // The final progress event has finished set to true and a chunk size of 0.
            _scp.RaiseTransferProgress(ScpTransferState.Uploading, remotePath, localPath, true, num, 0, _context);
            SendCommand(new ScpMessage(ScpCommand.SetSuccess));
            response = ReceiveCommand();
            if (response.Command != ScpCommand.SetSuccess)
            {
                throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
            }
            return num;
        }

        /// <summary>
        /// fileMessage is the file header the caller has already received, and exactly FileLength
        /// bytes are read after it. ReceiveData may return short reads, so a 40000-byte file can
        /// take more than the three reads of 16384, 16384 and 7232 bytes. Each progress event fires
        /// before a read and reports the previous chunk, so the first event carries 0 and 0.
        /// Afterwards the server's success byte is required and a success byte is sent back.
        /// </summary>
        internal long Download(string remotePath, string localPath, ScpMessage fileMessage, Stream destination)
        {
            long num = 0L;
            byte[] buffer = new byte[16 * 1024];

            // copy content
            int length = 0;
            while (fileMessage.FileLength - num != 0L)
            {
                _scp.RaiseTransferProgress(ScpTransferState.Downloading, remotePath, localPath, false, num, length, _context);
                length = (int)Math.Min(fileMessage.FileLength - num, (long)buffer.Length);
                length = ReceiveData(buffer, 0, length);
                if (length == 0)
                {
                    _scp.LogFormatted(LogLevel.Debug, "Info", "Connection closed.", new object[0]);
                    throw new ScpException("The server has closed the connection.", ScpExceptionStatus.ConnectionClosed);
                }

                _scp.LogFormatted(LogLevel.Verbose, "Response", "({0} bytes)", new object[] { length });
                num += length;
                destination.Write(buffer, 0, length);
            }
            _scp.RaiseTransferProgress(ScpTransferState.Downloading, remotePath, localPath, true, num, length, _context);
            ScpMessage response = ReceiveCommand();
            if (response.Command != ScpCommand.SetSuccess)
            {
                throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
            }
            SendCommand(new ScpMessage(ScpCommand.SetSuccess));
            return num;
        }

        #endregion

        public void ShutdownChannel()
        {
            _channel.Shutdown();
        }
    }

    internal class ScpMessage
    {
        private readonly ScpCommand _command;
        private readonly string _mode;
        private readonly long _fileLength;
        private readonly string _fileName;
        private readonly long _modifiedTime;
        private readonly long _accessedTime;
        private readonly string _message;

        #region Construction / destruction
        /// <summary>
        /// Only success and finish-directory messages carry no fields, so this constructor accepts
        /// only those two commands.
        /// </summary>
        public ScpMessage(ScpCommand command)
        {
            switch (command)
            {
                case ScpCommand.SetSuccess:
                case ScpCommand.FinishDirectory:
                    _command = command;
                    return;
            }
            throw new ArgumentException("Expected value is ScpCommand.SetSuccess or ScpCommand.FinishDirectory", "command");
        }

        /// <summary>
        /// Warning and fatal messages need non-null text.
        /// </summary>
        public ScpMessage(ScpCommand command, string message)
        {
            if ((command != ScpCommand.SetWarning) && (command != ScpCommand.SetFatalError))
            {
                throw new ArgumentException("Expected value is ScpCommand.SetWarning or ScpCommand.SetFatalError", "command");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            _command = command;
            _message = message;
        }

        /// <summary>
        /// Mode and fileName must be non-null. fileLength is stored without a range check.
        /// </summary>
        public ScpMessage(ScpCommand command, string mode, long fileLength, string fileName)
        {
            if ((command != ScpCommand.CreateFile) && (command != ScpCommand.CreateDirectory))
            {
                throw new ArgumentException("Expected value is ScpCommand.CreateFile or ScpCommand.CreateDirectory", "command");
            }

            if (mode == null)
            {
                throw new ArgumentNullException("mode");
            }

            if (fileName == null)
            {
                throw new ArgumentNullException("filename");
            }

            _command = command;
            _mode = mode;
            _fileLength = fileLength;
            _fileName = fileName;
        }

        public ScpMessage(ScpCommand command, long modifiedTime, long accessedTime)
        {
            if (command != ScpCommand.SetTime)
            {
                throw new ArgumentException("Expected value is ScpCommand.SetTime", "command");
            }

            _command = command;
            _modifiedTime = modifiedTime;
            _accessedTime = accessedTime;
        }
        #endregion

        #region Properties
        public string Message
        {
            get
            {
                return _message;
            }
        }

        /// <summary>
        /// Converts the stored seconds from the Unix epoch. Messages built without times hold 0,
        /// which gives 1970-01-01 UTC.
        /// </summary>
        public System.DateTime ModifiedTime
        {
            get
            {
                return FromUnixTime(_modifiedTime);
            }
        }

        public System.DateTime AccessedTime
        {
            get
            {
                return FromUnixTime(_accessedTime);
            }
        }

        public ScpCommand Command
        {
            get
            {
                return _command;
            }
        }

        public string Mode
        {
            get
            {
                return _mode;
            }
        }

        public long FileLength
        {
            get
            {
                return _fileLength;
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// The year argument 0x7b2 is 1970, so the result is the Unix epoch in UTC plus seconds.
        /// For example, 86400 gives 1970-01-02 00:00 UTC.
        /// </summary>
        private static DateTime FromUnixTime(long seconds)
        {
            DateTime time = new DateTime(0x7b2, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return time.AddSeconds(seconds);
        }

        /// <summary>
        /// SendCommand sends control lines through this method, which terminates the rendered text
        /// with the newline that ReceiveCommand's ReadUntil('\n') expects.
        /// </summary>
        public byte[] ToBytes(Encoding encoding)
        {
            string str = this.ToString() + "\n";
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// Builds the text shown in trace logs. Success prints "OK". Values at or below 0x20 or at
        /// 0x7F and above print as two-digit hex in parentheses, so 1 gives "(01)". Other values
        /// print as their ASCII character, so 0x41 gives "A".
        /// </summary>
        public static string DescribeCommand(ScpCommand command)
        {
            if (command == ScpCommand.SetSuccess)
            {
                return "OK";
            }

            int num = (byte)command;
            if ((num <= 0x20) || (num >= 0x7f))
            {
                return string.Format(CultureInfo.InvariantCulture, "({0:X2})", new object[] { num });
            }
            return ((char)num).ToString();
        }

        /// <summary>
        /// Renders the line without its newline. For example, modified 1000 and accessed 2000 give
        /// "T1000 0 2000 0 ", with a trailing space that ReceiveCommand's final ReadUntil('\n')
        /// absorbs. Directory headers always carry length 0. Commands without a case render as "X".
        /// </summary>
        public override string ToString()
        {
            switch (_command)
            {
                case ScpCommand.SetTime:
                    return ("T" + _modifiedTime + " 0 " + _accessedTime + " 0 ");

                case ScpCommand.CreateFile:
                    return ("C" + _mode + " " + _fileLength + " " + _fileName);

                case ScpCommand.CreateDirectory:
                    return ("D" + _mode + " 0 " + _fileName);

                case ScpCommand.FinishDirectory:
                    return "E";
            }
            return "X";
        }
        #endregion
    }

    /// <summary>
    /// Parses a remote path with '/' as the only separator and "/" as the base path. It always uses
    /// recursive search and the download transfer type.
    /// </summary>
    internal class RemotePathSpecification : FileTransferSpecification
    {
        public RemotePathSpecification(string path) : base(true)
        {
            this.ParsePattern(path, SearchMode.Recurse, FileTransferType.Download);
        }
        #region Implementations / Overrides
        protected override char[] SeparatorChars
        {
            get
            {
                // Each call allocates a fresh one-element array, so a caller that modifies the
                // result does not affect later calls.
                char[] c1 = new char[1];
                c1[0] = '/';
                return c1;
            }
        }

        protected override string DefaultBasePath
        {
            get
            {
                return "/";
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds an immutable snapshot of one single-file transfer step. ScpChannel raises one snapshot
    /// at the start, one per data chunk, and a final one with Finished set to true.
    /// </summary>
    [Serializable]
    public class ScpTransferProgressEventArgs : EventArgs
    {
        private readonly ScpTransferState _state;
        private readonly bool _finished;
        private readonly long _bytesTransferred;
        private readonly int _bytesSinceLastEvent;
        private readonly string _localPath;
        private readonly string _remotePath;

        #region Construction / destruction

        internal ScpTransferProgressEventArgs(ScpTransferState state, string remotePath, string localPath, bool finished, long bytesTransferred, int bytesSinceLastEvent)
        {
            _state = state;
            _localPath = localPath;
            _remotePath = remotePath;
            _finished = finished;
            _bytesTransferred = bytesTransferred;
            _bytesSinceLastEvent = bytesSinceLastEvent;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Always returns null.
        /// </summary>
        [Obsolete("This property is obsolete.")]
        public object Id
        {
            get
            {
                return null;
            }
        }

        public ScpTransferState State
        {
            get
            {
                return _state;
            }
        }


        public bool Finished
        {
            get
            {
                return _finished;
            }
        }

        public long BytesTransferred
        {
            get
            {
                return _bytesTransferred;
            }
        }

        /// <summary>
        /// The int field widens to long here. The value is the chunk size reported with this event,
        /// and 0 for start and finish events.
        /// </summary>
        public long BytesSinceLastEvent
        {
            get
            {
                return _bytesSinceLastEvent;
            }
        }

        public string LocalPath
        {
            get
            {
                return _localPath;
            }
        }

        public string RemotePath
        {
            get
            {
                return _remotePath;
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds the progress state of a multi-file operation. The fields are assigned only in the
    /// constructor and exposed read-only.
    /// </summary>
    [Serializable]
    public class ScpMultiFileTransferProgressEventArgs : EventArgs
    {
        private ScpTransferState _state;
        private ScpBatchTransferOperation _operation;
        private string _remotePath;
        private string _localPath;
        private long _transferringFileLength;
        private DateTime _transferringFileModified;
        private int _filesProcessed;
        private int _filesTransferred;
        private long _bytesTransferred;

        #region Construction / destruction

        internal ScpMultiFileTransferProgressEventArgs(ScpTransferState state, ScpBatchTransferOperation operation, string remotePath, string localPath, long fileLength, DateTime fileModified, int filesProcessed, int filesTransferred, long bytesTransferred)
        {
            this._state = state;
            this._operation = operation;
            this._remotePath = remotePath;
            this._localPath = localPath;
            this._transferringFileLength = fileLength;
            this._transferringFileModified = fileModified;
            this._filesProcessed = filesProcessed;
            this._filesTransferred = filesTransferred;
            this._bytesTransferred = bytesTransferred;
        }

        #endregion

        #region Properties
        public ScpTransferState State
        {
            get
            {
                return this._state;
            }
        }

        public ScpBatchTransferOperation Operation
        {
            get
            {
                return this._operation;
            }
        }

        public string RemotePath
        {
            get
            {
                return this._remotePath;
            }
        }

        public string LocalPath
        {
            get
            {
                return this._localPath;
            }
        }

        public long CurrentFileLength
        {
            get
            {
                return this._transferringFileLength;
            }
        }

        public DateTime CurrentFileModified
        {
            get
            {
                return this._transferringFileModified;
            }
        }

        public int FilesProcessed
        {
            get
            {
                return this._filesProcessed;
            }
        }

        public int FilesTransferred
        {
            get
            {
                return this._filesTransferred;
            }
        }

        public long BytesTransferred
        {
            get
            {
                return this._bytesTransferred;
            }
        }
        #endregion
    }

    #region ScpSettings

    [Serializable]
    public class ScpSettings
    {
        #region Construction / destruction
        public ScpSettings()
        {
            SshParameters = new SshParameters();
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the same SshParameters
        /// instance. Changing a property on clone.SshParameters also changes it for the original.
        /// </summary>
        public ScpSettings Clone()
        {
            return this.MemberwiseClone() as ScpSettings;
        }

        /// <summary>
        /// Starts with no flags and ORs in one SshOptions flag for each of the four matching
        /// boolean properties that is true. For example, TryPasswordFirst and PostponeChannelClose
        /// together yield exactly those two flags. RaiseEventsFromCurrentThread and SshParameters
        /// are not mapped here.
        /// </summary>
        internal SshOptions BuildSshOptions()
        {
            SshOptions enumSshOptions = 0;

            if (WaitForServerWelcomeMessage)
            {
                enumSshOptions |= SshOptions.WaitForServerWelcomeMessage;
            }

            if (TryPasswordFirst)
            {
                enumSshOptions |= SshOptions.TryPasswordFirst;
            }

            if (PostponeChannelClose)
            {
                enumSshOptions |= SshOptions.PostponeChannelClose;
            }

            if (EnableSignaturePadding)
            {
                enumSshOptions |= SshOptions.EnableSignaturePadding;
            }

            return enumSshOptions;
        }
        #endregion

        #region Properties

        public SshParameters SshParameters { get; set; }

        public bool RaiseEventsFromCurrentThread { get; set; }

        public bool WaitForServerWelcomeMessage { get; set; }

        public bool TryPasswordFirst { get; set; }

        public bool PostponeChannelClose { get; set; }

        public bool EnableSignaturePadding { get; set; }

        #endregion
    }

    #endregion
}
