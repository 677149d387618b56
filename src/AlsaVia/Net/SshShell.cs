/*
 * Exposes an SSH secure channel as a Shell by handing the base a new SshShellChannel;
 * InitializeShell then runs shell detection.
 */
using AlsaVia.TerminalEmulation;

namespace AlsaVia.Net {
    internal class SshShell : Shell {

        internal SshShell(Ssh Ssh, SshSecureChannel SshSecureChannel, ShellChannelOptions shellChannelOptions)
            : base(new SshShellChannel(Ssh, SshSecureChannel, shellChannelOptions)) {
        }

        internal void InitializeShell() {
            DetectKnownShell();
        }
    } 
}
