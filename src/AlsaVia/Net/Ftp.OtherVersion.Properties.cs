using AlsaVia.FileSystem;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlsaVia.Connection;
using AlsaVia.Diagnostics;
using AlsaVia.IO;

namespace AlsaVia.Net
{
    /// <summary>
    ///     Encapsulates the FTP protocol.
    /// </summary>
    public partial class Ftp : ClientConnector, IFileTransferClient, ISecureConnector, IDisposable
    {
        /// <summary>
        ///     Calculates the checksum of a stream using one of the available checksum algorithms.
        /// </summary>
        /// <param name="type">
        ///     The type of checksum to calculate.
        /// </param>
        /// <param name="sourceStream">
        ///     The stream to calculate its checksum. This must be at its very start.
        /// </param>
        /// <returns>
        ///     The checksum as a hexadecimal string.
        /// </returns>
        [NotNull]
        public static string CalculateLocalChecksum(FtpChecksumType type, Stream sourceStream)
        {
            // Check the stream position. 
            CheckStreamChecksumPosition(sourceStream, 0L);

            // Passing -1 as the length asks for the whole stream from the current position. The
            // check above has already required that position to be zero.
            return CalculateChecksum(type, sourceStream, -1L);
        }

        /// <summary>
        ///     Calculates the checksum of a stream using one of the available checksum algorithms.
        /// </summary>
        /// <param name="type">
        ///     The type of checksum to calculate.
        /// </param>
        /// <param name="sourceStream">
        ///     The stream to calculate its checksum. This must be at the start of the data to calculate.
        /// </param>
        /// <param name="length">
        ///     The number of bytes to read from the stream.
        /// </param>
        /// <returns>
        ///     The checksum as a hexadecimal string.
        /// </returns>
        [NotNull]
        public static string CalculateLocalChecksum(FtpChecksumType type, Stream sourceStream, long length)
        {
            // Check the stream position.
            CheckStreamChecksumPosition(sourceStream, length);

            // The length is forwarded as given. The position check above receives the same length,
            // so both calls must agree on what the length means.
            return CalculateChecksum(type, sourceStream, length);
        }

        #region Settings

        /// <summary>
        ///     Gets or sets the Proxy to be used when connecting with the server.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        ///     The value is null.
        /// </exception>
        public FtpProxy Proxy
        {
            // While a socket factory is set, the getter returns null even if a proxy was stored
            // earlier. The factory and the proxy are never reported as active together.
            get
            {
                var factory = ___ddG8C;

                // A non-null factory takes precedence, so callers reading Proxy see null until a
                // proxy is set again.
                if (factory != null)
                {
                    return null;
                }

                return ___ddH8C;
            }
            set
            {
                // Null is rejected here. SetSocketFactory(null), not this setter, is how the
                // factory is reset.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value), "Cannot set null proxy.");
                }

                CheckNotDisposed();

                // The proxy is stored first and then the factory is cleared. After this setter,
                // only the proxy governs how the socket connects.
                ___ddH8C = value;
                ___ddG8C = null;

                // This runs after both fields change, so the connection-data check sees the final
                // proxy/factory pair rather than a half-updated one.
                CheckConnectionDataChanged();
            }
        }

        /// <summary>
        ///     Sets a socket factory to be used by the socket instance when connecting with the server.
        /// </summary>
        /// <param name="factory">
        ///     A socket factory instance to use, or <see langword="null"/> to reset to using the default.
        /// </param>
        public void SetSocketFactory(ISocketFactory factory)
        {
            // Setting the factory is refused once the instance is disposed, the same rule every
            // connection setting follows.
            CheckNotDisposed();

            // Null is accepted here and restores the default socket creation. A non-null factory
            // makes the Proxy getter return null.
            ___ddG8C = factory;
            CheckConnectionDataChanged();
        }

        /// <summary>
        ///     Gets the Proxy currently used.
        /// </summary>
        internal FtpProxy CurrentProxy
        {
            get
            {
                // This reads a different field from the one the Proxy setter writes. The value
                // here can therefore differ from the configured Proxy.
                return ___ddG9C;
            }
        }

        /// <summary>
        /// When the UTF-8 flag is set, it overrides the configured Encoding. The Encoding property
        /// itself still returns the configured value, so the two can differ.
        /// </summary>
        internal Encoding GetEffectiveEncoding()
        {
            if (___ddB9C)
            {
                return Encoding.UTF8;
            }

            return ___ddO7;
        }

        /// <summary>
        ///     Gets or sets the encoding to use to communicate with server.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        ///     When a null value is set.
        /// </exception>
        public Encoding Encoding
        {
            get
            {
                return ___ddO7;
            }
            set
            {
                // Null is rejected, so GetEffectiveEncoding never has to handle a missing
                // encoding.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Unlike most settings, this one skips the disposed check and does not call
                // CheckConnectionDataChanged.
                ___ddO7 = value;
            }
        }


