/*
 * Makes SCP reuse the shell subsystem and shell channel under its own protocol.
 */
using System.ComponentModel;

namespace AlsaVia.Net.Servers.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public class ScpModule : ShellModule {
		public ScpModule() : base("SCP", "shell", FileServerProtocol.Scp) { }
	}
}
