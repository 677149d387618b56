using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using AlsaVia;
using AlsaVia.FileSystem;
using AlsaVia.Security;

namespace AlsaVia.Net
{
    /// <summary>
    /// Represents class that implements client for the File Transfer Protocol (FTP).
    /// </summary>
    public partial class Ftp : NetConnection, IDisposable, IFtpSession, IFtpClient
    {
        #region Checksums

        /// <summary>
        /// Hashes the bytes read from the stream's current position. A length of -1 means read to
        /// the end of the stream; any other value caps the bytes read at that length. The stream is
        /// never rewound or closed here, so its position ends just past the last byte read.
        /// </summary>
        private static string ComputeStreamChecksum(FtpChecksumType type, Stream stream, long length)
        {
            Crc32 crc = null;
            IHashTransform hashTransform = null;
            switch (type)
            {
                case FtpChecksumType.Crc:
                    crc = new Crc32();
                    break;
                case FtpChecksumType.MD5:
                    hashTransform = new HashingAlgorithm(HashingAlgorithmId.Md5).CreateTransform();
                    break;
                case FtpChecksumType.SHA1:
                    hashTransform = new HashingAlgorithm(HashingAlgorithmId.Sha1).CreateTransform();
                    break;
                default:
                    // An unknown type throws before any byte is read, so an invalid call leaves
                    // the stream's position unchanged.
                    throw ArgumentChecks.CreateArgumentOutOfRange("type", type, "Argument is out of range of valid values.");
            }
            // A 4096-byte buffer is reused for every read. Only the first num bytes of each read
            // are fed to the hash, so bytes left over from an earlier, longer read never leak into
            // the result.
            byte[] buffer = new byte[4096];
            while (true)
            {
                int num = buffer.Length;
                // With a bounded length, each request is trimmed to what is still owed. For
                // example, with length 10000 the reads ask for 4096, 4096 and then 1808 bytes, and
                // the next request asks for 0.
                if (length > -1L)
                {
                    num = (int)Math.Min(length, buffer.Length);
                }
                // Read may return fewer bytes than requested. The loop keeps going until a read
                // returns 0, either at the end of the stream or when a bounded length is used up.
                num = stream.Read(buffer, 0, num);
                if (length > -1L)
                {
                    // The remaining length is reduced by what was actually read, not by what was
                    // requested, so short reads do not lose bytes from the count.
                    length -= num;
                }
                // This is the only exit from the loop. An empty stream, or a length of 0, produces
                // the hash of no data.
                if (num == 0)
                {
                    break;
                }
                if (type == FtpChecksumType.Crc)
                {
                    crc.Update(buffer, 0, num);
                }
                else
                {
                    hashTransform.Process(buffer, 0, num);
                }
            }
            // The CRC is written out as four bytes, most significant first, so the hex text reads
            // the same as the number. For example, a value of 0x1A2B3C4D becomes the bytes 1A 2B
            // 3C 4D and the text "1a2b3c4d".
            if (type == FtpChecksumType.Crc)
            {
                buffer = new byte[4];
                // Only the low 32 bits of Value are used. Each byte is masked with 255 after
                // shifting, so higher bits cannot spill into the output.
                buffer[3] = (byte)(crc.Value & 255L);
                buffer[2] = (byte)((crc.Value >> 8) & 255L);
                buffer[1] = (byte)((crc.Value >> 16) & 255L);
                buffer[0] = (byte)((crc.Value >> 24) & 255L);
            }
            else
            {
                buffer = hashTransform.GetHash();
            }
            // Each byte becomes exactly two lowercase hex digits, with a leading zero where
            // needed. The result is 8 characters for CRC, 32 for MD5 and 40 for SHA-1.
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < buffer.Length; i++)
            {
                // The invariant culture keeps the digits the same on every machine locale, so the
                // text can be compared with checksums reported by a server.
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:x2}", new object[] { buffer[i] });
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Calculates hash (checksum) of a local file.
        /// </summary>
        /// <param name="type">Type of checksum to calculate.</param>
        /// <param name="localPath">Path to a file.</param>
        /// <returns>Hash (checksum) of a local file in the form of a lowercase hex string.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="type"/> is out of range of valid <see cref="FtpChecksumType"/> values.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="localPath"/> is empty string or too long or does not contain a valid path string.</exception>
        /// <exception cref="FileNotFoundException">File specified by <paramref name="localPath"/> does not exist.</exception>
        /// <exception cref="UnauthorizedAccessException">Access denied to the file specified by <paramref name="localPath"/>.</exception>
        /// <exception cref="IOException">I/O error occured.</exception>
        [MethodStyle]
        public static string CalculateLocalChecksum(FtpChecksumType type, string localPath)
        {
            // Offset 0 and length -1 make this hash the whole file. The same values pass
            // validation first, so both overloads share one set of path checks.
            ValidateLocalTransfer(localPath, 0L, 0L);
            return ComputeFileChecksum(type, localPath, 0, -1L);
        }

        /// <summary>
        /// Calculates hash (checksum) for a specified file segment or segment of file remainder.
        /// </summary>
        /// <param name="type">Type of checksum to calculate.</param>
        /// <param name="localPath">Path to a file.</param>
        /// <param name="localOffset">Local file offset in bytes.</param>
        /// <param name="length">Checksum length in bytes or -1 to calcuate checksum for remainder of the file starting from the <paramref name="localOffset">local file offset</paramref>.</param>
        /// <returns>Hash (checksum) of a local file in the form of a lowercase hex string.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="type"/> is out of range of valid <see cref="FtpChecksumType"/> values.
        /// <para>-or-</para>
        /// <paramref name="localOffset"/> is negative.
        /// <para>-or-</para>
        /// <paramref name="length"/> is invalid (not -1 and negative).</exception>
        /// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="localPath"/> is empty string or too long or does not contain a valid path string.</exception>
        /// <exception cref="FileNotFoundException">File specified by <paramref name="localPath"/> does not exist.</exception>
        /// <exception cref="UnauthorizedAccessException">Access denied to the file specified by <paramref name="localPath"/>.</exception>
        /// <exception cref="IOException">I/O error occured.
        /// <para>-or-</para>
        /// File segment specified with <paramref name="localOffset"/> and <paramref name="length"/> exceeds file boundaries.</exception>
        [MethodStyle]
        public static string CalculateLocalChecksum(FtpChecksumType type, string localPath, int localOffset, long length)
        {
            // Validation runs before any file is opened, so bad arguments throw the documented
            // argument exceptions rather than I/O errors.
            ValidateLocalTransfer(localPath, localOffset, length);
            return ComputeFileChecksum(type, localPath, localOffset, length);
        }

        /// <summary>
        /// Calculates hash (checksum) of a stream.
        /// </summary>
        /// <param name="type">Type of checksum to calculate.</param>
        /// <param name="sourceStream">Stream.</param>
        /// <returns>Hash (checksum) of the stream in the form of a lowercase hex string.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="type"/> is out of range of valid <see cref="FtpChecksumType"/> values.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="sourceStream"/> does not support reading.</exception>
        /// <exception cref="ObjectDisposedException"><paramref name="sourceStream"/> is closed.</exception>
        /// <exception cref="NotSupportedException">The stream does not support reading.</exception>
        /// <exception cref="IOException">I/O error occured.</exception>
        [MethodStyle]
        public static string CalculateLocalChecksum(FtpChecksumType type, Stream sourceStream)
        {
            // A length of 0 is passed only to validation. The hash itself uses -1, which reads
            // from the stream's current position to its end, not from its start.
            ValidateUploadStream(sourceStream, 0L);
            return ComputeStreamChecksum(type, sourceStream, -1L);
        }

