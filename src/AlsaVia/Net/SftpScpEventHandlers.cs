using System;

// Written from their callers (Sftp's and Scp's events): these delegates stand nowhere in the parts.
namespace AlsaVia.Net
{
	public delegate void SftpCommandSentEventHandler(object sender, SftpCommandSentEventArgs e);
	public delegate void SftpListItemReceivedEventHandler(object sender, SftpListItemReceivedEventArgs e);
	public delegate void SftpMultiFileTransferProblemDetectedEventHandler(object sender, SftpMultiFileTransferProblemDetectedEventArgs e);
	public delegate void SftpMultiFileTransferProgressEventHandler(object sender, SftpMultiFileTransferProgressEventArgs e);
	public delegate void SftpResponseReadEventHandler(object sender, SftpResponseReadEventArgs e);
	public delegate void SftpStateChangedEventHandler(object sender, SftpStateChangedEventArgs e);
	public delegate void SftpTransferProgressEventHandler(object sender, SftpTransferProgressEventArgs e);
	public delegate void ScpTransferProgressEventHandler(object sender, ScpTransferProgressEventArgs e);
	public delegate void ScpMultiFileTransferProgressEventHandler(object sender, ScpMultiFileTransferProgressEventArgs e);
}
