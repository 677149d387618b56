/*
 * Names the supported transfer protocols; each Description attribute gives the protocol's display
 * text.
 */
using System.ComponentModel;

namespace AlsaVia.Net
{
	public enum TransferProtocol
	{
		[Description("FTP")]
		Ftp = 1,
		[Description("FTP/SSL implicit")]
		FtpSslImplicit,
		[Description("FTP/SSL explicit")]
		FtpSslExplicit,
		[Description("SFTP")]
		Sftp
	}
}
