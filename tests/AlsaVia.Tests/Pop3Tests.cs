using System.Net;
using System.Net.Sockets;
using System.Text;
using AlsaVia.Legacy;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Net;
using Xunit;

namespace AlsaVia.Tests;

/// <summary>
/// POP3 client (part 018) against Debian's dovecot (tests/hosts/pop3.start.sh): 10110 plain and
/// STLS, 10995 implicit TLS, user mailuser. Each test fills the Maildir itself. Connections begin
/// behind the licence check, with ConnectCore (what Connect runs after it).
/// </summary>
public class Pop3Tests
{
	private const string Host = "127.0.0.1";
	private const int PlainPort = 10110;
	private const int TlsPort = 10995;
	private const string User = "mailuser";
	private const string Password = "PopPass1";
	private const string Maildir = "/tmp/alsavia-pop3/mail/mailuser";

	private static byte[] Message(int n, string body)
	{
		return Encoding.ASCII.GetBytes(
			$"From: Sender <sender@example.org>\r\nTo: <{User}@example.org>\r\nSubject: Message {n}\r\n" +
			$"Message-ID: <m{n}@example.org>\r\nDate: Sun, 13 Dec 2026 10:00:0{n} +0000\r\n\r\n{body}\r\n");
	}

	/// <summary>Empties the mailbox and puts these messages into it (in this order).</summary>
	private static byte[][] Fill(params string[] bodies)
	{
		foreach (string sub in new[] { "new", "cur" })
			foreach (string file in Directory.GetFiles(Path.Combine(Maildir, sub)))
				File.Delete(file);
		byte[][] messages = bodies.Select((body, i) => Message(i + 1, body)).ToArray();
		for (int i = 0; i < messages.Length; i++)
			File.WriteAllBytes(Path.Combine(Maildir, "new", $"{1800000000 + i}.M{Guid.NewGuid():N}.alsavia"), messages[i]);
		return messages;
	}

	private static Pop3 Connect(int port = PlainPort, Pop3Security security = Pop3Security.Unsecure)
	{
		Pop3 pop3 = new Pop3();
		pop3.Settings.SslAcceptAllCertificates = true;
		pop3.ConnectCore(Host, port, null, security);
		return pop3;
	}

	private static Pop3 Open(int port = PlainPort, Pop3Security security = Pop3Security.Unsecure)
	{
		Pop3 pop3 = Connect(port, security);
		pop3.Login(User, Password, Pop3Authentication.ClearText);
		return pop3;
	}

	[Theory]
	[InlineData(PlainPort, Pop3Security.Unsecure, Pop3Authentication.ClearText)]
	[InlineData(PlainPort, Pop3Security.Secure, Pop3Authentication.Plain)]
	[InlineData(PlainPort, Pop3Security.Unsecure, Pop3Authentication.APop)]
	[InlineData(TlsPort, Pop3Security.Implicit, Pop3Authentication.Login)]
	[InlineData(TlsPort, Pop3Security.Implicit, Pop3Authentication.CramMD5)]
	[InlineData(PlainPort, Pop3Security.Secure, Pop3Authentication.Auto)]
	public void ConnectAndLogin(int port, Pop3Security security, Pop3Authentication method)
	{
		Fill("hello");
		using Pop3 pop3 = Connect(port, security);
		Assert.Equal(security != Pop3Security.Unsecure, pop3.IsSecured);
		pop3.Login(User, Password, method);
		Assert.True(pop3.IsAuthenticated);
		Assert.Equal(1, pop3.GetMessageCount());
		Assert.StartsWith("+OK", pop3.Disconnect());
		Assert.False(pop3.IsConnected);
	}

	[Theory]
	[InlineData(Pop3Authentication.ClearText)]
	[InlineData(Pop3Authentication.APop)]
	[InlineData(Pop3Authentication.Auto)]
	public void WrongPassword_EndsInPop3Exception(Pop3Authentication method)
	{
		using Pop3 pop3 = Connect();
		Pop3Exception e = Assert.Throws<Pop3Exception>(() => pop3.Login(User, "wrong", method));
		Assert.Equal(Pop3ExceptionStatus.ProtocolError, e.Status);
		Assert.False(pop3.IsAuthenticated);
		Assert.Throws<InvalidOperationException>(() => pop3.GetMessageCount());
	}

	[Fact]
	public void MessageCountAndMailboxSize()
	{
		byte[][] messages = Fill("first", "second message");
		using Pop3 pop3 = Open();
		Assert.Equal(2, pop3.GetMessageCount());
		Assert.Equal(messages.Sum(m => m.Length), pop3.GetMailboxSize());
	}