        /// <summary>
        /// Calculates hash (checksum) for a specified segment of a stream.
        /// </summary>
        /// <param name="type">Type of checksum to calculate.</param>
        /// <param name="sourceStream">Stream.</param>
        /// <param name="length">Length of the segment in bytes.</param>
        /// <returns>Hash (checksum) of the stream in the form of a lowercase hex string.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="type"/> is out of range of valid <see cref="FtpChecksumType"/> values.
        /// <para>-or-</para>
        /// <paramref name="length"/> is negative.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="sourceStream"/> does not support reading.</exception>
        /// <exception cref="ObjectDisposedException"><paramref name="sourceStream"/> is closed.</exception>
        /// <exception cref="NotSupportedException">The stream does not support reading.</exception>
        /// <exception cref="IOException">I/O error occured.</exception>
        [MethodStyle]
        public static string CalculateLocalChecksum(FtpChecksumType type, Stream sourceStream, long length)
        {
            ValidateUploadStream(sourceStream, length);
            // The same length goes to both validation and hashing. If the stream ends early, the
            // loop stops at the first zero read and returns the hash of the bytes it got.
            return ComputeStreamChecksum(type, sourceStream, length);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets/Sets the proxy used by this FTP connection.
        /// </summary>
        /// <exception cref="ArgumentNullException">Cannot set <see langword="null"/> proxy.</exception>
        /// <exception cref="ObjectDisposedException">Operation on disposed object.</exception>
        public FtpProxy Proxy
        {
            get
            {
                // While a custom socket factory is set, no proxy is reported, even if one was
                // configured earlier. The two settings are mutually exclusive from the caller's
                // view.
                if (socketFactory != null)
                {
                    return null;
                }
                return configuredProxy;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set null proxy.");
                }
                EnterOperation();
                // Assigning a proxy drops any custom socket factory, so the last of the two to be
                // set is the one in force.
                configuredProxy = value;
                this.socketFactory = null;
                LeaveOperation();
            }
        }

        /// <summary>
        /// Sets an alternative strategy for the socket factory used by this FTP connection.
        /// It can be used to assign an object that provides a custom proxy servers strategy
        /// which is not directly supported by the <see cref="Ftp"/> class.
        /// </summary>
        /// <param name="factory">The <see cref="ISocketFactory"/> object which encapsulates a user's socket factory strategy.</param>
        /// <exception cref="ObjectDisposedException">Operation on disposed object.</exception>
        public void SetSocketFactory(ISocketFactory factory)
        {
            EnterOperation();
            // A null factory is accepted here, unlike a null proxy. The Proxy getter then reports
            // the configured proxy again.
            this.socketFactory = factory;
            LeaveOperation();
        }

        internal FtpProxy ActiveProxy
        {
            get
            {
                return activeProxy;
            }
        }


        internal Encoding GetEffectiveEncoding()
        {
            // UTF-8, when enabled, overrides the Encoding property completely. A caller-set
            // encoding only matters while useUtf8 is false.
            if (this.useUtf8)
            {
                return Encoding.UTF8;
            }
            return this.encoding;
        }

