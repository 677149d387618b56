using System.Net;
using System.Text;
using AlsaVia.Mime;
using AlsaVia.Net;
using Xunit;
using ImapLegacy = AlsaVia.Legacy.ImapExtensions;

namespace AlsaVia.Tests;

/// <summary>
/// IMAP (004's core with 017's data classes) against Debian's dovecot-imapd on 127.0.0.1
/// (tests/hosts/imap.start.sh): 10143 plain with STARTTLS, 10993 implicit TLS, user imapuser.
/// Connections begin behind the licence check, with ConnectCore (what Connect runs after it).
/// Each test works in folders of its own.
/// </summary>
public class ImapTests
{
	private const string Host = "127.0.0.1";
	private const int PlainPort = 10143;
	private const int TlsPort = 10993;
	private const string User = "imapuser";
	private const string Password = "ImapPass1";

	private static Imap Connect(int port = PlainPort, SslMode security = SslMode.None, bool login = true)
	{
		Imap imap = new Imap();
		imap.Settings.SslAcceptAllCertificates = true;
		imap.ConnectCore(Host, port, null, security);
		if (login)
			imap.Login(User, Password);
		return imap;
	}

	private static string NewFolder(Imap imap)
	{
		string name = "t" + Guid.NewGuid().ToString("N").Substring(0, 10);
		imap.CreateFolder(name);
		return name;
	}

	private static MimeMessage Message(string subject, string body = "Hello IMAP.\r\n")
	{
		MimeMessage message = new MimeMessage();
		message.Headers.Add("From", "Sender <sender@example.org>");
		message.Headers.Add("To", "imapuser@example.org");
		message.Subject = subject;
		message.SetContent(body);
		return message;
	}

	[Theory]
	[InlineData(PlainPort, SslMode.None)]
	[InlineData(PlainPort, SslMode.Explicit)]
	[InlineData(TlsPort, SslMode.Implicit)]
	public void ConnectAndLogin(int port, SslMode security)
	{
		using Imap imap = Connect(port, security);
		Assert.True(imap.IsAuthenticated);
		Assert.Contains(imap.GetFolderList(), f => f.Name.Equals("INBOX", StringComparison.OrdinalIgnoreCase));
		imap.Disconnect();
		Assert.False(imap.IsConnected);
		// A plain session on the same object is not secured, whatever the one before was.
		imap.ConnectCore(Host, PlainPort, null, SslMode.None);
		Assert.False(imap.IsSecured);
	}

	[Fact]
	public void WrongPassword_ThrowsImapException()
	{
		using Imap imap = Connect(login: false);
		ImapException e = Assert.Throws<ImapException>(() => imap.Login(User, "wrong"));
		Assert.Equal(ImapExceptionStatus.ProtocolError, e.Status);
		Assert.False(imap.IsAuthenticated);
	}

	[Fact]
	public void Folders_CreateListRenameSubscribeDeleteSelect()
	{
		using Imap imap = Connect();
		string name = NewFolder(imap);
		string renamed = name + "r";
		Assert.True(imap.FolderExists(name));
		imap.RenameFolder(name, renamed);
		Assert.DoesNotContain(imap.GetFolderList(), f => f.Name == name);
		imap.Subscribe(renamed);
		Assert.Contains(imap.GetFolderList("", ImapFolderListMode.Subscribed), f => f.Name == renamed);
		imap.SelectFolder(renamed);
		Assert.Equal(renamed, imap.CurrentFolder.Name);
		Assert.Equal(0, imap.CurrentFolder.TotalMessageCount);
		imap.UnselectFolder(true);
		imap.Unsubscribe(renamed);
		imap.DeleteFolder(renamed);
		Assert.False(imap.FolderExists(renamed));
	}

