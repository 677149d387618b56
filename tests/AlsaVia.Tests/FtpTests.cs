using System.Reflection;
using System.Text;
using AlsaVia.FileSystem;
using AlsaVia.Net;
using Xunit;

namespace AlsaVia.Tests
{
	// Part 002 (and 003 over FTP). Hosts from tests/hosts/ftp.start.sh: vsftpd on 127.0.0.1:10021
	// (plain and AUTH TLS) and 10990 (implicit TLS), user ftpuser / FtpPass1, home
	// /tmp/alsavia-ftp/home; dante SOCKS5 on 10080 from transport.start.sh.
	// The licence check stays in force: each session begins with the operation that Connect
	// queues after the check (FtpOperation.Connect), then goes on with the public API.
	public class FtpTests
	{
		const string Host = "127.0.0.1", User = "ftpuser", Password = "FtpPass1";
		const int Port = 10021, ImplicitPort = 10990;
		static readonly string Home = "/tmp/alsavia-ftp/home";

		internal static void ConnectBehindLicence(Ftp ftp, int port, SslMode mode, bool acceptAnyCertificate = true)
		{
			ftp.Settings.SslAcceptAllCertificates = acceptAnyCertificate;
			MethodInfo begin = typeof(Ftp).GetMethod("BeginOperation", BindingFlags.NonPublic | BindingFlags.Static);
			object connect = Enum.Parse(typeof(Ftp).GetNestedType("FtpOperation", BindingFlags.NonPublic), "Connect");
			var result = (IAsyncResult)begin.Invoke(null, new object[] { false, ftp, connect, null, null,
				new object[] { Host, port, null, mode, FtpSecureUpgradeType.Any } });
			ftp.EndConnect(result);
		}

		static Ftp Open(int port = Port, SslMode mode = SslMode.None)
		{
			var ftp = new Ftp { Timeout = 20000 };
			ConnectBehindLicence(ftp, port, mode);
			ftp.Login(User, Password);
			return ftp;
		}

		// A fresh folder for one test, on the server and seen locally through the user's home.
		static string Folder(Ftp ftp, string name)
		{
			string local = Path.Combine(Home, name);
			if (Directory.Exists(local))
				Directory.Delete(local, true);
			ftp.CreateDirectory("/" + name);
			return "/" + name;
		}

		[Theory]
		[InlineData(Port, SslMode.None)]
		[InlineData(Port, SslMode.Explicit)]
		[InlineData(ImplicitPort, SslMode.Implicit)]
		public void ConnectsAndLogsIn(int port, SslMode mode)
		{
			using var ftp = Open(port, mode);
			Assert.Equal(mode != SslMode.None, ftp.IsSecured);
			Assert.Equal("/", ftp.GetCurrentDirectory());
			ftp.Disconnect();
		}

		[Fact]
		public void RefusesUntrustedCertificate()
		{
			using var ftp = new Ftp { Timeout = 20000 };
			Assert.Throws<TlsException>(() => ConnectBehindLicence(ftp, Port, SslMode.Explicit, acceptAnyCertificate: false));
			Assert.False(ftp.IsConnected);
		}

		[Fact]
		public void WrongPasswordEndsInFtpException()
		{
			using var ftp = new Ftp();
			ConnectBehindLicence(ftp, Port, SslMode.None);
			var e = Assert.Throws<FtpException>(() => ftp.Login(User, "wrong"));
			Assert.Equal(FtpExceptionStatus.ProtocolError, e.Status);
		}

