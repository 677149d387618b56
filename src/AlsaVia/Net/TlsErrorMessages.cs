/*
 * Holds the fixed English message texts for errors in a TLS/SSL socket layer: socket state and
 * usage, protocol version negotiation, cipher and algorithm support, handshake message order and
 * format, certificate verification, timeouts and certificate chains. The members are compile-time
 * string constants with no shared state and no required call order. A few texts contain composite
 * format placeholders such as {0} and {1}, which must be filled, for example with String.Format,
 * before the text is shown.
 */
using global::System;

namespace AlsaVia.Net {

	/// <summary>
	/// With no access modifier the class is internal, so only its own assembly can use it. Being
	/// static, it cannot be instantiated. Const values are copied into each place that reads them
	/// at compile time, so a changed text appears only after that code is rebuilt.
	/// </summary>
	static class TlsErrorMessages {
		public const string CannotChangeParametersInUse = "Cannot change parameters that are being used for a socket at the moment.";
		/// <summary>
		/// {0} takes the operation name, so passing Read yields "EndRead was already called for
		/// this operation."
		/// </summary>
		public const string EndMethodAlreadyCalled = "End{0} was already called for this operation.";
		public const string OnlyStreamSocketsSupported = "Only stream sockets are supported.";
		public const string NonBlockingSocketsNotSupported = "Non-blocking sockets are not supported.";
		public const string OnlyTcpSocketsSupported = "Only TCP sockets are supported.";
		public const string ListenOnSecuredSocketUnsupported = "Unable to listen on a secured socket.";
		public const string SocketAlreadySecured = "Socket is already secured.";
		public const string SocketNotSecuredYet = "Socket has not been secured yet.";
		/// <summary>
		/// Covers a policy that asks the peer for a client certificate while the list of accepted
		/// certificate authorities is empty.
		/// </summary>
		public const string ClientCertificateAuthoritiesMissing = "Certificate policy set to request client certificate, but no accepted certificate authorities were specified.";
		public const string SessionAlreadyInCache = "This session was already added into session cache.";
		public const string SecureCommunicationException = "An exception in secure communication has occurred.";
		public const string ProtocolVersionNotSpecified = "TLS/SSL protocol version not specified or not allowed.";
		/// <summary>
		/// These three texts cover separate cases: a server version that the client knows but has
		/// disabled, one the client does not implement at all, and one above the version the client
		/// offered.
		/// </summary>
		public const string ServerProtocolVersionNotEnabled = "Server is trying to use a version of TLS/SSL protocol that is not enabled at the client.";
		public const string ServerProtocolVersionUnsupportedByClient = "Server is trying to use a version of TLS/SSL protocol that is not supported by the client.";
		public const string ServerHigherProtocolVersionRequested = "Server is trying to use a higher version of the TLS/SSL protocol that requested by the client.";
		public const string DisallowedProtocolVersion = "Disallowed TLS/SSL protocol version.";
		public const string UnsupportedProtocolVersion = "Unsupported TLS/SSL protocol version.";
		public const string UnsupportedCipherSuite = "Unsupported cipher suite.";
		public const string UnsupportedMacAlgorithm = "Unsupported MAC algorithm.";
		public const string UnsupportedAlgorithm = "Unsupported algorithm.";
		public const string UnexpectedAlgorithm = "Unexpected algorithm.";
		public const string UnsupportedEntity = "Unsupported entity.";
		/// <summary>
		/// In TLS, ChangeCipherSpec must come before Finished, so a Finished message received
		/// without it breaks the handshake order.
		/// </summary>
		public const string FinishedWithoutChangeCipherSpec = "Received Finished, but the preceding ChangeCipherSpec was missing.";
		public const string UnknownHandshakeMessage = "Received unknown handshake message.";
		/// <summary>
		/// {0} names the message type, so "ClientHello" gives "Invalid ClientHello message."
		/// </summary>
		public const string InvalidMessageFormat = "Invalid {0} message.";
		public const string InvalidSessionId = "Message with invalid SessionID.";
		public const string InvalidFinishedVerifyData = "Invalid Finished verify data.";
		public const string NoSupportedCipherFromClient = "Client provided no supported cipher.";
		public const string ClientOnlySupportsSsl2 = "Client only supports the deprecated SSL 2.0 protocol";
		/// <summary>
		/// {0} names whatever arrived out of order, for example a handshake message type.
		/// </summary>
		public const string UnexpectedMessageReceived = "Received unexpected {0}.";
		public const string UnencryptedApplicationData = "Received unencrypted application data.";
		public const string UnsupportedSsl2Message = "Received unsupported and deprecated SSL 2.0 message.";
		public const string ConnectionClosedByRemote = "Connection was closed by the remote connection end.";
		public const string SocketClosed = "Socket was closed.";
		public const string InvalidArgumentForEndMethod = "Invalid argument for End{0} method.";
		public const string CertificateVerifierException = "An exception occurred in certificate verifier.";
		public const string CertificateRequestHandlerException = "An exception occurred in certificate request handler.";
		/// <summary>
		/// The following texts each describe one reason a verifier can give for rejecting the
		/// server certificate.
		/// </summary>
		public const string ServerCertificateBad = "Server certificate was rejected by the verifier because it is bad.";
		public const string ServerCertificateUnsupported = "Server certificate was rejected by the verifier because it is unsupported.";
		public const string ServerCertificateRevoked = "Server certificate was rejected by the verifier because it is revoked.";
		public const string ServerCertificateExpired = "Server certificate was rejected by the verifier because it has expired.";
		public const string ServerCertificateUnknownAuthority = "Server certificate was rejected by the verifier because of an unknown certificate authority.";
		/// <summary>
		/// Takes two arguments in a fixed order: {0} is the certificate's common name and {1} is
		/// the expected hostname; swapping them would make the message misleading.
		/// </summary>
		public const string ServerCertificateNameMismatch = "Server certificate was rejected by the verifier because the certificate's common name '{0}' does not match the hostname '{1}'.";
		public const string ServerCertificateOtherProblem = "Server certificate was rejected by the verifier because of other problem.";
		public const string RevocationCheckUnavailable = "Unable to perform revocation check of the server certificate.";
		public const string ServerCertificateHashUnsupported = "Server certificate signature uses a hash algorithm that is not supported on this platform.";
		/// <summary>
		/// {0} names the message. These two texts report which side sent a message that the
		/// receiving end does not expect from that side.
		/// </summary>
		public const string ReceivedMessageFromClient = "Received {0} from a client.";
		public const string ReceivedMessageFromServer = "Received {0} from a server.";
		public const string ServerHelloDoneWithoutCertificate = "Received ServerHelloDone, but the certificate was not received from the server.";
		public const string UnexpectedCertificateForAnonymousCipher = "Received unexpected Certificate while negotiating anonymous cipher.";
		public const string ServerHelloDoneHandshakePending = "Received ServerHelloDone, but another handshake is already pending.";
		public const string ServerKeyExchangeSignatureUnverifiable = "Unable to verify ServerKeyExchange signature.";
		public const string ServerKeyExchangeNotFromServer = "ServerKeyExchange message was not sent by the server.";
		public const string InvalidExportableCipherKeyLength = "Invalid key length for exportable cipher.";
		/// <summary>
		/// Applies while a send or receive is still running on the connection.
		/// </summary>
		public const string SilentUnprotectUnavailable = "Silent unprotect is not possible at the moment, because sending or receiving is in progress.";
		public const string OperationTimedOut = "The operation was not completed within the specified time limit.";
		/// <summary>
		/// Reports a timeout argument that falls outside the accepted range; the bounds are not
		/// defined in this class.
		/// </summary>
		public const string TimeoutOutOfRange = "Timeout is out of range of valid values.";
		public const string ChainEmpty = "The chain is empty.";
		/// <summary>
		/// The first certificate in a chain is the one that needs a private key, since the local
		/// end must prove ownership of it.
		/// </summary>
		public const string FirstChainCertificateNoPrivateKey = "The first certificate in the chain does not have an associated private key.";
		public const string OperationNotSupportedOnSocketType = "The operation is not supported on the undelying socket type.";
		/// <summary>
		/// Reports an ephemeral Diffie-Hellman prime from the server that the client considers too
		/// weak to accept.
		/// </summary>
		public const string WeakEphemeralDiffieHellmanPrime = "Ephemeral Diffie-Hellman prime received from the server is considered weak.";
	}
}
