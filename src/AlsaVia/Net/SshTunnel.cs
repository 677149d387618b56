using System;
using System.Net;
using System.Net.Sockets;

namespace AlsaVia.Net
{
	/// <summary>
	/// A SSH tunnel that facilitates traffic from a local socket to
	/// a remote host endpoint or from a remote host socket to a
	/// local host endpoint
	/// </summary>
	public class SshTunnel : IDisposable, IProxyHost
	{
		/// <summary>
		/// The Ssh connection.
		/// </summary>
		private readonly Ssh m_ssh;

		/// <summary>
		/// The ssh connection object this tunnel belongs to
		/// </summary>
		private readonly SshSession m_sshSession;

		/// <summary>
		/// The local endpoint
		/// </summary>
		private readonly IPEndPoint m_hostEndpoint;

		/// <summary>
		/// The remote host name
		/// </summary>
		private readonly string m_remoteHostName;

		/// <summary>
		/// The remote host port
		/// </summary>
		private readonly int m_remoteHostPort;

		/// <summary>
		/// A listener that accepts local connections and hands them
		/// over to the tunnel.
		/// </summary>
		private readonly LocalPortListener m_connectionProvider;

		/// <summary>
		/// A SSH forwarding handle that identifies tunneling from remote to local.
		/// </summary>
		private readonly SshForwardingHandle m_forwardingHandle;

		/// <summary>
		/// Whether have been disposed.
		/// </summary>
		private bool m_isDisposed = false;

		/// <summary>
		/// Outbound tunneling.
		/// </summary>
		internal SshTunnel(Ssh ssh, IPEndPoint hostEndpoint, string remoteHostName, int remoteHostPort)
		{

			m_ssh = ssh;
			m_sshSession = ssh.Session;
			m_hostEndpoint = hostEndpoint;
			m_remoteHostName = remoteHostName;
			m_remoteHostPort = remoteHostPort;

			// The listener receives this tunnel, and it delivers accepted local connections to the
			// tunnel.
			m_connectionProvider = new LocalPortListener(hostEndpoint, null, this);
			m_connectionProvider.Start();

			m_ssh.RegisterTunnel(this, false);
			m_ssh.LogMessage(LogLevel.Info, "SSH", "Started tunneling from local {0} to remote {1}:{2}.", new object[] { m_hostEndpoint, m_remoteHostName, m_remoteHostPort });
		}

		/// <summary>
		/// Inbound tunneling.
		/// </summary>
		internal SshTunnel(Ssh ssh, SshForwardingHandle forwardingHandle, string remoteHostName, int remoteHostPort, string localHostName, int localHostPort)
		{
			m_ssh = ssh;
			m_sshSession = ssh.Session;
			m_forwardingHandle = forwardingHandle;
			m_remoteHostName = remoteHostName;
			m_remoteHostPort = remoteHostPort;

			// When this first call yields null, the name is looked up as a host entry and the
			// endpoint is built from that entry.
			m_hostEndpoint = HostAddressResolver.TryParseEndPoint(localHostName, localHostPort);
			if(m_hostEndpoint == null)
			{
				IPHostEntry host = HostAddressResolver.GetHostEntry(localHostName);
				m_hostEndpoint = ProxySocket.ToEndPoint(host, localHostPort);
			}

			// Tag lets code that holds only the forwarding handle get back to this tunnel.
			m_forwardingHandle.Tag = this;
			m_ssh.RegisterTunnel(this, true);
			m_ssh.LogMessage(LogLevel.Info, "SSH", "Started tunneling from remote {0}:{1} to local {2}.", new object[] { m_remoteHostName, m_remoteHostPort, m_hostEndpoint });
		}

		#region IProxyHost members
		void IProxyHost.Log(AlsaVia.LogLevel logLevel, string message, Exception exception)
		{
			OnAsyncLogSignaled(logLevel, message, exception);
		}

		private void OnAsyncLogSignaled(LogLevel logLevel, string message, Exception exception)
		{
			m_ssh.LogMessage(logLevel, "SSH", "{0}: {1}", new object[] { message, exception });
		}

		void IProxyHost.HandleSocket(Socket socket)
		{
			try
			{
				// A connection accepted after the tunnel was closed is dropped instead of opening
				// a new channel.
				if(m_isDisposed == true)
				{
					socket.Close();
					return;
				}

				// Open and bind the channel
				SshSecureChannel channel = m_sshSession.OpenTcpIpTunnel(m_remoteHostName, m_remoteHostPort);

				// Create the channel proxy
				var proxy = new SshChannelProxy(m_ssh, socket, channel);
				m_ssh.RegisterForwardedPort(proxy);

				m_ssh.LogMessage(LogLevel.Info, "SSH", "Started tunnel {0} from local {1} to remote {2}:{3}.", new object[] { proxy.ConnectionId, m_hostEndpoint, m_remoteHostName, m_remoteHostPort });
			}
			catch(Exception x)
			{
				// The local socket is closed on any failure, so the client sees the connection end
				// rather than hang.
				OnAsyncLogSignaled(LogLevel.Error, "Error while establishing tunnel", x);
				socket.Close();
			}
		}

