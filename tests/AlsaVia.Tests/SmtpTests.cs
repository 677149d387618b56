using System.Text;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using AlsaVia.Net;
using Xunit;

namespace AlsaVia.Tests
{
	// Part 009. Host from tests/hosts/smtp.start.sh: postfix on 127.0.0.1:10025 (users mailuser,
	// mailuser2 / MailPass1 at localhost and alsavia.test, delivering to ~/Maildir), dnsmasq on
	// 127.0.0.1:10053 (MX of alsavia.test is localhost). The licence check in Connect and in the
	// static Send/SendDirect refuses; the tests begin with what runs after it (ConnectInternal,
	// Deliver, DeliverDirect).
	public class SmtpTests
	{
		const string Password = "MailPass1";

		static Smtp Connect(SslMode security = SslMode.Explicit)
		{
			var smtp = new Smtp();
			smtp.SslSettings.SslAcceptAllCertificates = true;
			smtp.ConnectInternal("127.0.0.1", 10025, security);
			return smtp;
		}

		// The message in user's Maildir that holds marker (waits for local delivery).
		static string Delivered(string user, string marker, int tries = 100)
		{
			for (int i = 0; i < tries; i++)
			{
				foreach (string dir in new[] { "new", "cur" })
				{
					string path = $"/home/{user}/Maildir/{dir}";
					if (!Directory.Exists(path))
						continue;
					foreach (string file in Directory.GetFiles(path))
					{
						string text = File.ReadAllText(file);
						if (text.Contains(marker))
							return text;
					}
				}
				Thread.Sleep(100);
			}
			return null;
		}

		static MailMessage Message(string marker, params string[] to) => MessageFrom("mailuser@localhost", marker, to);

		static MailMessage MessageFrom(string from, string marker, params string[] to)
		{
			var message = new MailMessage { Subject = marker, BodyText = "Hello from " + marker };
			message.From.Add(new MailAddress(from, null));
			foreach (string address in to)
				message.To.Add(new MailAddress(address, null));
			return message;
		}

		static string Marker() => "alsavia-" + Guid.NewGuid().ToString("N");

		[Fact]
		public void LicenceCheckStaysInForce()
		{
			using var smtp = new Smtp();
			Assert.Throws<SmtpException>(() => smtp.Connect("127.0.0.1", 10025));
			Assert.Throws<SmtpException>(() => Smtp.Send(Message(Marker(), "mailuser@localhost"), new SmtpConfiguration { ServerName = "127.0.0.1", ServerPort = 10025 }));
		}

		[Theory]
		[InlineData(SmtpAuthentication.Plain)]
		[InlineData(SmtpAuthentication.Login)]
		[InlineData(SmtpAuthentication.CramMD5)]
		[InlineData(SmtpAuthentication.DigestMD5)]
		public void ConnectsSecuresWithStartTlsAndLogsIn(SmtpAuthentication method)
		{
			using Smtp smtp = Connect();
			Assert.True(smtp.IsSecured);
			Assert.True(smtp.SupportedExtensions.HasFlag(SmtpExtensions.DeliveryStatusNotifications | SmtpExtensions.Pipelining));
			Assert.False(smtp.SupportedExtensions.HasFlag(SmtpExtensions.ExplicitSecurity)); // EHLO again after STARTTLS
			Assert.Equal(10240000, smtp.MaxMailSize);
			Assert.Contains(method, smtp.GetSupportedAuthenticationMethods());
			smtp.Login("mailuser", Password, method);
			Assert.True(smtp.IsAuthenticated);
			smtp.Disconnect();
			Assert.False(smtp.IsConnected);
		}

		[Fact]
		public void WrongPasswordAndMissingStartTlsFail()
		{
			using (Smtp smtp = Connect())
			{
				var e = Assert.Throws<SmtpException>(() => smtp.Login("mailuser", "wrong", SmtpAuthentication.CramMD5));
				Assert.Equal(535, e.Response.Code);
				Assert.False(smtp.IsAuthenticated);
			}
			using (Smtp smtp = Connect(SslMode.None))
			{
				smtp.EnabledExtensions &= ~SmtpExtensions.ExplicitSecurity;
				var e = Assert.Throws<SmtpException>(() => smtp.Secure());
				Assert.Contains("disabled at the client", e.Message);
				smtp.Login("mailuser2", Password); // Auto picks the first offered: CRAM-MD5
			}
		}

