/*
 * Client and server ends of an SSH session, each giving the session base its key exchange, the
 * verifier for a negotiated algorithm and its authenticator. The client builds everything from one
 * algorithm registry and credential source. It checks the server's host key through a settable
 * HostKeyVerifier and accepts only its own service name. The server asks its factory for a
 * registry on each call, loads the private key for the negotiated host key algorithm and opens
 * only the connection service. Its banner and the credential holder chosen in CreateVerifier pass
 * into the authentication handler.
 */
using System;
using System.Threading;


namespace AlsaVia.Net.Protocols.Ssh
{
	using AlsaVia.Net.Protocols.Ssh.Packets;
	using AlsaVia.Security;

	internal class SshClientTransport : SshSession
	{
		private readonly ISshAlgorithmRegistry algorithmProvider;
		private readonly SshService service;
		private readonly ISshKeyProvider credentials;
		private HostKeyVerifier hostKeyVerifier;

		// event handlers

		private EventHandler<SshMessageEventArgs> messageReceived;

		// constructors & destructor

		internal SshClientTransport(System.Net.Sockets.Socket socket, Type ownerType, Int32 ownerId, Int32 sessionId,
			ISshAlgorithmRegistry algorithmProvider, SshService service, ISshKeyProvider credentials)
			: base(socket, ownerType, ownerId, sessionId, ChannelType.Session)
		{
			if (socket == null)
				throw new ArgumentNullException("socket");
			if (algorithmProvider == null)
				throw new ArgumentNullException("algorithmProvider");
			if (service == null)
				throw new ArgumentNullException("service");
			if (credentials == null)
				throw new ArgumentNullException("credentials");
			this.algorithmProvider = algorithmProvider;
			this.service = service;
			this.credentials = credentials;
		}

		// public events

		public event EventHandler<SshMessageEventArgs> ErrorOccurred
		{
			// Subscribers to ErrorOccurred are stored in messageReceived and called by
			// RaiseMessageReceived. This add is lock-free: it combines on a snapshot and retries
			// when CompareExchange finds the field changed meanwhile.
			add
			{
				EventHandler<SshMessageEventArgs> handler = messageReceived;
				EventHandler<SshMessageEventArgs> compared;
				do
				{
					compared = handler;
					EventHandler<SshMessageEventArgs> updated = (EventHandler<SshMessageEventArgs>)Delegate.Combine(compared, value);
					handler = Interlocked.CompareExchange(ref messageReceived, updated, compared);
				} while ((Object)handler != (Object)compared);
			}
			// Same retry loop as add, but with Delegate.Remove.
			remove
			{
				EventHandler<SshMessageEventArgs> handler = messageReceived;
				EventHandler<SshMessageEventArgs> compared;
				do
				{
					compared = handler;
					EventHandler<SshMessageEventArgs> updated = (EventHandler<SshMessageEventArgs>)Delegate.Remove(compared, value);
					handler = Interlocked.CompareExchange(ref messageReceived, updated, compared);
				} while ((Object)handler != (Object)compared);
			}
		}

		// public properties

		public HostKeyVerifier HostKeyVerifier
		{
			get { return (hostKeyVerifier); }
			set { (hostKeyVerifier) = value; }
		}

		// other methods

		protected internal virtual void VerifyServerKey(SshPublicKey serverKey)
		{
			if (serverKey == null)
				throw new ArgumentNullException("serverKey");
			// Without a verifier no host key is accepted; this raises the same non-fatal
			// KeyExchangeFailed error as an explicit rejection.
			if (this.hostKeyVerifier == null)
				throw new SshException(false, DisconnectReason.KeyExchangeFailed, "Server key could not be verified.");
			if (!this.hostKeyVerifier.VerifyHostKey(serverKey))
				throw new SshException(false, DisconnectReason.KeyExchangeFailed, "Server key was rejected.");
		}


		#region internal methods

		internal void RaiseMessageReceived(String message)
		{
			// Copies the delegate so a concurrent unsubscribe cannot null it between the check and
			// the call.
			EventHandler<SshMessageEventArgs> temp = messageReceived;
			if (temp != null)
				temp(this, new SshMessageEventArgs(message));
		}

		internal override KeyExchange CreateKeyExchange()
		{
			return new KeyExchange(this.algorithmProvider, this, ChannelType.Session);
		}

