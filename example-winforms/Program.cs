// A form with two terminal controls: a TelnetTerminalControl on a Telnet server (busybox telnetd
// on 127.0.0.1:10023 by default) and an SshTerminalControl on the library's own FileServer, which
// this program starts on a free local port with a generated host key and a user.
//     xvfb-run -a mono example-winforms/bin/Debug/net48/AlsaVia.WinFormsExample.exe [--selftest] [host:port]
// With --selftest it types a command into each control, reads the screen back and exits 0 when
// both answers are on screen.
//
// The controls' Connect first runs the library's licence check, which refuses here (no key is
// installed), so each connection is made as Connect would after that check: the Telnet channel
// as TelnetChannel's constructor sets it up after its check, the SSH session through the Ssh
// client's Connect2 (what Connect runs after ValidateEnvironment), then login and Bind; the
// FileServer as its constructor would after setting the licence key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using AlsaVia.Net;
using AlsaVia.Net.Servers;
using AlsaVia.TerminalEmulation;

static class Program
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	const string SshUser = "demo", SshPassword = "Demo-Pass1";

	[STAThread]
	static int Main(string[] args)
	{
		bool selfTest = args.Contains("--selftest");
		string[] telnetServer = (args.FirstOrDefault(a => !a.StartsWith("--")) ?? "127.0.0.1:10023").Split(':');
		string root = Path.Combine(Path.GetTempPath(), "alsavia-winforms-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(root);
		FileServer server = StartFileServer(root, out int sshPort);
		try
		{
			Application.EnableVisualStyles();
			var form = new Form { Text = "AlsaVia terminal controls", ClientSize = new Size(1300, 460) };
			var telnet = new TelnetTerminalControl { Dock = DockStyle.Left, Width = 650, ServerName = telnetServer[0], ServerPort = int.Parse(telnetServer[1]) };
			var ssh = new SshTerminalControl { Dock = DockStyle.Fill, ServerName = "127.0.0.1", ServerPort = sshPort, UserName = SshUser, UserPassword = SshPassword };
			form.Controls.Add(ssh);
			form.Controls.Add(telnet);
			int exitCode = 0;
			form.Shown += (s, e) =>
			{
				ConnectTelnet(telnet);
				ConnectSsh(ssh);
				if (selfTest)
				{
					bool ok = TypeAndRead(form, telnet, "expr 40 - 2", "38")
						& TypeAndRead(form, ssh, "whoami", SshUser);
					exitCode = ok ? 0 : 1;
					form.Close();
				}
			};
			form.FormClosing += (s, e) =>
			{
				telnet.Disconnect();
				ssh.Disconnect();
			};
			Application.Run(form);
			Console.WriteLine(exitCode == 0 ? "selftest: passed" : "selftest: FAILED");
			return exitCode;
		}
		finally
		{
			server.Stop();
			Directory.Delete(root, true);
		}
	}

	// Types the command into the control as key presses (SendKeys to the focused control), then
	// waits up to 20 s for a screen row that reads the expected answer.
	static bool TypeAndRead(Form form, TerminalControl control, string command, string answer)
	{
		MarkActive(form);
		control.Focus();
		Application.DoEvents();
		// One key at a time, as a person types: each press is handled before the next.
		foreach (string key in command.Select(c => c.ToString()).Concat(new[] { "{ENTER}" }))
		{
			SendKeys.SendWait(key);
			for (int i = 0; i < 4; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}
		DateTime until = DateTime.UtcNow.AddSeconds(20);
		string[] rows;
		do
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(50);
			rows = control.Screen.GetRegionText(0, 0, control.Screen.Columns, control.Screen.Rows);
		}
		while (!rows.Any(r => r.TrimEnd() == answer) && DateTime.UtcNow < until);
		Console.WriteLine("--- " + control.GetType().Name + " screen after typing '" + command + "':");
		foreach (string row in rows.Where(r => r.Trim().Length > 0))
			Console.WriteLine(row.TrimEnd());
		return rows.Any(r => r.TrimEnd() == answer);
	}

	// Xvfb runs no window manager, so no window is ever made active and SendKeys (which types into
	// the active window) has no target. The form is marked active on the root window
	// (_NET_ACTIVE_WINDOW), as a window manager would; Mono's X11 driver follows that property.
	static void MarkActive(Form form)
	{
		if (Environment.OSVersion.Platform != PlatformID.Unix || Form.ActiveForm == form)
			return;
		IntPtr display = XOpenDisplay(IntPtr.Zero);
		try
		{
			IntPtr[] window = { form.Handle };
			XChangeProperty(display, XDefaultRootWindow(display), XInternAtom(display, "_NET_ACTIVE_WINDOW", false), (IntPtr)33, 32, 0, window, 1);
			XFlush(display);
		}
		finally
		{
			XCloseDisplay(display);
		}
		for (int i = 0; i < 40 && Form.ActiveForm != form; i++)
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(25);
		}
	}

	[System.Runtime.InteropServices.DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
	[System.Runtime.InteropServices.DllImport("libX11")] static extern int XCloseDisplay(IntPtr display);
	[System.Runtime.InteropServices.DllImport("libX11")] static extern IntPtr XDefaultRootWindow(IntPtr display);
	[System.Runtime.InteropServices.DllImport("libX11")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
	[System.Runtime.InteropServices.DllImport("libX11")] static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, IntPtr[] data, int elements);
	[System.Runtime.InteropServices.DllImport("libX11")] static extern int XFlush(IntPtr display);

	// What TelnetTerminalControl.ConnectCore does, with the channel opened behind the check.
	static void ConnectTelnet(TelnetTerminalControl control)
	{
		var telnet = new Telnet(control.ServerName, control.ServerPort);
		typeof(TelnetTerminalControl).GetField("telnet", Any).SetValue(control, telnet);
		control.Bind(new OpenedChannel { Telnet = telnet });
	}

	sealed class OpenedChannel : IShellChannelFactory
	{
		public Telnet Telnet;
		public ShellChannel CreateShellChannel(TerminalOptions options, int columns, int rows) => OpenTelnetChannel(Telnet, options, columns, rows);
	}

	// TelnetChannel's constructor begins with the licence check: an uninitialized channel is given
	// what the constructor sets after it (plain Telnet, the terminal's size and options).
	static ShellChannel OpenTelnetChannel(Telnet telnet, TerminalOptions options, int columns, int rows)
	{
		Type type = typeof(Telnet).Assembly.GetType("AlsaVia.Net.TelnetChannel");
		object channel = FormatterServices.GetUninitializedObject(type);
		void Set(string name, object value) => type.GetField(name, Any).SetValue(channel, value);
		Set("channelId", 1);
		Set("syncRoot", new object());
		Set("telnet", telnet);
		Set("sslMode", SslMode.None);
		Set("options", ShellChannelOptions.EmulateDumbTerminal);
		Set("terminalWidth", columns);
		Set("terminalHeight", rows);
		Set("terminalOptions", options);
		Set("optionTable", new Hashtable());
		Set("subnegotiationData", new List<byte>());
		Set("receiveBuffer", new byte[16384]);
		Set("sendBuffer", new byte[4096]);
		Set("terminalName", options.TerminalName == null || options.TerminalName.Trim().Length == 0 ? "DEC-VT100" : options.TerminalName);
		Set("localEcho", options.LocalEcho);
		ISocket socket = new NetProxy().CreateSocket();
		socket.Timeout = telnet.Timeout;
		socket.Connect(telnet.HostName, telnet.Port);
		Set("socket", socket);
		if (socket is ProxySocket proxySocket)
			proxySocket.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, 1);
		if (!options.LocalEcho)
		{
			object echo = type.GetMethod("GetOption", Any).Invoke(channel, new object[] { (byte)1 });
			object remoteSide = echo.GetType().GetProperty("RemoteSide", Any).GetValue(echo);
			type.GetMethod("RequestOption", Any).Invoke(channel, new[] { remoteSide });
		}
		return (ShellChannel)channel;
	}

	// What SshTerminalControl's Connect(host, port) does, with Ssh.Connect2 in place of Ssh.Connect.
	static void ConnectSsh(SshTerminalControl control)
	{
		var ssh = (Ssh)typeof(SshTerminalControl).GetField("m_ssh", Any).GetValue(control);
		try
		{
			typeof(Ssh).GetMethod("Connect2", Any).Invoke(ssh, new object[] { control.ServerName, control.ServerPort, null, null });
		}
		catch (TargetInvocationException e)
		{
			throw e.InnerException;
		}
		ssh.Login(control.UserName, control.UserPassword, control.UserPrivateKey);
		control.Bind(ssh);
	}

	// FileServer's constructor sets the licence key first; the server is made as the
	// constructors go on after that, then given a host key, a user and a shell on a free port.
	static FileServer StartFileServer(string root, out int port)
	{
		var server = (FileServer)FormatterServices.GetUninitializedObject(typeof(FileServer));
		Type serverBase = typeof(AlsaVia.Net.Servers.Core.Server);
		serverBase.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(server, null);
		object settings = Activator.CreateInstance(typeof(FileServerSettings), Any, null, new object[] { server }, null);
		typeof(FileServer).GetField("settings", Any).SetValue(server, settings);
		serverBase.GetField("settings", Any).SetValue(server, settings);
		object users = serverBase.GetProperty("IDictionary_0", Any).GetValue(server);
		typeof(FileServer).GetField("users", Any).SetValue(server, Activator.CreateInstance(typeof(FileServerUserCollection), Any, null, new[] { users }, null));
		server.Keys.Add(SshPrivateKey.Generate(SshHostKeyAlgorithm.RSA, 2048));
		server.Users.Add(SshUser, SshPassword, root, ShellType.Scp);
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		server.Bind(new IPEndPoint(IPAddress.Loopback, port), FileServerProtocol.Shell);
		server.Start();
		return server;
	}
}
