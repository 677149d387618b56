using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using AlsaVia.Net;
using AlsaVia.Net.Servers;
using AlsaVia.Net.Servers.Core;
using Xunit;

namespace AlsaVia.Tests;

// FileServer (008) on 127.0.0.1, used by Debian's OpenSSH clients (openssh-client, sshpass).
// The server offers ssh-rsa (SHA-1) host keys, which OpenSSH 9 turns off: the clients enable it.
public class FileServerTests : IDisposable
{
	const string User = "alice", Password = "Secret1!";
	readonly string root = Directory.CreateTempSubdirectory("fileserver").FullName;
	readonly FileServer server;
	readonly int port;
	readonly List<string> events = new();

	public FileServerTests()
	{
		server = CreateBehindLicenceCheck();
		server.Keys.Add(SshPrivateKey.Generate(SshHostKeyAlgorithm.RSA, 2048));
		server.Users.Add(User, Password, root, ShellType.Scp);
		port = FreePort();
		server.Bind(new IPEndPoint(IPAddress.Loopback, port), FileServerProtocol.Sftp);
		server.Bind(new IPEndPoint(IPAddress.Loopback, port), FileServerProtocol.Shell);
		server.Bind(new IPEndPoint(IPAddress.Loopback, port), FileServerProtocol.Tunneling);
		server.Authentication += (s, e) => Log("auth " + e.UserName);
		server.PathAccessAuthorization += (s, e) => Log("path " + e.Path);
		server.FileUploaded += (s, e) => Log("up " + e.Path);
		server.FileDownloaded += (s, e) => Log("down " + e.Path);
		server.Start();
	}

	public void Dispose()
	{
		server.Stop();
		Directory.Delete(root, true);
	}

	void Log(string text)
	{
		lock (events) events.Add(text);
	}

	// FileServer's constructor sets the licence key first (it refuses here); the test takes an
	// uninitialized instance and runs what the constructors run after that check.
	internal static FileServer CreateBehindLicenceCheck()
	{
		var server = (FileServer)RuntimeHelpers.GetUninitializedObject(typeof(FileServer));
		typeof(Server).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes)!.Invoke(server, null);
		var settings = new FileServerSettings(server);
		typeof(FileServer).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(server, settings);
		typeof(Server).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(server, settings);
		typeof(FileServer).GetField("users", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(server, new FileServerUserCollection(server.IDictionary_0));
		return server;
	}

	internal static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static readonly string[] ClientOptions =
	{
		"-o", "StrictHostKeyChecking=no", "-o", "UserKnownHostsFile=/dev/null", "-o", "HostKeyAlgorithms=+ssh-rsa",
		"-o", "LogLevel=ERROR", "-o", "BatchMode=no", "-o", "NumberOfPasswordPrompts=1", "-o", "PreferredAuthentications=password",
	};

	// Runs an OpenSSH client through sshpass; returns exit code, stdout and stderr.
	(int Code, string Out, string Err) Run(string password, string program, params string[] args) => Run(null, password, program, args);

