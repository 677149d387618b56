using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using AlsaVia.Net;
using AlsaVia.Net.Servers;
using AlsaVia.TerminalEmulation;
using Xunit;

namespace AlsaVia.Tests;

// The Ssh client (010) against the project's FileServer (008, started here) and Debian's
// OpenSSH sshd on 127.0.0.1:10222 (tests/hosts/sshclient.start.sh: user sshuser, key pair in
// /tmp/sshclient-host).
public sealed class SshTests : IDisposable
{
	const string FsUser = "alice", FsPassword = "Secret1!", SshdUser = "sshuser", SshdPassword = "SshPass1!";
	const string HostDir = "/tmp/sshclient-host";
	readonly string root = Directory.CreateTempSubdirectory("sshclient").FullName;
	readonly FileServer server;
	readonly FileServerUser fsUser;
	readonly int fsPort;
	readonly SshPrivateKey clientKey = new SshPrivateKey(Path.Combine(HostDir, "id_rsa"), null);
	readonly SshPrivateKey hostKey = SshPrivateKey.Generate(SshHostKeyAlgorithm.RSA, 2048);

	public SshTests()
	{
		server = FileServerTests.CreateBehindLicenceCheck();
		server.Keys.Add(hostKey);
		fsUser = server.Users.Add(FsUser, FsPassword, root, ShellType.Scp);
		server.Settings.AllowedAuthenticationMethods = AuthenticationMethods.Password | AuthenticationMethods.PublicKey;
		// The FileServer user logs in with the same key as sshuser.
		server.Authentication += (s, e) => { if (e.Key != null && e.Key.GetFingerprint() == clientKey.GetFingerprint()) e.Accept(fsUser); };
		fsPort = FileServerTests.FreePort();
		foreach (var protocol in new[] { FileServerProtocol.Shell, FileServerProtocol.Tunneling })
			server.Bind(new IPEndPoint(IPAddress.Loopback, fsPort), protocol);
		server.Start();
	}

	public void Dispose()
	{
		server.Stop();
		Directory.Delete(root, true);
	}

	public static TheoryData<string> Servers => new() { "FileServer", "sshd" };

	int Port(string host) => host == "sshd" ? 10222 : fsPort;
	static string User(string host) => host == "sshd" ? SshdUser : FsUser;
	static string Password(string host) => host == "sshd" ? SshdPassword : FsPassword;

	// Connect runs the licence check (ValidateEnvironment, which refuses here) and then Connect2:
	// the test calls Connect2.
	Ssh Connect(string host, Action<SshFingerprintEventArgs> check = null, SshParameters parameters = null)
	{
		var ssh = new Ssh { Timeout = 20000 };
		if (check != null)
			ssh.FingerprintCheck += (s, e) => check(e);
		try
		{
			typeof(Ssh).GetMethod("Connect2", BindingFlags.NonPublic | BindingFlags.Instance)!
				.Invoke(ssh, new object[] { "127.0.0.1", Port(host), parameters, null });
		}
		catch (TargetInvocationException e)
		{
			ssh.Dispose();
			throw e.InnerException!;
		}
		return ssh;
	}

	Ssh Login(string host)
	{
		var ssh = Connect(host);
		ssh.Login(User(host), Password(host));
		return ssh;
	}

	// OpenSSH's form of a host key fingerprint, from the key blob.
	string ExpectedFingerprint(string host)
	{
		byte[] blob = host == "sshd"
			? Convert.FromBase64String(File.ReadAllText(Path.Combine(HostDir, "ssh_host_rsa_key.pub")).Split(' ')[1])
			: hostKey.GetPublicKey();
		return "SHA256:" + Convert.ToBase64String(SHA256.HashData(blob)).TrimEnd('=');
	}

	[Fact]
	public void ConnectRunsTheLicenceCheck()
	{
		using var ssh = new Ssh();
		Assert.Throws<SshException>(() => ssh.Connect("127.0.0.1", 10222));
	}

	[Theory, MemberData(nameof(Servers))]
	public void FingerprintIsCheckedThenPasswordLogsIn(string host)
	{
		string seen = null;
		using var ssh = Connect(host, e => { seen = e.Fingerprint; e.Accept = e.Fingerprint == ExpectedFingerprint(host); });
		Assert.Equal(ExpectedFingerprint(host), seen);
		Assert.Equal(seen, ssh.Fingerprint);
		ssh.Login(User(host), Password(host));
		Assert.True(ssh.IsAuthenticated);
	}

