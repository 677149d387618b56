using System;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace AlsaVia.Net {
	/// <summary>
	/// Represents the state of the SSH connection.
	/// </summary>
	[Serializable]
	public class SshConnectionState {
        private readonly bool _connected;
        private readonly int _errorCode;

        /// <summary>
        /// Shared instance for a successful connection: connected, with error code 0. The type is
        /// immutable, so sharing it is possible.
        /// </summary>
        internal static readonly SshConnectionState Succeeded = new SshConnectionState(true, 0);

        /// <summary>
        /// Internal, so only this library creates states; both fields are fixed at construction.
        /// </summary>
        internal SshConnectionState(bool connected, int errorCode) {
            _connected = connected;
            _errorCode = errorCode;
        }

		/// <summary>
		/// Gets value indicating whether it is connected to the server.
		/// </summary>
		public bool Connected { 
            get {
                return _connected;
            }
        }

		/// <summary>
		/// Gets the native error code. A value of 0 means that no error occurred.
		/// </summary>
		public int NativeErrorCode { 
            get {
                return _errorCode; 
            } 
        }
	} // SshConnectionState
}
