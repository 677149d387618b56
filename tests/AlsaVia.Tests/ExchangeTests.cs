using System.Text;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using AlsaVia.Net;
using AlsaVia.Stubs;
using Xunit;

namespace AlsaVia.Tests;

// Exchange Web Services jobs of MsExchange (005) against the stand-in EWS server (stubs/Exchange).
public class ExchangeTests : IDisposable
{
	readonly EwsServer server = new EwsServer("alice", "Secret1",
		new Dictionary<string, string> { { "Alice Smith", "alice@example.test" }, { "Bob Jones", "bob@example.test" } });

	public void Dispose() => server.Dispose();

	// Begins behind the licence check: ConnectCore is what Connect runs after it.
	MsExchange Open(string password = "Secret1")
	{
		MsExchange client = new MsExchange();
		client.ConnectCore("127.0.0.1", server.Port, SslMode.None);
		client.Login("alice", password, MsExchangeAuthentication.Basic);
		return client;
	}

	[Fact]
	public void ConnectAndLogin_ProbesServerVersion()
	{
		using MsExchange client = Open();
		Assert.True(client.IsAuthenticated);
		Assert.Equal(new Version(15, 1, 2507, 6), client.ServerInfo.Version);
		Assert.Equal(new[] { "GetFolder" }, server.Operations);
	}

	[Fact]
	public void Login_WrongPassword_Throws()
	{
		MsExchangeException e = Assert.Throws<MsExchangeException>(() => Open("wrong"));
		Assert.Equal(MsExchangeExceptionStatus.LoginRequired, e.Status);
	}

	[Fact]
	public void Connect_IsBehindTheLicenceCheck()
	{
		Assert.Throws<LicensingException>(() => new MsExchange().Connect("127.0.0.1", server.Port, SslMode.None));
	}

	[Fact]
	public void ListFoldersAndFolderInfo()
	{
		using MsExchange client = Open();
		IList<MsExchangeFolderInfo> folders = client.GetFolderList();
		Assert.Contains(folders, f => f.Name == "Inbox");
		Assert.Equal(9, folders.Count);
		MsExchangeFolderInfo inbox = client.GetFolderInfo(MsExchangeFolderId.Inbox);
		Assert.Equal("Inbox", inbox.Name);
		Assert.Equal("IPF.Note", inbox.ExchangeClass);
		Assert.Equal(client.GetFolderId(MsExchangeSpecialFolder.Root).Value, inbox.ParentId.Value);
	}

	[Fact]
	public void CreateRenameMoveDeleteFolder()
	{
		using MsExchange client = Open();
		MsExchangeFolderId id = client.CreateFolder(MsExchangeFolderId.Inbox, "Projects");
		Assert.True(client.FolderExists(MsExchangeFolderId.Inbox, "Projects"));
		id = client.RenameFolder(id, "Archive 2026");
		Assert.Equal("Archive 2026", client.GetFolderInfo(id).Name);
		id = client.MoveFolder(id, MsExchangeFolderId.Root);
		Assert.Equal(client.GetFolderId(MsExchangeSpecialFolder.Root).Value, client.GetFolderInfo(id).ParentId.Value);
		Assert.Null(client.FindFolder(MsExchangeFolderId.Inbox, "Archive 2026"));
		client.DeleteFolder(id);
		Assert.False(client.FolderExists(id));
		MsExchangeException e = Assert.Throws<MsExchangeException>(() => client.DeleteFolder(MsExchangeFolderId.Inbox));
		Assert.Equal("ErrorDeleteDistinguishedFolder", e.ProtocolCode);
	}
	static MailMessage Mail(string subject, string body)
	{
		MailMessage mail = new MailMessage { Subject = subject, BodyText = body };
		mail.From.Add(new MailAddress("bob@example.test", "Bob Jones"));
		mail.To.Add(new MailAddress("alice@example.test", "Alice Smith"));
		return mail;
	}

	[Fact]
	public void StoreListPagedAndSearch()
	{
		using MsExchange client = Open();
		for (int i = 1; i <= 5; i++)
			client.StoreMessage(MsExchangeFolderId.Inbox, Mail("Report " + i, "Week " + i));
		client.StoreMessage(MsExchangeFolderId.Inbox, Mail("Lunch", "Noon"));
		MsExchangeMessageCollection page = client.GetMessageList(MsExchangeFolderId.Inbox, MsExchangePageView.CreateIndexed(0, 4));
		Assert.Equal(4, page.Count);
		Assert.Equal(6, page.PageResult.ItemsTotal);
		Assert.False(page.PageResult.IsLastPage);
		MsExchangeMessageCollection rest = client.GetMessageList(MsExchangeFolderId.Inbox, MsExchangePageView.CreateIndexed(page.PageResult.NextOffset.Value, 4));
		Assert.Equal(2, rest.Count);
		Assert.True(rest.PageResult.IsLastPage);
		Assert.Equal("Lunch", page[0].Subject);
		MsExchangeMessageCollection found = client.Search(MsExchangeFolderId.Inbox, MsExchangeSearchParameter.Subject("report"));
		Assert.Equal(5, found.Count);
		Assert.All(found, m => Assert.StartsWith("Report", m.Subject));
	}

