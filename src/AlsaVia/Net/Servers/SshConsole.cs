using System;
using AlsaVia.Commands;
using AlsaVia.Net.Protocols;

namespace AlsaVia.Net.Servers
{
	/// <summary>
	/// The console a custom shell command (ShellCommandEventArgs.Action) runs with: it writes to
	/// and reads from the client's terminal, in the session's working directory.
	/// </summary>
	public class SshConsole
	{
		private readonly CommandSession command;
		private readonly IProtocolSession session;
		private readonly string workingDirectory;

		internal SshConsole(CommandSession command, IProtocolSession session, string workingDirectory)
		{
			this.command = command;
			this.session = session;
			this.workingDirectory = workingDirectory;
		}

		/// <summary>The shell's current directory (a path under the user's root).</summary>
		public string WorkingDirectory
		{
			get { return workingDirectory; }
		}

		public string UserName
		{
			get { return session.UserName; }
		}

		public void Write(string format, params object[] args)
		{
			command.WriteInfo(format, args);
		}

		public void WriteLine(string format, params object[] args)
		{
			command.WriteDebug(format, args);
		}

		/// <summary>Reads a line the client typed; null at the end of input.</summary>
		public string ReadLine()
		{
			return command.ReadLine();
		}
	}
}
