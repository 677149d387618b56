using AlsaVia.Net;
using System;

namespace AlsaVia.Net
{
    /// <summary>
    /// Provides data for the <see cref="Ftp.TlsDebug"/> event.
    /// </summary>
    /// <remarks>
    /// This event is an Ftp-specific expansion of the <see cref="AlsaVia.Net.TlsDebugEventArgs"/> event arguments.
    /// </remarks>
    [Serializable]
    public class FtpTlsDebugEventArgs : TlsDebugEventArgs
    {
        /// <summary>
        /// Tells whether the TLS event came from the control connection or a data connection.
        /// </summary>
        private FtpConnection m_connection;

        /// <summary>
        /// Gets the connection description.
        /// </summary>
        public FtpConnection Connection 
        {
            get { return m_connection; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpTlsDebugEventArgs"/> class.
        /// </summary>
        /// <param name="connection">The connection this event pertains to.</param>
        /// <param name="debugEvent">The debug event to base this one on.</param>
        public FtpTlsDebugEventArgs(FtpConnection connection, TlsDebugEventArgs debugEvent)
            :
            base(debugEvent.Type, debugEvent.Source, debugEvent.Level)
        {
            m_connection = connection;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpTlsDebugEventArgs"/> class.
        /// </summary>
        /// <param name="connection">The connection this event pertains to.</param>
        /// <param name="debugEvent">The debug event to base this one on.</param>
        /// <param name="data">The raw data of the debug event.</param>
        internal FtpTlsDebugEventArgs(FtpConnection connection, TlsDebugEventArgs debugEvent, byte[] data)
            :
            base(debugEvent.Type, debugEvent.Source, debugEvent.Level, data, 0, data.Length)
        {
            m_connection = connection;
        }
    }
}