	[Theory, MemberData(nameof(Servers))]
	public void PrivateKeyLogsIn(string host)
	{
		using var ssh = Connect(host);
		ssh.Login(User(host), clientKey);
		Assert.True(ssh.IsAuthenticated);
		Assert.StartsWith("hi", ssh.RunCommand("echo hi"));
	}

	// A SHA-1 exchange gives 20-byte hashes, so the 64-byte hmac-sha2-512 keys take four rounds.
	[Fact]
	public void Sha1ExchangeWithSha512MacRunsCommand()
	{
		var parameters = new SshParameters { KeyExchangeAlgorithms = SshKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1, MacAlgorithms = SshMacAlgorithm.SHA512 };
		using var ssh = Connect("sshd", parameters: parameters);
		ssh.Login(SshdUser, SshdPassword);
		Assert.StartsWith("hi", ssh.RunCommand("echo hi"));
	}

	[Theory, MemberData(nameof(Servers))]
	public void KeyboardInteractiveAnswersThroughAuthenticationRequest(string host)
	{
		using var ssh = Connect(host);
		var prompts = new List<string>();
		ssh.AuthenticationRequest += (s, e) =>
		{
			foreach (var request in e.Requests)
			{
				prompts.Add(request.Prompt);
				request.Response = request.IsSecret ? Password(host) : User(host);
			}
		};
		ssh.Login(User(host));
		Assert.True(ssh.IsAuthenticated);
		Assert.Contains(prompts, p => p.Contains("assword"));
	}

	[Theory, MemberData(nameof(Servers))]
	public void WrongPasswordEndsInSshException(string host)
	{
		using var ssh = Connect(host);
		Assert.Throws<SshException>(() => ssh.Login(User(host), "wrong-password"));
		Assert.False(ssh.IsAuthenticated);
	}

	[Theory, MemberData(nameof(Servers))]
	public void RefusedFingerprintEndsTheConnection(string host)
	{
		Assert.Throws<SshException>(() => Connect(host, e => e.Accept = false));
	}

	[Theory, MemberData(nameof(Servers))]
	public void CommandOutputAndExitCode(string host)
	{
		using var ssh = Login(host);
		Shell shell = ssh.StartCommand("echo hello; nosuchcommand");
		string output = shell.ReadAll().Replace("\r\n", "\n");
		// bash reports the unknown command on stderr (extended data), which a command's output
		// leaves out; FileServer's shell reports it on stdout.
		if (host == "sshd")
			Assert.Equal("hello\n", output);
		else
			Assert.StartsWith("hello\n", output);
		Assert.Equal(127, shell.GetExitCode());
	}

	// sshd sends EOF before exit-status: the code read right after ReadAll is still the one it
	// sends (a race: each command runs ten times).
	[Fact]
	public void ExitCodeRightAfterReadAllIsTheOneSent()
	{
		using var ssh = Login("sshd");
		for (int i = 0; i < 10; i++)
		{
			Shell shell = ssh.StartCommand("expr 6 \\* 7; exit 3");
			Assert.Equal("42\n", shell.ReadAll());
			Assert.Equal(3, shell.GetExitCode());
			shell = ssh.StartCommand("nosuchcommand");
			shell.ReadAll();
			Assert.Equal(127, shell.GetExitCode());
		}
	}

	// WellKnownShell finds the shell's prompt itself; Prompt waits for the one set; RawShell is
	// the mode of a command's output, not a shell to start.
	[Fact]
	public void StartShellStartsTheModeItNames()
	{
		using var ssh = Login("sshd");
		Shell known = ssh.StartShell(ShellMode.WellKnownShell);
		Assert.Equal(ShellMode.WellKnownShell, known.Mode);
		known.SendCommand("echo known");
		Assert.Equal("known\n", known.ReadAll());
		// A shell decodes with the Ssh's Encoding (UTF-8), as a command does.
		known.SendCommand("printf '\\303\\251\\n'");
		Assert.Equal("\u00e9\n", known.ReadAll());
		Shell prompted = ssh.StartShell(ShellMode.Prompt);
		prompted.Prompt = "$ ";
		prompted.SendCommand("echo prompted");
		Assert.Contains("prompted\n", prompted.ReadAll());
		Assert.Throws<ArgumentOutOfRangeException>(() => ssh.StartShell(ShellMode.RawShell));
	}

	// The Legacy Begin/End extensions over Ssh's asynchronous operations.
	[Fact]
	public void CommandThroughBeginEnd()
	{
		using var ssh = Login("sshd");
		IAsyncResult result = AlsaVia.Legacy.SshExtensions.BeginRunCommand(ssh, "echo begun", null, null);
		Assert.Equal("begun\n", AlsaVia.Legacy.SshExtensions.EndRunCommand(ssh, result));
	}

