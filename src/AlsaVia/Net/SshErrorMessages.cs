/*
 * Gathers fixed English message texts for connection, authentication, disposal and tunnel-setup
 * errors as const fields, so each text is inlined wherever it is referenced.
 */
namespace AlsaVia.Net {
    internal class SshErrorMessages {
        public const string MissingCredentials = "Either private key or password must be specified.";

        public const string NotConnected = "Not connected to the server.";

        public const string NotAuthenticated = "Not authenticated to the server.";

        public const string AlreadyConnecting = "Already connecting to the server.";

        public const string AlreadyConnected = "Already connected to the server.";

        public const string AlreadyAuthenticated = "Already authenticated to the server.";

        public const string GssApiTargetHostRequired = "Target host name needs to be specified for GSSAPI authentication.";

        public const string DisposedDuringOperation = "Ssh object was disposed while an operation was in progress.";

        public const string AuthenticationRequestNotRegistered = "AuthenticationRequest event must be registered first.";

        /// <summary>
        /// Text for the case where a custom ForwardingRequest handler blocks incoming tunnel setup.
        /// </summary>
        public const string IncomingTunnelHandlerConflict = "Unable to initialize incoming tunnel because a custom ForwardingRequest event handler has been registered.";

        /// <summary>
        /// Private, so the class serves only as a holder of constants and cannot be created from
        /// outside.
        /// </summary>
        private SshErrorMessages() {
        }
    }
} 