		/// <summary>
		/// Maps the negotiated exchange name to a client exchange. The group-exchange names pass no
		/// bit size, group1 fixes 1024 bits and group14 fixes 2048. Any other name returns null.
		/// </summary>
		internal override KeyExchangeBase CreateVerifier(String algorithm, String hostKeyAlgorithm)
		{
			switch (algorithm)
			{
				case "diffie-hellman-group-exchange-sha256":
				case "diffie-hellman-group-exchange-sha1":
					return new DiffieHellmanClientExchange(this, hostKeyAlgorithm);
				case "diffie-hellman-group1-sha1":
					return new DiffieHellmanClientExchange(this, hostKeyAlgorithm, 1024);
				case "diffie-hellman-group14-sha1":
					return new DiffieHellmanClientExchange(this, hostKeyAlgorithm, 2048);
			}
			return null;
		}

		internal override SshAuthenticationHandler CreateAuthenticator()
		{
			return new ClientAuthenticationHandler(this, this.service.ServiceName, this.credentials);
		}

		internal SshService AcceptService(String serviceName)
		{
			// A peer naming a different service than this transport was built for gets a fatal
			// ProtocolError.
			if (serviceName != this.service.ServiceName)
				throw new SshException(true, DisconnectReason.ProtocolError, "Service name mismatch.");
			return service;
		}

		#endregion

	}


	internal class SshServerTransport : SshSession
	{
		private readonly IAlgorithmProviderFactory provider;
		private Int32 maxAuthenticationAttempts;
		private String banner;
		private SspiCredentialHolder credentialHolder;

		// constructors & destructor

		internal SshServerTransport(System.Net.Sockets.Socket socket, Type ownerType, Int32 ownerId, Int32 sessionId, IAlgorithmProviderFactory provider)
			: base(socket, ownerType, ownerId, sessionId, ChannelType.Direct)
		{
			if (socket == null)
				throw new ArgumentNullException("socket");
			if (provider == null)
				throw new ArgumentNullException("provider");
			this.provider = provider;
		}

		// public properties

		public Int32 MaxAuthenticationAttempts
		{
			get { return (maxAuthenticationAttempts); }
			set { (maxAuthenticationAttempts) = value; }
		}

		public String Banner
		{
			get { return (banner); }
			set { (banner) = value; }
		}

		// other methods

		internal override KeyExchange CreateKeyExchange()
		{
			return new KeyExchange(this.provider.GetAlgorithmRegistry(), this, ChannelType.Direct);
		}

		/// <summary>
		/// The host key is loaded first, so a missing key fails even when the exchange name is
		/// known. This method also sets credentialHolder, which CreateAuthenticator reads, so the
		/// holder follows the most recent call.
		/// </summary>
		internal override KeyExchangeBase CreateVerifier(String algorithm, String hostKeyAlgorithm)
		{
			var registry = this.provider.GetAlgorithmRegistry();
			SignatureHashAlgorithm sigHashAlg;
			var privateKey = registry.LoadPrivateKey(hostKeyAlgorithm, out sigHashAlg);
			if (privateKey == null)
				throw new SshException(false, DisconnectReason.ByApplication, "Server key not found.");
			// Names starting with gss- get a Kerberos credential holder but still return null from
			// the switch below. All other names clear the holder, so one from an earlier exchange
			// is not reused.
			if (algorithm.StartsWith("gss-", StringComparison.Ordinal)) {
				this.credentialHolder = new SspiCredentialHolder("Kerberos", "host/sftp.example");
			}
			else {
				this.credentialHolder = null;
			}
			switch (algorithm) {
				case "diffie-hellman-group-exchange-sha256":
				case "diffie-hellman-group-exchange-sha1":
					return new DiffieHellmanServerExchange(this, registry, privateKey, sigHashAlg);
				case "diffie-hellman-group1-sha1":
					return new DiffieHellmanServerExchange(this, registry, privateKey, sigHashAlg, 1024);
				case "diffie-hellman-group14-sha1":
					return new DiffieHellmanServerExchange(this, registry, privateKey, sigHashAlg, 2048);
				// The GSS-API (Kerberos) key exchanges need Windows SSPI, which is not built here; the
				// server never offers them (see SshSubsystemHost's key exchange list).
			}
			// unknown algorithm
			return null;
		}

		/// <summary>
		/// Each call builds a fresh handler with the current banner and holder, so a changed Banner
		/// applies to later authentications.
		/// </summary>
		internal override SshAuthenticationHandler CreateAuthenticator()
		{
			var authService = new ServerAuthenticationHandler(this, this.provider, this.credentialHolder);
			authService.SetBanner(this.banner);
			return authService;
		}

		#region internal methods

		internal SshService CreateService(String serviceName, ISshSessionHandle session)
		{
			// Any service name other than ssh-connection gets a fatal ServiceNotAvailable.
			if (serviceName != "ssh-connection")
				throw new SshException(true, DisconnectReason.ServiceNotAvailable, "Service not supported by the server.");

			return new ChannelOpenHandler(session);
		}

		#endregion

	}
}
