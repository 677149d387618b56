using System.Text;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using Xunit;

namespace AlsaVia.Tests;

public class MimeTests
{
	private static MimeMessage LoadSample()
	{
		MimeMessage message = new MimeMessage();
		message.Load(Path.Combine(AppContext.BaseDirectory, "Data", "multipart.eml"));
		return message;
	}

	private static MimeMessage Reload(MimeMessage message, MimeOptions options = MimeOptions.None)
	{
		MimeMessage copy = new MimeMessage { Options = options };
		copy.Load(message.ToStream());
		return copy;
	}

	[Fact]
	public void LoadEml_ReadsAddressesSubjectDateHeadersAndParts()
	{
		MimeMessage message = LoadSample();

		Assert.Equal("Jörg Müller", message.From[0].DisplayName);
		Assert.Equal("joerg@example.org", message.From[0].Address);
		Assert.Equal(new[] { "anna@example.net", "bob@example.net" }, message.To.Select(a => a.Address));
		Assert.Equal("undisclosed recipients:;", message.CC[0].Address);
		Assert.Equal("Grüße aus Köln", message.Subject);
		Assert.Equal(new DateTime(2012, 3, 7, 13, 5, 0, DateTimeKind.Utc), message.Date.UniversalTime);
		Assert.Equal(TimeSpan.FromHours(1), message.Date.TimeZone);
		Assert.Equal("1234.5678@example.org", message.MessageId.Id);
		Assert.Equal("<aaa@example.org>", message.InReplyTo[0].ToString());
		Assert.Equal(MimePriority.High, message.Priority);
		Assert.Equal("AlsaVia test", message.Headers.GetRaw("x-mailer"));
		Assert.IsType<ContentType>(message.Headers["Content-Type"].Value);

		Assert.Equal(MimeEntityKind.Multipart, message.Kind);
		var parts = ((MimeKit.Multipart)message.Root).ToList();
		Assert.Equal(2, parts.Count);
		Assert.Contains("die Straße ist gesperrt.", ((MimeKit.TextPart)parts[0]).Text);
		var attachment = (MimeKit.MimePart)parts[1];
		Assert.Equal("report.txt", attachment.FileName);
		var content = new MemoryStream();
		attachment.Content.DecodeTo(content);
		Assert.Equal("report line 1\nreport line 2\n", Encoding.ASCII.GetString(content.ToArray()));
	}

	[Fact]
	public void BuildSaveAndLoad_GivesTheSameMessage()
	{
		MimeMessage message = new MimeMessage();
		message.Headers.Add("From", "Sender <sender@example.org>");
		message.To.Add(new MailAddress("to@example.net", "Zoë Empfänger"));
		message.Subject = "Prüfung über Umlaute";
		message.Date = new MailDateTime(new DateTime(2024, 5, 1, 8, 30, 0, DateTimeKind.Utc));
		message.MessageId = new MessageId();
		message.SetContent("Zeile eins\r\nZeile zwei: äöü");

		MimeMessage loaded = Reload(message);

		Assert.Equal(message.From[0], loaded.From[0]);
		Assert.Equal(new MailAddress("to@example.net", "Zoë Empfänger"), loaded.To[0]);
		Assert.Equal("Prüfung über Umlaute", loaded.Subject);
		Assert.Equal(message.Date, loaded.Date);
		Assert.Equal(message.MessageId, loaded.MessageId);
		Assert.Equal(MimeEntityKind.SinglePart, loaded.Kind);
		Assert.Equal("Zeile eins\r\nZeile zwei: äöü", loaded.ContentString);
		Assert.Equal(((MemoryStream)message.ToStream()).ToArray(), ((MemoryStream)loaded.ToStream()).ToArray());
		Assert.DoesNotContain((byte)0xC3, ((MemoryStream)message.ToStream()).ToArray());
	}