		[Fact]
		public void ListsFolderParsedIntoItems()
		{
			using var ftp = Open();
			string dir = Folder(ftp, "list");
			ftp.PutFile(new MemoryStream(new byte[1234]), dir + "/a.bin");
			ftp.CreateDirectory(dir + "/sub");
			ftp.ChangeDirectory(dir);

			var seen = new List<string>();
			ftp.ListItemReceived += (sender, e) => seen.Add(e.RawLine);
			FtpItemCollection items = ftp.GetList();
			Assert.Equal(2, seen.Count);
			FtpItem file = items["a.bin"] as FtpItem;
			Assert.NotNull(file);
			Assert.True(file.IsFile);
			Assert.Equal(1234, file.Size);
			Assert.Equal(DateTime.UtcNow.Year, file.Modified.Year);
			Assert.True(((FtpItem)items["sub"]).IsDirectory);
			Assert.Contains(ftp.GetRawList(), line => line.EndsWith(" a.bin"));
			Assert.Equal(new[] { "a.bin", "sub" }, ftp.GetNameList().OrderBy(n => n));
		}

		// A name with ';' (VMS) is held back in case the next line continues it; as the last line
		// it is still an entry.
		[Fact]
		public void ListKeepsHeldBackLastLine()
		{
			var list = new FtpList(new[] { "A.TXT;1", "B.TXT;2" }, FtpListingType.List);
			Assert.Equal(new[] { "A.TXT;1", "B.TXT;2" }, list.Cast<FtpItem>().Select(i => i.Name));
		}

		[Fact]
		public void UploadsDownloadsWithResumeAndAppends()
		{
			using var ftp = Open();
			string dir = Folder(ftp, "transfer");
			byte[] data = Encoding.ASCII.GetBytes("0123456789abcdefghij");
			string local = Path.Combine(Path.GetTempPath(), "alsavia-ftp-up.bin");
			File.WriteAllBytes(local, data);

			Assert.Equal(20, ftp.PutFile(local, dir + "/f.bin"));
			Assert.Equal(data, File.ReadAllBytes(Home + "/transfer/f.bin"));

			var tail = new MemoryStream();
			Assert.Equal(8, ftp.GetFile(dir + "/f.bin", tail, 12));
			Assert.Equal("cdefghij", Encoding.ASCII.GetString(tail.ToArray()));

			string down = Path.Combine(Path.GetTempPath(), "alsavia-ftp-down.bin");
			File.WriteAllBytes(down, data.Take(5).ToArray());
			ftp.GetFile(dir + "/f.bin", down, 5, 5);
			Assert.Equal(data, File.ReadAllBytes(down));

			Assert.Equal(3, ftp.AppendFile(new MemoryStream(Encoding.ASCII.GetBytes("XYZ")), dir + "/f.bin"));
			Assert.Equal("0123456789abcdefghijXYZ", File.ReadAllText(Home + "/transfer/f.bin"));
		}

		[Fact]
		public void ManagesFilesAndFolders()
		{
			using var ftp = Open();
			string dir = Folder(ftp, "manage");
			ftp.PutFile(new MemoryStream(new byte[77]), dir + "/one.txt");
			Assert.Equal(77, ftp.GetFileLength(dir + "/one.txt"));
			DateTime stamp = File.GetLastWriteTimeUtc(Home + "/manage/one.txt");
			Assert.Equal(stamp, ftp.GetFileDateTime(dir + "/one.txt"), TimeSpan.FromSeconds(1));

			ftp.Rename(dir + "/one.txt", dir + "/two.txt");
			Assert.True(ftp.FileExists(dir + "/two.txt"));
			Assert.False(ftp.FileExists(dir + "/one.txt"));

			ftp.CreateDirectory(dir + "/inner");
			ftp.ChangeDirectory(dir + "/inner");
			Assert.Equal(dir + "/inner", ftp.GetCurrentDirectory());
			ftp.ChangeDirectory("..");
			Assert.True(ftp.DirectoryExists("inner"));
			ftp.RemoveDirectory("inner");
			ftp.DeleteFile("two.txt");
			Assert.Empty(Directory.GetFileSystemEntries(Home + "/manage"));
		}

