using System.Net.Sockets;

namespace AlsaVia.Net.Servers
{
	/// <summary>Executes a command.</summary>
	/// <param name="arguments">The command and its arguments.</param>
	/// <param name="console">The I/O console.</param>
	/// <returns>The exit code.</returns>
	public delegate int ShellCommand(string[] arguments, SshConsole console);
}
