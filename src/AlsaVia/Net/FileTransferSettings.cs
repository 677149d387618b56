using System;
using System.Threading.Tasks;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    /// <summary>
    /// Represents remote session settings for <see cref="FileTransferClient"/>.
    /// </summary>
    public class FileTransferSettings : IFtpClientSettings, ICloneable
    {
        /// <summary>
        /// Owning client. Its Inner member decides which protocol the FTP-only and SFTP-only
        /// members act on.
        /// </summary>
        FileTransferClient fileTransferClient;
        /// <summary>
        /// Settings object of the active protocol session. It is null until InnerSettings is set,
        /// and while it is null the setters only store values locally.
        /// </summary>
        IFtpClientSettings iftpSettings;
        
        /// <summary>
        /// Defaults are loaded before InnerSettings is ever set, so every setter here only fills
        /// the local fields.
        /// </summary>
        internal FileTransferSettings(FileTransferClient fileTransferClient)
        {
            this.fileTransferClient = fileTransferClient;

            LoadDefaults();
        }

        /// <summary>
        /// Attaches the settings of a newly created protocol session. Every value kept here is
        /// copied onto it, so options chosen before the session existed, or kept from an earlier
        /// one, still take effect.
        /// </summary>
        internal IFtpClientSettings InnerSettings
        {
            get { return iftpSettings; }

            set
            {
                // Stored first so the setters called later see the new target. Setting null
                // detaches it, and later changes then stay local until the next session is
                // attached.
                iftpSettings = value;

                if (iftpSettings == null)
                    return;

                // These common options exist on both protocols, so they are copied whatever the
                // concrete type is.
                iftpSettings.DisableProgressPercentage = DisableProgressPercentage;
                iftpSettings.MultiFileLinkMode = MultiFileLinkMode;
                iftpSettings.MultiFileMoveMode = MultiFileMoveMode;
                iftpSettings.RaiseEventsFromCurrentThread = RaiseEventsFromCurrentThread;
                iftpSettings.RecheckItemExistence = RecheckItemExistence;
                iftpSettings.RestoreDateTime = RestoreDateTime;
                iftpSettings.TimeComparisonGranularity = TimeComparisonGranularity;
                iftpSettings.UseLargeBuffers = UseLargeBuffers;

                // The FTP and SFTP blocks are separate type checks. A settings object gets only
                // the options of its own protocol, and the values meant for the other protocol
                // stay stored here unused.
                if (iftpSettings is FtpSettings)
                {
                    FtpSettings ftpSettings = (FtpSettings)iftpSettings;

                    ftpSettings.As400ListingDateFormat = As400ListingDateFormat;
                    ftpSettings.ConnectPassiveLater = ConnectPassiveLater;
                    ftpSettings.DisableImplicitAs400NameFormat = DisableImplicitAs400NameFormat;
                    ftpSettings.DisableInvalidPassiveModeAddressWorkaround = DisableInvalidPassiveModeAddressWorkaround;
                    ftpSettings.DoNotDetectFeatures = DoNotDetectFeatures;
                    ftpSettings.DoNotSendAbort = DoNotSendAbort;
                    ftpSettings.DoNotSendSignals = DoNotSendSignals;
                    ftpSettings.EnableControlConnectionFlushing = EnableControlConnectionFlushing;
                    ftpSettings.EnableMultipleBlockingCalls = EnableMultipleBlockingCalls;
                    ftpSettings.ForceActiveCcc = ForceActiveCcc;
                    ftpSettings.ForceListHiddenFiles = ForceListHiddenFiles;
                    ftpSettings.ForceMdtmForGetFileDateTime = ForceMdtmForGetFileDateTime;
                    ftpSettings.ForceSilentCcc = ForceSilentCcc;
                    ftpSettings.IgnorePassiveModeAddress = IgnorePassiveModeAddress;
                    ftpSettings.KeepAliveDuringIdleInterval = KeepAliveDuringIdleInterval;
                    ftpSettings.KeepAliveDuringTransfer = KeepAliveDuringTransfer;
                    ftpSettings.KeepAliveDuringTransferInterval = KeepAliveDuringTransferInterval;
                    ftpSettings.PauseBeforeUploadClose = PauseBeforeUploadClose;
                    ftpSettings.PreferredChecksumType = PreferredChecksumType;
                    ftpSettings.ReuseControlConnectionSession = ReuseControlConnectionSession;
                    ftpSettings.SendDataAsynchronously = SendDataAsynchronously;
                    ((SslSettings)ftpSettings).SslAcceptAllCertificates = SslAcceptAllCertificates;
                    ((SslSettings)ftpSettings).SslAllowedSuites = SslAllowedSuites;
                    ((SslSettings)ftpSettings).SslAllowedVersions = SslAllowedVersions;
                    ((SslSettings)ftpSettings).SslClientCertificateRequestHandler = SslClientCertificateRequestHandler;
                    ((SslSettings)ftpSettings).SslDoNotInsertEmptyFragment = SslDoNotInsertEmptyFragment;
                    ftpSettings.SslReuseSessions = SslReuseSessions;
                    ((SslSettings)ftpSettings).SslServerCertificateVerifier = SslServerCertificateVerifier;
                    ((SslSettings)ftpSettings).SslServerName = SslServerName;
                    ftpSettings.SslUpgradeType = SslUpgradeType;
                    ftpSettings.TimeoutAsynchronousMethods = TimeoutAsynchronousMethods;
                    ftpSettings.UploadCommand = UploadCommand;
                    ftpSettings.UseLegacyPaths = UseLegacyPaths;
                }

                // FtpSecureTransfers is not copied here. That value reaches the FTP client only
                // through its own setter.
                if (iftpSettings is SftpSettings)
                {
                    SftpSettings sftpSettings = (SftpSettings)iftpSettings;

                    sftpSettings.DisableFxpStatWorkaround = DisableFxpStatWorkaround;
                    sftpSettings.DisablePathNormalization = DisablePathNormalization;
                    sftpSettings.DisablePutFileZeroOffsetTruncate = DisablePutFileZeroOffsetTruncate;
                    sftpSettings.DisableSftp4 = DisableSftp4;
                    sftpSettings.DisableTransferQueue = DisableTransferQueue;
                    // The reference is passed, not copied, so this object and the session share
                    // one SshParameters instance.
                    sftpSettings.SshParameters = this.SshParameters;
                    sftpSettings.TryPasswordFirst = TryPasswordFirst;
                    sftpSettings.UsePosixRename = UsePosixRename;
                    sftpSettings.UseReadWriteModeForDownloads = UseReadWriteModeForDownloads;
                    sftpSettings.UseSmallPackets = UseSmallPackets;
                    sftpSettings.WaitForServerWelcomeMessage = WaitForServerWelcomeMessage;
                }
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Creates and returns a copy of this object instance.
        /// </summary>
        /// <returns>A copy of this object instance.</returns>
        public object Clone()
        {
            // Shallow copy: the clone shares the owning client, the attached inner settings and
            // any reference-type options, such as SshParameters and the certificate callbacks. A
            // setter on the clone therefore still writes to the same live session settings.
            return MemberwiseClone();
        }

        #endregion

        #region IFtpClientSettings Members

        /// <summary>
        /// Resets every option to the library defaults by creating fresh FtpSettings and
        /// SftpSettings instances. The values go through the public setters, so if inner settings
        /// are attached when this runs, the defaults are pushed to them as well.
        /// </summary>
        internal void LoadDefaults()
        {
            FtpSettings ftpSettings = new FtpSettings();

            As400ListingDateFormat = ftpSettings.As400ListingDateFormat;
            ConnectPassiveLater = ftpSettings.ConnectPassiveLater;
            DisableImplicitAs400NameFormat = ftpSettings.DisableImplicitAs400NameFormat;
            DisableInvalidPassiveModeAddressWorkaround = ftpSettings.DisableInvalidPassiveModeAddressWorkaround;
            DoNotDetectFeatures = ftpSettings.DoNotDetectFeatures;
            DoNotSendAbort = ftpSettings.DoNotSendAbort;
            DoNotSendSignals = ftpSettings.DoNotSendSignals;
            EnableControlConnectionFlushing = ftpSettings.EnableControlConnectionFlushing;
            EnableMultipleBlockingCalls = ftpSettings.EnableMultipleBlockingCalls;
            ForceActiveCcc = ftpSettings.ForceActiveCcc;
            ForceListHiddenFiles = ftpSettings.ForceListHiddenFiles;
            ForceMdtmForGetFileDateTime = ftpSettings.ForceMdtmForGetFileDateTime;
            ForceSilentCcc = ftpSettings.ForceSilentCcc;
            IgnorePassiveModeAddress = ftpSettings.IgnorePassiveModeAddress;
            KeepAliveDuringIdleInterval = ftpSettings.KeepAliveDuringIdleInterval;
            KeepAliveDuringTransfer = ftpSettings.KeepAliveDuringTransfer;
            KeepAliveDuringTransferInterval = ftpSettings.KeepAliveDuringTransferInterval;
            PauseBeforeUploadClose = ftpSettings.PauseBeforeUploadClose;
            PreferredChecksumType = ftpSettings.PreferredChecksumType;
            ReuseControlConnectionSession = ftpSettings.ReuseControlConnectionSession;
            SendDataAsynchronously = ftpSettings.SendDataAsynchronously;
            // Read through the SslSettings cast, the same way InnerSettings writes these members
            // back.
            SslAcceptAllCertificates = ((SslSettings)ftpSettings).SslAcceptAllCertificates;
            SslAllowedSuites = ((SslSettings)ftpSettings).SslAllowedSuites;
            SslAllowedVersions = ((SslSettings)ftpSettings).SslAllowedVersions;
            SslClientCertificateRequestHandler = ((SslSettings)ftpSettings).SslClientCertificateRequestHandler;
            SslDoNotInsertEmptyFragment = ((SslSettings)ftpSettings).SslDoNotInsertEmptyFragment;
            SslReuseSessions = ftpSettings.SslReuseSessions;
            SslServerCertificateVerifier = ((SslSettings)ftpSettings).SslServerCertificateVerifier;
            SslServerName = ((SslSettings)ftpSettings).SslServerName;
            SslUpgradeType = ftpSettings.SslUpgradeType;
            TimeoutAsynchronousMethods = ftpSettings.TimeoutAsynchronousMethods;
            UploadCommand = ftpSettings.UploadCommand;
            UseLegacyPaths = ftpSettings.UseLegacyPaths;

            // The common options shared by both protocols take their defaults from SftpSettings,
            // not from FtpSettings.
            SftpSettings sftpSettings = new SftpSettings();

            DisableProgressPercentage = sftpSettings.DisableProgressPercentage;
            MultiFileLinkMode = sftpSettings.MultiFileLinkMode;
            MultiFileMoveMode = sftpSettings.MultiFileMoveMode;
            RaiseEventsFromCurrentThread = sftpSettings.RaiseEventsFromCurrentThread;
            RecheckItemExistence = sftpSettings.RecheckItemExistence;
            RestoreDateTime = sftpSettings.RestoreDateTime;
            TimeComparisonGranularity = sftpSettings.TimeComparisonGranularity;
            UseLargeBuffers = sftpSettings.UseLargeBuffers;
            DisableFxpStatWorkaround = sftpSettings.DisableFxpStatWorkaround;
            DisablePathNormalization = sftpSettings.DisablePathNormalization;
            DisablePutFileZeroOffsetTruncate = sftpSettings.DisablePutFileZeroOffsetTruncate;
            DisableSftp4 = sftpSettings.DisableSftp4;
            DisableTransferQueue = sftpSettings.DisableTransferQueue;
            SshParameters = sftpSettings.SshParameters;
            TryPasswordFirst = sftpSettings.TryPasswordFirst;
            UsePosixRename = sftpSettings.UsePosixRename;
            UseReadWriteModeForDownloads = sftpSettings.UseReadWriteModeForDownloads;
            UseSmallPackets = sftpSettings.UseSmallPackets;
            WaitForServerWelcomeMessage = sftpSettings.WaitForServerWelcomeMessage;
        }

        /// <summary>
        /// Clears the socket command channel between the client and the FTP server by sending an empty command and waiting for proper response.
        /// </summary>
        public void ClearCommandChannel()
        {
            // For SFTP this does nothing. Any other inner client is cast to Ftp, and that cast
            // throws if Inner holds some other type.
            if (fileTransferClient.Inner is Sftp)
                return;

            ((Ftp)fileTransferClient.Inner).ClearCommandChannel();
        }

        /// <summary>
        /// Clears the socket command channel between the client and the FTP server by sending an empty command and waiting for proper response.
        /// </summary>
        /// <param name="state">An optional state object.</param>
        /// <returns>Task.</returns>
        public Task ClearCommandChannelAsync(object state = null)
        {
            // SFTP has no command channel, so an already completed task is returned. Callers can
            // await it the same way as the FTP path.
            if (fileTransferClient.Inner is Sftp)
            {
                TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
                // The result value carries no meaning; only the completed state matters.
                tcs.SetResult(new object());
                return tcs.Task;
            }

            // The state argument is not forwarded; null is passed instead.
            return ((Ftp)fileTransferClient.Inner).ClearCommandChannelAsync(null);
        }

        #region Common

        /// <summary>
        /// Local copy of the FTP setting. It survives switching protocols, so it is still there if
        /// an FTP session is created later.
        /// </summary>
        bool ftpSecureTransfers;

        /// <summary>
        /// Gets or sets a value indicating whether to use secure file transfers. For SFTP, this value is always <b>true</b>.
        /// </summary>
        public bool FtpSecureTransfers
        {
            get
            {
                // For SFTP the stored value is hidden and true is reported, whatever was set.
                if (fileTransferClient.Inner != null && fileTransferClient.Inner is Sftp)
                    return true;

                return ftpSecureTransfers;
            }

            set
            {
                // Always stored, even while an SFTP client is active, so the choice is kept for a
                // later FTP session.
                ftpSecureTransfers = value;

                // Written straight onto the Ftp client, not onto the inner settings. An FTP client
                // that exists before this is set does not receive the value through InnerSettings.
                if (fileTransferClient.Inner != null && fileTransferClient.Inner is Ftp)
                    ((Ftp)fileTransferClient.Inner).SecureTransfers = value;
            }
        }

        /// <exception cref="InvalidOperationException">Inner instance is not set.</exception>
        void CheckInnerClientExistence()
        {
            // Guard for members that need an attached session settings object.
            if (iftpSettings == null)
                throw new InvalidOperationException("Inner instance is not set.");
        }

        /// <summary>
        /// Common option. Like the others below, it is stored locally first and then forwarded, if
        /// a session is attached.
        /// </summary>
        bool useLargeBuffers = false;

        /// <summary>
        /// Gets or sets a value indicating whether to use large buffers when transferring files. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool UseLargeBuffers
        {
            get
            {
                return useLargeBuffers;
            }

            set
            {
                useLargeBuffers = value;
                
                if (iftpSettings != null)
                    iftpSettings.UseLargeBuffers = value;
            }
        }

        LinkFollowMode linkProcessingMode;
        
        /// <summary>
        /// Gets or sets a value indicating how to process links when uploading or downloading multiple files. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public LinkFollowMode MultiFileLinkMode
        {
            get
            {
                return linkProcessingMode;
            }

            set
            {
                linkProcessingMode = value;

                if (iftpSettings != null)
                    iftpSettings.MultiFileLinkMode = value;
            }
        }

        FileModeMode moveMode;

        /// <summary>
        /// Gets or sets a value indicating how to move multiple files. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public FileModeMode MultiFileMoveMode
        {
            get
            {
                return moveMode;
            }

            set
            {
                moveMode = value;

                if (iftpSettings != null)
                    iftpSettings.MultiFileMoveMode = value;
            }
        }

        FileItemDateTimeType itemDateTimes;

        /// <summary>
        /// Gets or sets a value representing set of date and time options to restore after a file is transferred. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public FileItemDateTimeType RestoreDateTime
        {
            get
            {
                return itemDateTimes;
            }

            set
            {
                itemDateTimes = value;

                if (iftpSettings != null)
                    iftpSettings.RestoreDateTime = value;
            }
        }

        TimeComparisonType timeComparisonGranularity;

        /// <summary>
        /// Gets or sets precision level used when comparing times, which can affect synchronization behavior, if remote server is unable to provide time with the required precision. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public TimeComparisonType TimeComparisonGranularity
        {
            get
            {
                return timeComparisonGranularity;
            }

            set
            {
                timeComparisonGranularity = value;

                if (iftpSettings != null)
                    iftpSettings.TimeComparisonGranularity = value;
            }
        }

        bool recheckItemExistence;

        /// <summary>
        /// Gets or sets a value indicating whether item existence should be re-checked when issuing item list update. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool RecheckItemExistence
        {
            get
            {
                return recheckItemExistence;
            }

            set
            {
                recheckItemExistence = value;

                if (iftpSettings != null)
                    iftpSettings.RecheckItemExistence = value;
            }
        }

        bool disableProgressPercentage;

        /// <summary>
        /// Gets or sets a value indicating whether to disable calculation of transfer progress percentage. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DisableProgressPercentage
        {
            get
            {
                return disableProgressPercentage;
            }

            set
            {
                disableProgressPercentage = value;

                if (iftpSettings != null)
                    iftpSettings.DisableProgressPercentage = value;
            }
        }

        bool raiseEventsFromCurrentThread = false;

        /// <summary>
        /// Gets or sets a value indicating whether to raise events from the calling thread (true) or from the operation initiating thread (false). This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool RaiseEventsFromCurrentThread
        {
            get
            {
                return raiseEventsFromCurrentThread;
            }

            set
            {
                raiseEventsFromCurrentThread = value;

                if (iftpSettings != null)
                    iftpSettings.RaiseEventsFromCurrentThread = value;
            }
        }

        #endregion

        #region FTP

        /// <summary>
        /// FTP-only option. Like every member in this region, it is forwarded only when the
        /// attached settings are FtpSettings. Under SFTP it is just stored.
        /// </summary>
        bool doNotSendSignals;

        /// <summary>
        /// Gets or sets a value indicating whether not to send TELNET protocol signals. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DoNotSendSignals
        {
            get
            {
                return doNotSendSignals;
            }
            
            set 
            {
                doNotSendSignals = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).DoNotSendSignals = value;
            }
        }
        
        bool doNotSendAbort;

        /// <summary>
        /// Gets or sets a value indicating whether not to send transfer abort signal when cancelling command in progress. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DoNotSendAbort
        {
            get
            {
                return doNotSendAbort;
            }
            
            set 
            {
                doNotSendAbort = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).DoNotSendAbort = value;
            }
        }

        bool keepAliveDuringTransfer;

        /// <summary>
        /// Gets or sets a value indicating whether to send keep-alive signals over control connection when transferring file and not transferring data. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool KeepAliveDuringTransfer
        {
            get
            {
                return keepAliveDuringTransfer;
            }

            set
            {
                keepAliveDuringTransfer = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).KeepAliveDuringTransfer = value;
            }
        }

        bool forceSilentCcc = false;

        /// <summary>
        /// Gets or sets a value indicating whether to forcibly use silent CCC protocol for clear command channel mode upgrade. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool ForceSilentCcc
        {
            get
            {
                return forceSilentCcc;
            }

            set
            {
                forceSilentCcc = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).ForceSilentCcc = value;
            }
        }

        bool forceActiveCcc = false;

        /// <summary>
        /// Gets or sets a value indicating whether to actively send CCC protocol command, instead of just waiting for server to issue it. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool ForceActiveCcc
        {
            get
            {
                return forceActiveCcc;
            }

            set
            {
                forceActiveCcc = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).ForceActiveCcc = value;
            }
        }

        bool sendDataAsynchronously = false;
        
        /// <summary>
        /// Gets or sets a value indicating whether to send transfer progress event data from a background thread. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool SendDataAsynchronously
        {
            get
            {
                return sendDataAsynchronously;
            }

            set
            {
                sendDataAsynchronously = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).SendDataAsynchronously = value;
            }
        }

        bool timeoutAsynchronousMethods = false;

        /// <summary>
        /// Gets or sets a value indicating whether to issue timeout on any long asynchronous method exceeding the idle timeout. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool TimeoutAsynchronousMethods
        {
            get
            {
                return timeoutAsynchronousMethods;
            }
            set
            {
                timeoutAsynchronousMethods = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).TimeoutAsynchronousMethods = value;
            }
        }

        bool doNotDetectFeatures = false;

        /// <summary>
        /// Gets or sets a value indicating whether to forcibly disable server feature detection. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DoNotDetectFeatures
        {
            get
            {
                return doNotDetectFeatures;
            }
            set
            {
                doNotDetectFeatures = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).DoNotDetectFeatures = value;
            }
        }

        bool ignorePassiveModeAddress = false;

        /// <summary>
        /// Gets or sets a value indicating whether to use the host address for making all passive mode connections. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool IgnorePassiveModeAddress
        {
            get
            {
                return ignorePassiveModeAddress;
            }

            set
            {
                ignorePassiveModeAddress = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).IgnorePassiveModeAddress = value;
            }
        }

        bool enableMultipleBlockingCalls = false;

        /// <summary>
        /// Gets or sets a value indicating whether multiple blocking calls can be made when performing some long hanging operations. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool EnableMultipleBlockingCalls
        {
            get
            {
                return enableMultipleBlockingCalls;
            }

            set
            {
                enableMultipleBlockingCalls = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).EnableMultipleBlockingCalls = value;
            }
        }

        bool pauseBeforeUploadClose = false;

        /// <summary>
        /// Gets or sets a value indicating whether to add an extra delay before closing a data channel when uploading a file. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool PauseBeforeUploadClose
        {
            get
            {
                return pauseBeforeUploadClose;
            }

            set
            {
                pauseBeforeUploadClose = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).PauseBeforeUploadClose = value;
            }
        }

        bool disableInvalidPassiveModeAddressWorkaround;

        /// <summary>
        /// Gets or sets a value indicating whether to forcibly disable the workaround for invalid passive mode addresses. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DisableInvalidPassiveModeAddressWorkaround
        {
            get
            {
                return disableInvalidPassiveModeAddressWorkaround;
            }
            set
            {
                disableInvalidPassiveModeAddressWorkaround = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).DisableInvalidPassiveModeAddressWorkaround = value;
            }
        }

        bool enableControlConnectionFlushing;

        /// <summary>
        /// Gets or sets a value indicating whether to enable control connection flushing. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool EnableControlConnectionFlushing
        {
            get
            {
                return enableControlConnectionFlushing;
            }

            set
            {
                enableControlConnectionFlushing = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).EnableControlConnectionFlushing = value;
            }
        }

        bool connectPassiveLater;

        /// <summary>
        /// Gets or sets a value indicating whether to connect passive data channel client later when transferring a file, rather than upfront. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool ConnectPassiveLater
        {
            get
            {
                return connectPassiveLater;
            }

            set
            {
                connectPassiveLater = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).ConnectPassiveLater = value;
            }
        }

        bool reuseControlConnectionSession = false;

        /// <summary>
        /// Gets or sets a value indicating whether data connections should reuse the control connection's context. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool ReuseControlConnectionSession
        {
            get
            {
                return reuseControlConnectionSession;
            }
            set
            {
                reuseControlConnectionSession = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).ReuseControlConnectionSession = value;
            }
        }

        bool forceListHiddenFiles = false;

        /// <summary>
        /// Gets or sets a value indicating whether to issue "LIST -a" command (instead of just "LIST") when requesting current directory file listing. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool ForceListHiddenFiles
        {
            get
            {
                return forceListHiddenFiles;
            }

            set
            {
                forceListHiddenFiles = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).ForceListHiddenFiles = value;
            }
        }

        FtpChecksumType ftpChecksumType;

        /// <summary>
        /// Gets or sets a value indicating preferred cryptographic hash algorithm type to be used when verifying transferred data. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public FtpChecksumType PreferredChecksumType
        {
            get
            {
                return ftpChecksumType;
            }
            
            set 
            {
                ftpChecksumType = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).PreferredChecksumType = value;
            }
        }

        /// <summary>
        /// Interval in seconds, per the summary. It is forwarded unchecked, so zero or negative
        /// values reach the FTP settings as given.
        /// </summary>
        int keepAliveDuringTransferInterval;

        /// <summary>
        /// Gets or sets a value representing keep-alive interval in seconds to be used when transferring file and not transferring data, if <b>KeepAliveDuringTransfer</b> is enabled. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public int KeepAliveDuringTransferInterval
        {
            get
            {
                return keepAliveDuringTransferInterval;
            }

            set
            {
                keepAliveDuringTransferInterval = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).KeepAliveDuringTransferInterval = value;
            }
        }

        int keepAliveDuringIdleInterval = 0;
        
        /// <summary>
        /// Gets or sets a value representing keep-alive interval in seconds to be used in idle state of client on control connection. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public int KeepAliveDuringIdleInterval
        {
            get
            {
                return keepAliveDuringIdleInterval;
            }

            set
            {
                keepAliveDuringIdleInterval = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).KeepAliveDuringIdleInterval = value;
            }
        }

        bool forceMdtmForGetFileDateTime;

        /// <summary>
        /// Gets or sets a value indicating whether to force MDTM command when retrieving file date and time. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool ForceMdtmForGetFileDateTime
        {
            get
            {
                return forceMdtmForGetFileDateTime;
            }

            set
            {
                forceMdtmForGetFileDateTime = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).ForceMdtmForGetFileDateTime = value;
            }
        }

        /// <summary>
        /// May be null. It is forwarded as is, with no check.
        /// </summary>
        string uploadCommand;

        /// <summary>
        /// Gets or sets value which overrides upload command. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public string UploadCommand
        {
            get
            {
                return uploadCommand;
            }
            set
            {
                uploadCommand = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).UploadCommand = value;
            }
        }

        bool useLegacyPaths;
        
        /// <summary>
        /// Gets or sets a value indicating whether to force using the deprecated directory tree mechanism. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool UseLegacyPaths
        {
            get
            {
                return useLegacyPaths;
            }

            set
            {
                useLegacyPaths = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).UseLegacyPaths = value;
            }
        }

        string as400ListingDateFormat;

        /// <summary>
        /// Gets or sets format for date-time parsing in AS400 directory listings. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public string As400ListingDateFormat
        {
            get
            {
                return as400ListingDateFormat;
            }

            set
            {
                as400ListingDateFormat = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).As400ListingDateFormat = value;
            }
        }

        bool disableImplicitAs400NameFormat;

        /// <summary>
        /// Gets or sets a value indicating whether to prevent name format from being implicitly set to AS400 format, depending on file listing format. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DisableImplicitAs400NameFormat
        {
            get
            {
                return disableImplicitAs400NameFormat;
            }

            set
            {
                disableImplicitAs400NameFormat = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).DisableImplicitAs400NameFormat = value;
            }
        }

        FtpSecureUpgradeType ftpSecureUpgradeType;
        
        /// <summary>
        /// Gets or sets a value indicating how the control connection is secured. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public FtpSecureUpgradeType SslUpgradeType
        {
            get
            {
                return ftpSecureUpgradeType;
            }

            set
            {
                ftpSecureUpgradeType = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).SslUpgradeType = value;
            }
        }

        bool reuseSslSessions;

        /// <summary>
        /// Gets or sets a value indicating whether data connections should reuse control connection's TLS session. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool SslReuseSessions
        {
            get
            {
                return reuseSslSessions;
            }

            set
            {
                reuseSslSessions = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((FtpSettings)iftpSettings).SslReuseSessions = value;
            }
        }

        bool sslAcceptAllCertificates = false;
        
        /// <summary>
        /// Gets or sets a value indicating whether to accept all secure remote connection authentication requests and proceed without any certificate verification. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool SslAcceptAllCertificates
        {
            get
            {
                return sslAcceptAllCertificates;
            }
            set
            {
                sslAcceptAllCertificates = value;

                // The double cast reaches the SslSettings member, the same way InnerSettings and
                // LoadDefaults do.
                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((SslSettings)(FtpSettings)iftpSettings).SslAcceptAllCertificates = value;
            }
        }

        TlsVersion tlsProtocols;

        /// <summary>
        /// Gets or sets a value indicating requested TLS version(s). This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public TlsVersion SslAllowedVersions
        {
            get
            {
                return tlsProtocols;
            }
            set
            {
                tlsProtocols = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((SslSettings)(FtpSettings)iftpSettings).SslAllowedVersions = value;
            }
        }

        string serverName;

        /// <summary>
        /// Gets or sets a value indicating TLS authentication server identity name. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public string SslServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                serverName = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((SslSettings)(FtpSettings)iftpSettings).SslServerName = value;
            }
        }

        TlsCipherSuite allowedCipherSuites;

        /// <summary>
        /// Gets or sets a value indicating specific cipher suite algorithms allowed for TLS connection. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public TlsCipherSuite SslAllowedSuites
        {
            get
            {
                return allowedCipherSuites;
            }

            set
            {
                allowedCipherSuites = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((SslSettings)(FtpSettings)iftpSettings).SslAllowedSuites = value;
            }
        }

        bool sslDoNotInsertEmptyFragment;
        
        /// <summary>
        /// Gets or sets a value indicating whether to prohibit additional TLS empty fragment insertions to cipher block-chained connections. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool SslDoNotInsertEmptyFragment
        {
            get
            {
                return sslDoNotInsertEmptyFragment;
            }

            set
            {
                sslDoNotInsertEmptyFragment = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((SslSettings)(FtpSettings)iftpSettings).SslDoNotInsertEmptyFragment = value;
            }
        }
        
        /// <summary>
        /// Null until LoadDefaults runs, which then sets it to whatever a fresh FtpSettings
        /// reports.
        /// </summary>
        IServerCertificateValidator certificateVerifier = null;

        /// <summary>
        /// Gets or sets value providing server certificate validation callback. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public IServerCertificateValidator SslServerCertificateVerifier
        {
            get
            {
                return certificateVerifier;
            }

            set
            {
                certificateVerifier = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((SslSettings)(FtpSettings)iftpSettings).SslServerCertificateVerifier = value;
            }
        }

        IClientCertificateNeededHandler certificateRequestHandler = null;

        /// <summary>
        /// Gets or sets a value providing an optional callback, used to specify client certificate, if requested by the remote server. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public IClientCertificateNeededHandler SslClientCertificateRequestHandler
        {
            get
            {
                return certificateRequestHandler;
            }
            set
            {
                certificateRequestHandler = value;

                if (iftpSettings != null && iftpSettings is FtpSettings)
                    ((SslSettings)(FtpSettings)iftpSettings).SslClientCertificateRequestHandler = value;
            }
        }

        #endregion

        #region SFTP

        /// <summary>
        /// The reference is shared with the attached SftpSettings, so changes made inside the
        /// object reach the session without calling this setter.
        /// </summary>
        SshParameters sshParameters;

        /// <summary>
        /// Gets or sets value providing various SSH connection/session parameters.
        /// </summary>
        public SshParameters SshParameters
        {
            get
            {
                return sshParameters;
            }
            set
            {
                sshParameters = value;

                // SFTP-only option. Like every member in this region, it is forwarded only when
                // the attached settings are SftpSettings.
                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).SshParameters = value;
            }
        }

        bool disableSftp4;

        /// <summary>
        /// Gets or sets a value indicating whether to forcibly disable most sftp4 features even if server supports it. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DisableSftp4
        {
            get
            {
                return disableSftp4;
            }
            set
            {
                disableSftp4 = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).DisableSftp4 = value;
            }
        }

        bool disableTransferQueue;

        /// <summary>
        /// Gets or sets a value indicating whether to forcibly disable server request handling queue while transferring files. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DisableTransferQueue
        {
            get
            {
                return disableTransferQueue;
            }

            set
            {
                disableTransferQueue = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).DisableTransferQueue = value;
            }
        }

        /// <summary>
        /// Holds the download-mode option, even though the field name says uploads.
        /// </summary>
        bool useReadWriteModeForUploads;

        /// <summary>
        /// Gets or sets a value indicating whether to use read-write mode when opening files for downloading. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool UseReadWriteModeForDownloads
        {
            get
            {
                return useReadWriteModeForUploads;
            }

            set
            {
                useReadWriteModeForUploads = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).UseReadWriteModeForDownloads = value;
            }
        }

        bool useSmallPackets;

        /// <summary>
        /// Gets or sets a value indicating whether to force sending small packets to the server while downloading or uploading files. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool UseSmallPackets
        {
            get
            {
                return useSmallPackets;
            }

            set
            {
                useSmallPackets = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).UseSmallPackets = value;
            }
        }

        bool waitForServerWelcomeMessage;
        
        /// <summary>
        /// Gets or sets a value indicating whether to force waiting for server welcome message before continuing the session. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool WaitForServerWelcomeMessage
        {
            get
            {
                return waitForServerWelcomeMessage;
            }

            set
            {
                waitForServerWelcomeMessage = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).WaitForServerWelcomeMessage = value;
            }
        }

        bool tryPasswordFirst;

        /// <summary>
        /// Gets or sets a value indicating whether to try password authentication method before keyboard-interactive. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool TryPasswordFirst
        {
            get
            {
                return tryPasswordFirst;
            }

            set
            {
                tryPasswordFirst = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).TryPasswordFirst = value;
            }
        }

        bool usePosixRename;

        /// <summary>
        /// Gets or sets a value indicating whether to use PosixRename extension instead of Rename. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool UsePosixRename
        {
            get
            {
                return usePosixRename;
            }

            set
            {
                usePosixRename = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).UsePosixRename = value;
            }
        }

        bool disablePutFileZeroOffsetTruncate;

        /// <summary>
        /// Gets or sets a value indicating whether to skip the truncate flag for uploads at offset zero. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DisablePutFileZeroOffsetTruncate
        {
            get
            {
                return disablePutFileZeroOffsetTruncate;
            }

            set
            {
                disablePutFileZeroOffsetTruncate = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).DisablePutFileZeroOffsetTruncate = value;
            }
        }

        bool disableFxpStatWorkaround;

        /// <summary>
        /// Gets or sets a value indicating whether to disable the FXP stat workaround. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DisableFxpStatWorkaround
        {
            get
            {
                return disableFxpStatWorkaround;
            }

            set
            {
                disableFxpStatWorkaround = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).DisableFxpStatWorkaround = value;
            }
        }

        bool disablePathNormalization;

        /// <summary>
        /// Gets or sets a value indicating whether to disable remote path normalization. This value is persistent after instance disposal and reinitialization.
        /// </summary>
        public bool DisablePathNormalization
        {
            get
            {
                return disablePathNormalization;
            }

            set
            {
                disablePathNormalization = value;

                if (iftpSettings != null && iftpSettings is SftpSettings)
                    ((SftpSettings)iftpSettings).DisablePathNormalization = value;
            }
        }

        #endregion

        #endregion
    }
}