	[Theory, MemberData(nameof(Servers))]
	public void ShellThroughScripting(string host)
	{
		using var ssh = Login(host);
		Scripting s = ssh.StartScripting();
		s.Timeout = 20000;
		s.WaitFor(ScriptEvent.FromString("$ "));
		s.Send("echo one two\r");
		s.WaitFor(ScriptEvent.FromString("one two\r\n"));
		string line = s.ReadUntil(ScriptEvent.FromString("$ "));
		Assert.Contains("@", line);
	}

	// An echo server on a free loopback port for connections one after the other; returns its
	// port.
	internal static int StartEcho(int connections = 1)
	{
		var echo = new TcpListener(IPAddress.Loopback, 0);
		echo.Start();
		_ = Task.Run(async () =>
		{
			for (int i = 0; i < connections; i++)
			{
				using var client = await echo.AcceptTcpClientAsync();
				var stream = client.GetStream();
				var buffer = new byte[256];
				int n;
				while ((n = await stream.ReadAsync(buffer)) > 0)
					await stream.WriteAsync(buffer.AsMemory(0, n));
			}
			echo.Stop();
		});
		return ((IPEndPoint)echo.LocalEndpoint).Port;
	}

	// More than the client's and the server's windows (128 KiB and up) in each direction: the
	// channel waits for window adjusts while sending and gives window back while receiving.
	[Theory, MemberData(nameof(Servers))]
	public void TunnelCarriesMoreThanOneWindow(string host)
	{
		using var ssh = Login(host);
		int echoPort = StartEcho(), localPort = FileServerTests.FreePort();
		ssh.StartOutgoingTunnel(new IPEndPoint(IPAddress.Loopback, localPort), "127.0.0.1", echoPort);
		string text = string.Concat(Enumerable.Range(0, 40000).Select(i => i.ToString("D8")));
		Assert.Equal(text, ThroughTunnel(localPort, text));
	}

	// With toEnd, this side ends its sending and reads up to the end that comes back.
	static string ThroughTunnel(int port, string text, bool toEnd = false)
	{
		using var client = new TcpClient();
		for (int i = 0; !client.Connected; i++)
		{
			try { client.Connect(IPAddress.Loopback, port); }
			catch (SocketException) when (i < 50) { Thread.Sleep(100); }
		}
		var stream = client.GetStream();
		stream.ReadTimeout = 10000;
		var writer = Task.Run(() => { stream.Write(Encoding.ASCII.GetBytes(text)); if (toEnd) client.Client.Shutdown(SocketShutdown.Send); });
		var buffer = new byte[text.Length + (toEnd ? 1 : 0)];
		int total = 0, n = 1;
		while (total < buffer.Length && n > 0)
			total += n = stream.Read(buffer, total, buffer.Length - total);
		writer.Wait();
		return Encoding.ASCII.GetString(buffer, 0, total);
	}

	[Theory, MemberData(nameof(Servers))]
	public void OutgoingTunnelReachesEchoServer(string host)
	{
		using var ssh = Login(host);
		int echoPort = StartEcho(), localPort = FileServerTests.FreePort();
		ssh.StartOutgoingTunnel(new IPEndPoint(IPAddress.Loopback, localPort), "127.0.0.1", echoPort);
		Assert.Equal("ping through tunnel", ThroughTunnel(localPort, "ping through tunnel"));
	}

	// The first connection's end closes its channel alone (EOF, then CLOSE): the second one
	// goes through the same session.
	[Fact]
	public void OutgoingTunnelIntoFileServerCarriesTwoConnections()
	{
		using var ssh = Login("FileServer");
		int echoPort = StartEcho(2), localPort = FileServerTests.FreePort();
		ssh.StartOutgoingTunnel(new IPEndPoint(IPAddress.Loopback, localPort), "127.0.0.1", echoPort);
		Assert.Equal("first", ThroughTunnel(localPort, "first", true));
		Assert.Equal("second", ThroughTunnel(localPort, "second"));
	}

	// FileServer does not forward ports from its side (no tcpip-forward): sshd only.
	[Fact]
	public void IncomingTunnelReachesEchoServer()
	{
		using var ssh = Login("sshd");
		int echoPort = StartEcho(), remotePort = FileServerTests.FreePort();
		ssh.StartIncomingTunnel("127.0.0.1", remotePort, "127.0.0.1", echoPort);
		Assert.Equal("pong from the far side", ThroughTunnel(remotePort, "pong from the far side"));
	}
}
