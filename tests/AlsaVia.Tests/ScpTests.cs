using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using AlsaVia.Net;
using AlsaVia.Net.Servers;
using Xunit;

namespace AlsaVia.Tests;

// The Scp client (019) against FileServer (SCP through its shell) and sshd.
public sealed class ScpTests : SshFileHostTests
{
	public ScpTests() : base(FileServerProtocol.Shell)
	{
	}

	// Scp's constructor checks the licence first (it refuses here): the test takes an uninitialized
	// instance, sets the field initializers and runs what the constructor runs after the check.
	static Scp CreateBehindLicenceCheck()
	{
		var scp = (Scp)RuntimeHelpers.GetUninitializedObject(typeof(Scp));
		const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;
		typeof(Scp).GetField("syncRoot", Flags)!.SetValue(scp, new object());
		typeof(Scp).GetField("miscEncoding", Flags)!.SetValue(scp, System.Text.Encoding.UTF8);
		typeof(Scp).GetMethod("EndInternal", Flags)!.Invoke(scp, null);
		typeof(Scp).GetField("scpSettings", Flags)!.SetValue(scp, new ScpSettings());
		return scp;
	}

	// A fresh remote folder (made with the Sftp client on sshd, directly in the root on FileServer).
	Scp Login(string host, out string dir)
	{
		dir = "s" + Guid.NewGuid().ToString("N").Substring(0, 8);
		if (host == "sshd")
		{
			using var sftp = new Sftp();
			sftp.Connect("127.0.0.1", 10222);
			sftp.Login(SshdUser, SshdPassword);
			dir = sftp.CreateDirectory(dir);
		}
		else
		{
			Directory.CreateDirectory(Path.Combine(root, dir));
			dir = "/" + dir;
		}
		var scp = CreateBehindLicenceCheck();
		scp.Connect("127.0.0.1", Port(host));
		scp.Login(User(host), Password(host));
		return scp;
	}

	[Fact]
	public void ConstructorRunsTheLicenceCheck()
	{
		Assert.Throws<ScpException>(() => new Scp());
	}

	[Theory, MemberData(nameof(Servers))]
	public void UploadAndDownloadAFile(string host)
	{
		using var scp = Login(host, out string dir);
		string file = Path.Combine(local, "a.txt");
		File.WriteAllText(file, "scp file");
		scp.Upload(file, dir);
		string back = Path.Combine(local, "back");
		Directory.CreateDirectory(back);
		scp.Download(dir + "/a.txt", back);
		Assert.Equal("scp file", File.ReadAllText(Path.Combine(back, "a.txt")));
	}

	[Theory, MemberData(nameof(Servers))]
	public void UploadAndDownloadAFolder(string host)
	{
		using var scp = Login(host, out string dir);
		string tree = Path.Combine(local, "tree");
		Directory.CreateDirectory(Path.Combine(tree, "sub"));
		File.WriteAllText(Path.Combine(tree, "a.txt"), "a");
		File.WriteAllText(Path.Combine(tree, "sub", "b.txt"), "b");
		scp.Upload(tree, dir);
		string back = Path.Combine(local, "back");
		Directory.CreateDirectory(back);
		scp.Download(dir, back);
		string name = dir.Substring(dir.LastIndexOf('/') + 1);
		Assert.Equal("a", File.ReadAllText(Path.Combine(back, name, "a.txt")));
		Assert.Equal("b", File.ReadAllText(Path.Combine(back, name, "sub", "b.txt")));
	}
}
