/*
 * Static holder of four fixed message strings shared as constants: a transfer that is already
 * finished, a cancelled transfer, and a remote sender or remote receiver closing the connection.
 */
namespace AlsaVia.TerminalEmulation
{
	static class FileTransferMessages
	{
		public const string AlreadyFinishedMessage = "File transfer is already finished.";
		public const string CancelledMessage = "The file transfer was cancelled.";
		public const string RemoteSenderClosedMessage = "Remote sender closed the connection.";
		public const string RemoteReceiverClosedMessage = "Remote receiver closed the connection.";
	}
}
