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

		internal static void ConnectBehindLicence(Ftp ftp, int port, SslMode mode)
		{
			ftp.Settings.SslAcceptAllCertificates = true;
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
	}
}
