using System;

namespace AlsaVia.Net
{
	/// <summary>Data of an event that carries a message from the SSH server (e.g. its banner).</summary>
	public class SshMessageEventArgs : EventArgs
	{
		private readonly string message;

		public SshMessageEventArgs(string message)
		{
			this.message = message;
		}

		public string Message
		{
			get { return message; }
		}
	}
}