		[Fact]
		public void SelfSignedCertificateNeedsTheValidatingEvent()
		{
			using (var smtp = new Smtp())
				Assert.Throws<TlsException>(() => smtp.ConnectInternal("127.0.0.1", 10025, SslMode.Explicit));
			using (var smtp = new Smtp())
			{
				string commonName = null;
				smtp.ValidatingCertificate += (sender, e) => { commonName = e.CertificateChain.LeafCertificate.Subject; e.Accept(); };
				smtp.ConnectInternal("127.0.0.1", 10025, SslMode.Explicit);
				Assert.True(smtp.IsSecured);
				Assert.Contains("mail.alsavia.test", commonName);
			}
		}

		[Fact]
		public void SendsMailMessageAndRawMimeToTwoRecipients()
		{
			string first = Marker(), second = Marker();
			using (Smtp smtp = Connect())
			{
				smtp.Login("mailuser", Password);
				smtp.Send(Message(first, "mailuser@localhost", "mailuser2@alsavia.test"));
				// A line starting with a dot must arrive as it was (dot-stuffing on the way).
				string raw = $"From: mailuser@localhost\r\nTo: mailuser@alsavia.test\r\nSubject: {second}\r\n\r\n.hidden line\r\n..two dots\r\nlast line without CRLF";
				smtp.Send(new MemoryStream(Encoding.ASCII.GetBytes(raw)), "mailuser@localhost", "mailuser@alsavia.test, mailuser2@localhost");
				smtp.Disconnect();
			}
			foreach (string user in new[] { "mailuser", "mailuser2" })
			{
				Assert.Contains("Hello from " + first, Delivered(user, first));
				string text = Delivered(user, second);
				Assert.Contains("\n.hidden line\n..two dots\nlast line without CRLF", text.Replace("\r\n", "\n"));
			}
		}

		[Fact]
		public void RejectedRecipientRaisesEventAndOthersGetTheMessage()
		{
			string marker = Marker();
			using (Smtp smtp = Connect())
			{
				var rejected = new List<string>();
				smtp.RejectedRecipient += (sender, e) => { rejected.Add(e.Recipient + " " + e.Response.Code); e.Ignore = true; };
				smtp.Send(Message(marker, "nosuchuser@alsavia.test", "mailuser2@localhost"));
				Assert.Equal(new[] { "nosuchuser@alsavia.test 550" }, rejected);
			}
			Assert.NotNull(Delivered("mailuser2", marker));

			// Not ignored: nothing is sent, the exception lists the refused address.
			string unsent = Marker();
			using (Smtp smtp = Connect())
			{
				var e = Assert.Throws<SmtpException>(() => smtp.Send(Message(unsent, "mailuser@localhost", "nosuchuser@alsavia.test")));
				Assert.Equal("nosuchuser@alsavia.test", Assert.Single(e.GetRejectedRecipients()).Address);
				smtp.Send(Message(marker + "-after", "mailuser@localhost")); // the session goes on (RSET)
			}
			Assert.NotNull(Delivered("mailuser", marker + "-after"));
			Assert.Null(Delivered("mailuser", unsent, 1));
		}

		[Fact]
		public void DeliveryStatusNotificationOptionsGoOut()
		{
			string marker = Marker();
			var commands = new List<string>();
			using (Smtp smtp = Connect())
			{
				smtp.CommandSent += (sender, e) => commands.Add(e.Command);
				smtp.DeliveryStatusNotificationConditions = DeliveryStatusNotificationConditions.Success;
				smtp.DeliveryStatusNotificationOriginalMessageMethod = DeliveryStatusNotificationOriginalMessageMethod.HeadersOnly;
				smtp.Send(MessageFrom("mailuser2@localhost", marker, "mailuser@localhost"));
			}
			Assert.Contains(commands, c => c.StartsWith("MAIL FROM:<mailuser2@localhost>") && c.Contains(" RET=HDRS"));
			Assert.Contains("RCPT TO:<mailuser@localhost> NOTIFY=SUCCESS", commands);
			// The server honours NOTIFY=SUCCESS: the sender gets a delivery report naming the message.
			string report = null;
			for (int i = 0; i < 50 && (report = FindReport(marker)) == null; i++)
				Thread.Sleep(100);
			Assert.NotNull(report);
			Assert.Contains("multipart/report", report);
		}

