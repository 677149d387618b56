using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace AlsaVia.Net
{
	/// <summary>An SSH failure: connection, negotiation, authentication or channel.</summary>
	[Serializable]
	public class SshException : Exception
	{
		private readonly SshExceptionStatus status;
		private readonly string protocolCode;

		public SshException(string message) : this(message, null, SshExceptionStatus.UnclassifiableError)
		{
		}

		public SshException(string message, Exception innerException) : this(message, innerException, SshExceptionStatus.UnclassifiableError)
		{
		}

		public SshException(string message, Exception innerException, SshExceptionStatus status) : base(message, innerException)
		{
			this.status = status;
			RemoteSide = false;
		}

		/// <summary>An error with the SSH protocol's reason code (007's packets pass it).</summary>
		internal SshException(Enum reason, string message) : this(message, null, SshExceptionStatus.ProtocolError)
		{
			protocolCode = Convert.ToInt32(reason).ToString();
		}

		public SshExceptionStatus Status { get { return status; } }

		/// <summary>The SSH reason code as text, or null.</summary>
		public string ProtocolCode { get { return protocolCode; } }

		/// <summary>Whether the server reported the error; kept in Data["SshRemote"] for callers.</summary>
		internal bool RemoteSide
		{
			get { return (bool)Data["SshRemote"]; }
			set { Data["SshRemote"] = value; }
		}
	}

	/// <summary>SSH protocol reason codes (RFC 4253, 11.1) that 007's packets raise.</summary>
	internal enum SshErrorReason
	{
		ProtocolError = 2
	}

	/// <summary>The server's host key, to be accepted or refused by the handler.</summary>
	public class SshFingerprintEventArgs : EventArgs
	{
		internal SshFingerprintEventArgs(SshPublicKey hostKey)
		{
			HostKey = hostKey;
		}

		public SshPublicKey HostKey { get; private set; }

		/// <summary>OpenSSH's form: "SHA256:" and unpadded Base64.</summary>
		public string Fingerprint { get { return HostKey.GetFingerprint(); } }

		public bool Accept { get; set; }
	}

	/// <summary>Keyboard-interactive prompts for the handler to answer.</summary>
	public class SshAuthnRequestEventArgs : EventArgs
	{
		internal SshAuthnRequestEventArgs(string name, string instructions, SshAuthnRequestInfo[] requests)
		{
			Name = name;
			Instructions = instructions;
			Requests = requests;
		}

		public string Name { get; private set; }
		public string Instructions { get; private set; }
		public SshAuthnRequestInfo[] Requests { get; private set; }
		public bool Ignored { get; private set; }

		/// <summary>Leaves the prompts unanswered.</summary>
		public void Ignore()
		{
			Ignored = true;
		}
	}

	/// <summary>
	/// The server opened a connection to a port forwarded with StartTcpIpForward; the handler
	/// accepts it (getting its channel) or rejects it.
	/// </summary>
	public class PortForwardingRequestEventArgs : EventArgs
	{
		private readonly Func<SshSecureChannel> accept;
		private readonly Action reject;
		private bool answered;

		internal PortForwardingRequestEventArgs(SshForwardingHandle handle, string originatorAddress, int originatorPort, Func<SshSecureChannel> accept, Action reject)
		{
			Handle = handle;
			OriginatorAddress = originatorAddress;
			OriginatorPort = originatorPort;
			this.accept = accept;
			this.reject = reject;
		}

		public SshForwardingHandle Handle { get; private set; }
		public string OriginatorAddress { get; private set; }
		public int OriginatorPort { get; private set; }

		public SshSecureChannel Accept()
		{
			lock (this)
			{
				if (answered)
					throw new InvalidOperationException("The request has already been answered.");
				answered = true;
			}
			return accept();
		}

		public void Reject()
		{
			lock (this)
			{
				if (answered)
					return;
				answered = true;
			}
			reject();
		}
	}

	/// <summary>
	/// Credentials for GSSAPI (Kerberos) login. No GSSAPI provider exists on this platform:
	/// SshSession.Authenticate refuses them.
	/// </summary>
	public class SshGssApiCredentials
	{
		public SshGssApiCredentials()
		{
		}

		public SshGssApiCredentials(string userName, string password, string domain)
		{
			UserName = userName;
			Password = password;
			Domain = domain;
		}

		public string UserName { get; set; }
		public string Password { get; set; }
		public string Domain { get; set; }

		/// <summary>The server's name for its service ticket; the host connected to when null.</summary>
		public string TargetName { get; set; }

		public SshGssApiCredentials Clone()
		{
			return (SshGssApiCredentials)MemberwiseClone();
		}
	}

	/// <summary>A port the server forwards to this client (StartTcpIpForward).</summary>
	public class SshForwardingHandle
	{
		internal SshForwardingHandle()
		{
		}

		public string Address { get; internal set; }
		public int Port { get; internal set; }
		public object Tag { get; set; }
	}

	/// <summary>One keyboard-interactive prompt and its answer.</summary>
	[Serializable]
	public class SshAuthnRequestInfo
	{
		internal SshAuthnRequestInfo(string prompt, bool isSecret)
		{
			Prompt = prompt;
			IsSecret = isSecret;
		}

		public string Prompt { get; private set; }
		public string Response { get; set; }
		public bool IsSecret { get; private set; }
	}

	/// <summary>Accepts connections on a local end point and hands each socket to its host.</summary>
	internal sealed class LocalPortListener : IDisposable
	{
		private readonly IProxyHost host;
		private readonly Socket listener;

		/// <param name="listenSocket">An already bound socket, or null to bind endPoint.</param>
		public LocalPortListener(IPEndPoint endPoint, Socket listenSocket, IProxyHost host)
		{
			this.host = host;
			listener = listenSocket;
			if (listener == null)
			{
				listener = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				listener.Bind(endPoint);
			}
		}

		/// <summary>Starts listening and accepting.</summary>
		public void Start()
		{
			listener.Listen(16);
			listener.BeginAccept(OnAccept, null);
		}

		private void OnAccept(IAsyncResult result)
		{
			Socket socket;
			try
			{
				socket = listener.EndAccept(result);
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			catch (SocketException ex)
			{
				host.Log(LogLevel.Error, "Error while accepting a connection", ex);
				return;
			}
			try
			{
				listener.BeginAccept(OnAccept, null);
			}
			catch (ObjectDisposedException)
			{
			}
			host.HandleSocket(socket);
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
