using System.Net;
using AlsaVia.FileSystem;
using AlsaVia.Net;
using AlsaVia.Net.Servers;
using Xunit;

namespace AlsaVia.Tests;

// A FileServer (008) started for the SFTP and SCP client tests (019), next to Debian's OpenSSH
// sshd on 127.0.0.1:10222 (tests/hosts/sshclient.start.sh: user sshuser, sftp subsystem, scp).
public abstract class SshFileHostTests : IDisposable
{
	protected const string FsUser = "alice", FsPassword = "Secret1!", SshdUser = "sshuser", SshdPassword = "SshPass1!";
	protected readonly string root = Directory.CreateTempSubdirectory("sftp").FullName;
	protected readonly string local = Directory.CreateTempSubdirectory("sftp-local").FullName;
	readonly FileServer server;
	protected readonly int fsPort;

	protected SshFileHostTests(FileServerProtocol protocol)
	{
		server = FileServerTests.CreateBehindLicenceCheck();
		server.Keys.Add(SshPrivateKey.Generate(SshHostKeyAlgorithm.RSA, 2048));
		server.Users.Add(FsUser, FsPassword, root, ShellType.Scp);
		fsPort = FileServerTests.FreePort();
		server.Bind(new IPEndPoint(IPAddress.Loopback, fsPort), protocol);
		server.Start();
	}

	public void Dispose()
	{
		server.Stop();
		Directory.Delete(root, true);
		Directory.Delete(local, true);
	}

	public static TheoryData<string> Servers => new() { "FileServer", "sshd" };

	protected int Port(string host) => host == "sshd" ? 10222 : fsPort;
	protected static string User(string host) => host == "sshd" ? SshdUser : FsUser;
	protected static string Password(string host) => host == "sshd" ? SshdPassword : FsPassword;
}

// The Sftp client (019) against FileServer and sshd.
public sealed class SftpTests : SshFileHostTests
{
	public SftpTests() : base(FileServerProtocol.Sftp)
	{
	}

