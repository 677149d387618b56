/*
 * Carries the text of a command that was sent, exposed read-only through Command.
 */
using AlsaVia.FileSystem;
using System;

namespace AlsaVia.Net
{
	[Serializable]
	public class SftpCommandSentEventArgs : EventArgs
	{
		private string _command;

		public SftpCommandSentEventArgs(string command)
		{
			_command = command;
		}

		public string Command { get { return _command; } }
	}
}