	[Fact]
	public void AppendListAndSearch()
	{
		using Imap imap = Connect();
		string folder = NewFolder(imap);
		imap.StoreMessage(folder, Message("First apple"), ImapMessageFlags.Seen);
		imap.StoreMessage(folder, Message("Second pear", new string('x', 5000) + "\r\n"), ImapMessageFlags.Flagged);
		imap.SelectFolder(folder);

		ImapMessageCollection list = imap.GetMessageList(ImapListFields.Envelope);
		Assert.Equal(new[] { "First apple", "Second pear" }, list.Select(m => m.Subject));
		Assert.Equal("sender@example.org", list[0].From[0].Address);
		Assert.True(list[0].IsSeen);
		Assert.True(list[1].IsFlagged);

		Assert.Equal("Second pear", Assert.Single(imap.Search(ImapSearchParameter.Subject("pear"))).Subject);
		Assert.Equal("First apple", Assert.Single(imap.Search(ImapSearchParameter.HasFlagsAllOf(ImapMessageFlags.Seen))).Subject);
		Assert.Equal("Second pear", Assert.Single(imap.Search(ImapSearchParameter.Size(2000, long.MaxValue))).Subject);
		Assert.Equal(2, imap.Search(ImapSearchParameter.Arrived(DateTime.Today, DateTime.Today.AddDays(2))).Count);
		Assert.Empty(imap.Search(ImapSearchParameter.Arrived(DateTime.Today.AddDays(-20), DateTime.Today.AddDays(-10))));
	}

	[Fact]
	public void DownloadMessageAndPart()
	{
		using Imap imap = Connect();
		string folder = NewFolder(imap);
		string raw822 = "From: sender@example.org\r\nSubject: With attachment\r\nMIME-Version: 1.0\r\n"
			+ "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain\r\n\r\nbody text\r\n"
			+ "--b1\r\nContent-Type: text/plain; name=notes.txt\r\nContent-Transfer-Encoding: base64\r\n\r\nYXR0YWNoZWQgdGV4dA==\r\n--b1--\r\n";
		imap.StoreMessage(folder, new MemoryStream(Encoding.ASCII.GetBytes(raw822)), ImapMessageFlags.None);
		imap.SelectFolder(folder);

		ImapMessageInfo info = imap.GetMessageList(ImapListFields.UniqueId | ImapListFields.MessageStructure)[0];
		MemoryStream raw = new MemoryStream();
		imap.GetMessage(info.UniqueId, raw);
		MimeMessage downloaded = new MimeMessage();
		downloaded.Load(new MemoryStream(raw.ToArray()));
		Assert.Equal("With attachment", downloaded.Subject);

		ImapMessagePart part = Assert.Single(info.GetParts(), p => p.FileName == "notes.txt");
		Assert.Equal("attached text", Encoding.ASCII.GetString(imap.GetMessagePart(info.UniqueId, part.Id)));

		// Of two plain and two html alternatives, the listed body keeps the first of each.
		raw822 = "From: sender@example.org\r\nSubject: Two of each\r\nMIME-Version: 1.0\r\n"
			+ "Content-Type: multipart/alternative; boundary=\"b1\"\r\n\r\n"
			+ "--b1\r\nContent-Type: text/plain\r\n\r\nfirst plain\r\n--b1\r\nContent-Type: text/html\r\n\r\n<p>first html</p>\r\n"
			+ "--b1\r\nContent-Type: text/plain\r\n\r\nsecond plain\r\n--b1\r\nContent-Type: text/html\r\n\r\n<p>second html</p>\r\n--b1--\r\n";
		imap.StoreMessage(folder, new MemoryStream(Encoding.ASCII.GetBytes(raw822)), ImapMessageFlags.None);
		imap.SelectFolder(folder);
		ImapMessageInfo alternatives = imap.GetMessageList(ImapListFields.Body)[1];
		Assert.Equal("first plain", alternatives.BodyText.TrimEnd());
		Assert.Equal("<p>first html</p>", alternatives.BodyHtml.TrimEnd());
	}