		[Fact]
		public void TransfersTreeWithWildcardsAndExistingFiles()
		{
			using var ftp = Open();
			string dir = Folder(ftp, "tree");
			string src = Path.Combine(Path.GetTempPath(), "alsavia-ftp-tree");
			if (Directory.Exists(src))
				Directory.Delete(src, true);
			Directory.CreateDirectory(Path.Combine(src, "a", "b"));
			File.WriteAllText(Path.Combine(src, "top.txt"), "top");
			File.WriteAllText(Path.Combine(src, "skip.log"), "log");
			File.WriteAllText(Path.Combine(src, "a", "one.txt"), "one");
			File.WriteAllText(Path.Combine(src, "a", "b", "two.txt"), "two");

			ftp.Upload(src + "/*.txt", dir, SearchMode.RecurseBackward, FileCopyType.Copy, OverwriteMode.Overwrite);
			Assert.Equal("two", File.ReadAllText(Home + "/tree/a/b/two.txt"));
			Assert.False(File.Exists(Home + "/tree/skip.log"));

			File.WriteAllText(Path.Combine(src, "top.txt"), "changed");
			ftp.Upload(src + "/top.txt", dir, SearchMode.Single, FileCopyType.Copy, OverwriteMode.Skip);
			Assert.Equal("top", File.ReadAllText(Home + "/tree/top.txt"));
			Assert.Throws<FtpException>(() => ftp.Upload(src + "/top.txt", dir, SearchMode.Single, FileCopyType.Copy, OverwriteMode.ThrowException));

			string dst = Path.Combine(Path.GetTempPath(), "alsavia-ftp-tree-down");
			if (Directory.Exists(dst))
				Directory.Delete(dst, true);
			Directory.CreateDirectory(dst);
			ftp.Download(dir + "/*.txt", dst, SearchMode.RecurseBackward, FileCopyType.Copy, OverwriteMode.Overwrite);
			Assert.Equal("one", File.ReadAllText(Path.Combine(dst, "a", "one.txt")));
			Assert.Equal("two", File.ReadAllText(Path.Combine(dst, "a", "b", "two.txt")));

			// A sibling folder whose name begins with the current folder's name.
			ftp.ChangeDirectory(dir);
			ftp.Upload(src + "/top.txt", Folder(ftp, "treex"), SearchMode.Single, FileCopyType.Copy, OverwriteMode.Overwrite);
			Assert.Equal("changed", File.ReadAllText(Home + "/treex/top.txt"));
		}

		[Theory]
		[InlineData(true, FtpTransferType.Binary)]
		[InlineData(false, FtpTransferType.Binary)]
		[InlineData(true, FtpTransferType.Ascii)]
		public void TransfersPassiveActiveAsciiBinary(bool passive, FtpTransferType type)
		{
			using var ftp = Open();
			ftp.Passive = passive;
			ftp.TransferType = type;
			string dir = Folder(ftp, "modes" + passive + type);
			byte[] text = Encoding.ASCII.GetBytes("line1\nline2\n");
			ftp.PutFile(new MemoryStream(text), dir + "/t.txt");
			var back = new MemoryStream();
			ftp.GetFile(dir + "/t.txt", back);
			// ASCII data goes over the wire as network text, with CRLF line ends.
			string expected = type == FtpTransferType.Ascii ? "line1\r\nline2\r\n" : "line1\nline2\n";
			Assert.Equal(expected, Encoding.ASCII.GetString(back.ToArray()));
			Assert.Single(ftp.GetNameList(dir));
		}

		[Fact]
		public void ChecksumsLocalAndRemoteWithoutServerSupport()
		{
			string local = Path.Combine(Path.GetTempPath(), "alsavia-ftp-sum.bin");
			File.WriteAllBytes(local, Encoding.ASCII.GetBytes("abc"));
			Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Ftp.CalculateLocalChecksum(FtpChecksumType.SHA1, local));
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Ftp.CalculateLocalChecksum(FtpChecksumType.MD5, new MemoryStream(Encoding.ASCII.GetBytes("abc"))));
			Assert.Equal("352441c2", Ftp.CalculateLocalChecksum(FtpChecksumType.Crc, local));

