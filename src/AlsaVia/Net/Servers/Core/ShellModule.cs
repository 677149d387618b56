/*
 * Serves an SSH shell by opening a shell channel whose shell type is read from the session.
 */
using AlsaVia.Net.Protocols;
using CSSH = AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Servers.Core
{
	public class ShellModule : SshSubsystemModule {
		public ShellModule() : base("SSH", "shell", FileServerProtocol.Shell) { }

		#region Internal Constructors
		/// <summary>
		/// Lets subclasses such as the SCP module keep shell behaviour under another name,
		/// subsystem and protocol.
		/// </summary>
		internal ShellModule(string moduleName, string subsystem, FileServerProtocol moduleProtocol) : base(moduleName, subsystem, moduleProtocol) { }
		#endregion

		internal override CSSH.ISshChannel CreateChannel(IProtocolSession session) {
			ShellType shellType = SshSubsystemModule.GetShellType(session);
			return new ShellChannel(session, shellType);
		}
	}
}
