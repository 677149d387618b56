/*
 * Answers SSH user-authentication callbacks for a server and accepts only the "ssh-connection"
 * service. GetSupportedAlgorithms offers the methods that both the server allows for the user and
 * the module host enables. The password and key connect calls check credentials through
 * Server.Authenticate and, on success, wrap the user in an SshAuthSession, which opens subsystem
 * channels and tunnels through the module host for that user. Connect and OpenSession return null,
 * and VerifyHostKey returns false.
 */
using System;
using System.Collections.Generic;
using System.Net;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Servers {
	internal class SshServerAuth : ISshClient {
		private readonly Core.Server server;
		private readonly Core.ServerModuleHost moduleHost;
		private readonly ISshServer sshServer;

		public SshServerAuth(Core.Server server, Core.ServerModuleHost moduleHost, ISshServer sshServer) {
			this.server = server;
			this.moduleHost = moduleHost;
			this.sshServer = sshServer;
		}

		private bool IsConnectionService(string service) {
			return service == "ssh-connection";
		}

		bool ISshClient.CanAuthenticate(string service, string userName) {
			return IsConnectionService(service);
		}

		string[] ISshClient.GetSupportedAlgorithms(string service, string userName, EndPoint remoteEndPoint) {
			if (!IsConnectionService(service)) {
				return new string[0];
			}
			// The server decides per user name and remote endpoint which method families are
			// permitted.
			AuthenticationMethods allowed = server.GetAuthenticationMethods(sshServer, userName, remoteEndPoint);
			List<string> methods = new List<string>();
			SshAuthnMethod enabled;
			// Only an SshSubsystemHost carries SSH options; any other host enables the full
			// default set.
			SshSubsystemHost host = moduleHost as SshSubsystemHost;
			if (host != null) {
				enabled = host.SshOptions.AuthenticationMethods;
			} else {
				enabled = SshAuthnMethod.Password | SshAuthnMethod.KeyboardInteractive | SshAuthnMethod.PublicKey | SshAuthnMethod.GssapiWithMic;
			}
			// The server's Password permission gates both "password" and "keyboard-interactive",
			// each also needing its own enabled flag. GssapiWithMic may be enabled but never adds
			// an entry here, and the list order is always password, keyboard-interactive,
			// publickey.
			if ((allowed & AuthenticationMethods.Password) == AuthenticationMethods.Password) {
				if ((enabled & SshAuthnMethod.Password) != 0) {
					methods.Add("password");
				}
				if ((enabled & SshAuthnMethod.KeyboardInteractive) != 0) {
					methods.Add("keyboard-interactive");
				}
			}
			if ((allowed & AuthenticationMethods.PublicKey) == AuthenticationMethods.PublicKey && (enabled & SshAuthnMethod.PublicKey) != 0) {
				methods.Add("publickey");
			}
			return methods.ToArray();
		}

		ISshSessionHandle ISshClient.Connect(string service, string userName, EndPoint remoteEndPoint) {
			return null;
		}

		ISshInteractiveAuth ISshClient.OpenSession(string service, string userName, EndPoint remoteEndPoint) {
			return null;
		}

		bool ISshClient.VerifyHostKey(string service, EndPoint remoteEndPoint, string algorithm, string fingerprint) {
			return false;
		}

		ISshSessionHandle ISshClient.ConnectWithPassword(string service, string userName, EndPoint remoteEndPoint, string password) {
			if (!IsConnectionService(service)) {
				return null;
			}
			// Passing a null key makes this a password-only check; a null user means rejection,
			// and the null session tells the caller the attempt failed.
			ServerUser user = server.Authenticate(sshServer, userName, remoteEndPoint, password, null);
			if (user != null) {
				return new SshAuthSession(moduleHost, sshServer, user);
			}
			return null;
		}

		/// <summary>
		/// Reports that any key would be accepted for the service. The actual check happens in
		/// ConnectWithKey through Authenticate.
		/// </summary>
		bool ISshClient.AuthenticateWithKey(string service, string userName, EndPoint remoteEndPoint, SshPublicKey publicKey) {
			if (!IsConnectionService(service)) {
				return false;
			}
			return true;
		}

		ISshSessionHandle ISshClient.ConnectWithKey(string service, string userName, EndPoint remoteEndPoint, SshPublicKey publicKey) {
			if (!IsConnectionService(service)) {
				return null;
			}
			// Here the password is null and the public key carries the credential.
			ServerUser user = server.Authenticate(sshServer, userName, remoteEndPoint, null, publicKey);
			if (user != null) {
				return new SshAuthSession(moduleHost, sshServer, user);
			}
			return null;
		}

		/// <summary>
		/// Ties an authenticated user to the host and SSH server, so each channel request is made
		/// on that user's behalf.
		/// </summary>
		internal class SshAuthSession : ISshSessionHandle {
			private readonly Core.ServerModuleHost moduleHost;
			private readonly ISshServer sshServer;
			private readonly ServerUser user;

			public SshAuthSession(Core.ServerModuleHost moduleHost, ISshServer sshServer, ServerUser user) {
				this.moduleHost = moduleHost;
				this.sshServer = sshServer;
				this.user = user;
			}

			ISshChannel ISshSessionHandle.OpenChannel(string channelType, string extraData) {
				// The channel type alone selects the subsystem; extraData is not passed on.
				return moduleHost.OpenSubsystem(user, sshServer, channelType);
			}

			bool ISshSessionHandle.TryOpenChannel(string channelType, int port, Action<ISshChannel> onOpened) {
				// The port and the onOpened callback go straight to the host, and its result tells
				// whether a tunnel was started.
				return moduleHost.OpenTunnel(user, sshServer, channelType, port, onOpened);
			}

			object ISshSessionHandle.GetNative() {
				// Exposes the authenticated ServerUser as the session's native object.
				return user;
			}
		}
	}
}
