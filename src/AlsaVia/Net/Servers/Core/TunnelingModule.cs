/*
 * Registers the tunneling subsystem without a channel of its own, because its CreateChannel
 * returns null for every session.
 */
using AlsaVia.Net.Servers.Core;
using AlsaVia.Net.Protocols;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Servers.Core
{
	public class TunnelingModule : SshSubsystemModule {
		public TunnelingModule() : base("Tunneling", "tunneling", FileServerProtocol.Tunneling) { }

		internal override ISshChannel CreateChannel(IProtocolSession session) {
			return null;
		}
	}
}
