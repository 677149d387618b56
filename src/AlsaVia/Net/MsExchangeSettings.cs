using System.Globalization;

namespace AlsaVia.Net
{
    /// <summary>
    /// Provides configuration settings for the EWS client connection protocol.
    /// </summary>
    public class MsExchangeSettings : SslSettings
    {
        CultureInfo cultureInfo;
        CultureInfo containerFoldersCulture;
        bool raiseEventsFromCurrentThread;

        /// <summary>
        /// Passes the inherited secure-connection settings through unchanged.
        /// </summary>
        internal TlsParameters ToTlsParameters()
        {
            return base.ToParameters();
        }

        /// <summary>
        /// Gets/sets Exchange server language.
        /// </summary>
        public CultureInfo Culture
        {
            get { return containerFoldersCulture; }
            set { containerFoldersCulture = value; }
        }

        /// <summary>
        /// Prefers the public Culture. The value stored through this setter is used only when
        /// Culture is null, and the getter does not return it when Culture is set.
        /// </summary>
        internal CultureInfo EffectiveCulture
        {
            get { return Culture == null ? cultureInfo : Culture; }
            set { cultureInfo = value; }
        }

        /// <summary>
        /// Enables/disables raising events in the current thread.
        /// </summary>
        public bool RaiseEventsFromCurrentThread
        {
            get { return raiseEventsFromCurrentThread; }
            set { raiseEventsFromCurrentThread = value; }
        }
    }
}