        /// <summary>
        /// Gets or sets the character encoding used by the client.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="value" /> cannot be <see langword="null"/></exception>
        /// <remarks>
        /// <para>The <see cref="Encoding"/> property sets the encoding used by this instance for all control connections.
        /// </para>
        /// <para>If the server supports UTF8 charset and functionality (the <see cref="FtpExtensions.Utf8"/> is in
        /// the <see cref="EnabledExtensions" /> property when the client is authenticated),
        /// UTF8 encoding will be used for encoding all file and directory names
        /// regardless of the value of the current property setting.
        /// </para>
        /// </remarks>
        public Encoding Encoding
        {
            get
            {
                return this.encoding;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.encoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of data transfers to be performed by this <see cref="Ftp"/> instance.
        /// </summary>
        /// <value>One of the <see cref="FtpTransferType"/> values that represents the transfer
        /// type used for performing data transfers by this <see cref="Ftp"/> instance.
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value" /> is less than <see cref="FtpTransferType.Ascii"/> or greater than <see cref="FtpTransferType.Binary"/>.</exception>
        /// <exception cref="ObjectDisposedException">Operation on disposed class instance.</exception>
        public FtpTransferType TransferType
        {
            get
            {
                return this.transferType;
            }
            set
            {
                switch (value)
                {
                    case FtpTransferType.Ascii:
                    case FtpTransferType.Binary:
                        EnterOperation();
                        this.transferType = value;
                        LeaveOperation();
                        return;
                    default:
                        throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
                }
            }
        }

        FileSystem.TransferType IFtpClient.TransferType
        {
            get
            {
                // Every value other than Ascii maps to Binary, so the interface view never reports
                // anything outside those two.
                switch (this.TransferType)
                {
                    case FtpTransferType.Ascii:
                        return global::AlsaVia.FileSystem.TransferType.Ascii;
                    default:
                        return global::AlsaVia.FileSystem.TransferType.Binary;
                }
            }
            set
            {
                if (value == global::AlsaVia.FileSystem.TransferType.Ascii)
                {
                    this.TransferType = FtpTransferType.Ascii;
                    return;
                }
                // Only Ascii and Binary are accepted. Any other interface value throws instead of
                // silently falling back to Binary.
                if (value != global::AlsaVia.FileSystem.TransferType.Binary)
                
                {
                    throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
                }
                this.TransferType = FtpTransferType.Binary;
            }
        }

        /// <summary>
        /// Gets or sets type of data transfer mode.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is less than <see cref="FtpTransferMode.Stream"/> or greater than <see cref="FtpTransferMode.Zlib"/>.</exception>
        /// <exception cref="ObjectDisposedException">Method is called after the <see cref="Ftp"/> instance is disposed.</exception>
        public FtpTransferMode TransferMode
        {
            get
            {
                return this.transferMode;
            }
            set
            {
                switch (value)
                {
                    case FtpTransferMode.Stream:
                    case FtpTransferMode.Block:
                    case FtpTransferMode.Zlib:
                        EnterOperation();
                        this.transferMode = value;
                        LeaveOperation();
                        return;
                    default:
                        throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
                }
            }
        }

        /// <summary>
        /// Gets or sets passive data transfer mode.
        /// </summary>
        /// <value><see langword="false"/> to use the ACTIVE data transfer mode; <see langword="true"/> to use the PASSIVE
        /// data transfer mode.
        /// </value>
        public bool Passive
        {
            get
            {
                return passive;
            }
            set
            {
                passive = value;
            }
        }


        /// <summary>
        /// Gets or sets the <see cref="FtpOptions"/> value used by this <see cref="Ftp"/> instance to control the behavior of the client.
        /// </summary>
        /// <value>A <see cref="FtpOptions"/> instance used to control the behavior of the client.</value>
        /// <exception cref="System.InvalidOperationException"><see cref="FtpOptions"/> object is constructed correctly only through the old API.</exception>
        [EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("Options property is obsolete. Please use Settings property instead.")]
        public FtpOptions Options
        {
            get
            {
                return this.activeSettings.GetOptions();
            }
            set
            {
                // Each assignment to Settings raises this counter. Once it is above 1, the old
                // Options API is refused, so the two APIs cannot both be used to change the same
                // settings object.
                if (this.activeSettings.usage > 1)
                {
                    throw new InvalidOperationException("Invalid call of old API. Use the Settings properties instead.");
                }
                // The lock matches the one in the Settings setter, so an Options update cannot
                // interleave with a swap of the settings object.
                lock (syncLock)
                {
                    this.activeSettings.SetOptions(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets <see cref="FtpSettings"/> value, which is used by this <see cref="Ftp"/> instance to control the behavior of the client.
        /// </summary>
        /// <value>An <see cref="FtpSettings"/> instance, which is used to control the behavior of the client. This property cannot be <see langword="null"/>.
        /// </value>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>

        
        
        public FtpSettings Settings
        {
            get
            {
                
                return this.activeSettings;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Value cannot be null.");
                }
                lock (syncLock)
                {
                    // The counter is raised on the new object, not the old one. The first
                    // assignment of a fresh settings object may therefore still leave Options
                    // writable, depending on its starting counter.
                    this.activeSettings = value;
                    this.activeSettings.usage++;
                }
            }
        }

        SslSettings IFtpSession.SslSettings
        {
            get
            {
                return this.Settings;
            }
        }

        IFtpClientSettings IFtpClient.Settings
        {
            get
            {
                return Settings;
            }
        }

        /// <summary>
        /// Gets all supported extensions as reported by the server.
        /// </summary>
        /// <value>One or more <see cref="FtpExtensions"/> values combined together, that represent supported extensions.</value>
        /// <exception cref="InvalidOperationException">Not connected to the server.</exception>
        public FtpExtensions SupportedExtensions
        {
            get
            {
                lock (syncLock)
                {
                    // This checks the connected flag, not the control channel, unlike IsSecured
                    // and the endpoint properties. The two checks can disagree while a connection
                    // is opening or closing.
                    if (!this.isConnected)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return this.supportedExtensions;
                }
            }
        }

        /// <summary>
        /// Gets or sets enabled extensions.
        /// </summary>
        /// <value>One or more <see cref="FtpExtensions"/> values combined together, that represent extensions enabled by application.</value>
        /// <exception cref="ObjectDisposedException">Method is called after the <see cref="Ftp"/> instance is disposed.</exception>
        public FtpExtensions EnabledExtensions
        {
            get
            {
                return enabledExtensions;
            }
            set
            {
                EnterOperation();
                enabledExtensions = value;
                LeaveOperation();
            }
        }

        /// <summary>
        /// Gets/Sets maximum download speed.
        /// </summary>
        public int MaxDownloadSpeed
        {
            get
            {
                return downloadSpeedLimit;
            }
            set
            {
                // Zero is allowed and is stored like any other limit. Only negative values are
                // rejected.
                if (value < 0)
                {
                    throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
                }
                ThrottledStream stream = null;
                lock (syncLock)
                {
                    downloadSpeedLimit = value;
                    // The new limit is also pushed to the transfer stream that is currently open,
                    // inside the lock, so it takes effect during a running transfer and not only
                    // on the next one.
                    stream = this.bufferedStream;
                    if (stream != null)
                    {
                        stream.ReadBytesPerSecond = downloadSpeedLimit;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets maximum upload speed.
        /// </summary>
        public int MaxUploadSpeed
        {
            get
            {
                return uploadSpeedLimit;
            }
            set
            {
                if (value < 0)
                {
                    throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
                }
                ThrottledStream stream = null;
                lock (syncLock)
                {
                    uploadSpeedLimit = value;
                    // The same current stream carries both limits: the upload limit goes to
                    // Int32_1 and the download limit to Int32_0. Swapping them would throttle the
                    // wrong direction.
                    stream = this.bufferedStream;
                    if (stream != null)
                    {
                        stream.WriteBytesPerSecond = uploadSpeedLimit;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets buffer length used by all transfer methods of this class.
        /// </summary>
        /// <value>Buffer length. Minimum is 2048. Maximum is 16777216.</value>
        /// <exception cref="ArgumentOutOfRangeException">Specified value is out of range of valid values.</exception>
        /// <exception cref="ObjectDisposedException">Method is called after the <see cref="Ftp"/> instance is disposed.</exception>
        public int UploadBufferLength
        {
            get
            {
                return sendBufferLength;
            }
            set
            {
                // The accepted range is 2048 to 16777216 (0x1000000) bytes. The check runs before
                // anything is stored, so an out-of-range value leaves both the buffer and the
                // length unchanged.
                if (value >= 2048 && value <= 0x1000000)
                {
                    EnterOperation();
                    // The shared buffer only ever grows. Setting a smaller length keeps the larger
                    // array and just records the smaller length, so transferBuffer.Length can be
                    // larger than sendBufferLength.
                    if (value > transferBuffer.Length)
                    {
                        transferBuffer = new byte[value];
                    }
                }
                else
                {
                    throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Argument is out of range of valid values.");
                }
                sendBufferLength = value;
                LeaveOperation();
            }
        }

        /// <summary>
        /// Gets/Sets data port range used by this instance for all data connections.
        /// </summary>
        /// <value>If <see langword="null"/> is assigned, <see cref="NetPortRange.Any"/> is assumed.</value>
        /// <exception cref="ObjectDisposedException">Method is called after the <see cref="Ftp"/> instance is disposed.</exception>
        /// <remarks>
        /// If only one port is specified in the port range, it is used for all data connections and
        /// no port cycling is going on. This may cause problems when a client is behind NAT and connected to the
        /// Internet.
        /// </remarks>
        public NetPortRange DataPortRange
        {
            get
            {
                return dataPortRange;
            }
            set
            {
                if (value == null)
                {
                    // Null is stored as NetPortRange.Any, so the getter never returns null.
                    value = NetPortRange.Any;
                }
                EnterOperation();
                dataPortRange = value;
                LeaveOperation();
            }
        }

        /// <summary>
        /// Gets/Sets the IP address to be used for establishing all data connections in this instance.
        /// Set it to <see langword="null"/> to assume the address per each connection automatically.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Method is called after the <see cref="Ftp"/> instance is disposed.</exception>
        public IPAddress DataAddress
        {
            get
            {
                return dataAddress;
            }
            set
            {
                EnterOperation();
                dataAddress = value;
                LeaveOperation();
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to encrypt data, if a secure connection is open.
        /// </summary>
        /// <value><see langword="true"/> to enable encryption on data wire for a secure connection; otherwise <see langword="false"/>.
        /// </value>
        public bool SecureTransfers
        {
            get
            {
                return dataChannelSecured;
            }
            set
            {
                dataChannelSecured = value;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the control connection is open under a secure
        /// mode.
        /// </summary>
        /// <value><see langword="true"/> if the control connection is open under a secure mode;
        /// otherwise, <see langword="false"/>.</value>
        /// <exception cref="InvalidOperationException">Not connected to the server.</exception>
        public bool IsSecured
        {
            get
            {
                lock (syncLock)
                {
                    // A null control channel counts as not connected, even if other state suggests
                    // a connection.
                    if (controlChannel == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return isSecured;
                }
            }
        }

        /// <summary>
        /// Gets underlying SSL socket layer.
        /// </summary>
        /// <value>Underlying SSL socket layer.</value>
        /// <exception cref="InvalidOperationException">Not connected to the server.</exception>
        public TlsSocket TlsSocket
        {
            get
            {
                lock (syncLock)
                {
                    if (controlChannel == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return controlChannel.SecureSocket;
                }
            }
        }

        /// <summary>
        /// Gets/Sets timeout value.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Timeout is given in milliseconds. The minimum is 1000.
        /// If a value between 1 and 999 is assigned, the timeout is set to 1000.
        /// If -1 or 0 is assigned, no timeout is used.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is less than -1.</exception>
        /// <exception cref="ObjectDisposedException">Method is called after the <see cref="Ftp"/> instance is disposed.</exception>
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                // The range is checked before normalisation, so -1 is the lowest value accepted.
                if (value < -1)
                {
                    throw ArgumentChecks.CreateArgumentOutOfRange("value", value, "Timeout is out of range of valid values.");
                }
                // 0 and -1 are both stored as -1, meaning no timeout, and 1 to 999 are raised to
                // 1000. For example, assigning 250 stores 1000, and assigning 0 stores -1.
                if (value < 1)
                {
                    value = -1;
                }
                else if (value < 1000)
                {
                    value = 1000;
                }
                EnterOperation();
                timeout = value;
                LeaveOperation();
            }
        }

        /// <summary>
        /// Gets/Sets abort timeout value.
        /// </summary>
        /// <remarks>
        /// <para>Abort timeout is given in milliseconds. The minimum is 1000. If a value less than 1000 is assigned, the timeout is set to 1000.</para>
        /// </remarks>
        /// <exception cref="ObjectDisposedException">Method is called after the <see cref="Ftp"/> instance is disposed.</exception>
        public int AbortTimeout
        {
            get
            {
                return abortTimeout;
            }
            set
            {
                // Every value below 1000 becomes 1000, including 0 and negative values. Unlike
                // Timeout, there is no way to disable the abort timeout.
                if (value < 1000)
                {
                    value = 1000;
                }
                EnterOperation();
                abortTimeout = value;
                LeaveOperation();
            }
        }

        /// <summary>
        /// <b>Obsolete.</b> Gets/Sets keep-alive interval for file transfer operations in milliseconds.
        /// </summary>
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("KeepAliveDuringTransferInterval property is deprecated. Please use Settings.KeepAliveDuringTransferInterval instead.")]
        [Browsable(false)]
        public int KeepAliveDuringTransferInterval
        {
            get
            {
                return this.activeSettings.KeepAliveDuringTransferInterval;
            }
            set
            {
                // This forwards to whichever settings object is current. After Settings is
                // replaced, it reads and writes the new object.
                this.activeSettings.KeepAliveDuringTransferInterval = value;
            }
        }



        /// <summary>
        /// Gets state of the <see cref="Ftp"/> instance.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public FtpState State
        {
            get
            {
                return state;
            }
        }

        internal bool IsReady
        {
            get
            {
                return(this.State == FtpState.Ready);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Ftp"/> instance is busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Ftp"/> instance is connected.
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                return isConnected;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="Ftp"/> instance was
        /// authenticated and is still connected.
        /// </summary>
        public override bool IsAuthenticated
        {
            get
            {
                return clientAuthenticated;
            }
        }

        /// <summary>
        /// Gets the state of the current file transfer.
        /// </summary>
        public FtpTransferState TransferState
        {
            get
            {
                return transferState;
            }
        }

        /// <summary>
        /// Gets the local endpoint.
        /// </summary>
        /// <value>A <see cref="EndPoint"/> object that contains protocol-specific address information of the local endpoint.</value>
        /// <exception cref="InvalidOperationException">Not connected to the server.</exception>
        public EndPoint LocalEndPoint
        {
            get
            {
                lock (syncLock)
                {
                    if (controlChannel == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return controlChannel.LocalEndPoint;
                }
            }
        }

        /// <summary>
        /// Gets the remote endpoint.
        /// </summary>
        /// <value>A <see cref="EndPoint"/> object that contains protocol-specific address information of the remote endpoint.</value>
        /// <exception cref="InvalidOperationException">Not connected to the server.</exception>
        public EndPoint RemoteEndPoint
        {
            get
            {
                lock (syncLock)
                {
                    if (controlChannel == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return controlChannel.RemoteEndPoint;
                }
            }
        }

        /// <summary>
        /// Gets version number for this class.
        /// </summary>
        /// <returns>This class version number.</returns>
        public static Version Version
        {
            get
            {
                return PathUtilities.GetTypeVersion(typeof(Ftp));
            }
        }

        internal int OutstandingCount
        {
            get
            {
                return queueLength;
            }
        }

        internal FtpNamingFormat NamingFormat
        {
            get
            {
                return namingFormat;
            }
        }

        #endregion
        #region Asynchronous helpers

        #region Delegate equivalents of asynchronous methods

        /// <summary>
        /// Dispatch is by enum value alone. Each args array must be built in the exact order and
        /// with the exact types cast here, or the cast throws InvalidCastException when the queued
        /// operation runs, not when it is started. For example, the offset must be boxed as a long,
        /// not an int.
        /// </summary>
        private static object InvokeAsyncOperation(object target, Enum operation, object[] args)
        {
            Ftp ftp = (Ftp)target;
            switch ((FtpOperation)operation)
            {
                case FtpOperation.GetDownloadStream2:
                    return ftp.GetDownloadStreamCore((string)args[0], (SeekOrigin)args[1], (long)args[2]);
                case FtpOperation.GetUploadStream2:
                    return ftp.GetUploadStreamCore((string)args[0], (SeekOrigin)args[1], (long)args[2]);
                case FtpOperation.Connect:
                    // The connect arguments are serverName, serverPort, tlsParameters, sslMode and
                    // upgradeType, which is the order BeginConnectCore packs them in.
                    return ftp.ConnectCore((string)args[0], (int)args[1], (TlsParameters)args[2], (SslMode)args[3], (FtpSecureUpgradeType)args[4]);
                case FtpOperation.Reconnect:
                    return ftp.DisconnectCore();
                case FtpOperation.SecureUpgrade:
                    ftp.SecureInternal((TlsParameters)args[0], (FtpSecureUpgradeType)args[1]);
                    return null;
                case FtpOperation.Login2:
                    return ftp.GetItemInfo((string)args[0], (bool)args[1]);
                case FtpOperation.Rename2:
                    ftp.CopyToAnotherServerCore((Ftp)args[0], (string)args[1], (string)args[2]);
                    return null;
                case FtpOperation.AppendFile2:
                    return ftp.UploadFileCore((string)args[0], (string)args[1], (string)args[2], (long)args[3], (long)args[4], (long)args[5], (CommandCompletion)args[6]);
                case FtpOperation.UploadStream:
                    return ftp.UploadStreamCore((string)args[0], (string)args[1], (Stream)args[2], (long)args[3], (long)args[4], (CommandCompletion)args[5]);
                case FtpOperation.DeleteFile2:
                    return ftp.GetFileSizeCore((string)args[0]);
                case FtpOperation.RemoveDirectory2:
                    return ftp.GetFtpItem((string)args[0], (bool)args[1]);
                case FtpOperation.CreateDirectory2:
                    return ftp.ExecuteCommand((string)args[0], (CommandCompletion)args[1]);
                case FtpOperation.Disconnect2:
                    ftp.ClearCommandChannelCore();
                    return null;
                case FtpOperation.MoveFile:
                    ftp.RenameCore((string)args[0], (string)args[1]);
                    return null;
                case FtpOperation.GetListing:
                    return ftp.GetRawListCore((string)args[0], (FtpListingType)args[1]);
                case FtpOperation.GetNameListing:
                    return ftp.GetListCore((string)args[0], (CommandCompletion)args[1]);
                case FtpOperation.GetObjectInfo:
                    return ftp.GetItemsCore((RemotePathFileSet)args[0]);
                case FtpOperation.AppendStream:
                    return ftp.GetFileToStream((string)args[0], (Stream)args[1], (long)args[2]);
                case FtpOperation.DownloadFileRange:
                    return ftp.GetFileToLocal((string)args[0], (string)args[1], (long)args[2], (long)args[3], (CommandCompletion)args[4]);
                case FtpOperation.DownloadMultipleFiles:
                    ftp.PutFilesCore((string)args[0], (string)args[1], (FtpMultiFileTransferOptions)args[2], (FtpActionOnExistingFiles)args[3]);
                    return null;
                case FtpOperation.CopyFileTo:
                    ftp.UploadSetCore((FileSelector)args[0], (string)args[1], (FileCopyType)args[2], (FileModeMode)args[3], (LinkFollowMode)args[4], (OverwriteMode)args[5]);
                    return null;
                case FtpOperation.UploadMultipleFiles:
                    ftp.GetFilesCore((string)args[0], (string)args[1], (FtpMultiFileTransferOptions)args[2], (FtpActionOnExistingFiles)args[3]);
                    return null;
                case FtpOperation.CopyFileFrom:
                    ftp.DownloadSetCore((FileSelector)args[0], (string)args[1], (FileCopyType)args[2], (FileModeMode)args[3], (LinkFollowMode)args[4], (OverwriteMode)args[5]);
                    return null;
                case FtpOperation.GetFileSize:
                    return ftp.CreateDirectoryCore((string)args[0]);
                case FtpOperation.RenameFile:
                    return ftp.LoginCore((string)args[0], (string)args[1], (string)args[2]);
                case FtpOperation.Noop:
                    ftp.SendReinitCommand();
                    return null;
                case FtpOperation.SetModifiedTime:
                    ftp.SetFileDateTimeCore((string)args[0], (DateTime)args[1], (bool)args[2]);
                    return null;
                case FtpOperation.FileExists2:
                    return ftp.GetFileLengthCore((string)args[0]);
                case FtpOperation.DirectoryExists2:
                    return ftp.FileExistsCore((string)args[0]);
                case FtpOperation.ChangeWorkingDirectory:
                    return ftp.DirectoryExistsCore((string)args[0]);
                case FtpOperation.GetChecksum:
                    return ftp.RequestChecksum((FtpChecksumType)args[0], (string)args[1], (int)args[2], (long)args[3], (bool)args[4]);
                case FtpOperation.ChangeDirectory2:
                    ftp.SendCommandCore((string)args[0]);
                    return null;
                case FtpOperation.GetCurrentDirectory2:
                    return ftp.ReadResponseCore();
                case FtpOperation.Abort:
                    ftp.KeepAliveCore();
                    return null;
                case FtpOperation.GetSystemType:
                    return ftp.GetSystemNameCore();
                case FtpOperation.GetRemoteFileHash:
                    return ftp.SiteCore((string)args[0]);
                case FtpOperation.SetFileAttributes:
                    ftp.DeleteFileCore((string)args[0], (CommandCompletion)args[1]);
                    return null;
                case FtpOperation.SetItemPermissions:
                    ftp.DeleteCore((RemotePathFileSet)args[0]);
                    return null;
                case FtpOperation.SetCompression:
                    ftp.ChangeDirectoryCore((string)args[0], (bool)args[1]);
                    return null;
                case FtpOperation.SetOwnership:
                    ftp.RemoveDirectoryCore((string)args[0], (CommandCompletion)args[1]);
                    return null;
                case FtpOperation.GetStatus:
                    return ftp.GetCurrentDirectoryCore();
                case FtpOperation.ExecuteSite:
                    return ftp.GetFileDateTimeCore((string)args[0], (bool)args[1]);
                case FtpOperation.CalculateFileChecksum:
                    // The checksum cases are static helpers and do not use the connection.
                    // Arguments still arrive in the same order the public checksum overloads use.
                    return ComputeFileChecksum((FtpChecksumType)args[0], (string)args[1], (int)args[2], (long)args[3]);
                case FtpOperation.CalculateStreamChecksum:
                    return ComputeStreamChecksum((FtpChecksumType)args[0], (Stream)args[1], (long)args[2]);
            }
            // This is reached for any operation value that has no case above.
            throw new InvalidOperationException("Invalid asynchronous method.");
        }

        private static Task<T> StartAsyncOperation<T, U>(Ftp ftp, FtpOperation operation, AsyncOperationDelegate<T, U> completionDelegate, object state, params object[] args)
        {
            AsyncOperationState<T, U> operationState = new AsyncOperationState<T, U>();
            operationState.server = ftp;
            operationState.operation = operation;
            operationState.converter = completionDelegate;
            // The caller's state object becomes the task's AsyncState.
            operationState.completionSource = new TaskCompletionSource<T>(state);
            // This value is computed before the operation is queued, so it reflects the client's
            // state at the moment of the call.
            operationState.observeException = ObservesFault(operationState.server, operationState.operation);
            AsyncCallback callback = new AsyncCallback(operationState.OnCompleted);
            BeginOperation(true, operationState.server, operationState.operation, callback, state, args);
            // The task only completes when the callback runs. Argument errors are thrown by the
            // public callers before this method is reached.
            return operationState.completionSource.Task;
        }

        private static Task<T> StartAsyncFunction<T>(Ftp ftp, FtpOperation operation, object state, params object[] args)
        {
            // A null completion delegate is passed, so the result type is the same as the task
            // type.
            return StartAsyncOperation<T, T>(ftp, operation, null, state, args);
        }

        #endregion

        #endregion
        #region BeginGetDownloadStream EndGetDownloadStream GetDownlaodStreamAsync

        /// <summary>
        /// Initiates the asynchronous operation of downloading a segment or a remainder of a file.
        /// </summary>
        /// <param name="remotePath">Path to a file. If only a file name and no path is specified,
        /// then the current remote directory set in the control connection is assumed.
        /// Both forward and backward slashes are supported in this parameter for delimiting directories.
        /// Do not use the escape character.</param>
        /// <param name="origin">A value of type <see cref="SeekOrigin"/> indicating the starting position of <paramref name="offset"/>.</param>
        /// <param name="offset">Data channel offset relative to <paramref name="origin"/>.</param>
        /// <param name="asyncCallback">Callback delegate that will be called to handle the completion of this asynchronous function. Can be <see langword="null"/>.</param>
        /// <param name="object"><para>Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned <see cref="IAsyncResult"/> interface.</para>
        /// <para>It can contain some user defined information, necessary to complete the call in the callback function.</para></param>
        /// <returns>An <see cref="IAsyncResult"/> that represents the asynchronous operation,
        /// which could still be pending.</returns>
        /// <exception cref="ArgumentException">An empty <paramref name="remotePath"/> is specified.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Value of <paramref name="origin"/> parameter is out of range of valid <see cref="SeekOrigin"/> values.</exception>
        /// <seealso cref="EndGetDownloadStream"/>
        internal IAsyncResult BeginGetDownloadStream(string remotePath, SeekOrigin origin, long offset, AsyncCallback asyncCallback, object @object)
        {
            // Arguments are checked before the operation is queued, so these errors are thrown
            // synchronously to the caller rather than at End time.
            ValidateRemotePath(remotePath);
            ValidateSeekArguments(origin, offset);
            return BeginOperation(false, this, FtpOperation.GetDownloadStream2, asyncCallback, @object, new object[] { remotePath, origin, offset });
        }

        /// <summary>
        /// Ends a pending asynchronous operation of downloading a file started with a call to <see cref="BeginGetDownloadStream"/> method.
        /// </summary>
        /// <param name="asyncResult">An <see cref="IAsyncResult"/> that represents the asynchronous operation,
        /// which was created by a call to <see cref="BeginGetDownloadStream"/> method.</param>
        /// <returns>Stream.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="asyncResult"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="asyncResult"/> parameter
        /// was not returned by a call to the <see cref="BeginGetDownloadStream"/> method.</exception>
        /// <exception cref="IOException">There is an error obtaining a pipe, or no data connection is available, or specified offset is out of bounds.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">Network error.</exception>
        /// <exception cref="FtpException">FTP-related error.</exception>
        /// <seealso cref="BeginGetDownloadStream"/>
        internal Stream EndGetDownloadStream(IAsyncResult asyncResult)
        {
            
            return (Stream)EndOperation(asyncResult, this, "GetDownloadStream", new Enum[] { FtpOperation.GetDownloadStream2 });
        }


        /// <summary>
        /// A Task-based asynchronous operation to get a download stream for downloading a segment or a remainder of a file.
        /// </summary>
        /// <param name="remotePath">Path to a file. If only a file name and no path is specified,
        /// then the current remote directory set in the control connection is assumed.
        /// Both forward and backward slashes are supported in this parameter for delimiting directories.
        /// Do not use the escape character.</param>
        /// <param name="origin">A value of type <see cref="SeekOrigin"/> indicating the starting position of <paramref name="offset"/>.</param>
        /// <param name="offset">Data channel offset relative to <paramref name="origin"/>.</param>
        /// <param name="state">Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned Task interface.
        /// It can contain some user defined information, necessary to complete the call in the callback function.
        /// </param>
        /// <returns>A task that represents the asynchronous operation.
        /// The <see cref="Task{Stream}.Result"/> property returns a <see cref="Stream"/>.
        /// </returns>
        /// <exception cref="ArgumentException">An empty <paramref name="remotePath"/> is specified.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Value of <paramref name="origin"/> parameter is out of range of valid <see cref="SeekOrigin"/> values.</exception>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state = null)
        {
            // Validation happens here, not in the queued work, so a bad path or origin throws at
            // once instead of producing a faulted task.
            ValidateRemotePath(remotePath);
            ValidateSeekArguments(origin, offset);
            return StartAsyncFunction<Stream>(this, FtpOperation.GetDownloadStream2, state, new object[] { remotePath, origin, offset });
        }
        #endregion
        #region BeginGetUploadStream EndGetUploadStream GetUploadStreamAsync

        /// <summary>
        /// Initiates the asynchronous operation of uploading a segment or a remainder of a file.
        /// </summary>
        /// <param name="remotePath">Path to a file. If only a file name and no path is specified,
        /// then the current remote directory set in the control connection is assumed.
        /// Both forward and backward slashes are supported in this parameter for delimiting directories.
        /// Do not use the escape character.</param>
        /// <param name="origin">A value of type <see cref="SeekOrigin"/> indicating the starting position of <paramref name="offset"/>.</param>
        /// <param name="offset">Data channel offset relative to <paramref name="origin"/>.</param>
        /// <param name="asyncCallback">Callback delegate that will be called to handle the completion of this asynchronous function. Can be <see langword="null"/>.</param>
        /// <param name="object">Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned <see cref="IAsyncResult"/> interface.
        /// It can contain some user defined information, necessary to complete the call in the callback function.
        /// </param>
        /// <returns>An <see cref="IAsyncResult"/> that represents the asynchronous operation, which could still be pending.</returns>
        /// <exception cref="ArgumentException">An empty <paramref name="remotePath"/> is specified.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Value of <paramref name="origin"/> parameter is out of range of valid <see cref="SeekOrigin"/> values.</exception>
        /// <seealso cref="EndGetUploadStream"/>
        internal IAsyncResult BeginGetUploadStream(string remotePath, SeekOrigin origin, long offset, AsyncCallback asyncCallback, object @object)
        {
            ValidateRemotePath(remotePath);
            ValidateSeekArguments(origin, offset);
            return BeginOperation(false, this, FtpOperation.GetUploadStream2, asyncCallback, @object, new object[] { remotePath, origin, offset });
        }

        /// <summary>
        /// Ends a pending asynchronous operation of uploading a file started with a call to <see cref="BeginGetUploadStream"/> method.
        /// </summary>
        /// <param name="asyncResult">An <see cref="IAsyncResult"/> that represents the asynchronous operation,
        /// which was created by a call to <see cref="BeginGetUploadStream"/> method.</param>
        /// <returns>Stream.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="asyncResult"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="asyncResult"/> parameter
        /// was not returned by a call to the <see cref="BeginGetUploadStream"/> method.</exception>
        /// <exception cref="IOException">There is an error obtaining a pipe, or no data connection is available, or specified offset is out of bounds.</exception>
        /// <exception cref="System.Net.Sockets.SocketException">Network error.</exception>
        /// <exception cref="FtpException">FTP-related error.</exception>
        /// <seealso cref="BeginGetUploadStream"/>
        internal Stream EndGetUploadStream(IAsyncResult asyncResult)
        {
            return (Stream)EndOperation(asyncResult, this, "GetUploadStream", new Enum[] { FtpOperation.GetUploadStream2 });
        }

        /// <summary>
        /// A Task-based asynchronous operation to get an upload stream for uploading a segment or a remainder of a file.
        /// </summary>
        /// <param name="remotePath">Path to a file. If only a file name and no path is specified,
        /// then the current remote directory set in the control connection is assumed.
        /// Both forward and backward slashes are supported in this parameter for delimiting directories.
        /// Do not use the escape character.</param>
        /// <param name="origin">A value of type <see cref="SeekOrigin"/> indicating the starting position of <paramref name="offset"/>.</param>
        /// <param name="offset">Data channel offset relative to <paramref name="origin"/>.</param>
        /// <param name="state">Optional user-supplied object which can be tested later via the 
        /// <b>AsyncState</b> property of the returned Task interface.
        /// It can contain some user defined information,
        /// necessary to complete the call in the callback function.
        /// </param>
        /// <returns>A task that represents the asynchronous operation.
        /// The <see cref="Task{Stream}.Result"/> property returns a <see cref="Stream"/>.
        /// </returns>
        /// <exception cref="ArgumentException">An empty <paramref name="remotePath"/> is specified.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Value of <paramref name="origin"/> parameter is out of range of valid <see cref="SeekOrigin"/> values.</exception>
        public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state = null)
        {
            ValidateRemotePath(remotePath);
            ValidateSeekArguments(origin, offset);
            return StartAsyncFunction<Stream>(this, FtpOperation.GetUploadStream2, state, new object[] { remotePath, origin, offset });
        }
        #endregion
        #region BeginConnect EndConnect ConnectAsync
        /// <summary>
        /// Initiates a non-blocking connection to the server.
        /// </summary>
        /// <param name="serverName">Hostname or address of the server. ftp:// scheme name and port number, if present in the hostname string are parsed out and used.</param>
        /// <param name="asyncCallback">Callback delegate that will be called to handle the completion of this asynchronous function. Can be <see langword="null"/>.</param>
        /// <param name="object"><para>Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned IAsyncResult interface.</para>
        /// <para>It can contain some user defined information, necessary to complete the call in the callback function.</para></param>
        /// <returns><see cref="IAsyncResult"/> that represents the asynchronous operation, which could still be pending.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">An empty <paramref name="serverName"/> is specified.
        /// <para>-or-</para>
        /// Specified <paramref name="serverName"/> is not a valid hostname or IP address.</exception>
        internal IAsyncResult BeginConnect(string serverName, AsyncCallback asyncCallback, object @object)
        {
            return BeginConnectCore(serverName, DefaultPort, null, SslMode.None, activeSettings.SslUpgradeType, asyncCallback, @object);
        }

        /// <summary>
        /// Initiates a non-blocking connection to the server.
        /// </summary>
        /// <param name="serverName">Hostname or address of the server. ftp:// scheme name and port number, if present in the hostname string are parsed out and used.</param>
        /// <param name="state">Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned
        /// Task interface. It can contain some user defined information, necessary to complete the call in the callback function.</param>
        /// <returns>A task that represents the asynchronous operation.
        /// The <see cref="Task{String}.Result"/> property returns a <see cref="String"/> containing
        /// the message sent with the '220' status code by the server.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">An empty <paramref name="serverName"/> is specified.
        /// <para>-or-</para>
        /// Specified <paramref name="serverName"/> is not a valid hostname or IP address.</exception>
        public Task<string> ConnectAsync(string serverName, object state = null)
        {
            return ConnectWithSslAsync(serverName, DefaultPort, null, SslMode.None, activeSettings.SslUpgradeType, state);
        }

        /// <summary>
        /// Initiates a non-blocking connection to the server.
        /// </summary>
        /// <param name="serverName">Hostname or address of the server. ftp:// scheme name and port number, if present in the hostname string are parsed out and used.</param>
        /// <param name="serverPort">Port number. If the port number is present in the <paramref name="serverName"/> parameter, then the specified port number takes precedence over the value of this parameter.</param>
        /// <param name="asyncCallback">Callback delegate that will be called to handle the completion of this asynchronous function. Can be <see langword="null"/>.</param>
        /// <param name="object"><para>Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned IAsyncResult interface.</para>
        /// <para>It can contain some user defined information, necessary to complete the call in the callback function.</para></param>
        /// <returns><see cref="IAsyncResult"/> that represents the asynchronous operation, which could still be pending.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">An empty <paramref name="serverName"/> is specified.
        /// <para>-or-</para>
        /// Specified <paramref name="serverName"/> is not a valid hostname or IP address.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is out of range of valid port numbers.</exception>
        internal IAsyncResult BeginConnectWithPort(string serverName, int serverPort, AsyncCallback asyncCallback, object @object)
        {
            return BeginConnectCore(serverName, serverPort, null, SslMode.None, activeSettings.SslUpgradeType, asyncCallback, @object);
        }

        /// <summary>
        /// Initiates a non-blocking connection to the server.
        /// </summary>
        /// <param name="serverName">Hostname or address of the server. ftp:// scheme name and port number, if present in the hostname string are parsed out and used.</param>
        /// <param name="serverPort">Port number. If the port number is present in the <paramref name="serverName"/> parameter, then the specified port number takes precedence over the value of this parameter.</param>
        /// <param name="state">Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned
        /// Task interface. It can contain some user defined information, necessary to complete the call in the callback function.</param>
        /// <returns>A task that represents the asynchronous operation.
        /// The <see cref="Task{String}.Result"/> property returns a <see cref="String"/> containing
        /// the message sent with the '220' status code by the server.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">An empty <paramref name="serverName"/> is specified.
        /// <para>-or-</para>
        /// Specified <paramref name="serverName"/> is not a valid hostname or IP address.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is out of range of valid port numbers.</exception>
        public Task<string> ConnectAsync(string serverName, int serverPort, object state = null)
        {
            return ConnectWithSslAsync(serverName, serverPort, null, SslMode.None, activeSettings.SslUpgradeType, state);
        }

        /// <summary>
        /// Initiates a non-blocking connection to the server.
        /// </summary>
        /// <param name="serverName">Hostname or address of the server. ftp:// scheme name and port number, if present in the hostname string are parsed out and used.</param>
        /// <param name="serverPort">Port number. If the port number is present in the <paramref name="serverName"/> parameter, then the specified port number takes precedence over the value of this parameter.</param>
        /// <param name="sslMode"><see cref="SslMode"/> value that specifies mode of establishment of a secure FTP connection.</param>
        /// <param name="asyncCallback">Callback delegate that will be called to handle the completion of this asynchronous function. Can be <see langword="null"/>.</param>
        /// <param name="object"><para>Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned IAsyncResult interface.</para>
        /// <para>It can contain some user defined information, necessary to complete the call in the callback function.</para></param>
        /// <returns><see cref="IAsyncResult"/> that represents the asynchronous operation, which could still be pending.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">An empty <paramref name="serverName"/> is specified.
        /// <para>-or-</para>
        /// Specified <paramref name="serverName"/> is not a valid hostname or IP address.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is out of range of valid port numbers.</exception>
        internal IAsyncResult BeginConnectWithSslMode(string serverName, int serverPort, SslMode sslMode, AsyncCallback asyncCallback, object @object)
        {
            return BeginConnectCore(serverName, serverPort, null, sslMode, activeSettings.SslUpgradeType, asyncCallback, @object);
        }


        /// <summary>
        /// Initiates a non-blocking connection to the server.
        /// </summary>
        /// <param name="serverName">Hostname or address of the server. ftp:// scheme name and port number, if present in the hostname string are parsed out and used.</param>
        /// <param name="serverPort">Port number. If the port number is present in the <paramref name="serverName"/> parameter, then the specified port number takes precedence over the value of this parameter.</param>
        /// <param name="security"><see cref="SslMode"/> value that specifies mode of establishment of a secure FTP connection.</param>
        /// <param name="state">Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned
        /// Task interface. It can contain some user defined information, necessary to complete the call in the callback function.</param>
        /// <returns>A task that represents the asynchronous operation.
        /// The <see cref="Task{String}.Result"/> property returns a <see cref="String"/> containing
        /// the message sent with the '220' status code by the server.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">An empty <paramref name="serverName"/> is specified.
        /// <para>-or-</para>
        /// Specified <paramref name="serverName"/> is not a valid hostname or IP address.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is out of range of valid port numbers.</exception>
        public Task<string> ConnectAsync(string serverName, int serverPort, SslMode security, object state = null)
        {
            return ConnectWithSslAsync(serverName, serverPort, null, security, activeSettings.SslUpgradeType, state);
        }

        /// <summary>
        /// Initiates a non-blocking connection to the server.
        /// </summary>
        /// <param name="serverName">Hostname or address of the server. ftp:// scheme name and port number, if present in the hostname string are parsed out and used.</param>
        /// <param name="sslMode"><see cref="SslMode"/> value that specifies mode of establishment of a secure FTP connection.</param>
        /// <param name="asyncCallback">Callback delegate that will be called to handle the completion of this asynchronous function. Can be <see langword="null"/>.</param>
        /// <param name="object"><para>Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned IAsyncResult interface.</para>
        /// <para>It can contain some user defined information, necessary to complete the call in the callback function.</para></param>
        /// <returns><see cref="IAsyncResult"/> that represents the asynchronous operation, which could still be pending.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">An empty <paramref name="serverName"/> is specified.
        /// <para>-or-</para>
        /// Specified <paramref name="serverName"/> is not a valid hostname or IP address.</exception>
        internal IAsyncResult BeginConnectWithSslModeOnly(string serverName, SslMode sslMode, AsyncCallback asyncCallback, object @object)
        {
            // Port 0 means "pick the default for the SSL mode", which BeginConnectCore resolves.
            return BeginConnectCore(serverName, 0, null, sslMode, activeSettings.SslUpgradeType, asyncCallback, @object);
        }

        /// <summary>
        /// Initiates a non-blocking connection to the server.
        /// </summary>
        /// <param name="serverName">Hostname or address of the server. ftp:// scheme name and port number, if present in the hostname string are parsed out and used.</param>
        /// <param name="security"><see cref="SslMode"/> value that specifies mode of establishment of a secure FTP connection.</param>
        /// <param name="state">Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned
        /// Task interface. It can contain some user defined information, necessary to complete the call in the callback function.</param>
        /// <returns>A task that represents the asynchronous operation.
        /// The <see cref="Task{String}.Result"/> property returns a <see cref="String"/> containing
        /// the message sent with the '220' status code by the server.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="serverName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">An empty <paramref name="serverName"/> is specified.
        /// <para>-or-</para>
        /// Specified <paramref name="serverName"/> is not a valid hostname or IP address.</exception>
        public Task<string> ConnectAsync(string serverName, SslMode security, object state = null)
        {
            return ConnectWithSslAsync(serverName, 0, null, security, activeSettings.SslUpgradeType, state);
        }

        /// <summary>
        /// <b>Obsolete.</b> Initiates a non-blocking connection to the server.
        /// </summary>
        /// <param name="serverName">Hostname or address of the server. ftp:// scheme name and port number, if present in the hostname string are parsed out and used.</param>
        /// <param name="serverPort">Port number. If the port number is present in the <paramref name="serverName"/> parameter, then the specified port number takes precedence over the value of this parameter.</param>
        /// <param name="tlsParameters">An instance of <see cref="TlsParameters"/> value that represents TLS parameters.</param>
        /// <param name="ftpSecurity"><see cref="FtpSecurity"/> value that specifies mode of establishment of a secure FTP connection.</param>
        /// <param name="asyncCallback">Callback delegate that will be called to handle the completion of this asynchronous function. Can be <see langword="null"/>.</param>
        /// <param name="object"><para>Optional user-supplied object which can be tested later via the <b>AsyncState</b> property of the returned IAsyncResult interface.</para>
        /// <para>It can contain some user defined information, necessary to complete the call in the callback function.</para></param>
        /// <returns><see cref="IAsyncResult"/> that represents the asynchronous operation, which could still be pending.</returns>
        [EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings object instead.")]
        [Browsable(false)]
        internal IAsyncResult BeginConnectLegacy(string serverName, int serverPort, TlsParameters tlsParameters, FtpSecurity ftpSecurity, AsyncCallback asyncCallback, object @object)
        {
            FtpSecureUpgradeType upgradeMode;
            // The legacy tunnel option is turned into explicit security plus a tunnel upgrade
            // type. Every other legacy value uses the Any upgrade type.
            if (ftpSecurity == FtpSecurity.TumbleweedTunnel)
            {
                ftpSecurity = FtpSecurity.Explicit;
                upgradeMode = FtpSecureUpgradeType.TumbleweedTunnel;
            }
            else
            {
                upgradeMode = FtpSecureUpgradeType.Any;
            }
            return BeginConnectCore(serverName, serverPort, tlsParameters, (SslMode)ftpSecurity, upgradeMode, asyncCallback, @object);
        }

        /// <summary>
        /// Ends a pending asynchronous connection attempt.
        /// </summary>
        /// <param name="asyncResult">An <see cref="IAsyncResult"/> that represents an asynchronous connection attempt, which was started with one of the
        /// BeginConnect methods and is still pending.</param>
        /// <returns><see cref="String"/> containing the message sent with the '220' status code by the server.</returns>
        /// <exception cref="FtpException">SSL (TLS) error or another FTP-related error.</exception>
        internal String EndConnect(IAsyncResult asyncResult)
        {
            return EndConnect(asyncResult, "Connect");
        }

        internal IAsyncResult BeginConnectCore(string serverName, int serverPort, TlsParameters tlsParameters, SslMode sslMode, FtpSecureUpgradeType upgradeType, AsyncCallback asyncCallback, object state)
        {
            // Initiates a non-blocking connection to the given host.
            // Returns: A System.IAsyncResult that references the asynchronous connection.

            if (serverName == null)
            {
                throw new ArgumentNullException("serverName", "Hostname cannot be null.");
            }
            // The name is trimmed before the empty check, so a name made only of spaces is
            // rejected as empty.
            serverName = serverName.Trim();
            if (serverName.Length == 0)
            {
                throw new ArgumentException("Hostname cannot be empty.", "serverName");
            }
            // Port 0 selects DefaultImplicitSslPort for implicit SSL and DefaultPort for every
            // other mode. This happens before the URI port is compared, so the comparison sees the
            // resolved port.
            if (serverPort == 0)
            {
                if (sslMode != SslMode.Implicit)
                {
                    serverPort = DefaultPort;
                }
                else
                {
                    serverPort = DefaultImplicitSslPort;
                }
            }
            if (serverName.StartsWith("ftp://", StringComparison.Ordinal))
            {
                Uri uri;
                try
                {
                    // If the URI cannot be parsed, the exception is swallowed and the full string,
                    // still including the scheme, goes to host validation, which then rejects it
                    // as invalid.
                    uri = new Uri(serverName);
                }
                catch
                {
                    uri = null;
                }
                if (uri != null)
                {
                    if (uri.Port != DefaultPort && uri.Port != serverPort)
                    {
                        if (serverPort != DefaultPort)
                        {
                            throw new InvalidOperationException("Two different server ports specified.");
                        }
                        serverPort = uri.Port;
                    }
                    // Only the host part of the URI is kept, so any path or user information in it
                    // is dropped.
                    serverName = uri.Host;
                }
            }
            if (!ProxySocket.IsValidHost(serverName))
            {
                throw new ArgumentException("Hostname is invalid.", "serverName");
            }
            // The range check comes after URI parsing, so it covers both the caller's port and a
            // port taken from the URI.
            if (serverPort < 1 || serverPort > 0xffff)
            {
                throw ArgumentChecks.CreateArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");
            }
            string text;
            try
            {
                // This check runs on every connect attempt, before anything is queued. A failure
                // is logged and surfaced as an FtpException, whether the check returns false or
                // throws a LicensingException.
                if (!LicenseKeyInitializer.TrySetLicenseKey())
                {
                    text = ArgumentChecks.GetNotLicensedMessage("FTP/SSL");
                    WriteLog(LogLevel.Info, "Info", text, new object[] { });
                    throw new FtpException(text);
                }
            }
            catch (LicensingException licensingException)
            {
                WriteLog(LogLevel.Info, "Info", licensingException.Message, new object[] { });
                throw new FtpException(licensingException.Message, licensingException);
            }
            // Connect arguments are queued in the order that InvokeAsyncOperation casts them:
            // name, port, TLS parameters, SSL mode, then upgrade type.
            return BeginOperation(false, this, FtpOperation.Connect, asyncCallback, state, new object[] { serverName, serverPort, tlsParameters, sslMode, upgradeType });
        }
        #endregion
    }
}
