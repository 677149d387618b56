using System;
using System.Windows.Forms;
using System.ComponentModel;
using AlsaVia.TerminalEmulation;
using AlsaVia.Net;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// A <see cref="Control"/> that emulates a terminal. 
	/// </summary>
	public partial class SshTerminalControl : TerminalControl
	{
		/// <summary>
		/// Underlying <see cref="Ssh"/> connection.
		/// </summary>
		private readonly Ssh m_ssh = new Ssh();

		/// <summary>
		/// The server address.
		/// </summary>
		private string m_serverName = string.Empty;

		/// <summary>
		/// The server port. Default value is 22.
		/// </summary>
		private int m_serverPort = 22;

		/// <summary>
		/// The username for authentication.
		/// </summary>
		private string m_userName = string.Empty;

		/// <summary>
		/// The password for authentication.
		/// </summary>
		private string m_userPassword = string.Empty;

		/// <summary>
		/// The user private key for authentication.
		/// </summary>
		private SshPrivateKey m_userPrivateKey = null;

		/// <summary>
		/// Raised after the instance has connected to a server.
		/// </summary>
		public event EventHandler Connected;

		/// <summary>
		/// Gets the proxying method through which the instance connects to
		/// a server.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Net.NetProxy Proxy
		{
			get
			{
				return m_ssh.Proxy;
			}
			set
			{
				m_ssh.Proxy = value;
			}
		}

		/// <summary>
		/// Gets or sets the server address - either a hostname or a dotted string IP address.
		/// </summary>
		[Description("Gets or sets the server address - either a hostname or a dotted string IP address.")]
		[DefaultValue("")]
		public string ServerName
		{
			get
			{
				return m_serverName;
			}
			set
			{
				if(value == null)
					throw new ArgumentNullException("value");

				m_serverName = value;
			}
		}

		/// <summary>
		/// Gets or sets the server port. Default value is 22.
		/// </summary>
		[Description("Gets or sets the server port. Default value is 22.")]
		[DefaultValue(22)]
		public int ServerPort
		{
			get
			{
				return m_serverPort;
			}
			set
			{
				m_serverPort = value;
			}
		}

		/// <summary>
		/// Gets or sets the parameters to be used when connecting to the server.
		/// </summary>
		[Browsable(false)]
		public SshParameters ServerParameters
		{
			get
			{
				return m_ssh.Settings.SshParameters;
			}
			set
			{
				m_ssh.Settings.SshParameters = value;
			}
		}

		/// <summary>
		/// Gets or sets the username to be used to authenticate to the server.
		/// </summary>
		[Description("Gets or sets the username to be used to authenticate to the server.")]
		[DefaultValue("")]
		public string UserName
		{
			get
			{
				return m_userName;
			}
			set
			{
				if(value == null)
					throw new ArgumentNullException("value");

				m_userName = value;
			}
		}

		/// <summary>
		/// Gets or sets the password to be used to authenticate to the server.
		/// </summary>
		[Description("Gets or sets the password to be used to authenticate to the server.")]
		[DefaultValue("")]
		public string UserPassword
		{
			get
			{
				return m_userPassword;
			}
			set
			{
				m_userPassword = value;
			}
		}

		/// <summary>
		/// Gets or sets the private key to be used to authenticate to the server.
		/// </summary>
		[Browsable(false)]
		public SshPrivateKey UserPrivateKey
		{
			get
			{
				return m_userPrivateKey;
			}
			set
			{
				m_userPrivateKey = value;
			}
		}

		/// <summary>
		/// Gets the fingerprint of the connected server's public key.
		/// </summary>
		[Browsable(false)]
		public string Fingerprint
		{
			get
			{
				return m_ssh.Fingerprint;
			}
		}

		/// <summary>
		/// Gets or sets the text associated with the control.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="IVerboseLogger"/> to be used to write logs.
		/// </summary>
		public IVerboseLogger LogWriter
		{
			get 
			{
				return m_ssh.LogWriter;
			}
			set 
			{
				m_ssh.LogWriter = value;
			}
		}

		/// <summary>
		/// Raises the <see cref="Connected"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnConnected(EventArgs e)
		{
			EventHandler handler = this.Connected;
			if(handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the Disconnected event and closes the SSH connection.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnDisconnected(EventArgs e)
		{
			base.OnDisconnected(e);
			m_ssh.Disconnect();
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="SshTerminalControl"/> 
		/// and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; 
		/// false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// m_ssh is disposed only on explicit disposal. The finalizer path leaves it alone.
			if(disposing)
				m_ssh.Dispose();
		}

		/// <summary>
		/// Establishes a SSH connection.
		/// </summary>
		[DualStyle(BothStyles = true)]
		public void Connect()
		{
			// Every check throws before any network activity, so a rejected call leaves the
			// connection as it was. BeginConnect and ConnectAsync repeat the same checks so that
			// they also fail on the calling thread.
			if(m_ssh.IsConnected)
				throw new SshException("Already connected to the server.");

			// Surrounding whitespace is dropped, so a name made only of spaces counts as empty and
			// is rejected.
			string host = m_serverName.Trim();
			if(host.Length == 0)
				throw new SshException("Hostname cannot be empty.");

			if(Net.ProxySocket.IsValidHost(host) == false)
				throw new SshException("Hostname is invalid.");

			// Valid TCP ports run from 1 to 65535, so 0 and negative values are refused here
			// instead of reaching the socket layer.
			if(m_serverPort < 1 || m_serverPort > 65535)
				throw new SshException("Port is out of range of valid values.");

			Connect(host, m_serverPort);
		}


		/// <summary>
		/// Connect calls this on the caller's thread and the asynchronous variants call it on
		/// another thread, which is why the Invoke check below is needed.
		/// </summary>
		private void Connect(string hostname, int port)
		{
			m_ssh.Connect(hostname, port);

			// If Login throws, the finally block disconnects so the control is not left connected
			// but not logged in. The exception still propagates to the caller.
			bool succeeded = false;
			try
			{
				m_ssh.Login(m_userName, m_userPassword, m_userPrivateKey);
				succeeded = true;
			}
			finally 
			{ 
				if(succeeded == false) 
					m_ssh.Disconnect(); 
			}

			// Binding happens only after a successful login, so the terminal never attaches to a
			// session that failed authentication.
			Bind(m_ssh);
			// Connected handlers always run on the control's UI thread, even when this method was
			// reached from an asynchronous call.
			if(InvokeRequired)
				Invoke(new Action<EventArgs>(OnConnected), EventArgs.Empty);
			else
				OnConnected(EventArgs.Empty);
		}

		/// <summary>
		/// Terminates the SSH connection.
		/// </summary>
		public void Disconnect()
		{
			// Unbind runs even when not connected, so the terminal detaches before the session
			// closes. Disconnected is raised only if a connection was actually open.
			Unbind();
			if(m_ssh.IsConnected)
			{
				m_ssh.Disconnect();
				OnDisconnected(EventArgs.Empty);
			}
		}
	}

}
