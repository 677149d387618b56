using AlsaVia.Net;
using Xunit;
namespace AlsaVia.Tests;
public class ImapDebugTmp
{
	[Fact]
	public void Dialog()
	{
		var log = new System.Text.StringBuilder();
		Imap imap = new Imap();
		imap.CommandSent += (s, e) => log.AppendLine("C: " + e.Command);
		imap.ResponseRead += (s, e) => log.AppendLine("S: " + e.Response);
		try
		{
			imap.ConnectCore("127.0.0.1", 10143, null, SslMode.None);
			imap.Login("imapuser", "ImapPass1");
			imap.CreateFolder("dbgx");
			imap.RenameFolder("dbgx", "dbgy");
			imap.Subscribe("dbgy");
			log.AppendLine("subs: " + string.Join(",", imap.GetFolderList("", ImapFolderListMode.Subscribed).Select(f => f.Name)));
			imap.SelectFolder("dbgy");
			imap.UnselectFolder();
			imap.Unsubscribe("dbgy");
			imap.SelectFolder("dbgy");
			log.AppendLine("check " + imap.CheckForUpdates(1));
			using (Imap other = new Imap()) { other.ConnectCore("127.0.0.1", 10143, null, SslMode.None); other.Login("imapuser", "ImapPass1"); other.StoreMessage("dbgy", "a@b.c", "d@e.f", "subj", "body"); }
			log.AppendLine("check " + imap.CheckForUpdates(2000));
		}
		catch (Exception e) { log.AppendLine(e.ToString()); }
		finally { try { imap.DeleteFolder("dbgy"); } catch { } File.WriteAllText("/tmp/imapwork/dialog.txt", log.ToString()); }
	}
}