        /// <summary>
        ///     Gets or sets the file transfer type to be used between the two hosts.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     When a value out of range of valid values is set.
        /// </exception>
        public FtpTransferType TransferType
        {
            get
            {
                return ___ddY7C;
            }
            set
            {
                // Only Binary and Ascii pass. Any other value, including an undefined numeric cast
                // of the enum, throws before any state is touched.
                switch (value)
                {
                    case FtpTransferType.Binary:
                    case FtpTransferType.Ascii:
                        break;
                    default:
                        // Not a valid value.
                        throw new ArgumentOutOfRangeException(nameof(value), value, "Argument is out of range of valid values.");
                }

                // The disposed check comes after range validation, so an invalid value reports
                // ArgumentOutOfRange even on a disposed instance.
                CheckNotDisposed();

                ___ddY7C = value;

                CheckConnectionDataChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the transfer type to be used with FTP.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     When a value out of range of valid values is specified.
        /// </exception>
        TransferType IFileTransferClient.TransferType
        {
            get
            {
                // Every value other than Ascii maps to Binary. Because the setter accepts only the
                // two values, this mapping is total in practice.
                switch (TransferType)
                {
                    case FtpTransferType.Ascii:
                        return AlsaVia.Net.TransferType.Ascii;
                    default:
                        return AlsaVia.Net.TransferType.Binary;
                }
            }
            set
            {
                // This maps the interface enum onto the FTP enum through the public setter, so the
                // range and disposed checks there also apply to interface callers.
                switch (value)
                {
                    case AlsaVia.Net.TransferType.Ascii:
                        TransferType = FtpTransferType.Ascii;
                        return;
                    case AlsaVia.Net.TransferType.Binary:
                        TransferType = FtpTransferType.Binary;
                        return;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, "Argument is out of range of valid values.");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the transfer mode used to send the data over the network.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     When a value out of range of valid values is set.
        /// </exception>
        public FtpTransferMode TransferMode
        {
            get
            {
                return ___ddZ7C;
            }
            set
            {
                // Block, Stream and Zlib are the only accepted modes. Anything else throws before
                // any state is touched.
                switch (value)
                {
                    case FtpTransferMode.Block:
                    case FtpTransferMode.Stream:
                    case FtpTransferMode.Zlib:
                        break;
                    default:
                        // Not a valid value.
                        throw new ArgumentOutOfRangeException(nameof(value), value, "Argument is out of range of valid values.");
                }

                CheckNotDisposed();

                ___ddZ7C = value;

                CheckConnectionDataChanged();
            }
        }

        /// <summary>
        ///     Gets or sets whether to use the passive mode of data transfers.
        /// </summary>
        public bool Passive
        {
            get
            {
                return ___ddK8C;
            }
            set
            {
                // No disposed check and no connection-data notification happen here, so the change
                // is only stored.
                ___ddK8C = value;
            }
        }

        /// <summary>
        ///     Legacy low-level wrapper for settings exposure.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FtpOptions Options
        {
            get
            {
                // A new legacy options object is produced on every read; this getter does not
                // return a stored reference.
                return ___ddD8C.GetLegacyOptions();
            }
            set
            {
                // Once Settings has been replaced at least once, SettingsVersion exceeds 1 and the
                // legacy setter is refused. This keeps the two APIs from overwriting each other.
                if (___ddD8C.SettingsVersion > 1)
                {
                    throw new InvalidOperationException("Invalid call of old API. Use the Settings properties instead.");
                }

                ___ddD8C.ApplyLegacyOptions(value);
            }
        }

        /// <summary>
        ///     Gets or sets the settings to be used when connecting with the server.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        ///     When a null settings instance is set.
        /// </exception>
        public FtpSettings Settings
        {
            get
            {
                return ___ddD8C;
            }
            set
            {
                // The cast to object forces a reference comparison, so an overloaded == operator
                // on FtpSettings cannot affect the null check.
                if ((object)value == null)
                {
                    throw new ArgumentNullException(nameof(value), "Value cannot be null.");
                }

                // The version is raised on the newly assigned instance, not the old one. Assigning
                // the same instance twice therefore raises it twice. A raised version is what
                // blocks the legacy Options setter.
                ___ddD8C = value;
                ___ddD8C.SettingsVersion++;
            }
        }

        /// <summary>
        /// The same settings instance serves the TLS interface, so changes made through either view
        /// affect both.
        /// </summary>
        SslSettings ISecureConnector.Settings
        {
            get
            {
                return Settings;
            }
        }

        IFileTransferClientSettings IFileTransferClient.Settings
        {
            get
            {
                return Settings;
            }
        }

        /// <summary>
        ///     Gets the extensions supported by the server.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        ///     The instance is not connected to the server.
        /// </exception>
        public FtpExtensions SupportedExtensions
        {
            get
            {
                // The lock is taken so the connected flag and the extension set are read together,
                // consistent with the state other threads write under the same lock.
                lock (___ddSV)
                {
                    // Reading while disconnected throws instead of returning a stale or empty
                    // extension set.
                    if (!___ddZ8C)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }

                    return ___ddD9C;
                }
            }
        }

        /// <summary>
        ///     Gets/sets the extension bits to be enabled.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         Use the <see cref="SupportedExtensions"/> property to check what extensions the server supports.
        ///     </para>
        /// </remarks>
        public FtpExtensions EnabledExtensions
        {
            get
            {
                return ___ddJ8C;
            }
            set
            {
                // Enabled extensions are a request only. Nothing here checks them against what the
                // server supports.
                CheckNotDisposed();

                ___ddJ8C = value;

                CheckConnectionDataChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the maximum download transfer speed for this connector instance.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The value is less than zero.
        /// </exception>
        /// <remarks>
        ///     <para>
        ///         When set this property is taken into account immediately, including when a transfer
        ///         is in progress.
        ///     </para>
        /// </remarks>
        /// <threadsafety instance="true"/>
        public int MaxDownloadSpeed
        {
            get
            {
                return ___ddQ8C;
            }
            set
            {
                // Zero is accepted.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Argument is out of range of valid values.");
                }

                // The field and the live data stream are updated under one lock, so a transfer
                // starting concurrently cannot miss the new limit.
                lock (___ddSV)
                {
                    ___ddQ8C = value;
                    // The current data stream is copied into a local so that the null check and
                    // the assignment use the same reference.
                    var dataTransferStream = ___ddS8C;

                    if (dataTransferStream != null)
                    {
                        // This pushes the new limit into a transfer that is already running, which
                        // is why the remarks say the change takes effect immediately.
                        dataTransferStream.MaxDownloadSpeed = ___ddQ8C;
                    }
                }
            }
        }

        /// <summary>
        ///     Gets or sets the maximum upload transfer speed.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The value is less than zero.
        /// </exception>
        /// <remarks>
        ///     <para>
        ///         When set this property is taken into account immediately, including when a transfer
        ///         is in progress.
        ///     </para>
        /// </remarks>
        /// <threadsafety instance="true"/>
        public int MaxUploadSpeed
        {
            get
            {
                return ___ddP8C;
            }
            set
            {
                // Zero is accepted.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Argument is out of range of valid values.");
                }

                // This is the same lock and the same ordering as the download limit, so an ongoing
                // upload picks up the change.
                lock (___ddSV)
                {
                    ___ddP8C = value;
                    var dataTransferStream = ___ddS8C;

                    if (dataTransferStream != null)
                    {
                        // Only the upload limit on the stream is touched. The download limit keeps
                        // its own value.
                        dataTransferStream.MaxUploadSpeed = ___ddP8C;
                    }
                }
            }
        }

        /// <summary>
        ///     Gets or sets the length of the buffer to use when uploading data to the server.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The specified value is out of range of valid values.
        /// </exception>
        public int UploadBufferLength
        {
            get
            {
                return ___ddM8C;
            }
            set
            {
                // The accepted range is 2048 to 16777216 bytes inclusive, meaning 2 KiB up to 16
                // MiB.
                if (value < 2048 || value > 16777216)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Argument is out of range of valid values.");
                }

                CheckNotDisposed();

                // The buffer only ever grows. For example, setting 65536 and then 4096 keeps the
                // 65536-byte array and records 4096 as the length in use.
                if (value > ___ddO8C.Length)
                {
                    // The array is replaced before the length is stored, so the recorded length
                    // never exceeds the array size.
                    ___ddO8C = new byte[value];
                }

                ___ddM8C = value;

                CheckConnectionDataChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the range of ports to use when creating a listening socket to initiate data transfers on.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         Setting <see langword="null"/> sets the <see cref="PortRange.Any"/> object.
        ///     </para>
        /// </remarks>
        public PortRange DataPortRange
        {
            get
            {
                return ___ddL8C;
            }
            set
            {
                // The cast to object forces a reference comparison, so a user-defined == operator
                // on PortRange cannot change the null test.
                if ((object)value == null)
                {
                    // Null is normalised to PortRange.Any, so readers of the property never see
                    // null.
                    value = PortRange.Any;
                }

                CheckNotDisposed();

                ___ddL8C = value;

                CheckConnectionDataChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the address to use to listen for transfers initiated by the server.
        /// </summary>
        public IPAddress DataAddress
        {
            get
            {
                return ___ddN8C;
            }
            set
            {
                // Null is stored as given. Unlike DataPortRange, this value has no substitute.
                CheckNotDisposed();

                ___ddN8C = value;

                CheckConnectionDataChanged();
            }
        }

        /// <summary>
        ///     Gets or sets whether data transfers will be secure by the use of the SSL protocol.
        /// </summary>
        public bool SecureTransfers
        {
            get
            {
                return ___ddR8C;
            }
            set
            {
                // No disposed check and no connection-data notification happen here, so the flag
                // is only stored.
                ___ddR8C = value;
            }
        }

        /// <summary>
        ///     Gets whether the control socket is currently secured.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        ///     The class is not connected to a server.
        /// </exception>
        public bool IsSecured
        {
            get
            {
                lock (___ddSV)
                {
                    // A missing control connection object means "not connected" for this property.
                    // SupportedExtensions uses the separate connected flag instead.
                    if (___ddB8C == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }

                    // The flag is read under the same lock that guards the control connection, so
                    // it matches the connection object just checked.
                    return ___ddU9C;
                }
            }
        }

        /// <summary>
        ///     Gets a reference to the current TLS socket.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        ///     The class is not connected to a server.
        /// </exception>
        public TlsSocket TlsSocket
        {
            get
            {
                lock (___ddSV)
                {
                    // Like IsSecured, this is guarded on the control connection object rather than
                    // on the connected flag.
                    if (___ddB8C == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }

                    return ___ddB8C.Socket;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the timeout used for individual operation, this does not include transfers.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The value specified is less than -1.
        /// </exception>
        /// <remarks>
        ///     <para>
        ///         Values less than 1 are stored as -1. Values from 1 to 999 are adjusted to 1000.
        ///     </para>
        /// </remarks>
        /// <threadsafety instance="false"/>
        public int Timeout
        {
            get
            {
                return ___ddE8C;
            }
            set
            {
                // -1 is the smallest accepted input, and any lower value throws before
                // normalisation.
                if (value < -1)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Timeout is out of range of valid values.");
                }

                // For example, 0 and -1 are both stored as -1, 500 becomes 1000, and 1500 stays
                // 1500.
                if (value < 1)
                {
                    value = -1;
                }
                else if (value < 1000)
                {
                    value = 1000;
                }

                // The value is normalised before the disposed check, but nothing is stored unless
                // that check passes.
                CheckNotDisposed();

                ___ddE8C = value;

                CheckConnectionDataChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the timeout used when aborting transfers.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         Values less than 1000 are adjusted to 1000.
        ///     </para>
        /// </remarks>
        /// <threadsafety instance="false"/>
        public int AbortTimeout
        {
            get
            {
                return ___ddF8C;
            }
            set
            {
                // There is no upper bound and no "no timeout" value. For example, 0, -5 and 999
                // all become 1000.
                if (value < 1000)
                {
                    value = 1000;
                }

                CheckNotDisposed();

                ___ddF8C = value;

                CheckConnectionDataChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the time interval that needs to pass before notifying the control socket
        ///     that we're alive during a transfer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int KeepAliveDuringTransferInterval
        {
            get
            {
                // This delegates to the current Settings instance, so replacing Settings also
                // replaces this value.
                return ___ddD8C.KeepAliveDuringTransferInterval;
            }
            set
            {
                ___ddD8C.KeepAliveDuringTransferInterval = value;
            }
        }

        #endregion

        #region General Properties

        /// <summary>
        ///     Gets the current connector state.
        /// </summary>
        public FtpState State
        {
            get
            {
                return ___ddP5;
            }
        }

        /// <summary>
        ///     Gets whether the connector is in the ready state.
        /// </summary>
        internal bool IsReady
        {
            get
            {
                // Only the exact Ready state counts. Busy or transitional states all report false.
                return ___ddP5 == FtpState.Ready;
            }
        }

        /// <summary>
        ///     Gets whether the instance is busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return ___ddV8C;
            }
        }

        /// <summary>
        ///     Gets whether the connection with the server is still valid.
        /// </summary>
        public override bool Connected
        {
            get
            {
                // This is the connected flag that SupportedExtensions also checks. It is separate
                // from the control connection object used by IsSecured and the endpoints.
                return ___ddZ8C;
            }
        }

        /// <summary>
        ///     Gets whether the client has logged in with the server.
        /// </summary>
        public override bool Authenticated
        {
            get
            {
                return ___ddA9C;
            }
        }

        /// <summary>
        ///     Gets the status of any file transfer.
        /// </summary>
        public FtpTransferState TransferState
        {
            get
            {
                return ___ddVU;
            }
        }

        /// <summary>
        ///     Gets the local end point of the control socket.
        /// </summary>
        public EndPoint LocalEndPoint
        {
            get
            {
                EndPoint value;

                lock (___ddSV)
                {
                    // The connection object is checked and read in one locked section, so a
                    // concurrent disconnect cannot clear it between the check and the read.
                    if (___ddB8C == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }

                    // The endpoint is copied into a local inside the lock, and the lock is
                    // released before returning.
                    value = ___ddB8C.LocalEndPoint;
                }

                return value;
            }
        }

        /// <summary>
        ///     Gets the remote end point of the control socket.
        /// </summary>
        public EndPoint RemoteEndPoint
        {
            get
            {
                EndPoint value;

                lock (___ddSV)
                {
                    // This follows the same lock-check-copy pattern as LocalEndPoint.
                    if (___ddB8C == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }

                    value = ___ddB8C.RemoteEndPoint;
                }

                return value;
            }
        }

        /// <summary>
        ///     Gets the version of the <c>AlsaVia</c> library the instance is using.
        /// </summary>
        public Version Version
        {
            get
            {
                // The version is fetched on every read and is not stored per instance.
                return LibraryInfo.GetVersion();
            }
        }

        /// <summary>
        ///     Gets the number of sent/received bytes.
        /// </summary>
        internal int BytesTotal
        {
            get
            {
                return ___ddO9C;
            }
        }

        /// <summary>
        ///     Gets the internal data connection.
        /// </summary>
        internal FtpDataConnection DataConnection
        {
            get
            {
                return ___ddN9C;
            }
        }

        #endregion

        /// <summary>
        /// This is the single dispatcher for every operation queued through StartAsyncMethod. The
        /// argument order here must match the params order used by each Begin and Async method, or
        /// the casts fail at run time.
        /// </summary>
        private static object InvokeAsyncMethod(object instance, Enum method, object[] args)
        {
            // The instance is passed as object by the async machinery. The cast assumes only Ftp
            // instances reach this dispatcher.
            var ftp = (Ftp)instance;

            switch ((AsyncMethod)method)
            {
                case AsyncMethod.GetDownloadStream:
                    // The arguments are path, origin and offset, in the same order that
                    // BeginGetDownloadStream and GetDownloadStreamAsync pass them.
                    return ftp.GetDownloadStreamCore((string)args[0], (SeekOrigin)args[1], (long)args[2]);
                case AsyncMethod.GetUploadStream:
                    return ftp.GetUploadStreamCore((string)args[0], (SeekOrigin)args[1], (long)args[2]);
                case AsyncMethod.Connect:
                    // The arguments are host, port, TLS parameters and security. By this point the
                    // host has been trimmed and stripped of any URI, and the port has been
                    // resolved to a non-zero value.
                    return ftp.ConnectCore((string)args[0], (int)args[1], (TlsParameters)args[2], (FtpSecurity)args[3]);
                case AsyncMethod.Disconnect:
                    return ftp.DisconnectCore();
                case AsyncMethod.Secure:
                    // Void operations return null, which RunAsTask casts to the task's result
                    // type. Secure therefore runs as Task<object>.
                    ftp.SecureCore((TlsParameters)args[0], (FtpSecureUpgradeType)args[1]);
                    return null;
                case AsyncMethod.OpenDataStream:
                    return ftp.OpenDataStreamCore((string)args[0], (bool)args[1]);
                case AsyncMethod.CopyToServer:
                    ftp.CopyToServerCore((Ftp)args[0], (string)args[1], (string)args[2]);
                    return null;
                case AsyncMethod.TransferFile:
                    // Seven arguments are expected. TransferStream below expects six, with a
                    // Stream in place of the local path.
                    return ftp.TransferFileCore((string)args[0], (string)args[1], (string)args[2], (long)args[3], (long)args[4], (long)args[5], (OperationContext)args[6]);
                case AsyncMethod.TransferStream:
                    return ftp.TransferFileCore((string)args[0], (string)args[1], (Stream)args[2], (long)args[3], (long)args[4], (OperationContext)args[5]);
                case AsyncMethod.ListItems:
                    return ftp.ListItemsCore((string)args[0]);
                case AsyncMethod.ListItemsWithOption:
                    return ftp.ListItemsCore((string)args[0], (bool)args[1]);
                case AsyncMethod.ListItemsWithContext:
                    return ftp.ListItemsCore((string)args[0], (OperationContext)args[1]);
                case AsyncMethod.Abort:
                    ftp.AbortCore();
                    return null;
                case AsyncMethod.Login:
                    ftp.LoginCore((string)args[0], (string)args[1]);
                    return null;
                case AsyncMethod.GetList:
                    return ftp.GetListCore((string)args[0], (FtpListingType)args[1]);
                case AsyncMethod.GetListWithContext:
                    return ftp.GetListWithContextCore((string)args[0], (OperationContext)args[1]);
                case AsyncMethod.ExecuteTransfer:
                    return ftp.ExecuteTransferCore((TransferRequest)args[0]);
                case AsyncMethod.PutStream:
                    return ftp.PutCore((string)args[0], (Stream)args[1], (long)args[2]);
                case AsyncMethod.PutFile:
                    return ftp.PutCore((string)args[0], (string)args[1], (long)args[2], (long)args[3], (OperationContext)args[4]);
                case AsyncMethod.DownloadFiles:
                    ftp.DownloadFilesCore((string)args[0], (string)args[1], (FtpBatchTransferOptions)args[2], (FtpActionOnExistingFiles)args[3]);
                    return null;
                case AsyncMethod.DownloadFileSet:
                    ftp.DownloadFileSetCore((FileSet)args[0], (string)args[1], (FileCopyType)args[2], (FileModeMode)args[3], (LinkFollowMode)args[4], (OverwriteMode)args[5]);
                    return null;
                case AsyncMethod.UploadFiles:
                    ftp.UploadFilesCore((string)args[0], (string)args[1], (FtpBatchTransferOptions)args[2], (FtpActionOnExistingFiles)args[3]);
                    return null;
                case AsyncMethod.UploadFileSet:
                    ftp.UploadFileSetCore((FileSet)args[0], (string)args[1], (FileCopyType)args[2], (FileModeMode)args[3], (LinkFollowMode)args[4], (OverwriteMode)args[5]);
                    return null;
                case AsyncMethod.CreateDirectory:
                    return ftp.CreateDirectoryCore((string)args[0]);
                case AsyncMethod.ExecuteCommand:
                    return ftp.ExecuteCommandCore((string)args[0], (string)args[1], (string)args[2]);
                case AsyncMethod.KeepAlive:
                    ftp.KeepAliveCore();
                    return null;
                case AsyncMethod.SetModificationTime:
                    ftp.SetModificationTimeCore((string)args[0], (DateTime)args[1], (bool)args[2]);
                    return null;
                case AsyncMethod.GetModificationTime:
                    return ftp.GetModificationTimeCore((string)args[0]);
                case AsyncMethod.GetFileSize:
                    return ftp.GetFileSizeCore((string)args[0]);
                case AsyncMethod.ChangeDirectory:
                    return ftp.ChangeDirectoryCore((string)args[0]);
                case AsyncMethod.GetRemoteChecksum:
                    return ftp.GetRemoteChecksumCore((FtpChecksumType)args[0], (string)args[1], (int)args[2], (long)args[3], (bool)args[4]);
                case AsyncMethod.DeleteFile:
                    ftp.DeleteFileCore((string)args[0]);
                    return null;
                case AsyncMethod.GetCurrentDirectory:
                    return ftp.GetCurrentDirectoryCore();
                case AsyncMethod.ChangeToParentDirectory:
                    ftp.ChangeToParentDirectoryCore();
                    return null;
                case AsyncMethod.GetSystemType:
                    return ftp.GetSystemTypeCore();
                case AsyncMethod.GetStatus:
                    return ftp.GetStatusCore((string)args[0]);
                case AsyncMethod.RemoveDirectory:
                    ftp.RemoveDirectoryCore((string)args[0], (OperationContext)args[1]);
                    return null;
                case AsyncMethod.CompleteTransfer:
                    ftp.CompleteTransferCore((TransferRequest)args[0]);
                    return null;
                case AsyncMethod.DeleteDirectory:
                    ftp.DeleteDirectoryCore((string)args[0], (bool)args[1]);
                    return null;
                case AsyncMethod.DeleteFiles:
                    ftp.DeleteFilesCore((string)args[0], (OperationContext)args[1]);
                    return null;
                case AsyncMethod.SendNoop:
                    return ftp.SendNoopCore();
                case AsyncMethod.FileExists:
                    return ftp.FileExistsCore((string)args[0], (bool)args[1]);
                case AsyncMethod.CalculateFileChecksum:
                    // The checksum cases call static helpers and do not use the instance.
                    return CalculateChecksum((FtpChecksumType)args[0], (string)args[1], (int)args[2], (long)args[3]);
                case AsyncMethod.CalculateStreamChecksum:
                    return CalculateChecksum((FtpChecksumType)args[0], (Stream)args[1], (long)args[2]);
                default:
                    // Unsupported.
                    throw new InvalidOperationException("Invalid asynchronous method.");
            }
        }

        private static Task<TResult> RunAsTask<TResult, TInnerResult>(Ftp instance, AsyncMethod method, ResultConverter<TResult, TInnerResult> converter, object state, params object[] args)
        {
            // Create the task completion source.
            var completionSource = new TaskCompletionSource<TResult>(state);
            // This is decided once, before starting, so the callback does not need to re-evaluate
            // it after the operation ends.
            var observeException = ShouldObserveException(instance, method);

            // Begin the asynchronous operation.
            var callback = new AsyncCallback((ar) =>
            {
                try
                {
                    Exception error;
                    // Completion errors are returned through the out parameter rather than thrown,
                    // so each outcome can be mapped to a task state below.
                    var result = CompleteAsyncMethod(ar, instance, null, out error, method);

                    // Set the result of the task.
                    if (error == null)
                    {
                        TResult taskResult;
                        // The converter lets the task expose a different result type from the one
                        // the core method returns. Without a converter, a direct cast is used,
                        // which fails if the types differ.
                        if (converter != null)
                        {
                            taskResult = converter((TInnerResult)result);
                        }
                        else
                        {
                            taskResult = (TResult)result;
                        }

                        // Try-methods are used so that a second completion attempt, for example
                        // from the catch blocks below, does not throw.
                        completionSource.TrySetResult(taskResult);
                    }
                    else if (error is OperationCanceledException)
                    {
                        // A cancellation error is turned into a cancelled task rather than a
                        // faulted one, so awaiting code sees it as cancellation.
                        completionSource.TrySetCanceled();
                    }
                    else
                    {
                        completionSource.TrySetException(error);
                    }
                }
                catch (OperationCanceledException)
                {
                    // This is a cancellation thrown while completing or converting the result, and
                    // it gets the same mapping as a reported cancellation.
                    completionSource.TrySetCanceled();
                }
                catch (Exception ex)
                {
                    // Any other failure, including a bad cast in the conversion step, faults the
                    // task instead of escaping the callback.
                    completionSource.TrySetException(ex);
                }

                // Check whether to observe the exception.
                if (observeException)
                {
                    // Reading Task.Exception marks a fault as observed. In .NET 4.0, an unobserved
                    // task exception is rethrown when the task is finalized, and this read
                    // prevents that.
                    var exception = completionSource.Task.Exception;
                }
            });

            // The first argument is true only on this task path. The callback-based Begin methods
            // all pass false.
            StartAsyncMethod(true, instance, method, callback, state, args);

            // The task is returned right after starting, and the callback completes it later.
            return completionSource.Task;
        }

        private static Task<TResult> RunAsTask<TResult>(Ftp instance, AsyncMethod method, object state, params object[] args)
        {
            // Passing no converter means the core method's result is cast directly to TResult.
            return RunAsTask<TResult, TResult>(instance, method, null, state, args);
        }

        /// <summary>
        ///     Begins an asynchronous operation to get a stream pointing to a remote file which is then
        ///     used by the class to read the data transfer bytes.
        /// </summary>
        /// <param name="remotePath">
        ///     The path of the remote file to get.
        /// </param>
        /// <param name="origin">
        ///     A System.IO.SeekOrigin that specifies where the downloading starts at.
        /// </param>
        /// <param name="offset">
        ///     The offset from origin where download will start. This should be zero if origin is SeekOrigin.Begin.
        /// </param>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-provided object used to distinguish transfer requests.
        /// </param>
        /// <returns>
        ///     An IAsyncResult instance that can be used to wait for the operation to complete.
        /// </returns>
        internal IAsyncResult BeginGetDownloadStream(string remotePath, SeekOrigin origin, long offset, AsyncCallback callback, object state)
        {
            // The arguments are validated synchronously, so bad input throws to the caller before
            // any asynchronous work is queued.
            CheckRemotePath(remotePath);
            CheckOffset(origin, offset);

            return StartAsyncMethod(false, this, AsyncMethod.GetDownloadStream, callback, state, remotePath, origin, offset);
        }

        /// <summary>
        ///     Begins an asynchronous operation to get a stream pointing to a remote file which is then
        ///     used by the class to read the data transfer bytes.
        /// </summary>
        /// <param name="remotePath">
        ///     The path of the remote file to get.
        /// </param>
        /// <param name="origin">
        ///     A System.IO.SeekOrigin that specifies where the downloading starts at.
        /// </param>
        /// <param name="offset">
        ///     The offset from origin where download will start. This should be zero if origin is SeekOrigin.Begin.
        /// </param>
        /// <param name="state">
        ///     A user-provided object used to distinguish transfer requests.
        /// </param>
        /// <returns>
        ///     A Task instance that can be used to wait for the operation to complete.
        /// </returns>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state = null)
        {
            // This runs the same checks as the callback variant, so both entry points reject the
            // same input up front.
            CheckRemotePath(remotePath);
            CheckOffset(origin, offset);

            return RunAsTask<Stream>(this, AsyncMethod.GetDownloadStream, state, remotePath, origin, offset);
        }

        internal Stream EndGetDownloadStream(IAsyncResult asyncResult)
        {
            // The operation name is passed along with the method id, so completing an IAsyncResult
            // from a different operation can be detected.
            return (Stream)EndAsyncMethod(asyncResult, this, "GetDownloadStream", AsyncMethod.GetDownloadStream);
        }

        /// <summary>
        ///     Begins an asynchronous operation to get a stream pointing to a remote file which is then
        ///     used by the class to write the data transfer bytes.
        /// </summary>
        /// <param name="remotePath">
        ///     The path of the remote file to write.
        /// </param>
        /// <param name="origin">
        ///     A System.IO.SeekOrigin that specifies where the uploading starts at.
        /// </param>
        /// <param name="offset">
        ///     The offset from origin where upload will start. This should be zero if origin is SeekOrigin.Begin.
        /// </param>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-provided object used to distinguish transfer requests.
        /// </param>
        /// <returns>
        ///     An IAsyncResult instance that can be used to wait for the operation to complete.
        /// </returns>
        internal IAsyncResult BeginGetUploadStream(string remotePath, SeekOrigin origin, long offset, AsyncCallback callback, object state)
        {
            // This validates upload arguments with the same rules that apply to downloads.
            CheckRemotePath(remotePath);
            CheckOffset(origin, offset);

            return StartAsyncMethod(false, this, AsyncMethod.GetUploadStream, callback, state, remotePath, origin, offset);
        }

        /// <summary>
        ///     Begins an asynchronous operation to get a stream pointing to a remote file which is then
        ///     used by the class to write the data transfer bytes.
        /// </summary>
        /// <param name="remotePath">
        ///     The path of the remote file to write.
        /// </param>
        /// <param name="origin">
        ///     A System.IO.SeekOrigin that specifies where the uploading starts at.
        /// </param>
        /// <param name="offset">
        ///     The offset from origin where upload will start. This should be zero if origin is SeekOrigin.Begin.
        /// </param>
        /// <param name="state">
        ///     A user-provided object used to distinguish transfer requests.
        /// </param>
        /// <returns>
        ///     A Task instance that can be used to wait for the operation to complete.
        /// </returns>
        public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state = null)
        {
            // The checks run before the task is created, so invalid arguments throw instead of
            // producing a faulted task.
            CheckRemotePath(remotePath);
            CheckOffset(origin, offset);

            return RunAsTask<Stream>(this, AsyncMethod.GetUploadStream, state, remotePath, origin, offset);
        }

        internal Stream EndGetUploadStream(IAsyncResult asyncResult)
        {
            return (Stream)EndAsyncMethod(asyncResult, this, "GetUploadStream", AsyncMethod.GetUploadStream);
        }

        /// <summary>
        ///     Begins an asynchronous operation to connect with the server.
        /// </summary>
        /// <param name="serverName">
        ///     The host name to connect to.
        /// </param>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned asynchronous result.
        /// </param>
        /// <returns>
        ///     The asynchronous operation that can be used to monitor the connect progress.
        /// </returns>
        internal IAsyncResult BeginConnect(string serverName, AsyncCallback callback, object state)
        {
            // Unsecure with DefaultPort, no TLS parameters.
            return BeginConnectCore(serverName, DefaultPort, null, FtpSecurity.Unsecure, callback, state);
        }

        /// <summary>
        ///     Begins an asynchronous operation to connect with the server.
        /// </summary>
        /// <param name="serverName">
        ///     The host name to connect to.
        /// </param>
        /// <param name="serverPort">
        ///     The port number to connect to.
        /// </param>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-defined state-object That will be associated with the returned asynchronous result.
        /// </param>
        /// <returns>
        ///     The asynchronous operation that can be used to monitor the connect progress.
        /// </returns>
        internal IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
        {
            return BeginConnectCore(serverName, serverPort, null, FtpSecurity.Unsecure, callback, state);
        }

        /// <summary>
        ///     Begins an asynchronous operation to connect with the server specified by the
        ///     <see cref="ClientConnector.ServerName"/> and <see cref="ClientConnector.ServerPort"/> properties.
        /// </summary>
        /// <param name="security">
        ///     The SSL secure method to use.
        /// </param>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned task.
        /// </param>
        /// <returns>
        ///     A task that returns the server welcome message.
        /// </returns>
        public Task<string> ConnectAsync(SslMode security, object state = null)
        {
            // The host and port come from the connector properties at call time. A port of 0 there
            // falls back to the default for the chosen security.
            return ConnectAsyncCore(ServerName, ServerPort, null, security, state);
        }

        /// <summary>
        ///     Begins an asynchronous operation to connect with the server.
        /// </summary>
        /// <param name="serverName">
        ///     The host name to connect to.
        /// </param>
        /// <param name="serverPort">
        ///     The port number to connect to.
        /// </param>
        /// <param name="security">
        ///     The SSL secure method to use.
        /// </param>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned asynchronous result.
        /// </param>
        /// <returns>
        ///     The asynchronous operation that can be used to monitor the connect progress.
        /// </returns>
        internal IAsyncResult BeginConnect(string serverName, int serverPort, SslMode security, AsyncCallback callback, object state)
        {
            return BeginConnectCore(serverName, serverPort, null, security, callback, state);
        }

        /// <summary>
        ///     Begins an asynchronous operation to connect with the server on the default port of the security method.
        /// </summary>
        /// <param name="serverName">
        ///     The host name to connect to.
        /// </param>
        /// <param name="security">
        ///     The SSL secure method to use.
        /// </param>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned asynchronous result.
        /// </param>
        /// <returns>
        ///     The asynchronous operation that can be used to monitor the connect progress.
        /// </returns>
        internal IAsyncResult BeginConnect(string serverName, SslMode security, AsyncCallback callback, object state)
        {
            // Passing 0 as the port makes BeginConnectCore pick the implicit or explicit default
            // from the security value.
            return BeginConnectCore(serverName, 0, null, security, callback, state);
        }

        /// <summary>
        ///     Begins an asynchronous operation to connect with the server specified by the
        ///     <see cref="ClientConnector.ServerName"/> and <see cref="ClientConnector.ServerPort"/> properties.
        /// </summary>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned task.
        /// </param>
        /// <returns>
        ///     A task that returns the server welcome message.
        /// </returns>
        public Task<string> ConnectAsync(object state = null)
        {
            // This uses the ServerName and ServerPort properties without TLS parameters or
            // security.
            return ConnectAsyncCore(ServerName, ServerPort, null, FtpSecurity.Unsecure, state);
        }

        /// <summary>
        ///     Begins an asynchronous operation to connect with the server.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         If the port is zero the connection port is set to the default value:
        ///         <see cref="DefaultPort"/> for explicit connection, 
        ///         <see cref="DefaultImplicitSslPort"/> for implicit SSL security.
        ///     </para>
        /// </remarks>
        /// <param name="serverName">
        ///     The host name to connect to.
        /// </param>
        /// <param name="serverPort">
        ///     The port number to connect to.
        /// </param>
        /// <param name="tlsParameters">
        ///     The TLS parameters to use, or <see langword="null"/>.
        /// </param>
        /// <param name="security">
        ///     The SSL secure method to use.
        /// </param>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned asynchronous result.
        /// </param>
        /// <returns>
        ///     The asynchronous operation that can be used to monitor the connect progress.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal IAsyncResult BeginConnect(string serverName, int serverPort, TlsParameters tlsParameters, FtpSecurity security, AsyncCallback callback, object state)
        {
            return BeginConnectCore(serverName, serverPort, tlsParameters, security, callback, state);
        }

        /// <summary>
        ///     Waits for the pending connect operation to complete.
        /// </summary>
        /// <param name="asyncResult">
        ///     The pending asynchronous operation.
        /// </param>
        /// <returns>
        ///     The server welcome message.
        /// </returns>
        internal string EndConnect(IAsyncResult asyncResult)
        {
            return EndConnectCore(asyncResult, "Connect");
        }

        /// <summary>
        /// This method and ConnectAsyncCore repeat the same validation and normalisation, so any
        /// change to one must be mirrored in the other.
        /// </summary>
        internal IAsyncResult BeginConnectCore(string serverName, int serverPort, TlsParameters tlsParameters, FtpSecurity security, AsyncCallback callback, object state)
        {
            // Check the server name.
            if (serverName == null)
            {
                throw new ArgumentNullException(nameof(serverName), "Hostname cannot be null.");
            }

            // The host is trimmed before the empty check, so a name made only of whitespace is
            // rejected as empty.
            serverName = serverName.Trim();

            if (serverName.Length == 0)
            {
                throw new ArgumentException("Hostname cannot be empty.", nameof(serverName));
            }

            // Check the port.
            if (serverPort == 0)
            {
                serverPort = security == FtpSecurity.Implicit ?
                    DefaultImplicitSslPort : DefaultPort;
            }

            if (serverName.StartsWith("ftp://", StringComparison.Ordinal))
            {
                // Create a Uri.
                Uri uri;

                try
                {
                    uri = new Uri(serverName);
                }
                catch
                {
                    // An unparsable URI is not an error here. The string is kept as given and is
                    // then rejected by IsValidHost unless it happens to be valid.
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

                    // Only the host part of the URI is kept. Any path or user info in it is
                    // dropped.
                    serverName = uri.Host;
                }
            }

            // Host validation runs on the final name, after any URI has been reduced to its host.
            if (!ProxySocket.IsValidHost(serverName))
            {
                throw new ArgumentException("Hostname is invalid.", nameof(serverName));
            }

            // The port must fall within 1 to 65535. A negative input port reaches this check,
            // because only 0 was replaced above.
            if (serverPort < 1 || serverPort > 65535)
            {
                throw new ArgumentOutOfRangeException(nameof(serverPort), serverPort, "Port is out of range of valid values.");
            }

            // Connect.
            return StartAsyncMethod(false, this, AsyncMethod.Connect, callback, state, serverName, serverPort, tlsParameters, security);
        }

        /// <summary>
        ///     Begins an asynchronous operation to connect with the server.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         If the port is zero the connection port is set to the default value:
        ///         <see cref="DefaultPort"/> for explicit connection, 
        ///         <see cref="DefaultImplicitSslPort"/> for implicit SSL security.
        ///     </para>
        /// </remarks>
        /// <param name="serverName">
        ///     The host name to connect to.
        /// </param>
        /// <param name="serverPort">
        ///     The port number to connect to.
        /// </param>
        /// <param name="tlsParameters">
        ///     The TLS parameters to use, or <see langword="null"/>.
        /// </param>
        /// <param name="security">
        ///     The SSL secure method to use.
        /// </param>
        /// <param name="state">
        ///     A user-provided context object for the returned task.
        /// </param>
        /// <returns>
        ///     A task that returns the server welcome message.
        /// </returns>
        internal Task<string> ConnectAsyncCore(string serverName, int serverPort, TlsParameters tlsParameters, FtpSecurity security, object state = null)
        {
            // Check the server name.
            if (serverName == null)
            {
                throw new ArgumentNullException(nameof(serverName), "Hostname cannot be null.");
            }

            // This mirrors BeginConnectCore. The host is trimmed first, so whitespace-only names
            // fail the empty check.
            serverName = serverName.Trim();

            if (serverName.Length == 0)
            {
                throw new ArgumentException("Hostname cannot be empty.", nameof(serverName));
            }

            // Check the port.
            if (serverPort == 0)
            {
                // The port default depends on security, and the URI logic below relies on this
                // having been done first.
                serverPort = security == FtpSecurity.Implicit ?
                    DefaultImplicitSslPort : DefaultPort;
            }

            // The prefix test is case-sensitive, as in BeginConnectCore.
            if (serverName.StartsWith("ftp://", StringComparison.Ordinal))
            {
                // Create a Uri.
                Uri uri;

                try
                {
                    uri = new Uri(serverName);
                }
                catch
                {
                    uri = null;
                }

                if (uri != null)
                {
                    // This uses the same port resolution as BeginConnectCore. A conflicting
                    // non-default port throws and does not silently pick one.
                    if (uri.Port != DefaultPort && uri.Port != serverPort)
                    {
                        if (serverPort != DefaultPort)
                        {
                            throw new InvalidOperationException("Two different server ports specified.");
                        }

                        serverPort = uri.Port;
                    }

                    serverName = uri.Host;
                }
            }

            if (!ProxySocket.IsValidHost(serverName))
            {
                throw new ArgumentException("Hostname is invalid.", nameof(serverName));
            }

            // Validation exceptions here are thrown synchronously, not delivered through the
            // returned task.
            if (serverPort < 1 || serverPort > 65535)
            {
                throw new ArgumentOutOfRangeException(nameof(serverPort), serverPort, "Port is out of range of valid values.");
            }

            // Connect.
            return RunAsTask<string>(this, AsyncMethod.Connect, state, serverName, serverPort, tlsParameters, security);
        }

        /// <summary>
        ///     Waits for the pending connect operation to complete.
        /// </summary>
        /// <param name="asyncResult">
        ///     The pending asynchronous operation.
        /// </param>
        /// <param name="operationName">
        ///     The name of the operation being completed.
        /// </param>
        /// <returns>
        ///     The server welcome message.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        private string EndConnectCore(IAsyncResult asyncResult, string operationName)
        {
            // The caller's operation name is passed through, so errors can refer to the public
            // operation that began the connect.
            return (string)EndAsyncMethod(asyncResult, this, operationName, AsyncMethod.Connect);
        }

        /// <summary>
        ///     Begins an asynchronous operation to close the connection with the server.
        /// </summary>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned asynchronous result.
        /// </param>
        /// <returns>
        ///     The asynchronous operation that can be used to monitor the disconnect progress.
        /// </returns>
        internal IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
        {
            // No argument checks are done here. Whether disconnecting is valid is decided when the
            // operation runs.
            return StartAsyncMethod(false, this, AsyncMethod.Disconnect, callback, state);
        }

        /// <summary>
        ///     Begins an asynchronous operation to close the connection with the server.
        /// </summary>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned task.
        /// </param>
        /// <returns>
        ///     A task that returns the server goodbye message.
        /// </returns>
        public Task<string> DisconnectAsync(object state = null)
        {
            return RunAsTask<string>(this, AsyncMethod.Disconnect, state);
        }

        /// <summary>
        ///     Waits for the pending disconnect operation to complete.
        /// </summary>
        /// <param name="asyncResult">
        ///     The pending asynchronous operation.
        /// </param>
        /// <returns>
        ///     The server goodbye message.
        /// </returns>
        internal string EndDisconnect(IAsyncResult asyncResult)
        {
            return (string)EndAsyncMethod(asyncResult, this, "Disconnect", AsyncMethod.Disconnect);
        }

        /// <summary>
        ///     Begins an asynchronous operation to secure the control socket or data transfers.
        /// </summary>
        /// <param name="tlsParameters">
        ///     The TLS parameters to use for the upgrade.
        /// </param>
        /// <param name="upgradeType">
        ///     One of the upgrade options.
        /// </param>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned asynchronous result.
        /// </param>
        /// <returns>
        ///     The asynchronous operation that can be used to monitor the secure progress.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal IAsyncResult BeginSecure(TlsParameters tlsParameters, FtpSecureUpgradeType upgradeType, AsyncCallback callback, object state)
        {
            return StartAsyncMethod(false, this, AsyncMethod.Secure, callback, state, tlsParameters, upgradeType);
        }

        /// <summary>
        ///     Begins an asynchronous operation to secure the control socket or data transfers.
        /// </summary>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-defined state-object that will be associated with the returned asynchronous result.
        /// </param>
        /// <returns>
        ///     The asynchronous operation that can be used to monitor the secure progress.
        /// </returns>
        internal IAsyncResult BeginSecure(AsyncCallback callback, object state)
        {
            // A null TLS parameters argument is passed, and the upgrade type comes from the
            // current Settings at call time. A later change to Settings does not affect an
            // operation that has already started.
            return StartAsyncMethod(false, this, AsyncMethod.Secure, callback, state, null, ___ddD8C.SslUpgradeType);
        }

        /// <summary>
        ///     Begins an asynchronous operation to secure the control socket or data transfers.
        /// </summary>
        /// <param name="state">
        ///     A user-defined object that will be associated with the returned task.
        /// </param>
        /// <returns>
        ///     A task that can be used to monitor the secure progress.
        /// </returns>
        public Task SecureAsync(object state = null)
        {
            // The result type is object because Secure returns null from the dispatcher, so the
            // task carries no meaningful value.
            return RunAsTask<object>(this, AsyncMethod.Secure, state, null, ___ddD8C.SslUpgradeType);
        }

        /// <summary>
        ///     Waits for the pending secure operation to complete.
        /// </summary>
        /// <param name="asyncResult">
        ///     The pending asynchronous operation.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal void EndSecure(IAsyncResult asyncResult)
        {
            // The result is discarded. Calling End still matters, because it is where errors from
            // the operation surface.
            EndAsyncMethod(asyncResult, this, "Secure", AsyncMethod.Secure);
        }

        /// <summary>
        ///     Begins an asynchronous operation to initiate a data transfer and return a stream that can be used
        ///     to read the data transferred between the local machine and the server.
        /// </summary>
        /// <param name="remotePath">
        ///     The OS/server specified path.
        /// </param>
        /// <param name="option">
        ///     The option passed to the transfer operation.
        /// </param>
        /// <param name="callback">
        ///     A delegate that will be invoked when the asynchronous operation has completed.
        /// </param>
        /// <param name="state">
        ///     A user-provided object used to distinguish transfer requests.
        /// </param>
        /// <returns>
        ///     An IAsyncResult instance that can be used to wait for the operation to complete.
        /// </returns>
        internal IAsyncResult BeginOpenDataStream(string remotePath, bool option, AsyncCallback callback, object state)
        {
            // Only the path is checked. The option flag is passed through unvalidated to the core
            // method.
            CheckRemotePath(remotePath);

            return StartAsyncMethod(false, this, AsyncMethod.OpenDataStream, callback, state, remotePath, option);
        }
    }
}