	[Fact]
	public void CopyMoveFlagsDeleteAndPurge()
	{
		using Imap imap = Connect();
		string source = NewFolder(imap), target = NewFolder(imap);
		imap.StoreMessage(source, Message("one"), ImapMessageFlags.None);
		imap.StoreMessage(source, Message("two"), ImapMessageFlags.None);
		imap.SelectFolder(source);
		ImapMessageCollection list = imap.GetMessageList(ImapListFields.Envelope);

		imap.SetMessageFlags(list[0].UniqueId, ImapFlagAction.Add, ImapMessageFlags.Flagged | ImapMessageFlags.Answered);
		imap.SetMessageFlags(list[0].UniqueId, ImapFlagAction.Remove, ImapMessageFlags.Answered);
		ImapMessageInfo flagged = imap.GetMessageList(ImapListFields.Flags)[0];
		Assert.True(flagged.IsFlagged);
		Assert.False(flagged.IsAnswered);

		ImapCopyResult copy = imap.CopyMessage(new ImapMessageSet(list[0].UniqueId), target);
		Assert.Single(copy.GetTargetUniqueIds());
		// Move: copy, mark deleted, purge.
		imap.CopyMessage(new ImapMessageSet(list[1].UniqueId), target);
		imap.DeleteMessage(new ImapMessageSet(list[1].UniqueId));
		Assert.True(imap.GetMessageList(ImapListFields.Flags)[1].IsDeleted);
		imap.Purge();
		Assert.Equal(1, imap.CurrentFolder.TotalMessageCount); // the last message went
		Assert.Equal(new[] { "one" }, imap.GetMessageList(ImapListFields.Envelope).Select(m => m.Subject));

		imap.SelectFolder(target);
		list = imap.GetMessageList(ImapListFields.Envelope);
		Assert.Equal(new[] { "one", "two" }, list.Select(m => m.Subject));
		Assert.True(list[0].IsFlagged);
	}

	[Fact]
	public void CheckForUpdates_SeesAMessageAnotherSessionAdds()
	{
		using Imap imap = Connect();
		string folder = NewFolder(imap);
		imap.SelectFolder(folder);
		Assert.False(imap.CheckForUpdates(1));

		// The other session adds a message while this one waits (IDLE).
		Task add = Task.Run(() =>
		{
			Thread.Sleep(300);
			using Imap other = Connect();
			other.StoreMessage(folder, Message("news"), ImapMessageFlags.None);
		});
		Assert.True(imap.CheckForUpdates(3000));
		add.Wait();
		Assert.Equal(1, imap.CurrentFolder.TotalMessageCount);
	}

	[Fact]
	public void SelfSignedCertificate_RefusedUnlessTheHandlerAccepts()
	{
		using Imap refused = new Imap();
		Assert.Throws<TlsException>(() => refused.ConnectCore(Host, TlsPort, null, SslMode.Implicit));
		Assert.False(refused.IsConnected);

		using Imap imap = new Imap();
		string seen = null;
		imap.ValidatingCertificate += (s, e) => { seen = e.CertificateChain.LeafCertificate.GetRawCertData().Length > 0 ? e.CommonName : null; e.Accept(); };
		imap.ConnectCore(Host, TlsPort, null, SslMode.Implicit);
		imap.Login(User, Password);
		Assert.Equal(Host, seen);
	}

	[Theory]
	[InlineData(ImapAuthentication.Plain)]
	[InlineData(ImapAuthentication.Login)]
	[InlineData(ImapAuthentication.CramMD5)]
	[InlineData(ImapAuthentication.DigestMD5)]
	public void LoginMechanisms_OfferedOnesWork_UnofferedOneIsRefused(ImapAuthentication method)
	{
		using Imap imap = Connect(login: false);
		Assert.Throws<ImapException>(() => imap.Login(User, Password, ImapAuthentication.Ntlm));
		Assert.False(imap.IsAuthenticated);
		imap.Login(User, Password, method);
		Assert.True(imap.IsAuthenticated);
	}

	[Fact]
	public void NonAsciiSearchAndPartialDownload()
	{
		using Imap imap = Connect();
		string folder = NewFolder(imap);
		imap.StoreMessage(folder, Message("Grüße aus Köln", "0123456789abcdef\r\n"), ImapMessageFlags.None);
		imap.StoreMessage(folder, Message("plain"), ImapMessageFlags.None);
		imap.SelectFolder(folder);

		Assert.Equal("Grüße aus Köln", Assert.Single(imap.Search(ImapSearchParameter.Subject("Grüße"))).Subject);

		ImapMessageInfo info = imap.GetMessageList(ImapListFields.UniqueId)[0];
		MemoryStream whole = new MemoryStream(), piece = new MemoryStream();
		imap.GetMessage(info.UniqueId, whole);
		imap.GetMessage(info.UniqueId, piece, 10, 20);
		Assert.Equal(whole.ToArray().Skip(10).Take(20), piece.ToArray());
	}

