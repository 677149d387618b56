using System;
using System.ComponentModel;
using System.Reflection.Emit;
using AlsaVia.Net;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace AlsaVia.TerminalEmulation
{
	public partial class SshTerminalControl : TerminalControl
	{
		#region BeginConnect
		/// <summary>
		/// Begins an asynchronous request to the server.
		/// </summary>
		/// <param name="callback">The method to be called upon completion of the
		/// asynchronous method.</param>
		/// <param name="state">A user-provided object, which will be available in
		/// async result as <see cref="IAsyncResult.AsyncState"/>.</param>
		/// <returns>The <see cref="IAsyncResult"/> produced by this request.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public IAsyncResult BeginConnect(AsyncCallback callback, object state)
		{
			// Invalid settings throw from BeginConnect itself rather than surfacing later from
			// EndConnect.
			if(m_ssh.IsConnected)
				throw new SshException("Already connected to the server.");

			string hostname = m_serverName.Trim();
			if(hostname.Length == 0)
				throw new SshException("Hostname cannot be empty.");

			if(ProxySocket.IsValidHost(hostname) == false)
				throw new SshException("Hostname is invalid.");

			if(m_serverPort < 1 || m_serverPort > 65535)
				throw new SshException("Port is out of range of valid values.");

			// The host and port are captured now, so changing ServerName or ServerPort afterwards
			// does not affect this attempt.
			return BeginInvoke(false, this, ConnectOperation.Connect2, callback, state, 
				hostname, m_serverPort);
		}
		#endregion

		#region ConnectAsync
		/// <summary>
		/// Asynchronously establishes a SSH connection.
		/// </summary>
		/// <param name="state">Optional custom user state to be stored in the <see cref="Task"/>.</param>
		/// <returns>A <see cref="Task"/> instance.</returns>
		/// <exception cref="SshException">Already connected to the server.</exception>
		/// <exception cref="SshException">Server name is an empty string.</exception>
		/// <exception cref="SshException">Server name is invalid.</exception>
		public Task ConnectAsync(object state = null)
		{
			// These exceptions reach the caller directly instead of being stored in the returned
			// Task.
			if(m_ssh.IsConnected)
				throw new SshException("Already connected to the server.");

			string hostname = m_serverName.Trim();
			if(hostname.Length == 0)
				throw new SshException("Hostname cannot be empty.");

			if(ProxySocket.IsValidHost(hostname) == false)
				throw new SshException("Hostname is invalid.");

			if(m_serverPort < 1 || m_serverPort > 65535)
				throw new SshException("Port is out of range of valid values.");

			// The Connect2 operation returns null, so the task's result is always null.
			return InvokeTask<object>(this, ConnectOperation.Connect2, state, 
				hostname, m_serverPort);
		}
		#endregion

		#region EndConnect
		/// <summary>
		/// Ends the asynchronous request to the server.
		/// </summary>
		/// <param name="asyncResult">The <see cref="IAsyncResult"/> returned by the 
		/// <see cref="BeginConnect(AsyncCallback,object)"/> method.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void EndConnect(IAsyncResult asyncResult)
		{
			// Rethrows any error raised by the connection attempt on the thread that calls
			// EndConnect.
			EndInvoke(asyncResult, this, "Connect", ConnectOperation.Connect2);
		}
		#endregion
	}
}
