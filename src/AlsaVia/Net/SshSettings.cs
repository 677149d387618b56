using System;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace AlsaVia.Net {
    /// <summary>
    /// User-defined settings.
    /// </summary>
    [Serializable]
    public class SshSettings {
        #region Constructor

        /// <summary>
        /// Ininitalizes the instance.
        /// </summary>
        public SshSettings() {
            // Created eagerly so SshParameters is not null on a new instance, although the public
            // setter can still replace it with null.
            SshParameters = new SshParameters();
        }
        #endregion

        /// <summary>
        /// Makes a shallow copy of the current <see cref="SshSettings"/>. Note that <see cref="SshParameters"/>
        /// sub-object will also refer to the same instance.
        /// </summary>
        /// <returns>Shallow copy of the current <see cref="SshSettings"/>.</returns>
        public SshSettings Clone() {
            // MemberwiseClone copies the fields only, so changing the parameters on the clone also
            // changes them on the original.
            return (SshSettings)MemberwiseClone();
        }

        /// <summary>
        /// Each true flag adds its bit to the result, so with all four false the result is 0. For
        /// example, only TryPasswordFirst and EnableSignaturePadding set gives exactly those two
        /// bits.
        /// </summary>
        internal SshOptions BuildOptions() {
            SshOptions options = 0;
            if (WaitForServerWelcomeMessage) {
                options |= SshOptions.WaitForServerWelcomeMessage;
            }
            if (TryPasswordFirst) {
                options |= SshOptions.TryPasswordFirst;
            }
            if (PostponeChannelClose) {
                 options |= SshOptions.PostponeChannelClose;
            }
            if (EnableSignaturePadding) {
                options |= SshOptions.EnableSignaturePadding;
            }
            return options;
        }

        #region Properties

        ///<summary>
        /// SSH protocol parameters.
        ///</summary>
        public SshParameters SshParameters { get; set; }

        ///<summary>
        /// Gets or sets a value indicating whether events are raised from the current thread.
        ///</summary>
        public bool RaiseEventsFromCurrentThread { get; set; }

        ///<summary>
        /// Gets or sets a value indicating whether to wait for the server's welcome message. Default value is false.
        ///</summary>
        public bool WaitForServerWelcomeMessage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the TryPasswordFirst login option is enabled. Default value is false.
        ///</summary>
        public bool TryPasswordFirst { get; set; }

        ///<summary>
        /// Gets or sets a value indicating whether closing of channels is postponed. Default value is false.
        /// </summary>
        public bool PostponeChannelClose { get; set; }

        ///<summary>
        /// Enables padding of signatures. Default value is false.
        ///</summary>
        public bool EnableSignaturePadding { get; set; }
        #endregion
    } // SshSettings
}
