/*
 * A terminal control that opens a Telnet session to a configured host and port and binds it to the
 * inherited terminal display. Connect, BeginConnect/EndConnect and ConnectAsync each validate the
 * trimmed host name and the port before any work starts. They then reach ConnectCore, directly or
 * through an AsyncOperationResult that dispatches via the static Invoke. ConnectCore creates the
 * Telnet object, passes on the logger and proxy, binds it, and raises Connected on the UI thread.
 * The telnet field is non-null while a session exists, and every connect entry point refuses to
 * run while it is set.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ComponentModel;

using AlsaVia.Threading;
using AlsaVia.Net;

namespace AlsaVia.TerminalEmulation
{
	public class TelnetTerminalControl: TerminalControl
	{
		const string DefaultHostName = "";
		const int DefaultHostPort = 23;

		string host_name = DefaultHostName;
		int host_port = DefaultHostPort;

		Telnet telnet = null;

		NetProxy proxy = null;

		/// <summary>
		/// Kept so the logger can be applied to a Telnet object created by a later connect.
		/// </summary>
		IVerboseLogger log_writer = null;

		public TelnetTerminalControl()
		{
			// Telnet sessions send CR LF (the Telnet end of line) rather than the base control's
			// setting.
			Options.NewLineSequence = NewLineSequence.CRLF;
		}

		[DefaultValue(DefaultHostName)]
		[Description("Gets or sets the server address - either a hostname or a dotted string IP address.")]
		public string ServerName
		{
			get { return host_name; }
			set
			{
				// Only null is rejected; surrounding whitespace is stored as is and trimmed at
				// connect time.
				if (value == null)
					throw new ArgumentNullException("value");

				host_name = value;
			}
		}

		[Description("Gets or sets the server port. Default value is 23.")]
		[DefaultValue(DefaultHostPort)]
		public int ServerPort
		{
			get { return host_port; }
			// Not range-checked here; 0 or 70000 is accepted until a connect method rejects it.
			set { host_port = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NetProxy Proxy
		{
			get { return proxy; }
			set { proxy = value; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Text
		{
			get { return (base.Text); }
			set { base.Text = value; }
		}

		public IVerboseLogger LogWriter
		{
			get { return (log_writer); }
			set
			{
				log_writer = value;

				// Also applied to a live session, so logging can be switched without reconnecting.
				if (telnet != null)
					telnet.LogWriter = value;
			}
		}

		public event EventHandler Connected = null;
		protected virtual void OnConnected(EventArgs e)
		{
			// Copying to a local keeps a handler removed between the null check and the call from
			// causing a NullReferenceException.
			EventHandler h = Connected;

			if (h != null)
				h(this, e);
		}

		protected override void OnDisconnected(EventArgs e)
		{
			base.OnDisconnected(e);

			// Clearing the session after the base handler runs lets a new connect pass the
			// "already connected" guard.
			telnet = null;
		}

		[AsyncStyle(BothStyles = true)]
		public void Connect()
		{
			if (telnet != null)
				throw new TelnetException("Already connected to the server.");

			// The local copy is trimmed and the stored host_name keeps its original value.
			var host_name = this.host_name.Trim();

			if (host_name.Length == 0)
				throw new SshException("Hostname cannot be empty.");

			if (!ProxySocket.IsValidHost(host_name))
				throw new SshException("Hostname is invalid.");

			var host_port = this.host_port;

			// The valid range is 1 to 65535, the largest value IPEndPoint accepts.
			if (host_port < 1 || host_port > IPEndPoint.MaxPort)
				throw new SshException("Port is out of range of valid values.");

			this.ConnectCore(host_name, host_port);
		}

		void ConnectCore(string host_name, int host_port)
		{
			// This is assigned before Bind. If Bind throws, the finally block resets it, so a
			// later connect is not refused as already connected.
			telnet = new Telnet(host_name, host_port);

			telnet.LogWriter = log_writer;

			telnet.SetSocketFactory(proxy);

			var bound = false;

			try
			{
				Bind(telnet);
				bound = true;
			}
			finally
			{
				if (!bound)
					telnet = null;
			}

			// On the asynchronous path this runs off the UI thread, so the Connected event is
			// marshalled back to the control's thread.
			if (InvokeRequired)
				Invoke(new Action<EventArgs>(OnConnected), EventArgs.Empty);
			else
				OnConnected(EventArgs.Empty);
		}

		public void Disconnect()
		{
			// Unbind runs even with no session. Disconnected is raised only when a session
			// actually existed.
			Unbind();

			if (telnet != null)
			{
				telnet = null;

				OnDisconnected(EventArgs.Empty);
			}
		}

		#region Asynchronous programming model

		delegate T ResultConverter<out T, U>(U source);

		enum ConnectOperation
		{
			Connect2,
		}

		static IAsyncResult BeginInvoke(bool callback_on_current_context, TelnetTerminalControl control, ConnectOperation method, AsyncCallback callback, object state, params object[] args)
		{
			// The operation calls back into the static Invoke below. callback_on_current_context
			// is true for the Task path and false for BeginConnect.
			var ar = new AsyncOperationResult(callback_on_current_context, new AsyncOperationResult.OperationCallback(Invoke), control, method, null, callback, state, args);
			ar.Start();
			return ar;
		}

		static object EndInvoke(IAsyncResult iar, TelnetTerminalControl control, string method_name, out Exception exception, params Enum[] methods)
		{
			// Returns the captured error through the out parameter instead of throwing, so callers
			// can map it themselves.
			var ar = AsyncOperationResult.Finish(iar, control, method_name, methods);
			exception = ar.Error;
			return (ar.Result);
		}

		static object EndInvoke(IAsyncResult iar, TelnetTerminalControl control, string method_name, params Enum[] methods)
		{
			Exception ex;
			object o = EndInvoke(iar, control, method_name, out ex, methods);

			if (ex != null)
				throw ex;

			return (o);
		}

		static bool DoPostProcessing(TelnetTerminalControl control, ConnectOperation method)
		{
			// Always false, so the unobserved-exception block in Invoke<T, U> never runs.
			return (false);
		}

		static object Invoke(object target, Enum method, object[] args)
		{
			var control = (TelnetTerminalControl)target;

			switch ((ConnectOperation)method)
			{
				case ConnectOperation.Connect2:
					// The argument order matches what BeginConnect and ConnectAsync pass: host
					// name first, then port.
					control.ConnectCore((string)args[0], (Int32)args[1]);
					return (null);
			}

			throw new InvalidOperationException("Invalid asynchronous method.");
		}

		static Task<T> Invoke<T, U>(TelnetTerminalControl control, ConnectOperation method, ResultConverter<T, U> conversionMethod, object state, params object[] args)
		{
			// Bridges the begin/end pattern to a Task. On success the result is converted,
			// OperationCanceledException cancels the task, and any other error faults it. Errors
			// thrown by EndInvoke or the conversion are handled the same way.
			var source = new TaskCompletionSource<T>(state);

			var postProcessChecksNeeded = DoPostProcessing(control, method);

			AsyncCallback callback = delegate(IAsyncResult asyncResult)
			{
				try
				{
					Exception ex;
					var result = EndInvoke(asyncResult, control, null, out ex, method);

					if (ex == null)
					{
						T converted;

						if (conversionMethod != null)
							converted = conversionMethod((U)result);
						else
							converted = (T)result;

						source.TrySetResult(converted);
					}
					else if (ex is OperationCanceledException)
						source.TrySetCanceled();
					else
						source.TrySetException(ex);
				}
				catch (OperationCanceledException)
				{
					source.TrySetCanceled();
				}
				catch (Exception e)
				{
					source.TrySetException(e);
				}

				if (postProcessChecksNeeded)
				{
					var unused_exception = source.Task.Exception; // Prevent exception from propagating through unobserved task.
				}
			};

			BeginInvoke(true, control, method, callback, state, args);

			return (source.Task);
		}

		static Task<T> Invoke<T>(TelnetTerminalControl control, ConnectOperation method, object state, params object[] args)
		{
			// With no converter the result is cast to T. ConnectCore yields null, so
			// ConnectAsync's task completes with a null result.
			return (Invoke<T, T>(control, method, null, state, args));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public IAsyncResult BeginConnect(AsyncCallback callback, object state)
		{
			// Validation runs synchronously here, so bad input throws from BeginConnect itself
			// rather than later at EndConnect.
			if (telnet != null)
				throw new TelnetException("Already connected to the server.");

			var host_name = this.host_name.Trim();

			if (host_name.Length == 0)
				throw new SshException("Hostname cannot be empty.");

			if (!ProxySocket.IsValidHost(host_name))
				throw new SshException("Hostname is invalid.");

			var host_port = this.host_port;

			if (host_port < 1 || host_port > IPEndPoint.MaxPort)
				throw new SshException("Port is out of range of valid values.");

			return (BeginInvoke(false, this, ConnectOperation.Connect2, callback, state, host_name, host_port));
		}

		public Task ConnectAsync(object state = null)
		{
			if (telnet != null)
				throw new TelnetException("Already connected to the server.");

			var host_name = this.host_name.Trim();

			if (host_name.Length == 0)
				throw new SshException("Hostname cannot be empty.");

			if (!ProxySocket.IsValidHost(host_name))
				throw new SshException("Hostname is invalid.");

			var host_port = this.host_port;

			if (host_port < 1 || host_port > IPEndPoint.MaxPort)
				throw new SshException("Port is out of range of valid values.");

			// The returned task completes once ConnectCore finishes, including raising the
			// Connected event.
			return (Invoke<object>(this, ConnectOperation.Connect2, state, host_name, host_port));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void EndConnect(IAsyncResult asyncResult)
		{
			// Rethrows any exception captured while ConnectCore ran; the operation identifier lets
			// Finish check the result belongs to a connect call.
			EndInvoke(asyncResult, this, "Connect", ConnectOperation.Connect2);
		}

		#endregion
	}
}