	[Fact]
	public async Task TaskForms_RunAWholeSession()
	{
		using Imap imap = Connect(login: false);
		// Auto without credentials takes GSSAPI, NTLM or EXTERNAL, none of which dovecot offers here.
		await Assert.ThrowsAsync<ImapException>(() => imap.LoginAsync(ImapAuthentication.Auto));
		await imap.LoginAsync(User, Password, ImapAuthentication.Auto);
		Assert.True(imap.IsAuthenticated);
		string source = "t" + Guid.NewGuid().ToString("N").Substring(0, 10), target = source + "c";
		await imap.CreateFolderAsync(source);
		await imap.CreateFolderAsync(target);
		await imap.StoreMessageAsync(source, Message("one"), ImapMessageFlags.None);
		await imap.StoreMessageAsync(source, Message("two"), ImapMessageFlags.None);
		await imap.SelectFolderAsync(source, false);
		Assert.Equal(2, imap.CurrentFolder.TotalMessageCount);

		string two = Assert.Single(await imap.SearchAsync(ImapListFields.UniqueId, new[] { ImapSearchParameter.Subject("two") })).UniqueId;
		await imap.SetMessageFlagsAsync(two, ImapFlagAction.Add, ImapMessageFlags.Flagged, null);
		Assert.Single((await imap.CopyMessageAsync(two, target)).GetTargetUniqueIds());
		await imap.DeleteMessageAsync(two);
		await imap.PurgeAsync();
		Assert.Equal(new[] { "one" }, imap.GetMessageList(ImapListFields.Envelope).Select(m => m.Subject));

		imap.SelectFolder(target);
		ImapMessageInfo copied = Assert.Single(imap.GetMessageList(ImapListFields.Envelope | ImapListFields.Flags));
		Assert.Equal("two", copied.Subject);
		Assert.True(copied.IsFlagged);
		Assert.Contains(await imap.GetFolderListAsync("", ImapFolderListMode.All, false), f => f.Name == target);
		await imap.DisconnectAsync();
		Assert.False(imap.IsConnected);
	}

	[Fact]
	public void LegacyBeginEnd_LoginListSelect_CallBackWithTheirState()
	{
		using Imap imap = Connect(login: false);
		List<object> called = new List<object>();
		AsyncCallback callback = ar => { lock (called) called.Add(ar.AsyncState); };

		ImapLegacy.EndLogin(imap, ImapLegacy.BeginLogin(imap, User, Password, ImapAuthentication.Auto, callback, "login"));
		Assert.True(imap.IsAuthenticated);
		IAsyncResult list = ImapLegacy.BeginGetFolderList(imap, "", ImapFolderListMode.All, false, callback, "list");
		Assert.Contains(ImapLegacy.EndGetFolderList(imap, list), f => f.Name.Equals("INBOX", StringComparison.OrdinalIgnoreCase));
		ImapLegacy.EndSelectFolder(imap, ImapLegacy.BeginSelectFolder(imap, "INBOX", true, callback, "select"));
		Assert.True(imap.CurrentFolder.ReadOnly);
		Assert.True(SpinWait.SpinUntil(() => { lock (called) return called.Count == 3; }, 5000));
		Assert.Equal(new object[] { "login", "list", "select" }, called);
	}

	[Fact]
	public void ThroughDanteSocks5_LoginAndFolderList()
	{
		using Imap imap = new Imap();
		imap.Proxy = new NetProxy(NetProxyType.Socks5, ProxyAuthenticationType.Basic, Host, 10080, new NetworkCredential("alsaproxy", "ProxyPass1"));
		imap.ConnectCore(Host, PlainPort, null, SslMode.None);
		imap.Login(User, Password);
		Assert.Contains(imap.GetFolderList(), f => f.Name.Equals("INBOX", StringComparison.OrdinalIgnoreCase));

		// The factory is what connects: a wrong proxy password is refused before IMAP starts.
		using Imap refused = new Imap();
		refused.SetSocketFactory(new NetProxy(NetProxyType.Socks5, ProxyAuthenticationType.Basic, Host, 10080, new NetworkCredential("alsaproxy", "wrong")));
		Assert.ThrowsAny<Exception>(() => refused.ConnectCore(Host, PlainPort, null, SslMode.None));
		Assert.False(refused.IsConnected);
	}
}
