using System.Net;
using AlsaVia.FileSystem;
using AlsaVia.Net;
using AlsaVia.Net.Servers;
using Xunit;

namespace AlsaVia.Tests;

// The Sftp client (019) against the project's FileServer (008, started here) and Debian's OpenSSH
// sshd on 127.0.0.1:10222 (tests/hosts/sshclient.start.sh, user sshuser, sftp subsystem).
public sealed class SftpTests : IDisposable
{
	const string FsUser = "alice", FsPassword = "Secret1!", SshdUser = "sshuser", SshdPassword = "SshPass1!";
	readonly string root = Directory.CreateTempSubdirectory("sftp").FullName;
	readonly string local = Directory.CreateTempSubdirectory("sftp-local").FullName;
	readonly FileServer server;
	readonly int fsPort;

	public SftpTests()
	{
		server = FileServerTests.CreateBehindLicenceCheck();
		server.Keys.Add(SshPrivateKey.Generate(SshHostKeyAlgorithm.RSA, 2048));
		server.Users.Add(FsUser, FsPassword, root, ShellType.Scp);
		fsPort = FileServerTests.FreePort();
		server.Bind(new IPEndPoint(IPAddress.Loopback, fsPort), FileServerProtocol.Sftp);
		server.Start();
	}

	public void Dispose()
	{
		server.Stop();
		Directory.Delete(root, true);
		Directory.Delete(local, true);
	}

	public static TheoryData<string> Servers => new() { "FileServer", "sshd" };

	// A fresh remote working folder: the FileServer user's root is a temp folder; on sshd a
	// folder under sshuser's home.
	Sftp Login(string host, out string dir)
	{
		var sftp = new Sftp { Timeout = 20000 };
		sftp.Connect("127.0.0.1", host == "sshd" ? 10222 : fsPort);
		sftp.Login(host == "sshd" ? SshdUser : FsUser, host == "sshd" ? SshdPassword : FsPassword);
		dir = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
		sftp.CreateDirectory(dir);
		return sftp;
	}

	string LocalFile(string name, string text)
	{
		string path = Path.Combine(local, name);
		Directory.CreateDirectory(Path.GetDirectoryName(path)!);
		File.WriteAllText(path, text);
		return path;
	}

	[Theory, MemberData(nameof(Servers))]
	public void ConnectLoginAndList(string host)
	{
		using var sftp = Login(host, out string dir);
		Assert.True(sftp.IsAuthenticated);
		sftp.PutFile(LocalFile("a.txt", "hello"), dir + "/a.txt");
		var items = sftp.GetList(dir);
		Assert.Contains(items.Cast<SftpItem>(), i => i.Name == "a.txt" && i.Length == 5 && i.IsFile);
	}
}