	[Fact]
	public void MessageList_HasUniqueIdsAndSizes()
	{
		byte[][] messages = Fill("first", "second message");
		using Pop3 pop3 = Open();
		Pop3MessageCollection list = pop3.GetMessageList();
		Assert.Equal(new[] { 1, 2 }, list.Select(m => m.SequenceNumber));
		Assert.Equal(messages.Select(m => (long)m.Length), list.Select(m => m.Length));
		Assert.All(list, m => Assert.False(string.IsNullOrEmpty(m.UniqueId)));
		Assert.NotEqual(list[0].UniqueId, list[1].UniqueId);
		Assert.Equal(2, pop3.GetMessageSequenceNumber(list[1].UniqueId));
		Assert.Null(pop3.GetMessageSequenceNumber("no-such-id"));

		Pop3MessageCollection ids = pop3.GetMessageList(Pop3ListFields.UniqueId);
		Assert.Equal(list.Select(m => m.UniqueId), ids.Select(m => m.UniqueId));
		Assert.All(ids, m => Assert.Equal(0, m.Length));
	}

	[Fact]
	public void OneMessagesHeaders()
	{
		Fill("first", "second body");
		using Pop3 pop3 = Open();
		MemoryStream headers = new MemoryStream();
		pop3.GetMessageHeaders(2, headers);
		string text = Encoding.ASCII.GetString(headers.ToArray());
		Assert.Contains("Subject: Message 2\r\n", text);
		Assert.DoesNotContain("second body", text);

		Pop3MessageInfo info = pop3.GetMessageInfo(2, Pop3ListFields.FullHeaders);
		Assert.True(info.HeadersParsed);
		Assert.Equal("Message 2", info.Subject);
		Assert.Equal("sender@example.org", info.From[0].Address);
		Assert.Equal("m2@example.org", info.MessageId.Id);
	}

	[Fact]
	public void Download_ToStreamFileMimeAndMail()
	{
		// Lines starting with a dot come dot-stuffed from the server and must arrive as written.
		byte[][] messages = Fill("line one\r\n.hidden\r\n..two dots\r\n.\r\nend", "second");
		using Pop3 pop3 = Open();
		MemoryStream stream = new MemoryStream();
		Assert.Equal(messages[0].Length, pop3.GetMessage(1, stream));
		Assert.Equal(messages[0], stream.ToArray());

		string path = Path.Combine(Path.GetTempPath(), $"pop3-{Guid.NewGuid():N}.eml");
		try
		{
			pop3.GetMessage(2, path);
			Assert.Equal(messages[1], File.ReadAllBytes(path));
		}
		finally
		{
			File.Delete(path);
		}

		MimeMessage mime = pop3.GetMimeMessage(1);
		Assert.Equal("Message 1", mime.Subject);
		Assert.Contains("..two dots", mime.ContentString);
		MailMessage mail = pop3.GetMailMessage(2);
		Assert.Equal("Message 2", mail.Subject);
		Assert.Equal("second", mail.BodyText.Trim());
	}

	[Fact]
	public void DeleteUndelete_AndDeletionOnDisconnect()
	{
		Fill("first", "second", "third");
		using (Pop3 pop3 = Open())
		{
			string secondId = pop3.GetMessageList()[1].UniqueId;
			pop3.Delete(1);
			Assert.Equal(2, pop3.GetMessageCount());
			pop3.Undelete();
			Assert.Equal(3, pop3.GetMessageCount());
			pop3.Delete(1);
			pop3.Delete(3);
			pop3.Disconnect();

			pop3.ConnectCore(Host, PlainPort, null, Pop3Security.Unsecure);
			pop3.Login(User, Password);
			Pop3MessageCollection left = pop3.GetMessageList();
			Assert.Equal(new[] { secondId }, left.Select(m => m.UniqueId));
			// Disconnect with rollback undoes the session's deletions.
			pop3.Delete(1);
			pop3.Disconnect(true);
		}
		using Pop3 again = Open();
		Assert.Equal(1, again.GetMessageCount());
	}

	[Fact]
	public void LargeMessageOverTls_ArrivesWhole()
	{
		// Far more than one TLS record, with dot lines: the channel polls between blocks, so
		// decrypted data must never wait unseen in the TLS layer.
		StringBuilder body = new StringBuilder();
		for (int i = 0; i < 6000; i++)
			body.Append(i % 7 == 0 ? "." : "").Append("line ").Append(i).Append(" of a long message body\r\n");
		byte[][] messages = Fill(body.ToString());
		using Pop3 pop3 = Open(TlsPort, Pop3Security.Implicit);
		MemoryStream stream = new MemoryStream();
		pop3.GetMessage(1, stream);
		Assert.Equal(messages[0], stream.ToArray());
	}