			using var ftp = Open();
			var e = Assert.Throws<FtpException>(() => ftp.GetRemoteChecksum(FtpChecksumType.MD5, "/x"));
			Assert.Equal(FtpExceptionStatus.OperationFailure, e.Status);
			Assert.Equal("/", ftp.GetCurrentDirectory());
		}

		// Active mode (passive false): the proxy listens for the server's data connection (BIND).
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void WorksThroughSocks5Proxy(bool passive)
		{
			using var ftp = new Ftp { Timeout = 20000, Passive = passive };
			ftp.Proxy = new FtpProxy(FtpProxyType.Socks5, Host, 10080, new System.Net.NetworkCredential("alsaproxy", "ProxyPass1"));
			ConnectBehindLicence(ftp, Port, SslMode.Explicit);
			ftp.Login(User, Password);
			string dir = Folder(ftp, "socks" + passive);
			ftp.PutFile(new MemoryStream(new byte[] { 1, 2, 3 }), dir + "/p.bin");
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Home + dir + "/p.bin"));
			Assert.Equal(new[] { dir + "/p.bin" }, ftp.GetNameList(dir));

			// The proxy is really in the way: with a wrong proxy password no session begins.
			using var refused = new Ftp { Timeout = 20000 };
			refused.Proxy = new FtpProxy(FtpProxyType.Socks5, Host, 10080, new System.Net.NetworkCredential("alsaproxy", "wrong"));
			Assert.Throws<FtpException>(() => ConnectBehindLicence(refused, Port, SslMode.None));
		}

		// vsftpd negotiates TLS 1.3 and sends session tickets on each data connection; a close that
		// left them unread cut one upload in two or more, hence five.
		[Fact]
		public void SecureTransfersKeepWholeFilesUnderTls13()
		{
			using var ftp = Open(Port, SslMode.Explicit);
			ftp.SecureTransfers = true;
			string dir = Folder(ftp, "prot");
			byte[] data = new byte[300000];
			new Random(21).NextBytes(data);
			for (int i = 0; i < 5; i++)
				ftp.PutFile(new MemoryStream(data), dir + "/" + i + ".bin");
			Assert.Equal(data, File.ReadAllBytes(Home + "/prot/4.bin"));
			var back = new MemoryStream();
			ftp.GetFile(dir + "/4.bin", back);
			Assert.Equal(data, back.ToArray());
		}

		[Fact]
		public void ValidatingCertificateAcceptsSelfSignedCertificate()
		{
			using var ftp = new Ftp { Timeout = 20000 };
			int raised = 0;
			ftp.ValidatingCertificate += (sender, e) => { raised++; e.Accept(); };
			ConnectBehindLicence(ftp, Port, SslMode.Explicit, acceptAnyCertificate: false);
			Assert.True(ftp.IsSecured);
			Assert.Equal(1, raised);
		}

		// 003's FileTransferClient over FTP: what its Connect runs, with the Ftp's connect begun
		// behind the check; the certificate setting goes through the client's settings.
		[Theory]
		[InlineData(Port, TransferProtocol.Ftp)]
		[InlineData(Port, TransferProtocol.FtpSslExplicit)]
		[InlineData(ImplicitPort, TransferProtocol.FtpSslImplicit)]
		public void FileTransferClientOverFtp(int port, TransferProtocol protocol)
		{
			using var client = new FileTransferClient { Timeout = 20000 };
			client.Settings.SslAcceptAllCertificates = true;
			const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
			var ftp = new Ftp();
			typeof(FileTransferClient).GetProperty("Inner").SetValue(client, ftp);
			ftp.Proxy = (FtpProxy)typeof(FileTransferClient).GetMethod("CreateFtpProxy", Private).Invoke(client, null);
			var mode = (SslMode)typeof(FileTransferClient).GetMethod("GetSslMode", Private).Invoke(client, new object[] { protocol });
			ConnectBehindLicence(ftp, port, mode, ftp.Settings.SslAcceptAllCertificates);
			client.Login(User, Password);
			Assert.Equal(protocol != TransferProtocol.Ftp, client.IsSecured);

			string dir = Folder(ftp, "ftc" + protocol);
			string local = Path.Combine(Path.GetTempPath(), "alsavia-ftc.txt");
			File.WriteAllText(local, "over 003");
			client.PutFile(local, dir + "/f.txt");
			Assert.Contains(client.GetList(dir).Cast<FileItem>(), i => i.Name == "f.txt" && i.Length == 8);
			string back = local + ".back";
			client.GetFile(dir + "/f.txt", back);
			Assert.Equal("over 003", File.ReadAllText(back));
		}

		// FtpWebRequest's GetResponse and GetRequestStream connect inside (ConnectAndLogin), with no
		// step of their own after Ftp's check: this runs their lines with the session begun behind it.
		static Stream OpenByUrl(FtpWebRequest request, bool upload)
		{
			typeof(FtpWebRequest).GetMethod("CreateFtp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(request, null);
			var ftp = (Ftp)typeof(FtpWebRequest).GetField("ftp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(request);
			ftp.Timeout = request.Timeout;
			ConnectBehindLicence(ftp, request.RequestUri.Port, request.SslMode);
			var credentials = (System.Net.NetworkCredential)request.Credentials;
			ftp.Login(credentials.UserName, credentials.Password);
			ftp.TransferType = FtpTransferType.Binary;
			string path = request.RequestUri.PathAndQuery;
			return new FtpDataStream(upload ? ftp.GetUploadStream(path) : ftp.GetDownloadStream(path), ftp);
		}

		[Fact]
		public void FtpWebRequestUploadsAndDownloadsByUrl()
		{
			using (var ftp = Open())
				Folder(ftp, "web");
			var url = new Uri("ftp://" + Host + ":" + Port + "/web/f.txt");
			var put = (FtpWebRequest)FtpWebRequest.Creator.Create(url);
			put.Method = "PUT";
			put.Credentials = new System.Net.NetworkCredential(User, Password);
			using (Stream upload = OpenByUrl(put, true))
				upload.Write(Encoding.ASCII.GetBytes("by url"));
			using (System.Net.WebResponse done = put.GetResponse())
				Assert.Equal(0, done.GetResponseStream().Length);
			Assert.Equal("by url", File.ReadAllText(Home + "/web/f.txt"));

			var get = (FtpWebRequest)FtpWebRequest.Creator.Create(url);
			get.Credentials = put.Credentials;
			Assert.Equal("RETR", get.Method);
			using var response = new FtpWebResponse(OpenByUrl(get, false), get.RequestUri);
			Assert.Equal("by url", new StreamReader(response.GetResponseStream()).ReadToEnd());
		}

		[Fact]
		public void RejectedCommandsFailAndLeaveSessionUsable()
		{
			using var ftp = Open();
			string dir = Folder(ftp, "errors");
			var e = Assert.Throws<FtpException>(() => ftp.DeleteFile(dir + "/missing.txt"));
			Assert.Equal(FtpExceptionStatus.ProtocolError, e.Status);
			Assert.Equal("550", e.ProtocolCode);
			// A failed transfer (its data connection refused with 550) releases the session.
			Assert.Throws<FtpException>(() => ftp.GetFile(dir + "/missing.txt", new MemoryStream()));
			Assert.Throws<FtpException>(() => ftp.PutFile(new MemoryStream(new byte[1]), dir + "/no/such/dir/x"));
			ftp.PutFile(new MemoryStream(new byte[9]), dir + "/ok.bin");
			Assert.Equal(9, ftp.GetFileLength(dir + "/ok.bin"));
			Assert.Throws<ArgumentException>(() => ftp.Upload(Path.GetTempPath() + "/*/x.txt", dir, SearchMode.Single, FileCopyType.Copy, OverwriteMode.Overwrite));
		}
	}
}