		static string FindReport(string marker)
		{
			string path = "/home/mailuser2/Maildir/new";
			return Directory.Exists(path) ? Directory.GetFiles(path).Select(File.ReadAllText).FirstOrDefault(t => t.Contains("report-type=delivery-status") && t.Contains(marker)) : null;
		}

		[Fact]
		public void PickupFolderDeliveryWritesTheMessageFile()
		{
			string folder = Directory.CreateTempSubdirectory("alsavia-pickup").FullName;
			string marker = Marker();
			var message = Message(marker, "mailuser@localhost");
			message.Bcc.Add(new MailAddress("mailuser2@localhost", null));
			Smtp.Deliver(message.ToMimeMessage(), new SmtpConfiguration { DeliveryMethod = SmtpDeliveryMethod.IisPickupDirectory, PickupDirectoryPath = folder });
			string text = File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "*.eml")));
			Assert.StartsWith("X-Sender: mailuser@localhost\r\nX-Receiver: mailuser@localhost\r\nX-Receiver: mailuser2@localhost\r\n", text);
			Assert.Contains("Subject: " + marker, text);
			Assert.DoesNotContain("Bcc:", text);
			Assert.Contains("Message-Id:", text, StringComparison.OrdinalIgnoreCase);
		}

		[Fact]
		public void SystemEngineSendsThroughTheFrameworkClient()
		{
			string marker = Marker();
			var configuration = new SmtpConfiguration { ServerName = "127.0.0.1", ServerPort = 10025, DeliveryEngine = SmtpDeliveryEngine.System };
			Smtp.Deliver(Message(marker, "mailuser2@alsavia.test").ToMimeMessage(), configuration);
			Assert.Contains("Hello from " + marker, Delivered("mailuser2", marker));
			// Every refused recipient is listed, not only the first.
			var e = Assert.Throws<SmtpException>(() => Smtp.Deliver(Message(Marker(), "nosuchuser@alsavia.test", "nosuchuser2@alsavia.test").ToMimeMessage(), configuration));
			Assert.Equal(2, e.GetRejectedRecipients().Count(r => r.Address.Contains("nosuchuser")));
		}

		[Fact]
		public void DirectDeliveryFindsTheMailExchangerByMx()
		{
			string marker = Marker();
			var configuration = new SmtpConfiguration { DnsServers = new[] { "127.0.0.1:10053" }, ServerPort = 10025 };
			Smtp.DeliverDirect(Message(marker, "mailuser@alsavia.test").ToMimeMessage(), configuration);
			Assert.NotNull(Delivered("mailuser", marker));

			MailExchange exchange = Assert.Single(Smtp.ResolveMailExchanges("alsavia.test", configuration.DnsServers, 5000));
			Assert.Equal("localhost (10)", exchange.ToString());
			// A domain the DNS server does not know: every recipient there is listed as rejected.
			var e = Assert.Throws<SmtpException>(() => Smtp.DeliverDirect(Message(Marker(), "someone@nowhere.invalid").ToMimeMessage(), configuration));
			Assert.Equal("someone@nowhere.invalid", Assert.Single(e.GetRejectedRecipients()).Address);
		}

		[Fact]
		public void DotStuffingRoundTrips()
		{
			byte[] original = Encoding.ASCII.GetBytes(".a\r\nb\r\n..c\r\n.\r\nd.\r\n");
			var stuffer = new SmtpDataStream(new MemoryStream(original), true);
			var stuffed = new MemoryStream();
			var buffer = new byte[5];
			int n;
			while ((n = stuffer.ReadData(buffer, 0, buffer.Length)) > 0)
				stuffed.Write(buffer, 0, n);
			Assert.Equal("..a\r\nb\r\n...c\r\n..\r\nd.\r\n", Encoding.ASCII.GetString(stuffed.ToArray()));
			Assert.False(stuffer.IsUnterminated);

			var restored = new MemoryStream();
			var unstuffer = new DotStuffingStream(restored);
			byte[] wire = stuffed.ToArray().Concat(Encoding.ASCII.GetBytes(".\r\n")).ToArray();
			unstuffer.Write(wire, 0, wire.Length);
			unstuffer.Flush();
			Assert.True(unstuffer.Terminated);
			Assert.Equal(original, restored.ToArray());
		}
	}
}
