/*
 * Serves SFTP over the sftp subsystem by building a file-transfer channel on the session's file
 * system.
 */
using AlsaVia.Net.Servers.Core;
using AlsaVia.Net.Protocols;
using AlsaVia.Net.Protocols.Ssh;
using global::FileSystem;

namespace AlsaVia.Net.Servers.Core
{
	using SftpChannel = AlsaVia.Net.Protocols.SftpChannel; // 019's client AlsaVia.Net.SftpChannel would hide it
	public class SftpModule : SshSubsystemModule {
		public SftpModule() : base("SFTP", "sftp", FileServerProtocol.Sftp) { }

		internal override ISshChannel CreateChannel(IProtocolSession session) {
			IFileSystem fileSystem = session.GetFileSystem();
			// With no file system there is nothing to serve, so no channel is made and null is
			// returned.
			if (fileSystem == null) {
				return null;
			}

			return new SftpChannel(session, fileSystem);
		}
	}
}