	// The same with input on the client's stdin.
	(int Code, string Out, string Err) Run(string input, string password, string program, string[] args)
	{
		var info = new ProcessStartInfo("sshpass") { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
		foreach (var a in new[] { "-p", password, program }.Concat(ClientOptions).Concat(args))
			info.ArgumentList.Add(a);
		using var process = Process.Start(info)!;
		process.StandardInput.Write(input);
		process.StandardInput.Close();
		var output = process.StandardOutput.ReadToEndAsync();
		var error = process.StandardError.ReadToEndAsync();
		Assert.True(process.WaitForExit(60000), program + " timed out");
		return (process.ExitCode, output.Result, error.Result);
	}

	(int Code, string Out, string Err) Sftp(string commands, string password = Password)
	{
		string batch = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sftp");
		File.WriteAllText(batch, commands);
		try
		{
			return Run(password, "sftp", "-P", port.ToString(), "-b", batch, User + "@127.0.0.1");
		}
		finally
		{
			File.Delete(batch);
		}
	}

	[Fact]
	public void SftpListUploadDownloadRenameDeleteMkdirRmdir()
	{
		string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
		File.WriteAllText(local, "hello sftp");
		File.WriteAllText(Path.Combine(root, "existing.txt"), "already here");
		try
		{
			var result = Sftp($"ls\nmkdir dir\nput {local} dir/up.txt\nrename dir/up.txt dir/moved.txt\nget dir/moved.txt {local}.back\nls dir\nrm dir/moved.txt\nrmdir dir\n");
			Assert.True(result.Code == 0, result.Err + result.Out);
			Assert.Contains("existing.txt", result.Out);
			Assert.Contains("moved.txt", result.Out);
			Assert.Equal("hello sftp", File.ReadAllText(local + ".back"));
			Assert.False(Directory.Exists(Path.Combine(root, "dir")));
		}
		finally
		{
			File.Delete(local);
			File.Delete(local + ".back");
		}
	}

	// More than the client's maximum packet (32768): the server's data packets must fit it.
	[Fact]
	public void SftpDownloadsFileLargerThanMaximumPacket()
	{
		byte[] data = new byte[100000];
		Random.Shared.NextBytes(data);
		File.WriteAllBytes(Path.Combine(root, "big.bin"), data);
		string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
		try
		{
			var result = Sftp($"get big.bin {local}\n");
			Assert.True(result.Code == 0, result.Err);
			Assert.Equal(data, File.ReadAllBytes(local));
		}
		finally
		{
			File.Delete(local);
		}
	}

	[Fact]
	public void SftpPathOutsideRootIsRefused()
	{
		// "/.." stays at the root, so the host's /etc/hostname is not reachable; a handler can refuse paths too,
		// and denying an operation that was not asked for leaves the refusal standing.
		server.PathAccessAuthorization += (s, e) => { if (e.Path.Contains("secret")) { e.Deny(); e.Deny(FileSystemOperation.Delete); } };
		File.WriteAllText(Path.Combine(root, "secret.txt"), "no");
		string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
		Assert.NotEqual(0, Sftp($"get /../../../../etc/hostname {target}\n").Code);
		Assert.False(File.Exists(target));
		Assert.NotEqual(0, Sftp($"get secret.txt {target}\n").Code);
		Assert.False(File.Exists(target));
	}

	[Fact]
	public void ScpUploadAndDownload()
	{
		string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt"), folder = Directory.CreateTempSubdirectory("scp").FullName;
		File.WriteAllText(local, "hello scp");
		try
		{
			var up = Run(Password, "scp", "-O", "-P", port.ToString(), local, User + "@127.0.0.1:up.txt");
			Assert.True(up.Code == 0, up.Err);
			Assert.Equal("hello scp", File.ReadAllText(Path.Combine(root, "up.txt")));
			var down = Run(Password, "scp", "-O", "-P", port.ToString(), User + "@127.0.0.1:up.txt", local + ".back");
			Assert.True(down.Code == 0, down.Err);
			Assert.Equal("hello scp", File.ReadAllText(local + ".back"));
			// A wildcard source without -r.
			Directory.CreateDirectory(Path.Combine(root, "d"));
			File.Copy(Path.Combine(root, "up.txt"), Path.Combine(root, "d", "up.txt"));
			var matched = Run(Password, "scp", "-O", "-P", port.ToString(), User + "@127.0.0.1:d/u*.txt", folder);
			Assert.True(matched.Code == 0, matched.Err);
			Assert.Equal("hello scp", File.ReadAllText(Path.Combine(folder, "up.txt")));
		}
		finally
		{
			File.Delete(local);
			File.Delete(local + ".back");
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void ShellRunsCommandAndReturnsOutput()
	{
		server.ShellCommand += (s, e) => { if (e.Command == "greet") e.WriteLine("hello {0}", e.Arguments[0]); };
		var result = Run(Password, "ssh", "-p", port.ToString(), User + "@127.0.0.1", "greet world; echo done");
		Assert.True(result.Code == 0, result.Err);
		Assert.Equal("hello world\ndone\n", result.Out);
	}

	// Input that ends without Enter: the unfinished line runs once and the shell ends.
	[Fact]
	public void ShellInputEndingWithoutEnterEnds()
	{
		var result = Run("echo partial", Password, "ssh", new[] { "-tt", "-p", port.ToString(), User + "@127.0.0.1" });
		Assert.True(result.Code == 0, result.Err);
		// The terminal's echo of the line, then its output once.
		Assert.Equal(2, result.Out.Replace("\r\n", "").Split("partial").Length - 1);
	}

	[Fact]
	public void LocalPortForwardReachesEchoServer()
	{
		int echoPort = SshTests.StartEcho(), forwardPort = FreePort();
		var info = new ProcessStartInfo("sshpass") { RedirectStandardError = true };
		foreach (var a in new[] { "-p", Password, "ssh" }.Concat(ClientOptions).Concat(new[] { "-N", "-p", port.ToString(), "-L", $"{forwardPort}:127.0.0.1:{echoPort}", User + "@127.0.0.1" }))
			info.ArgumentList.Add(a);
		using var ssh = Process.Start(info)!;
		try
		{
			TcpClient tunnel = null;
			for (int i = 0; i < 100 && tunnel == null; i++)
			{
				try { tunnel = new TcpClient("127.0.0.1", forwardPort); }
				catch (SocketException) { Thread.Sleep(100); }
			}
			Assert.NotNull(tunnel);
			using (tunnel)
			{
				var stream = tunnel.GetStream();
				stream.ReadTimeout = 10000;
				stream.Write("ping through tunnel"u8);
				var buffer = new byte[64];
				int total = 0;
				while (total < 19)
					total += stream.Read(buffer, total, buffer.Length - total);
				Assert.Equal("ping through tunnel", System.Text.Encoding.ASCII.GetString(buffer, 0, total));
			}
		}
		finally
		{
			ssh.Kill();
		}
	}

	[Fact]
	public void WrongPasswordIsRefused()
	{
		var result = Sftp("ls\n", "wrong-password");
		Assert.NotEqual(0, result.Code);
		Assert.Contains("Permission denied", result.Err);
		lock (events) Assert.DoesNotContain(events, e => e.StartsWith("path "));
	}

	[Fact]
	public void AuthenticationPathAccessAndTransferEventsFire()
	{
		File.WriteAllText(Path.Combine(root, "a.txt"), "abc");
		string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
		try
		{
			Assert.Equal(0, Sftp($"get a.txt {local}\nput {local} b.txt\n").Code);
		}
		finally
		{
			File.Delete(local);
		}
		lock (events)
		{
			Assert.Contains("auth " + User, events);
			Assert.Contains("path /a.txt", events);
			Assert.Contains("down /a.txt", events);
			Assert.Contains("up /b.txt", events);
		}
	}

	[Fact]
	public void PreAuthenticationHandlerCanRefuseAllMethods()
	{
		server.PreAuthentication += (s, e) => e.Reject();
		var result = Sftp("ls\n");
		Assert.NotEqual(0, result.Code);
		lock (events) Assert.DoesNotContain("auth " + User, events);
	}

	[Fact]
	public void KeyFromOpenSshSignsVerifiesAndHasItsFingerprint()
	{
		string file = Path.Combine(root, "id_rsa");
		var keygen = Process.Start("ssh-keygen", new[] { "-q", "-t", "rsa", "-b", "2048", "-m", "PEM", "-N", "", "-f", file })!;
		keygen.WaitForExit();
		var info = new ProcessStartInfo("ssh-keygen", new[] { "-l", "-E", "sha256", "-f", file + ".pub" }) { RedirectStandardOutput = true };
		string listed = Process.Start(info)!.StandardOutput.ReadToEnd();

		var key = new SshPrivateKey(file, null);
		Assert.Equal(listed.Split(' ')[1], key.GetFingerprint());
		var publicKey = new SshPublicKey(key.GetPublicKey());
		Assert.Equal("ssh-rsa", publicKey.KeyAlgorithmId);
		byte[] data = "signed data"u8.ToArray();
		byte[] signature = key.CreateSignature(data, AlsaVia.Security.SignatureHashAlgorithm.Sha1);
		Assert.True(publicKey.VerifySignature(data, signature, AlsaVia.Security.SignatureHashAlgorithm.Sha1));
		data[0] ^= 1;
		Assert.False(publicKey.VerifySignature(data, signature, AlsaVia.Security.SignatureHashAlgorithm.Sha1));
	}

	[Fact]
	public void ZlibCompressedDownloadArrivesWhole()
	{
		server.Stop();
		server.Settings.SshParameters.Compression = true;
		server.Start();
		File.WriteAllText(Path.Combine(root, "big.txt"), string.Concat(Enumerable.Repeat("compress me please ", 20000)));
		string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
		var r2 = Run(Password, "scp", "-C", "-v", "-O", "-P", port.ToString(), User + "@127.0.0.1:big.txt", local);
		Assert.True(r2.Code == 0, r2.Err); Assert.Contains("compression: zlib", r2.Err);
		Assert.Equal(File.ReadAllText(Path.Combine(root, "big.txt")), File.ReadAllText(local));
		File.Delete(local);
	}

	[Fact]
	public void OfferedKeyExchangesMacsAndCiphersWorkWithOpenSsh()
	{
		// Fixed Diffie-Hellman groups, SHA-1 group exchange, other MACs and CBC ciphers the server
		// offers; OpenSSH 9 turns some of them off, so each is named on the command line.
		var failures = new List<string>();
		foreach (var option in new[] { "KexAlgorithms=diffie-hellman-group14-sha1", "KexAlgorithms=diffie-hellman-group1-sha1", "KexAlgorithms=diffie-hellman-group-exchange-sha1", "MACs=hmac-sha1", "MACs=hmac-md5", "MACs=hmac-sha2-512", "Ciphers=3des-cbc", "Ciphers=aes256-cbc", "Ciphers=aes192-ctr" })
		{
			var r = Run(Password, "ssh", "-o", option, "-p", port.ToString(), User + "@127.0.0.1", "echo ok");
			if (r.Code != 0 || r.Out != "ok\n") failures.Add(option + ": " + r.Code + " " + r.Err);
		}
		Assert.True(failures.Count == 0, string.Join("\n", failures));
	}
}