	[Fact]
	public void GetMessageAsMailAndMimeAndDownload()
	{
		using MsExchange client = Open();
		MsExchangeItemId id = client.StoreMessage(MsExchangeFolderId.Drafts, Mail("Plans", "Meet at nine."));
		MailMessage mail = client.GetMailMessage(id);
		Assert.Equal("Plans", mail.Subject);
		Assert.Equal("bob@example.test", mail.From[0].Address);
		Assert.Contains("Meet at nine.", mail.BodyText);
		MimeMessage mime = client.GetMimeMessage(id);
		Assert.Equal("alice@example.test", mime.To[0].Address);
		MemoryStream output = new MemoryStream();
		client.GetMessage(id, output);
		Assert.Contains("Subject: Plans", Encoding.ASCII.GetString(output.ToArray()));
	}

	[Fact]
	public void SendMessage_SavesCopyToSentItems()
	{
		using MsExchange client = Open();
		client.SendMessage("alice@example.test", "bob@example.test", "Minutes", "See attached notes.", MsExchangeFolderId.SentItems);
		MimeKit.MimeMessage sent = MimeKit.MimeMessage.Load(new MemoryStream(Assert.Single(server.Outbox)));
		Assert.Equal("bob@example.test", sent.To.Mailboxes.Single().Address);
		Assert.Equal("Minutes", Assert.Single(client.GetMessageList(MsExchangeFolderId.SentItems)).Subject);
	}

	[Fact]
	public void CopyMoveDeleteAndMarkRead()
	{
		using MsExchange client = Open();
		MsExchangeItemId id = client.StoreMessage(MsExchangeFolderId.Inbox, Mail("Invoice", "Due Friday"));
		Assert.False(client.GetMessageInfo(id).IsRead);
		id = client.UpdateItem(id, new MsExchangeItemMetadata { IsRead = true });
		Assert.True(client.GetMessageInfo(id).IsRead);
		MsExchangeItemId copy = client.CopyItem(id, MsExchangeFolderId.Drafts);
		Assert.NotEqual(id.Value, copy.Value);
		MsExchangeItemId moved = client.MoveItem(id, MsExchangeFolderId.JunkEmail);
		Assert.Empty(client.GetItemList(MsExchangeFolderId.Inbox));
		Assert.Single(client.GetItemList(MsExchangeFolderId.JunkEmail));
		client.DeleteItem(moved);
		client.DeleteItem(copy, MsExchangeDeleteMode.MoveToDeletedItems);
		Assert.False(client.ItemExists(moved));
		Assert.Empty(client.GetItemList(MsExchangeFolderId.Drafts));
		Assert.Single(client.GetItemList(MsExchangeFolderId.DeletedItems));
	}

	[Fact]
	public void AddGetDeleteAttachment()
	{
		using MsExchange client = Open();
		MsExchangeItemId id = client.StoreMessage(MsExchangeFolderId.Drafts, Mail("Photos", "Two of them"));
		MsExchangeAttachmentId attachmentId = client.AddAttachment(id, "notes.txt", new MemoryStream(Encoding.UTF8.GetBytes("first line")), "text/plain");
		Assert.Null(attachmentId.ChangeKey); // the server's AttachmentId has no ChangeKey
		Attachment attachment = client.GetAttachment(attachmentId);
		Assert.Equal("notes.txt", attachment.FileName);
		Assert.Equal("text/plain", attachment.ContentType);
		Assert.Equal("first line", Encoding.UTF8.GetString(attachment.Data));
		Assert.Equal("notes.txt", Assert.Single(client.GetItemInfo(id).Attachments).Name);
		client.DeleteAttachment(attachmentId);
		Assert.Empty(client.GetItemInfo(id).Attachments);
		Assert.Throws<MsExchangeException>(() => client.GetAttachment(attachmentId));
	}

	[Fact]
	public void ResolveName()
	{
		using MsExchange client = Open();
		MsExchangeResolvedName name = Assert.Single(client.ResolveNames("bob"));
		Assert.Equal("Bob Jones", name.Name);
		Assert.Equal("bob@example.test", name.EmailAddress);
	}

	[Fact]
	public void DashedIds_TurnBackIntoTheServersIds()
	{
		using MsExchange client = Open();
		MsExchangeItemId id = client.StoreMessage(MsExchangeFolderId.Inbox, Mail("Ids", "x"));
		Assert.EndsWith("-", id.Value);
		MsExchangeItemId copy = new MsExchangeItemId(id.Value, id.ChangeKey);
		Assert.Equal(id.GetNativeValue(), copy.GetNativeValue());
		Assert.Null(new MsExchangeItemId(id.GetNativeValue()).ChangeKey);
		Assert.Equal("Ids", client.GetMessageInfo(copy).Subject);
		MsExchangeFolderId folder = client.GetFolderId(MsExchangeSpecialFolder.Inbox);
		Assert.Equal("Inbox", client.GetFolderInfo(new MsExchangeFolderId(folder.Value)).Name);
		Assert.Equal("Inbox", client.GetFolderInfo(new MsExchangeFolderId("[Inbox]")).Name);
	}

	[Fact]
	public void BeginEnd_ReturnResultsAndRethrowFailures()
	{
		using MsExchange client = Open();
		IAsyncResult info = client.BeginGetFolderInfo(MsExchangeFolderId.Drafts, null, "state");
		Assert.Equal("state", info.AsyncState);
		Assert.Equal("Drafts", client.EndGetFolderInfo(info).Name);
		Assert.Throws<ArgumentException>(() => client.EndGetFolderList(client.BeginGetFolderInfo(MsExchangeFolderId.Inbox, null, null)));
		IAsyncResult failing = client.BeginDeleteFolder(MsExchangeFolderId.Inbox, null, null);
		Assert.Equal("ErrorDeleteDistinguishedFolder", Assert.Throws<MsExchangeException>(() => client.EndDeleteFolder(failing)).ProtocolCode);
	}
}