	[Fact]
	public void MailMessage_ToMimeMessageAndBack_KeepsFieldsBodiesAndAttachment()
	{
		MailMessage mail = new MailMessage(LoadSample());
		Assert.Equal("Grüße aus Köln", mail.Subject);
		Assert.Contains("die Straße ist gesperrt.", mail.BodyText);
		Assert.Equal(MailPriority.High, mail.Priority);
		mail.BodyHtml = "<p>Straße</p>";

		MimeMessage mime = Reload(mail.ToMimeMessage());
		MailMessage back = new MailMessage(mime);

		Assert.Equal("Jörg Müller", back.From[0].DisplayName);
		Assert.Equal(2, back.To.Count);
		Assert.Equal(mail.Date, back.Date);
		Assert.Equal(mail.MessageId, back.MessageId);
		Assert.Equal(MailPriority.High, back.Priority);
		Assert.Equal(mail.BodyText, back.BodyText);
		Assert.Equal("<p>Straße</p>", back.BodyHtml);
		Assert.Equal("AlsaVia test", mime.Headers.GetRaw("X-Mailer"));
		Assert.Equal("aaa@example.org", mime.InReplyTo[0].Id);
		Assert.Equal(MimeEntityKind.Multipart, mime.Kind);
		Assert.Contains(((MimeKit.Multipart)mime.Root), p => p is MimeKit.MimePart { FileName: "report.txt" });
	}

	[Fact]
	public void SixtyRecipientsAndLongSubject_SavedWithNoLineOver998()
	{
		MimeMessage message = new MimeMessage();
		MailAddressCollection to = message.To;
		for (int i = 0; i < 60; i++)
			to.Add(new MailAddress("recipient" + i + "@example.net", "Recipient " + i));
		string subject = string.Join(" ", Enumerable.Repeat("Prüfung über lange Betreffzeilen", 70));
		message.Subject = subject;

		string saved = Encoding.ASCII.GetString(((MemoryStream)message.ToStream()).ToArray());
		Assert.DoesNotContain(saved.Split("\r\n"), line => line.Length > 998);
		MimeMessage loaded = Reload(message);
		Assert.Equal(message.To, loaded.To);
		Assert.Equal(subject, loaded.Subject);
	}

	[Fact]
	public void MalformedHeader_FailsLoadUnlessIgnoreUnparsableHeaders()
	{
		byte[] raw = Encoding.ASCII.GetBytes("From: a@example.org\r\nDate: the day before yesterday\r\nSubject: x\r\n\r\nbody\r\n");

		Assert.Throws<MimeException>(() => new MimeMessage().Load(new MemoryStream(raw)));

		MimeMessage message = new MimeMessage { Options = MimeOptions.IgnoreUnparsableHeaders };
		message.Load(new MemoryStream(raw));
		Assert.Null(message.Date);
		Assert.Equal("the day before yesterday", message.Headers["Date"].Value);
		Assert.Equal("x", message.Subject);
		Assert.Equal("body\r\n", message.ContentString);
	}

	[Fact]
	public void DecodingStream_DecodesBase64WrittenInPieces()
	{
		var output = new MemoryStream();
		var encoding = (ContentTransferEncoding)new MimeHeader("Content-Transfer-Encoding", "BASE64").Value;
		using (Stream decoder = encoding.CreateDecodingStream(output))
		{
			byte[] data = Encoding.ASCII.GetBytes("aGVsbG8g\r\nd29ybGQ=");
			decoder.Write(data, 0, 5);
			decoder.Write(data, 5, data.Length - 5);
		}
		Assert.Equal("hello world", Encoding.ASCII.GetString(output.ToArray()));
		Assert.False(new MimeHeader("Content-Transfer-Encoding", "x-unknown").Value is ContentTransferEncoding { IsKnown: true });
	}

	[Fact]
	public void EnvelopeHeaders_BuiltFromValues_ReadBackAsMessageFields()
	{
		var addresses = new MailAddressCollection();
		addresses.AddInternal(new MailAddress("a@example.org", "Ärger, Anna"));
		addresses.AddInternal(new MailAddress(null, "undisclosed recipients"));
		MimeMessage message = new MimeMessage();
		message.Headers.Add(new MimeHeader("To", addresses));
		message.Headers.Add("Subject", "=?utf-8?q?caf=C3=A9?=");

		Assert.Equal(new MailAddress("a@example.org", "Ärger, Anna"), message.To[0]);
		Assert.Equal("café", message.Subject);
		Assert.Equal("café", MimeHeader.DecodeMimeHeader("=?utf-8?q?caf=C3=A9?="));
		Assert.Null(message.Sender);
		Assert.Equal(0, message.From.Count);
	}
}
