/*
 * Wraps a new TelnetChannel, built from the client's socket factory, SSL mode and TLS parameters,
 * in a Shell that uses the client's timeout.
 */
using AlsaVia.TerminalEmulation;
using System.Threading;

namespace AlsaVia.Net
{
  internal class TelnetShell : Shell
  {
    internal TelnetShell(ISocketFactory socketFactory, Telnet telnet, SslMode sslMode,
      TlsParameters tlsParameters)
      : base(new TelnetChannel(socketFactory, telnet, sslMode, tlsParameters))
    {
      // Telnet.Timeout reports an infinite timeout as -1.
      base.Timeout = telnet.Timeout;
    }
  }
}