	[Fact]
	public void SelfSignedCertificate_RefusedUnlessAccepted()
	{
		Pop3 pop3 = new Pop3();
		Pop3Exception e = Assert.Throws<Pop3Exception>(() => pop3.ConnectCore(Host, TlsPort, null, Pop3Security.Implicit));
		Assert.Equal(Pop3ExceptionStatus.ConnectFailure, e.Status);
		Assert.False(pop3.IsConnected);

		string commonName = null;
		pop3.ValidatingCertificate += (sender, args) => { commonName = args.CertificateChain.LeafCertificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false); args.Accept(); };
		pop3.ConnectCore(Host, PlainPort, null, Pop3Security.Secure);
		Assert.Equal("localhost", commonName);
		Assert.True(pop3.IsSecured);
		pop3.Disconnect();
	}

	[Fact]
	public void BeginEnd_ReturnsResultsAndRethrowsServerErrors()
	{
		byte[][] messages = Fill("first", "second");
		using Pop3 pop3 = Open();
		Assert.Equal(2, pop3.EndGetMessageCount(pop3.BeginGetMessageCount(null, null)));
		MemoryStream stream = new MemoryStream();
		Assert.Equal(messages[1].Length, pop3.EndGetMessage(pop3.BeginGetMessage(2, stream, null, null)));
		Assert.Equal(messages[1], stream.ToArray());

		IAsyncResult missing = pop3.BeginGetMessage(9, new MemoryStream(), null, null);
		Assert.Equal(Pop3ExceptionStatus.ProtocolError, Assert.Throws<Pop3Exception>(() => pop3.EndGetMessage(missing)).Status);
		// The session goes on after a server's -ERR; an End of another operation is refused.
		IAsyncResult size = pop3.BeginGetMailboxSize(null, null);
		Assert.Throws<ArgumentException>(() => pop3.EndGetMessageCount(size));
		Assert.Equal(messages[0].Length + messages[1].Length, pop3.EndGetMailboxSize(size));
	}

	[Fact]
	public void RawCommand_ReadsMultiLineResponse()
	{
		Fill("first", "second");
		using Pop3 pop3 = Open();
		pop3.SendCommand("LIST", true);
		Assert.Throws<InvalidOperationException>(() => pop3.SendCommand("STAT", false));
		string[] lines = pop3.ReadResponse().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
		Assert.StartsWith("+OK", lines[0]);
		Assert.Equal(new[] { "1", "2" }, lines.Skip(1).Select(l => l.Split(' ')[0]));
		Assert.Throws<InvalidOperationException>(() => pop3.ReadResponse());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MissingEndOfDataLine_AcceptedOnlyWhenIgnoringInvalidEndings(bool ignore)
	{
		// A scripted server whose RETR answer ends in "." without CRLF (and, after it, nothing).
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Task server = Task.Run(() =>
		{
			using TcpClient client = listener.AcceptTcpClient();
			NetworkStream stream = client.GetStream();
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			foreach (string reply in new[] { "+OK ready\r\n", "+OK\r\n", "+OK\r\n", "+OK\r\nSubject: x\r\n\r\nbody\r\n." })
			{
				stream.Write(Encoding.ASCII.GetBytes(reply));
				reader.ReadLine();
			}
			reader.ReadLine();
		});
		using (Pop3 pop3 = new Pop3 { Timeout = 1000 })
		{
			pop3.Settings.IgnoreInvalidEndings = ignore;
			pop3.ConnectCore(Host, ((IPEndPoint)listener.LocalEndpoint).Port, null, Pop3Security.Unsecure);
			pop3.Login("user", "password", Pop3Authentication.ClearText);
			MemoryStream output = new MemoryStream();
			if (ignore)
			{
				pop3.GetMessage(1, output);
				Assert.Equal("Subject: x\r\n\r\nbody\r\n", Encoding.ASCII.GetString(output.ToArray()));
			}
			else
			{
				Assert.Equal(Pop3ExceptionStatus.Timeout, Assert.Throws<Pop3Exception>(() => pop3.GetMessage(1, output)).Status);
				Assert.False(pop3.IsConnected);
			}
		}
		server.Wait(5000);
		listener.Stop();
	}
}
