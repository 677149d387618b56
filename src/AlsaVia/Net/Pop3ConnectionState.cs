namespace AlsaVia.Net {
    using System;

    /// <summary>
    /// Specifies connection state for a Pop3 object.
    /// </summary>
    [Serializable]
    public class Pop3ConnectionState {

        /// <summary>
        /// Represents a connected state with no error code.
        /// </summary>
        internal static readonly Pop3ConnectionState Connected = new Pop3ConnectionState(true, 0);

        private readonly bool _connected;
        private readonly int _nativeErrorCode;

        /// <summary>
        /// Specifies whether a Pop3 object is connected to the server.
        /// </summary>
        public bool Connection {
            get { return _connected; }
        }

        /// <summary>
        /// Specifies the native error code.
        /// </summary>
        public int NativeErrorCode {
            get { return _nativeErrorCode; }
        }

        internal Pop3ConnectionState(bool connected, int nativeErrorCode) {
            _connected = connected;
            _nativeErrorCode = nativeErrorCode;
        }
    }
}