	// A fresh remote working folder: the FileServer user's root is a temp folder; on sshd a
	// folder under sshuser's home.
	Sftp Login(string host, out string dir)
	{
		var sftp = new Sftp { Timeout = 20000 };
		sftp.Connect("127.0.0.1", Port(host));
		sftp.Login(User(host), Password(host));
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

	[Theory, MemberData(nameof(Servers))]
	public void UploadAndDownloadWithResume(string host)
	{
		using var sftp = Login(host, out string dir);
		string text = string.Concat(Enumerable.Repeat("0123456789", 20000));
		Assert.Equal(text.Length, sftp.PutFile(LocalFile("big.txt", text), dir + "/big.txt"));
		string copy = Path.Combine(local, "copy.txt");
		sftp.GetFile(dir + "/big.txt", copy);
		Assert.Equal(text, File.ReadAllText(copy));
		// Resume: the local file holds the first part; the rest is fetched from the same offset.
		File.WriteAllText(copy, text.Substring(0, 12345));
		Assert.Equal(text.Length - 12345, sftp.GetFile(dir + "/big.txt", copy, 12345, 12345, -1));
		Assert.Equal(text, File.ReadAllText(copy));
	}

	[Theory, MemberData(nameof(Servers))]
	public void RenameDeleteAndDirectories(string host)
	{
		using var sftp = Login(host, out string dir);
		sftp.PutFile(LocalFile("a.txt", "a"), dir + "/a.txt");
		sftp.Rename(dir + "/a.txt", dir + "/b.txt");
		Assert.False(sftp.FileExists(dir + "/a.txt"));
		Assert.True(sftp.FileExists(dir + "/b.txt"));
		sftp.DeleteFile(dir + "/b.txt");
		Assert.False(sftp.FileExists(dir + "/b.txt"));
		sftp.CreateDirectory(dir + "/sub");
		Assert.True(sftp.DirectoryExists(dir + "/sub"));
		sftp.RemoveDirectory(dir + "/sub");
		Assert.False(sftp.DirectoryExists(dir + "/sub"));
		sftp.RemoveDirectory(dir);
	}

	[Theory, MemberData(nameof(Servers))]
	public void AttributesAndSize(string host)
	{
		using var sftp = Login(host, out string dir);
		sftp.PutFile(LocalFile("a.txt", "12345678"), dir + "/a.txt");
		Assert.Equal(8, sftp.GetFileLength(dir + "/a.txt"));
		var when = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
		sftp.SetFileDateTime(dir + "/a.txt", when);
		Assert.Equal(when, sftp.GetFileDateTime(dir + "/a.txt").ToUniversalTime());
		SftpItem item = sftp.GetInfo(dir + "/a.txt");
		Assert.True(item.IsFile);
		Assert.Equal(8, item.Length);
	}

	[Theory, MemberData(nameof(Servers))]
	public void RemoteReadAndWriteStreams(string host)
	{
		using var sftp = Login(host, out string dir);
		using (var writer = new StreamWriter(sftp.GetUploadStream(dir + "/s.txt")))
			writer.Write("streamed text");
		using (var reader = new StreamReader(sftp.GetDownloadStream(dir + "/s.txt")))
			Assert.Equal("streamed text", reader.ReadToEnd());
	}

	[Theory, MemberData(nameof(Servers))]
	public void TreeUploadAndDownloadWithWildcards(string host)
	{
		using var sftp = Login(host, out string dir);
		LocalFile("tree/a.txt", "a");
		LocalFile("tree/b.log", "b");
		LocalFile("tree/sub/c.txt", "c");
		sftp.Upload(Path.Combine(local, "tree", "*.txt"), dir, SearchMode.RecurseBackward, FileCopyType.Copy, OverwriteMode.Overwrite);
		Assert.True(sftp.FileExists(dir + "/a.txt"));
		Assert.True(sftp.FileExists(dir + "/sub/c.txt"));
		Assert.False(sftp.FileExists(dir + "/b.log"));
		// An existing file is skipped with OverwriteMode.Skip and replaced with Overwrite.
		LocalFile("tree/a.txt", "changed");
		sftp.Upload(Path.Combine(local, "tree", "*.txt"), dir, SearchMode.RecurseBackward, FileCopyType.Copy, OverwriteMode.Skip);
		Assert.Equal(1, sftp.GetFileLength(dir + "/a.txt"));
		string back = Path.Combine(local, "back");
		Directory.CreateDirectory(back);
		sftp.Download(dir + "/*.txt", back, SearchMode.RecurseBackward, FileCopyType.Copy, OverwriteMode.Overwrite);
		Assert.Equal("a", File.ReadAllText(Path.Combine(back, "a.txt")));
		Assert.Equal("c", File.ReadAllText(Path.Combine(back, "sub", "c.txt")));
	}

	[Theory, MemberData(nameof(Servers))]
	public void MissingRemoteFileEndsInSftpException(string host)
	{
		using var sftp = Login(host, out string dir);
		var e = Assert.Throws<SftpException>(() => sftp.GetFile(dir + "/none.txt", Path.Combine(local, "none.txt")));
		Assert.Equal(SftpExceptionStatus.ProtocolError, e.Status);
		Assert.Equal(SftpErrorCode.NoSuchFile, e.Code);
	}

	[Theory, MemberData(nameof(Servers))]
	public void FileTransferClientOverSftp(string host)
	{
		using var client = new FileTransferClient();
		client.Connect("127.0.0.1", Port(host), TransferProtocol.Sftp);
		client.Login(User(host), Password(host));
		string name = "f" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt";
		client.PutFile(LocalFile("f.txt", "over 003"), name);
		Assert.Contains(client.GetList().Cast<FileItem>(), i => i.Name == name && i.Length == 8);
		string back = Path.Combine(local, "f-back.txt");
		client.GetFile(name, back);
		Assert.Equal("over 003", File.ReadAllText(back));
		client.DeleteFile(name);
	}

	[Theory, MemberData(nameof(Servers))]
	public void WrongPasswordAndExistingFileEndInSftpException(string host)
	{
		using (var sftp = new Sftp())
		{
			sftp.Connect("127.0.0.1", Port(host));
			Assert.Throws<SftpException>(() => sftp.Login(User(host), "wrong"));
			Assert.False(sftp.IsAuthenticated);
		}
		using var client = Login(host, out string dir);
		string file = LocalFile("x.txt", "x");
		client.Upload(file, dir, SearchMode.Single, FileCopyType.Copy, OverwriteMode.Overwrite);
		var e = Assert.Throws<SftpException>(() => client.Upload(file, dir, SearchMode.Single, FileCopyType.Copy, OverwriteMode.ThrowException));
		Assert.Equal(FileTransferIssueType.FileExists, e.Data["ProblemType"]);
	}

	// The Task forms run the operation on the thread pool and hand back its result or failure.
	[Fact]
	public async Task TaskFormsReturnResultsAndFailures()
	{
		using var sftp = Login("FileServer", out string dir);
		Assert.Equal(3, await sftp.PutFileAsync(LocalFile("t.txt", "abc"), dir + "/t.txt"));
		var output = new MemoryStream();
		Assert.Equal(3, await sftp.GetFileAsync(dir + "/t.txt", output));
		Assert.Equal("abc", System.Text.Encoding.ASCII.GetString(output.ToArray()));
		var e = await Assert.ThrowsAsync<SftpException>(() => sftp.GetFileAsync(dir + "/none.txt", new MemoryStream()));
		Assert.Equal(SftpErrorCode.NoSuchFile, e.Code);
	}

	[Fact]
	public async Task DeleteFileAsyncAndGetStreamAsync()
	{
		using var sftp = Login("sshd", out string dir);
		using (var writer = new StreamWriter(await sftp.GetStreamAsync(dir + "/s.txt", FileMode.Create, FileAccess.Write)))
			writer.Write("via task");
		using (var reader = new StreamReader(await sftp.GetStreamAsync(dir + "/s.txt", FileMode.Open, FileAccess.Read)))
			Assert.Equal("via task", reader.ReadToEnd());
		await sftp.DeleteFileAsync(dir + "/s.txt");
		Assert.False(sftp.FileExists(dir + "/s.txt"));
	}

	// Recurse takes the named folder with everything below it.
	[Fact]
	public void FolderTreeWithRecurse()
	{
		using var sftp = Login("sshd", out string dir);
		LocalFile("tree/a.txt", "a");
		LocalFile("tree/sub/c.txt", "c");
		sftp.Upload(Path.Combine(local, "tree"), dir, SearchMode.Recurse);
		Assert.True(sftp.FileExists(dir + "/tree/sub/c.txt"));
		Assert.Equal(4, sftp.GetItems(dir + "/tree", SearchMode.Recurse).Count);
		string back = Directory.CreateDirectory(Path.Combine(local, "back")).FullName;
		sftp.Download(dir + "/tree", back, SearchMode.Recurse);
		Assert.Equal("c", File.ReadAllText(Path.Combine(back, "tree", "sub", "c.txt")));
		sftp.Delete(dir + "/tree", SearchMode.Recurse);
		Assert.False(sftp.DirectoryExists(dir + "/tree"));
	}

	[Fact]
	public void SingleDeleteFileRaisesStartAndSuccessOnce()
	{
		using var sftp = Login("sshd", out string dir);
		sftp.PutFile(LocalFile("d.txt", "d"), dir + "/d.txt");
		var states = new List<DeleteProgressState>();
		sftp.DeleteProgressChanged += (_, e) => states.Add(e.State);
		sftp.DeleteFile(dir + "/d.txt");
		Assert.Equal(new[] { DeleteProgressState.StartFile, DeleteProgressState.Success }, states);
	}
}