		internal void HandlePortForwardRequest(PortForwardingRequestEventArgs forwardingRequestEventArgs)
		{
			// Once the tunnel is closed, incoming forwarding requests are refused.
			if(m_isDisposed == true)
			{
				forwardingRequestEventArgs.Reject();
				return;
			}

			try
			{
				var socket = new Socket(m_hostEndpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				SshSecureChannel sshChannel = null;
				// The forwarding request is accepted only after the local socket connects, so the
				// remote side never gets a channel with no local end.
				var result = socket.BeginConnect(m_hostEndpoint, connectResult =>
				{
					try
					{
						// This lock pairs with the timeout below. Either the connect finishes and
						// sets sshChannel, or the timer closes the socket, and the two never
						// interleave.
						lock(socket)
						{
							// End async connection operation
							socket.EndConnect(connectResult);

							// Accept into the SSH channel
							sshChannel = forwardingRequestEventArgs.Accept();
						}
					}
					catch(Exception x)
					{
						// ObjectDisposedException here means the timer already closed the socket,
						// so it is logged as a timeout.
						if(x is ObjectDisposedException)
							m_ssh.LogMessage(LogLevel.Error, "SSH", "{0}: {1}", new object[] { "Error while establishing tunnel", "Connection timed out." });
						else
							OnAsyncLogSignaled(LogLevel.Error, "Error while establishing tunnel", x);
						forwardingRequestEventArgs.Reject();
						return;
					}

					HandleConnectedSocket(socket, sshChannel);
				}, null);

				// The timer is armed only while the connect is pending. If no channel exists after
				// 30000 ms (30 s), the socket is closed, and the callback's EndConnect then throws
				// ObjectDisposedException.
				if(result.CompletedSynchronously == false)
					TimeoutRunner.RunDelayed(() =>
					{
						lock(socket)
						{
							if(sshChannel == null)
								socket.Close();
						}
					}, OnCloseSocketTimedout, 30000);
			}
			catch(Exception x)
			{
				// Reached when creating the socket or starting the connect throws, before any
				// callback runs.
				forwardingRequestEventArgs.Reject();
				OnAsyncLogSignaled(LogLevel.Error, "Error while establishing tunnel", x);
			}
		}

		private void OnCloseSocketTimedout(Exception exception)
		{
			OnAsyncLogSignaled(LogLevel.Error, "Error while closing socket due to timeout", exception);
		}

		private void HandleConnectedSocket(Socket socket, SshSecureChannel sshChannel)
		{
			try
			{
				var proxy = new SshChannelProxy(m_ssh, socket, sshChannel);
				m_ssh.RegisterForwardedPort(proxy);
				
				m_ssh.LogMessage(LogLevel.Info, "SSH", "Started tunnel {0} from remote {1}:{2} to local {3}.", new object[] { proxy.ConnectionId, m_remoteHostName, m_remoteHostPort, m_hostEndpoint });
			}
			catch(Exception x)
			{
				OnAsyncLogSignaled(LogLevel.Error, "Error while establishing tunnel", x);
				// Both ends are shut down so that neither side keeps a half-open tunnel.
				sshChannel.Shutdown();
				socket.Close();
			}
		}
		#endregion

		/// <summary>
		/// Closes the tunnel.
		/// </summary>
		public void Close()
		{
			CloseTunnel(true);
		}

		/// <summary>
		/// Close passes true and Dispose passes false. Only a Close stops remote forwarding,
		/// unregisters the tunnel and logs the stop. Repeated calls return early.
		/// </summary>
		internal void CloseTunnel(bool closing)
		{
			if(m_isDisposed == true)
				return;

			// Set before teardown so that later HandleSocket and HandlePortForwardRequest calls
			// refuse new work.
			m_isDisposed = true;

			// Stop accepting local connections
			if(m_connectionProvider != null)
				m_connectionProvider.Dispose();

			if(closing)
			{
				if(m_forwardingHandle != null)
					m_sshSession.StopTcpIpForward(m_forwardingHandle);

				// Remove myself from the tunnels list
				m_ssh.UnregisterTunnel(this);

				// Exactly one of these two holds, depending on which constructor built the tunnel.
				if(m_connectionProvider != null)
					m_ssh.LogMessage(LogLevel.Info, "SSH", "Stopped tunneling from local {0} to remote {1}:{2}.", new object[] { m_hostEndpoint, m_remoteHostName, m_remoteHostPort });

				if(m_forwardingHandle != null)
					m_ssh.LogMessage(LogLevel.Info, "SSH", "Stopped tunneling from remote {0}:{1} to local {2}.", new object[] { m_remoteHostName, m_remoteHostPort, m_hostEndpoint });
			}
		}

		#region IDisposable Members
		void IDisposable.Dispose()
		{
			CloseTunnel(false);
		}
		#endregion
	}
}
